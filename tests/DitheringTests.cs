/*
 * Checks the dithering filters by turning their output into rows of '#' for white and '.' for
 * anything else. These rows are compared with fixed patterns for flat gray 84 or 100. Further
 * tests check that mid-gray comes out about half white and that a brush blends the 24bpp result
 * with the source. Others check that 8bpp input is read but left unchanged, that Dithering picks a
 * ditherer by method number and recolours it, and that Threshold keeps a closed level range.
 */
using System;
using System.Drawing;
using Xunit;

namespace Velnefen.Tests
{
    public class DitheringTests
    {
        /// <summary>
        /// Gray 84 is about a third of 255, and the Floyd-Steinberg pattern below whitens 19 of its
        /// 60 pixels.
        /// </summary>
        static readonly Color Gray84 = Color.FromArgb(84, 84, 84);
        static readonly Color Gray100 = Color.FromArgb(100, 100, 100);

        static readonly string[] FloydSteinberg84 =
        {
            "..#...#...",
            "#..#.#..#.",
            ".#....#..#",
            "..#.#..#..",
            ".#...#..#.",
            "..#.#.#..#",
        };

        /// <summary>One string per row, '#' for a white pixel and '.' for any other.</summary>
        static string[] Pattern(Bitmap bitmap)
        {
            string[] rows = new string[bitmap.Height];
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    rows[y] += Images.Rgb(bitmap, x, y) == 0xFFFFFF ? '#' : '.';
            return rows;
        }

        [Fact]
        public void FloydSteinbergSpreadsSevenRightAndThreeFiveOneBelowInSixteenths()
        {
            // On a flat 10 x 6 image, the pattern depends only on the diffusion weights, so any
            // change to them shows up here.
            Bitmap result = new FloydSteinbergDithering().Apply(Images.Solid(Gray84, 10, 6));

            Assert.Equal(FloydSteinberg84, Pattern(result));
        }

        [Fact]
        public void BurkesSpreadsEightFourRightAndTwoFourEightFourTwoBelowInThirtySeconds()
        {
            Bitmap result = new BurkesDithering().Apply(Images.Solid(Gray84, 10, 6));

            Assert.Equal(new[]
            {
                "....#....#",
                ".##..#.#..",
                "....#...#.",
                ".##..#.#..",
                "....#...#.",
                ".##..#.#..",
            }, Pattern(result));
        }

        [Fact]
        public void StuckiSpreadsOverTwoRowsBelowInFortySeconds()
        {
            Bitmap result = new StuckiDithering().Apply(Images.Solid(Gray84, 10, 6));

            Assert.Equal(new[]
            {
                "..........",
                ".#.#.#.#.#",
                "..#.#.#...",
                ".#.....#..",
                "..#.#..#.#",
                ".#..#...#.",
            }, Pattern(result));
        }

        [Fact]
        public void SierraSpreadsFiveThreeRightAndOverTwoRowsBelowInThirtySeconds()
        {
            Bitmap result = new SierraDithering().Apply(Images.Solid(Gray84, 10, 6));

            Assert.Equal(new[]
            {
                "..........",
                ".##.##.#.#",
                ".......#..",
                ".#.#..#...",
                "..#.#..#.#",
                ".#..#..#..",
            }, Pattern(result));
        }

        [Fact]
        public void StevensonArceSpreadsOverThreeRowsBelowInTwoHundredths()
        {
            Bitmap result = new StevensonArceDithering().Apply(Images.Solid(Gray84, 10, 6));

            Assert.Equal(new[]
            {
                "..........",
                "..##..##..",
                "..#....#..",
                "..#..#...#",
                "...#..##..",
                ".#..##....",
            }, Pattern(result));
        }

        [Fact]
        public void ErrorDiffusionKeepsAMidGrayAreaAboutHalfWhite()
        {
            // 16 x 12 gives 192 pixels; level 128 should whiten about 96 of them, with eight
            // either way allowed.
            Bitmap result = new FloydSteinbergDithering().Apply(Images.Solid(Color.FromArgb(128, 128, 128), 16, 12));

            int white = 0;
            foreach (string row in Pattern(result))
                foreach (char c in row)
                    if (c == '#')
                        white++;
            Assert.InRange(white, 16 * 12 / 2 - 8, 16 * 12 / 2 + 8);
        }

        [Fact]
        public void ErrorDiffusionHandsOnA24bppResultThatABrushBlendsWithTheSource()
        {
            FloydSteinbergDithering filter = new FloydSteinbergDithering();
            filter.SetBrushIndex(1);

            Bitmap result = filter.Apply(Images.Solid(Gray84, 10, 6));

            // The mid-gray mask halves each dithered pixel (0 at x 0, 255 at x 2) with the source 84.
            Assert.Equal(System.Drawing.Imaging.PixelFormat.Format24bppRgb, result.PixelFormat);
            // Pixel 0 dithers to black, giving (0 + 84) / 2 = 42. Pixel 2 dithers to white, giving
            // (255 + 84) / 2 = 169.5.
            Assert.InRange(result.GetPixel(0, 0).R, 40, 43);
            Assert.InRange(result.GetPixel(2, 0).R, 168, 171);
        }

        [Fact]
        public void ErrorDiffusionDithersAn8bppImageFromItsOwnLevelsAndLeavesItUnaltered()
        {
            // GrayscaleRMY turns gray 84 into an 8bpp image whose pixels still read 0x545454,
            // which is 84.
            Bitmap gray8 = new GrayscaleRMY().Apply(Images.Solid(Gray84, 10, 6));

            Bitmap result = new FloydSteinbergDithering().Apply(gray8);

            // Getting the same pattern as from the RGB image shows the 8bpp levels are read. The
            // loop checks that gray8 itself was not dithered in place.
            Assert.Equal(FloydSteinberg84, Pattern(result));
            for (int y = 0; y < gray8.Height; y++)
                for (int x = 0; x < gray8.Width; x++)
                    Assert.Equal(0x545454, Images.Rgb(gray8, x, y));
        }

        [Fact]
        public void OrderedDitheringTilesItsThresholdMatrixAndTurnsWhiteOnlyAboveTheThreshold()
        {
            // Against the tiled threshold matrix, gray 100 turns a pixel white only where it is
            // above that cell's threshold. Each row repeats every four columns.
            Bitmap result = new OrderedDithering().Apply(Images.Solid(Gray100, 8, 4));

            Assert.Equal(new[]
            {
                "#.#.#.#.",
                ".#...#..",
                "#.#.#.#.",
                "...#...#",
            }, Pattern(result));
        }

        [Fact]
        public void BayerDitheringUsesTheBayerMatrix()
        {
            // The Bayer matrix gives its own 4 x 4 pattern for the same gray 100.
            Bitmap result = new BayerDithering().Apply(Images.Solid(Gray100, 4, 4));

            Assert.Equal(new[]
            {
                "#.#.",
                ".#..",
                "#.#.",
                ".#.#",
            }, Pattern(result));
        }

        [Theory]
        [InlineData(-1, typeof(OrderedDithering))]
        [InlineData(0, typeof(FloydSteinbergDithering))]
        [InlineData(1, typeof(BurkesDithering))]
        [InlineData(2, typeof(StuckiDithering))]
        public void DitheringMethodPicksItsDitherer(int method, Type ditherer)
        {
            Bitmap src = Images.Solid(Gray84, 10, 6);
            Filter direct = (Filter)Activator.CreateInstance(ditherer);

            // -1 selects ordered dithering, and 0, 1 and 2 select the Floyd-Steinberg, Burkes and
            // Stucki diffusers. Only the patterns are compared.
            Bitmap result = new Dithering(method).Apply(src);

            Assert.Equal(Pattern(direct.Apply(src)), Pattern(result));
        }

        [Fact]
        public void DitheringPaintsBlackWithColor1AndWhiteWithColor2()
        {
            Bitmap src = Images.Solid(Gray84, 10, 6);
            Bitmap plain = new BurkesDithering().Apply(src);

            // Method 1 is Burkes. Every white pixel of its plain result must become blue (Color2),
            // and every other pixel red (Color1).
            Bitmap result = new Dithering(1, Color.Red, Color.Blue).Apply(src);

            for (int y = 0; y < src.Height; y++)
                for (int x = 0; x < src.Width; x++)
                    Assert.Equal(Images.Rgb(plain, x, y) == 0xFFFFFF ? 0x0000FF : 0xFF0000, Images.Rgb(result, x, y));
        }

        [Fact]
        public void ThresholdTurnsLevelsWithinMinAndMaxWhiteAndTheRestBlack()
        {
            Bitmap src = Images.Gradient();

            Bitmap result = new Threshold(100, 200).Apply(src);

            for (int y = 0; y < src.Height; y++)
                for (int x = 0; x < src.Width; x++)
                {
                    Color c = src.GetPixel(x, y);
                    // Both ends of 100..200 count as inside, so levels 100 and 200 turn white.
                    int level = GrayscaleBT709.GetGrayscaleBT709(c.R, c.G, c.B);
                    Assert.Equal(level >= 100 && level <= 200 ? 0xFFFFFF : 0, Images.Rgb(result, x, y));
                }
        }
    }
}
