using System;
using UnityEngine;

namespace BRAVEBEX.Functions
{
    /// <summary>
    /// Image filters. Each one leaves the texture untouched and returns a new texture of the same
    /// size; alpha is kept from the source pixel and colors are clamped to 0..1.
    /// </summary>
    public static class TextureFilter
    {
        // Each kernel's weights add up to the divisor that ApplyFilter passes with it, so a flat
        // color stays the same.
        public static readonly float[,] SHARPEN_KERNEL = { { 0, -1, 0 }, { -1, 5, -1 }, { 0, -1, 0 } };
        public static readonly float[,] LINEAR_KERNEL = { { 1, 1, 1 }, { 1, 2, 1 }, { 1, 1, 1 } };
        static readonly float[,] SOBEL_X = { { -1, 0, 1 }, { -2, 0, 2 }, { -1, 0, 1 } };
        static readonly float[,] SOBEL_Y = { { -1, -2, -1 }, { 0, 0, 0 }, { 1, 2, 1 } };

        /// Gives the source pixel at the offset (dx, dy) from the pixel being filtered.
        delegate Color Neighbour(int dx, int dy);

        public static Texture2D SobelFilter(Texture2D texture)
        {
            return Filter(texture, pixel =>
            {
                float gx = Convolve(pixel, SOBEL_X, Luminance);
                float gy = Convolve(pixel, SOBEL_Y, Luminance);
                return Grey(MathF.Sqrt(gx * gx + gy * gy));
            });
        }
        public static Texture2D Convolution(Texture2D texture, float[,] kernel, float divisor)
        {
            return Filter(texture, pixel => new Color(Convolve(pixel, kernel, c => c.r) / divisor,
                Convolve(pixel, kernel, c => c.g) / divisor,
                Convolve(pixel, kernel, c => c.b) / divisor));
        }
        public static Texture2D Threshold(Texture2D texture, float threshold)
        {
            return Filter(texture, pixel => Grey(Luminance(pixel(0, 0)) >= threshold ? 1 : 0));
        }
        public static Texture2D Grayscale(Texture2D texture)
        {
            return Filter(texture, pixel => Grey(Luminance(pixel(0, 0))));
        }
        public static Texture2D Sepia(Texture2D texture)
        {
            return Filter(texture, pixel =>
            {
                Color c = pixel(0, 0);
                return new Color(.393f * c.r + .769f * c.g + .189f * c.b,
                    .349f * c.r + .686f * c.g + .168f * c.b,
                    .272f * c.r + .534f * c.g + .131f * c.b);
            });
        }
        public static Texture2D ContrasteSaturationBrightness(Texture2D texture, float contrast, float saturation, float brightness)
        {
            return Filter(texture, pixel =>
            {
                Color c = pixel(0, 0) * brightness;
                Color saturated = Color.LerpUnclamped(Grey(Luminance(c)), c, saturation);
                return Color.LerpUnclamped(Grey(0.5f), saturated, contrast);
            });
        }

        static float Luminance(Color c) => 0.299f * c.r + 0.587f * c.g + 0.114f * c.b;
        static Color Grey(float value) => new Color(value, value, value);

        // The kernel is centred on the pixel.
        static float Convolve(Neighbour pixel, float[,] kernel, Func<Color, float> channel)
        {
            int rows = kernel.GetLength(0), columns = kernel.GetLength(1);
            float sum = 0;
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < columns; j++)
                    sum += kernel[i, j] * channel(pixel(j - columns / 2, i - rows / 2));
            return sum;
        }

        // A neighbour past the edge is taken from the nearest edge pixel.
        static Texture2D Filter(Texture2D texture, Func<Neighbour, Color> rule)
        {
            int w = texture.width;
            int h = texture.height;
            Color[] source = texture.GetPixels();
            Color[] result = new Color[source.Length];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Color c = rule((dx, dy) => source[Math.Clamp(x + dx, 0, w - 1) + Math.Clamp(y + dy, 0, h - 1) * w]);
                    result[x + y * w] = new Color(Math.Clamp(c.r, 0f, 1f), Math.Clamp(c.g, 0f, 1f), Math.Clamp(c.b, 0f, 1f), source[x + y * w].a);
                }
            }
            Texture2D filtered = new Texture2D(w, h);
            filtered.SetPixels(result);
            filtered.Apply();
            return filtered;
        }
    }
}
