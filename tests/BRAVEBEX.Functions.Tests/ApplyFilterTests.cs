/*
 * Checks ApplyFilter on a texture, a sprite and a sprite renderer against numbers traced by hand
 * through the TextureFilter rules. Each theory case reads one pixel in the flat A area and one
 * beside the A to B edge. Neighbours past the border come from the nearest edge pixel, and each
 * result keeps its source pixel's alpha.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static BRAVEBEX.Functions.TextureUtility;

namespace BRAVEBEX.Functions.Tests
{
    public class ApplyFilterTests
    {
        /// <summary>
        /// A has alpha 0.5 so the checks can see that alpha is kept; the luminances of A and B are
        /// 0.363 and 0.637.
        /// </summary>
        static readonly Color A = new Color(0.2f, 0.4f, 0.6f, 0.5f), B = new Color(0.8f, 0.6f, 0.4f);

        // A 4x3 picture: columns 0 and 1 are A, columns 2 and 3 are B, so (0, 0) is flat and (2, 0)
        // is beside the edge.
        static Texture2D Picture()
        {
            Texture2D texture = TextureUtilityTests.Filled(4, 3, B);
            for (int y = 0; y < 3; y++)
            {
                texture.SetPixel(0, y, A);
                texture.SetPixel(1, y, A);
            }
            return texture;
        }

        static void AssertColor(float r, float g, float b, float a, Color actual)
        {
            Assert.Equal(r, actual.r, 3);
            Assert.Equal(g, actual.g, 3);
            Assert.Equal(b, actual.b, 3);
            Assert.Equal(a, actual.a);
        }

        /// <summary>
        /// At the edge pixel (2, 0), Sobel's x gradient is 4 × (0.637 − 0.363) = 1.096, clamped to
        /// 1. Sharpen gives 2B − A = (1.4, 0.8, 0.2), clamped to 1 in red, and Linear gives (3A +
        /// 7B) / 10. For Saturation, A halved has luminance 0.1815, saturation 2 doubles each
        /// channel's distance from it, and contrast 0.5 halves the distance from 0.5, so red is
        /// 0.25925.
        /// </summary>
        [Theory]
        [InlineData(OptionsFilter.Sobel, 0, 0, 0, 1, 1, 1)]
        [InlineData(OptionsFilter.Sharpen, 0.2, 0.4, 0.6, 1, 0.8, 0.2)]
        [InlineData(OptionsFilter.Linear, 0.2, 0.4, 0.6, 0.62, 0.54, 0.46)]
        [InlineData(OptionsFilter.Threshold, 0, 0, 0, 1, 1, 1)]
        [InlineData(OptionsFilter.Grayscale, 0.363, 0.363, 0.363, 0.637, 0.637, 0.637)]
        [InlineData(OptionsFilter.Sepia, 0.4996, 0.445, 0.3466, 0.8514, 0.758, 0.5904)]
        [InlineData(OptionsFilter.Saturation, 0.25925, 0.35925, 0.45925, 0.49075, 0.39075, 0.29075)]
        public void ApplyFilterOnATextureFollowsEachFiltersRule(OptionsFilter filter, float flatR, float flatG, float flatB, float edgeR, float edgeG, float edgeB)
        {
            Texture2D picture = Picture();
            Texture2D filtered = picture.ApplyFilter(filter, 0.5f, 2f, 0.5f);
            // Filtering must leave the source pixels as they were.
            Assert.Equal(Picture().GetPixels(), picture.GetPixels());
            AssertColor(flatR, flatG, flatB, 0.5f, filtered.GetPixel(0, 0));
            AssertColor(edgeR, edgeG, edgeB, 1f, filtered.GetPixel(2, 0));
        }

        [Fact]
        public void ApplyFilterNoneReturnsTheSameTexture()
        {
            Texture2D picture = Picture();
            Assert.Same(picture, picture.ApplyFilter(OptionsFilter.None, 1, 1, 1));
        }

        [Fact]
        public void ApplyFilterOnASpriteFiltersItsCutOut()
        {
            // The rect takes column 1 (A) and column 2 (B), so the 2x1 result is their two greys,
            // each with its own alpha.
            Sprite sprite = Sprite.Create(Picture(), new Rect(1, 0, 2, 1), new Vector2(0.5f, 0.5f));
            Texture2D filtered = sprite.ApplyFilter(OptionsFilter.Grayscale, 1, 1, 1);
            Assert.Equal((2, 1), (filtered.width, filtered.height));
            AssertColor(0.363f, 0.363f, 0.363f, 0.5f, filtered.GetPixel(0, 0));
            AssertColor(0.637f, 0.637f, 0.637f, 1f, filtered.GetPixel(1, 0));
        }

        [Fact]
        public void ApplyFilterOnASpriteRendererSetsItsMaterialsMainTexture()
        {
            SpriteRenderer renderer = new SpriteRenderer { sprite = Sprite.Create(Picture(), new Rect(1, 0, 2, 1), new Vector2(0.5f, 0.5f)) };
            // Debug.LogError writes to Console.Error here, so capturing it shows that neither call
            // logs an error. The writer is restored before the assertions run.
            TextWriter standardError = Console.Error;
            StringWriter errors = new StringWriter();
            Console.SetError(errors);
            renderer.ApplyFilter(OptionsFilter.None, 1, 1, 1);
            Assert.Null(renderer.material.mainTexture);
            renderer.ApplyFilter(OptionsFilter.Grayscale, 1, 1, 1);
            Console.SetError(standardError);
            Assert.Equal("", errors.ToString());
            Assert.True(renderer.enabled);
            Texture2D shown = Assert.IsType<Texture2D>(renderer.material.mainTexture);
            Assert.Equal((2, 1), (shown.width, shown.height));
            AssertColor(0.637f, 0.637f, 0.637f, 1f, shown.GetPixel(1, 0));
        }
    }
}
