// Stand-in of the Unity engine, not the engine: textures held as pixels in memory, row by row from
// the bottom (index x + y * width). Nothing is uploaded to a GPU and no renderer is rebuilt.
using System;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Object
    {
        public static void Destroy(Object obj) { }
        public static void DestroyImmediate(Object obj) { }
    }

    public enum TextureFormat
    {
        RGBA32
    }

    public class Texture : Object
    {
        internal Color[] pixels;

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
            format = textureFormat;
        }

        public TextureFormat format { get; }

        public Color GetPixel(int x, int y) => pixels[x + y * width];
        public void SetPixel(int x, int y, Color color) => pixels[x + y * width] = color;
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(pixels, x + (y + row) * width, block, row * blockWidth, blockWidth);
            return block;
        }
        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, pixels.Length);
        public Color32[] GetPixels32() => Array.ConvertAll(pixels, color => (Color32)color);
        public void Apply() { }

        /// Copies the pixels of source from RenderTexture.active to (destX, destY) of this texture.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Texture active = RenderTexture.active;
            for (int row = 0; row < (int)source.height; row++)
                Array.Copy(active.pixels, (int)source.x + ((int)source.y + row) * active.width,
                    pixels, destX + (destY + row) * width, (int)source.width);
        }

        public byte[] EncodeToPNG() => Encode((writer, rgba, stream) => writer.WritePng(rgba, width, height, ColorComponents.RedGreenBlueAlpha, stream));
        public byte[] EncodeToJPG() => Encode((writer, rgba, stream) => writer.WriteJpg(rgba, width, height, ColorComponents.RedGreenBlueAlpha, stream, 75));

        // The writer takes the top row first, so the rows are written from row height - 1 down.
        byte[] Encode(Action<ImageWriter, byte[], Stream> write)
        {
            Color32[] colors = GetPixels32();
            byte[] rgba = new byte[colors.Length * 4];
            for (int i = 0; i < colors.Length; i++)
            {
                Color32 c = colors[(height - 1 - i / width) * width + i % width];
                rgba[4 * i] = c.r;
                rgba[4 * i + 1] = c.g;
                rgba[4 * i + 2] = c.b;
                rgba[4 * i + 3] = c.a;
            }
            MemoryStream stream = new MemoryStream();
            write(new ImageWriter(), rgba, stream);
            return stream.ToArray();
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : base(width, height) { }

        public static RenderTexture active { get; set; }
    }

    public static class Graphics
    {
        /// Draws source into dest, each pixel of dest taking the nearest pixel of source.
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.pixels[x + y * dest.width] = source.pixels[x * source.width / dest.width + y * source.height / dest.height * source.width];
        }
    }
}
