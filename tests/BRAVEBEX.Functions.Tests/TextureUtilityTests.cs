/*
 * Exercises the TextureUtility extension methods on tiny hand-built textures whose expected pixels
 * can be traced by hand. Filled makes the plain textures these tests and ApplyFilterTests start
 * from. Decode reads saved files back as RGBA through StbImageSharp, so sizes and bytes can be
 * checked.
 */
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using UnityEngine;
using Xunit;

namespace BRAVEBEX.Functions.Tests
{
    public class TextureUtilityTests
    {
        internal static readonly Color Red = new Color(1, 0, 0), Green = new Color(0, 1, 0), Blue = new Color(0, 0, 1), White = new Color(1, 1, 1);

        internal static Texture2D Filled(int width, int height, Color color)
        {
            Texture2D texture = new Texture2D(width, height);
            texture.SetPixels(Enumerable.Repeat(color, width * height).ToArray());
            return texture;
        }

        static ImageResult Decode(string path) => ImageResult.FromMemory(File.ReadAllBytes(path), ColorComponents.RedGreenBlueAlpha);

        [Fact]
        public void RotationsTurnThePicture()
        {
            Texture2D texture = Filled(3, 2, White);
            texture.SetPixel(0, 0, Red);
            texture.SetPixel(2, 0, Green);
            texture.SetPixel(0, 1, Blue);
            void Check(Texture2D turned, int width, int height, (int x, int y) red, (int x, int y) green, (int x, int y) blue)
            {
                Assert.Equal((width, height), (turned.width, turned.height));
                Assert.Equal(Red, turned.GetPixel(red.x, red.y));
                Assert.Equal(Green, turned.GetPixel(green.x, green.y));
                Assert.Equal(Blue, turned.GetPixel(blue.x, blue.y));
            }
            // Rows run from the bottom, so clockwise maps (x, y) to (y, 2 − x): red (0, 0) goes to
            // (0, 2). Counterclockwise maps to (1 − y, x) and 180 to (2 − x, 1 − y).
            Check(texture.RotateClockwise90(), 2, 3, (0, 2), (0, 0), (1, 2));
            Check(texture.RotateCounterclockwise90(), 2, 3, (1, 0), (1, 2), (0, 0));
            Check(texture.Rotate180(), 3, 2, (2, 1), (0, 1), (2, 0));
        }

        [Fact]
        public void SaveToTGAWritesTheHeaderAndBgrPixels()
        {
            Texture2D texture = Filled(4, 2, Blue);
            texture.SetPixel(0, 0, new Color(1, 0.5f, 0));
            string path = Path.GetTempFileName();
            texture.SaveToTGA(path);
            byte[] tga = File.ReadAllBytes(path);
            // An 18-byte header, then 3 bytes per pixel with no alpha.
            Assert.Equal(18 + 4 * 2 * 3, tga.Length);
            Assert.Equal(2, tga[2]);
            Assert.Equal(4, BitConverter.ToInt16(tga, 12));
            Assert.Equal(2, BitConverter.ToInt16(tga, 14));
            // Byte 16 is 24 bits per pixel and byte 17 is 0, which means bottom-left origin in
            // TGA, so pixel (0, 0) comes first. It is written blue, green, red as 0, 128, 255,
            // with 0.5 × 255 = 127.5 becoming 128. The next pixel, blue, begins 255, 0.
            Assert.Equal(new byte[] { 24, 0, 0, 128, 255, 255, 0, 0 }, tga[16..24]);
        }

        [Fact]
        public void SaveToPNGAndJPGWriteTheTexturesSize()
        {
            Texture2D texture = Filled(5, 3, Blue);
            string png = Path.GetTempFileName(), jpg = Path.GetTempFileName();
            texture.SaveToPNG(png);
            texture.SaveToJPG(jpg);
            foreach (ImageResult image in new[] { Decode(png), Decode(jpg) })
                Assert.Equal((5, 3), (image.Width, image.Height));
        }

        [Fact]
        public void ConvertLightmapToMobileScalesAllChannelsByEightTimesAlphaHalved()
        {
            Texture2D lightmap = Filled(1, 1, new Color(0.25f, 0.125f, 0.5f, 0.5f));
            lightmap.ConvertLightmapToMobile();
            // With alpha 0.5 the factor is 8 × 0.25 = 2, so every channel doubles, alpha included.
            Assert.Equal(new Color(0.5f, 0.25f, 1f, 1f), lightmap.GetPixel(0, 0));
        }

        // A red wall at x = 2 and a blue pixel at (1, 1) on white.
        static Texture2D Walled()
        {
            Texture2D texture = Filled(4, 3, White);
            for (int y = 0; y < 3; y++)
                texture.SetPixel(2, y, Red);
            texture.SetPixel(1, 1, Blue);
            return texture;
        }

        [Fact]
        public void FloodFillAreaStopsAtOtherColours()
        {
            Texture2D texture = Walled();
            texture.FloodFillArea(0, 0, Green);
            // The fill reaches (1, 2) around the blue pixel, changes neither blue nor the red
            // wall, and never reaches the column past the wall.
            Assert.Equal(Green, texture.GetPixel(1, 2));
            Assert.Equal(Blue, texture.GetPixel(1, 1));
            Assert.Equal(Red, texture.GetPixel(2, 0));
            Assert.Equal(White, texture.GetPixel(3, 0));

            // Filling with the colour the start pixel already has must return and change nothing.
            Texture2D same = Walled();
            same.FloodFillArea(0, 0, White);
            Assert.Equal(Walled().GetPixels(), same.GetPixels());
        }

        [Fact]
        public void FloodFillBorderStopsOnlyAtTheBorderColour()
        {
            Texture2D texture = Walled();
            texture.FloodFillBorder(0, 0, Green, Red);
            // With only red as the border, the fill paints over the blue pixel too but still stops
            // at the wall.
            Assert.Equal(Green, texture.GetPixel(1, 1));
            Assert.Equal(Green, texture.GetPixel(1, 2));
            Assert.Equal(Red, texture.GetPixel(2, 0));
            Assert.Equal(White, texture.GetPixel(3, 1));
        }

        [Fact]
        public void ToTextureCutsASpriteOutAndReturnsAWholeTextureOneAsIs()
        {
            Texture2D sheet = Filled(4, 2, White);
            sheet.SetPixel(2, 1, Red);
            Sprite narrow = Sprite.Create(sheet, new Rect(2, 1, 2, 1), new Vector2(0.5f, 0.5f));
            Texture2D cut = narrow.ToTexture();
            Assert.Equal((2, 1), (cut.width, cut.height));
            Assert.Equal(new[] { Red, White }, cut.GetPixels());
            Assert.Equal(cut.GetPixels(), narrow.ToTexture(narrow.textureRect).GetPixels());
            // A rect passed in replaces the sprite's own: (1, 1, 2, 1) gives white, then red.
            Assert.Equal(new[] { White, Red }, narrow.ToTexture(new Rect(1, 1, 2, 1)).GetPixels());

            Sprite row = Sprite.Create(sheet, new Rect(0, 1, 4, 1), new Vector2(0.5f, 0.5f));
            // A rect as wide as the sheet but one row high still gives that row as its own
            // texture.
            foreach (Texture2D rowCut in new[] { row.ToTexture(), row.ToTexture(row.textureRect) })
                Assert.Equal(new[] { White, White, Red, White }, rowCut.GetPixels());

            Sprite full = Sprite.Create(sheet, new Rect(0, 0, 4, 2), new Vector2(0.5f, 0.5f));
            // A rect covering the whole sheet gives back the sheet itself.
            Assert.Same(sheet, full.ToTexture());
            Assert.Same(sheet, full.ToTexture(full.textureRect));
        }

        [Fact]
        public void GetSpriteFromSheetTakesTheIndexAfterTheLastUnderscore()
        {
            Texture2D sheet = Filled(3, 1, White);
            Sprite[] sprites = Enumerable.Range(0, 3).Select(i => Sprite.Create(sheet, new Rect(i, 0, 1, 1), new Vector2(0.5f, 0.5f))).ToArray();
            foreach (Sprite sprite in sprites)
                Resources.Add("Tests/Hero_1/Crouch1", sprite);
            // The index is the text after the last underscore, 2, so the underscore in Hero_1 is
            // not taken as the split.
            Assert.Same(sprites[2], TextureUtility.GetSpriteFromSheet("Tests/Hero_1/Crouch1_2"));
            // Here the last underscore is the one in Hero_1, and "1/Crouch1" is not a number.
            Assert.Throws<FormatException>(() => TextureUtility.GetSpriteFromSheet("Tests/Hero_1/Crouch1"));
        }

        static RenderTexture Drawn(Texture2D picture)
        {
            // The target has the same size as the picture, so the nearest-pixel blit copies it
            // exactly.
            RenderTexture target = new RenderTexture(picture.width, picture.height, 24);
            Graphics.Blit(picture, target);
            return target;
        }

        [Fact]
        public void ToTexture2DReadsTheRenderTextureBackAndClearsActive()
        {
            Texture2D picture = Filled(3, 2, Blue);
            picture.SetPixel(2, 1, Red);
            Texture2D snapshot = Drawn(picture).ToTexture2D();
            Assert.Equal(picture.GetPixels(), snapshot.GetPixels());
            // Reading the texture back must leave RenderTexture.active null.
            Assert.Null(RenderTexture.active);
        }

        [Fact]
        public void SaveToPNGWritesTheRenderTexture()
        {
            string path = Path.GetTempFileName();
            Drawn(Filled(3, 2, Red)).SaveToPNG(path);
            ImageResult image = Decode(path);
            Assert.Equal((3, 2), (image.Width, image.Height));
            // Every pixel is red, so the row order of the decoded data does not matter here.
            Assert.Equal(new byte[] { 255, 0, 0, 255 }, image.Data[..4]);
        }
    }
}
