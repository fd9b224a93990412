/*
 * Extension helpers for Unity textures and sprites: they rotate a texture into a new texture,
 * encode it as uncompressed 24-bit TGA or save it as PNG, JPG or TGA, rescale RGBM lightmap colors
 * in place, flood-fill regions, copy a sprite's pixels into its own texture, pick a sprite frame
 * from a sheet by name, and route a chosen OptionsFilter to TextureFilter. The rotation and encode
 * methods read pixels, write them to a new target and, for textures, call Apply; the flood fills
 * only call SetPixels. The save methods pass an encoder's bytes to File.WriteAllBytes, and the
 * RenderTexture path first takes a snapshot through ToTexture2D. GetSpriteFromSheet keeps loaded
 * sheets in the static dict shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace BRAVEBEX.Functions
{
    public static class TextureUtility
    {
        /// <summary>
        /// Filter choices for ApplyFilter; each value other than None maps to one TextureFilter
        /// call, and only Saturation uses the contrast, saturation and brightness arguments.
        /// </summary>
        public enum OptionsFilter
        {
            None,
            Sobel,              //Bordas da imagem
            Sharpen,            //Afilar
            Linear,             //Desfoque
            Threshold,          //Limite
            Grayscale,          //Escala de cinza
            Sepia,              //Vintage
            Saturation          //Saturacao
        }

        /// <summary>
        /// Queue entry for the flood fills; coordinates are stored as short, so the int constructor
        /// keeps a value unchanged only while it lies within 0..32767.
        /// </summary>
        public struct Point
        {
            public short x;             // The X location of a point.
            public short y;             // The Y location of a point.

            /// Creates a new Point.
            public Point(short aX, short aY){
                x = aX;
                y = aY;
            }
            public Point(int aX, int aY) : this((short)aX, (short)aY){ }
        }

        /// <summary>
        /// Builds a new texture with width and height swapped, no mipmaps and the source format.
        /// Example with a 4x2 source: the result is 2x4, and source pixel (3,1) lands at (1, 4-3-1)
        /// = (1,0). GetPixel needs a readable source, and the source itself is not changed.
        /// </summary>
        public static Texture2D RotateClockwise90(this Texture2D texture2D)
        {
            int newSizeX = texture2D.height;
            int newSizeY = texture2D.width;
            Texture2D rotatedTexture = new Texture2D(newSizeX, newSizeY, texture2D.format, false);
            for (int i = 0; i < newSizeX; i++)
            {
                for (int j = 0; j < newSizeY; j++)
                {
                    // Source pixel (j, i) goes to (i, newSizeY-1-j).
                    rotatedTexture.SetPixel(i, newSizeY - j - 1, texture2D.GetPixel(j, i));
                }
            }
            rotatedTexture.Apply();
            return rotatedTexture;
        }
        /// <summary>
        /// Same size swap as RotateClockwise90 with the mapping mirrored: in a 4x2 source, pixel
        /// (3,1) lands at (2-1-1, 3) = (0,3).
        /// </summary>
        public static Texture2D RotateCounterclockwise90(this Texture2D texture2D)
        {
            int newSizeX = texture2D.height;
            int newSizeY = texture2D.width;
            Texture2D rotatedTexture = new Texture2D(newSizeX, newSizeY, texture2D.format, false);
            for (int i = 0; i < newSizeX; i++)
            {
                for (int j = 0; j < newSizeY; j++)
                {
                    // Source pixel (j, i) goes to (newSizeX-1-i, j).
                    rotatedTexture.SetPixel(newSizeX - i - 1, j, texture2D.GetPixel(j, i));
                }
            }
            rotatedTexture.Apply();
            return rotatedTexture;
        }
        /// <summary>
        /// Keeps the dimensions and mirrors both axes; in a 4x2 texture pixel (0,0) goes to (3,1)
        /// and (3,1) to (0,0).
        /// </summary>
        public static Texture2D Rotate180(this Texture2D texture2D)
        {
            int height = texture2D.height;
            int width = texture2D.width;
            Texture2D rotatedTexture = new Texture2D(width, height, texture2D.format, false);
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    rotatedTexture.SetPixel(width - j - 1, height - i - 1, texture2D.GetPixel(j, i));
                }
            }
            rotatedTexture.Apply();
            return rotatedTexture;
        }


        public static byte[] EncodeToTGA(this Texture2D texture2D)
        {
            // Capacity is the 18-byte header plus 3 bytes per pixel, e.g. 18 + 4*2*3 = 42 for a
            // 4x2 texture; the writes below fill it exactly, so the array from GetBuffer holds
            // just the encoded file.
            System.IO.MemoryStream memStream = new System.IO.MemoryStream(18 + texture2D.width * texture2D.height * 3);
            System.IO.BinaryWriter binWrite = new System.IO.BinaryWriter(memStream);

            if (binWrite != null)
            {
                //Write the 18 byte long header
                binWrite.Write((short)0x0000);      //ID length, Color map type
                binWrite.Write((byte)0x02);           //Image type: uncompresed, RGB images
                // Write(0) takes an int, so it emits four zero bytes; with the byte after it they
                // form the five-byte color map specification.
                binWrite.Write(0);                    //Color Map Specification
                binWrite.Write((byte)0);              //Color Map Specification
                binWrite.Write((short)0);             //X origin
                binWrite.Write((short)0);             //Y origin
                // BinaryWriter writes these shorts little-endian, the byte order TGA expects;
                // dimensions above 32767 do not fit.
                binWrite.Write((short)texture2D.width);
                binWrite.Write((short)texture2D.height);
                binWrite.Write((byte)24);             //24 bit bitmap
                // Descriptor 0 means no alpha bits and a bottom-left origin, which matches the
                // bottom-up row order of GetPixels32.
                binWrite.Write((byte)0);              //Image Specification

                Color32[] colors = texture2D.GetPixels32();
                // Each pixel goes out as blue, green, red, the byte order of 24-bit TGA data;
                // alpha is dropped.
                for (int i = 0; i < colors.Length; ++i)
                {
                    binWrite.Write(colors[i].b);
                    binWrite.Write(colors[i].g);
                    binWrite.Write(colors[i].r);
                }
            }
            return memStream.GetBuffer();
        }
        public static void SaveToPNG(this Texture2D texture2D, string path)
        {
            // EncodeToPNG needs a readable texture; WriteAllBytes replaces any existing file at
            // path.
            byte[] _bytes = texture2D.EncodeToPNG();

            System.IO.File.WriteAllBytes(path, _bytes);
        }
        public static void SaveToJPG(this Texture2D texture2D, string path)
        {
            byte[] _bytes = texture2D.EncodeToJPG();

            System.IO.File.WriteAllBytes(path, _bytes);
        }
        public static void SaveToTGA(this Texture2D texture2D, string path)
        {
            byte[] _bytes = texture2D.EncodeToTGA();
            System.IO.File.WriteAllBytes(path, _bytes);
        }
    
        /// <summary>
        /// Rescales RGBM-encoded colors in place: every channel, alpha included, is multiplied by
        /// 8*a*0.5 = 4a. Example: r = 0.25 with a = 0.5 gives r = 0.25*2 = 0.5 and alpha = 0.5*2 =
        /// 1.0.
        /// </summary>
        public static void ConvertLightmapToMobile(this Texture2D texture2D)
        {
            Color[] colors = texture2D.GetPixels();
            //Convert the RGBM into linear space texture
            //for mobile
            for (int j = 0; j < colors.Length; j++)
            {
                colors[j] = colors[j] * (8.0f * colors[j].a) * 0.5f;
            }
            // SetPixels then Apply replaces the texture's contents, so calling this a second time
            // scales the colors again.
            texture2D.SetPixels(colors);
            texture2D.Apply();
            colors = null;
        }

        /// <summary>
        /// Flood fills texture from x/y with newColor
        /// </summary>
        /// <param name="aTex"></param>
        /// <param name="aX"></param>
        /// <param name="aY"></param>
        /// <param name="aFillColor"></param>
        public static void FloodFillArea(this Texture2D aTex, int aX, int aY, Color aFillColor)
        {
            int w = aTex.width;
            int h = aTex.height;
            Color[] aPixels = aTex.GetPixels();
            // Only pixels equal to the start pixel's color are filled; an index outside the pixel
            // array throws here.
            Color oldColor = aPixels[aX + aY * w];//hue - the color we're going to fill
            Queue<Point> nodes = new Queue<Point>();
            nodes.Enqueue(new Point(aX,aY));
            // Each dequeued point fills its row rightward from x, then leftward from x-1, stopping
            // at the first pixel that is not oldColor or already holds the fill color; each filled
            // pixel queues matching neighbours in rows y+1 and y-1. A point may be queued several
            // times, and later visits stop at once because it already holds aFillColor. If
            // aFillColor equals oldColor, the first check breaks and nothing changes.
            while(nodes.Count > 0)
            {
                Point v = nodes.Dequeue();
                for (int x = v.x; x < w; x++)
                {
                    Color currColor = aPixels[x + v.y * w];
                    if (currColor != oldColor || currColor == aFillColor) break;
                    aPixels[x + v.y * w] = aFillColor;
                    if (v.y + 1 < h)
                    {
                        // In the flat row-major array, adding w reaches the same column in row
                        // y+1, and subtracting w reaches row y-1.
                        currColor = aPixels[x + v.y * w + w];
                        if(currColor == oldColor && currColor != aFillColor)
                            nodes.Enqueue(new Point(x, v.y + 1));
                    }
                    if (v.y - 1 >= 0)
                    {
                        currColor = aPixels[x + v.y * w - w];
                        if(currColor == oldColor && currColor != aFillColor)
                            nodes.Enqueue(new Point(x, v.y - 1));
                    }
                }
                for (int x = v.x - 1; x >= 0; x--)
                {
                    Color currColor = aPixels[x + v.y * w];
                    if (currColor != oldColor || currColor == aFillColor) break;
                    aPixels[x + v.y * w] = aFillColor;
                    if (v.y + 1 < h)
                    {
                        currColor = aPixels[x + v.y * w + w];
                        if (currColor == oldColor && currColor != aFillColor)
                            nodes.Enqueue(new Point(x, v.y + 1));
                    }
                    if (v.y - 1 >= 0)
                    {
                        currColor = aPixels[x + v.y * w - w];
                        if (currColor == oldColor && currColor != aFillColor)
                            nodes.Enqueue(new Point(x, v.y - 1));
                    }
                }
            }
            // SetPixels only updates the CPU copy; the caller must call Apply for the change to
            // reach the GPU.
            aTex.SetPixels(aPixels);
        }
        /// <summary>
        /// Flood fills texture from x/y with newColor up to the border color
        /// </summary>
        /// <param name="aTex"></param>
        /// <param name="aX"></param>
        /// <param name="aY"></param>
        /// <param name="aFillColor"></param>
        /// <param name="aBorderColor"></param>
        public static void FloodFillBorder(this Texture2D aTex, int aX, int aY, Color aFillColor, Color aBorderColor)
        {
            int w = aTex.width;
            int h = aTex.height;
            Color[] aPixels = aTex.GetPixels();
            // Visited mask with one byte per pixel; filled pixels are marked 1, so the fill ends
            // even when aFillColor matches colors inside the region, and it spreads over every
            // color except aBorderColor.
            byte[] skipPixels = new byte[aPixels.Length];
            Queue<Point> nodes = new Queue<Point>();
            nodes.Enqueue(new Point(aX, aY));
            while (nodes.Count > 0)
            {
                Point v = nodes.Dequeue();
                for (int x = v.x; x < w; x++)
                {
                    // A row scan stops at a visited pixel or the border color; unlike
                    // FloodFillArea, the start pixel's own color plays no part.
                    if (skipPixels[x + v.y * w]>0 || aPixels[x + v.y * w] == aBorderColor) break;
                    aPixels[x + v.y * w] = aFillColor;
                    skipPixels[x + v.y * w ] = 1; // check visited

                    // Neighbours are queued only when unvisited and not border-colored; one can
                    // still be queued twice before its visit, and the duplicate stops at the first
                    // check.
                    if (v.y + 1 < h && skipPixels[x + v.y * w + w]==0 && aPixels[x + v.y * w + w] != aBorderColor)
                        nodes.Enqueue(new Point(x, v.y + 1));

                    if (v.y - 1 >= 0 && skipPixels[x + v.y * w - w] == 0 && aPixels[x + v.y * w - w] != aBorderColor)
                        nodes.Enqueue(new Point(x, v.y - 1));
                }
                for (int x = v.x - 1; x >= 0; x--)
                {
                    if (skipPixels[x + v.y * w] > 0 || aPixels[x + v.y * w] == aBorderColor) break;
                    
                    aPixels[x + v.y * w] = aFillColor;
                    skipPixels[x + v.y * w] = 1;

                    if (v.y + 1 < h && skipPixels[x + v.y * w + w] == 0 && aPixels[x + v.y * w + w] != aBorderColor)
                        nodes.Enqueue(new Point(x, v.y + 1));
                    
                    if (v.y - 1 >= 0 && skipPixels[x + v.y * w - w] == 0 && aPixels[x + v.y * w - w] != aBorderColor)
                        nodes.Enqueue(new Point(x, v.y - 1));
                }
            }
            // As in FloodFillArea, Apply is left to the caller.
            aTex.SetPixels(aPixels);
        }

        public static Texture2D ToTexture(this Sprite sprite)
        {
            // A sprite as large as its texture covers the whole texture, so that texture itself is
            // returned rather than a copy.
            if (sprite.rect.width != sprite.texture.width || sprite.rect.height != sprite.texture.height)
            {
                // Size comes from sprite.rect and pixels from textureRect, so SetPixels accepts
                // the array only when the two rects have the same size.
                Texture2D newTex = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
                Color[] newColors = sprite.texture.GetPixels((int)sprite.textureRect.x,
                    (int)sprite.textureRect.y,
                    (int)sprite.textureRect.width,
                    (int)sprite.textureRect.height);
                newTex.SetPixels(newColors);
                newTex.Apply();

                return newTex;
            }
            else
                return sprite.texture;
        }
        /// <summary>
        /// Same as the one-argument ToTexture but copies the caller's rect; the full-size check
        /// still uses sprite.rect, so a sprite covering its whole texture returns that texture and
        /// textureRect is ignored.
        /// </summary>
        public static Texture2D ToTexture(this Sprite sprite, Rect textureRect)
        {
            if (sprite.rect.width != sprite.texture.width || sprite.rect.height != sprite.texture.height)
            {
                Texture2D newTex = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
                Color[] newColors = sprite.texture.GetPixels((int)textureRect.x,
                    (int)textureRect.y,
                    (int)textureRect.width,
                    (int)textureRect.height);
                newTex.SetPixels(newColors);
                newTex.Apply();

                return newTex;
            }
            else
                return sprite.texture;
        }

        /// <summary>
        /// Cache of loaded sheets keyed by the full frame name including its _N suffix; it is
        /// static, shared by every caller and only grows in this code.
        /// </summary>
        public static Dictionary<string, Sprite[]> dict = new Dictionary<string, Sprite[]>();

        public static Sprite GetSpriteFromSheet(string name)
        {   
            //name example:     "Assets/Graphics/Hadouken/Crouch1_0"
            const string pattern = @"((\w|-|_|\s)+/)*((\w|-|_|\s)+)(_)(\d+)$";
            // Group 6 is the digit run at the end after the last underscore: for
            // "Assets/Graphics/Hadouken/Crouch1_0" it is "0".
            var match = Regex.Match(name, pattern);

            // A name with no underscore makes Remove throw, and one with no number at the end
            // leaves group 6 empty so int.Parse throws.
            var sheetPath = name.Remove(name.LastIndexOf('_'));//Assets/Graphics/Hadouken/Crouch1
            var index = int.Parse(match.Groups[6].Value);


            // Because the key is the frame name, Crouch1_0 and Crouch1_1 each load the same sheet
            // under separate entries; an index past the loaded array throws.
            if (!dict.TryGetValue(name, out _))
                dict[name] = Resources.LoadAll<Sprite>(sheetPath);

            return dict[name][index];
        }

        /// <summary>
        /// For None the texture passed in is returned as is; otherwise the result is whatever the
        /// TextureFilter method returns.
        /// </summary>
        public static Texture2D ApplyFilter(this Texture2D texture, OptionsFilter _optFilter, float contrast, float saturation, float brightness)
        {
            Texture2D tex = texture;

            switch (_optFilter)
            {
                case OptionsFilter.Sobel:
                    tex = TextureFilter.SobelFilter(tex);                            //Bordas da imagem
                    break;

                case OptionsFilter.Sharpen:
                    tex = TextureFilter.Convolution(tex, TextureFilter.SHARPEN_KERNEL, 1);             //Sharpeen, afilar  
                    break;

                case OptionsFilter.Linear:
                    tex = TextureFilter.Convolution(tex, TextureFilter.LINEAR_KERNEL, 10);              //Linear, desfocar
                    break;

                case OptionsFilter.Threshold:
                    tex = TextureFilter.Threshold(tex, 0.5f);                        //Limite
                    break;

                case OptionsFilter.Grayscale:
                    tex = TextureFilter.Grayscale(tex);                              //Tons de cinza
                    break;

                case OptionsFilter.Sepia:
                    tex = TextureFilter.Sepia(tex);                                  //Vintage
                    break;

                case OptionsFilter.Saturation:
                    tex = TextureFilter.ContrasteSaturationBrightness(tex, contrast, saturation, brightness);   //Saturacao
                    break;
                case OptionsFilter.None:
                    break;
                default:
                    // Reached only when a value outside the enum is cast to OptionsFilter; the
                    // input texture is then returned unchanged.
                    Debug.LogError("Unrecognized Option");
                    break;
            }

            return tex;
        }
        public static Texture2D ApplyFilter(this Sprite sprite, OptionsFilter _optFilter, float contrast, float saturation, float brightness)
        {
            // Copies the sprite's pixels through ToTexture with its own textureRect, then reuses
            // the Texture2D overload.
            Texture2D tex = sprite.ToTexture(sprite.textureRect);

            return ApplyFilter(tex, _optFilter, contrast, saturation, brightness);
        }
        /// <summary>
        /// Same dispatch as the Texture2D ApplyFilter, but the result goes to the renderer's
        /// material instead of being returned; for None the material keeps its texture, yet the
        /// renderer is still enabled and the sprite's pixels are still copied.
        /// </summary>
        public static void ApplyFilter(this SpriteRenderer spriteRender, OptionsFilter _optFilter, float contrast, float saturation, float brightness)
        {
            spriteRender.enabled = true;
            Texture2D tex = spriteRender.sprite.ToTexture(spriteRender.sprite.textureRect);

            switch (_optFilter)
            {
                case OptionsFilter.Sobel:
                    // Reading material gives this renderer its own material instance, so the
                    // texture change affects only this renderer.
                    spriteRender.material.mainTexture = TextureFilter.SobelFilter(tex);                            //Bordas da imagem
                    break;

                case OptionsFilter.Sharpen:
                    spriteRender.material.mainTexture = TextureFilter.Convolution(tex, TextureFilter.SHARPEN_KERNEL, 1);             //Sharpeen, afilar  
                    break;

                case OptionsFilter.Linear:
                    spriteRender.material.mainTexture = TextureFilter.Convolution(tex, TextureFilter.LINEAR_KERNEL, 10);              //Linear, desfocar
                    break;

                case OptionsFilter.Threshold:
                    spriteRender.material.mainTexture = TextureFilter.Threshold(tex, 0.5f);                        //Limite
                    break;

                case OptionsFilter.Grayscale:
                    spriteRender.material.mainTexture = TextureFilter.Grayscale(tex);                              //Tons de cinza
                    break;

                case OptionsFilter.Sepia:
                    spriteRender.material.mainTexture = TextureFilter.Sepia(tex);                                  //Vintage
                    break;

                case OptionsFilter.Saturation:
                    spriteRender.material.mainTexture = TextureFilter.ContrasteSaturationBrightness(tex, contrast, saturation, brightness);   //Saturacao
                    break;
                case OptionsFilter.None:
                    break;
                default:
                    Debug.LogError("Unrecognized Option");
                    break;
            }
        }


        public static Texture2D ToTexture2D(this RenderTexture renderTexture)
        {
            // ReadPixels copies from whichever RenderTexture is active, so the target is made
            // active first; the snapshot matches its size and uses the default texture format.
            Texture2D snapshot = new Texture2D(renderTexture.width, renderTexture.height);
            RenderTexture.active = renderTexture;
            snapshot.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            snapshot.Apply();
            // Leaves no render texture active on return, whichever one was active before the call.
            RenderTexture.active = null;
            return snapshot;
        }
        public static void SaveToPNG(this RenderTexture renderTexture, string path)
        {
            Texture2D tex2D = renderTexture.ToTexture2D();
            tex2D.SaveToPNG(path);
            // The temporary snapshot is freed after saving: Destroy in play mode, DestroyImmediate
            // in edit mode, where Destroy cannot be used.
            if (Application.isPlaying)
                UnityEngine.Object.Destroy(tex2D);
            else
                UnityEngine.Object.DestroyImmediate(tex2D);
        }
    }
}
