/*
 * Checks the blur filters mostly on small images whose gray level depends on the column only, so
 * one row shows what a kernel did. Most tests trace an exact value through a known window. Others
 * check that flat input stays flat and that symmetric input stays symmetric when the kernel is
 * wider than the image. The rest check that 8bpp input matches its RGB copy and that UnsharpMask
 * keeps no stale blur.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace Velnefen.Tests
{
    public class BlurTests
    {
        /// <summary>A 24bpp gray image whose level depends on the column only.</summary>
        internal static Bitmap Columns(Func<int, int> level, int width = 16, int height = 12)
        {
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bitmap.SetPixel(x, y, Color.FromArgb(level(x), level(x), level(x)));
            return bitmap;
        }

        /// <summary>Black on the left half, white on the right half.</summary>
        internal static Bitmap Edge() => Columns(x => x < 8 ? 0 : 255);

        /// <summary>
        /// Reads the red channel of row 6, the middle of the default 12 rows; in these gray images
        /// R equals G and B.
        /// </summary>
        static int Gray(Bitmap bitmap, int x, int y = 6) => bitmap.GetPixel(x, y).R;

        static void AssertMirrored(Bitmap bitmap)
        {
            // Compares each column of row 6 with its mirror, e.g. 0 with 15 on 16 columns.
            for (int x = 0; x < bitmap.Width / 2; x++)
                Assert.Equal(Images.Rgb(bitmap, x, 6), Images.Rgb(bitmap, bitmap.Width - 1 - x, 6));
        }

        [Fact]
        public void MeanAveragesThreeColumnsAcrossAnEdge()
        {
            Bitmap dst = new Mean(3).Apply(Edge());

            // Edge is black in columns 0..7. Column 7 averages columns 6..8, one of them white:
            // 255 / 3 = 85. Column 8 has two white, giving 170. Column 3 sees only black.
            Assert.Equal(85, Gray(dst, 7));
            Assert.Equal(170, Gray(dst, 8));
            Assert.Equal(0, Gray(dst, 3));
        }

        [Fact]
        public void ListingThePresetNamesKeepsTheChosenSettings()
        {
            Mean mean = new Mean(3);
            ThresholdBlur thresholdBlur = new ThresholdBlur(20, 20);
            UnsharpMask unsharpMask = new UnsharpMask();

            // Listing the names of presets 0..19 must not apply them. Afterwards Mean still
            // averages three columns, ThresholdBlur keeps radius 20 and UnsharpMask keeps its
            // amount of 20.
            for (int i = 0; i < 20; i++)
                Assert.Equal("Radius = " + (3 + 2 * i), mean.GetParamName(i));
            thresholdBlur.GetParamName(19);
            unsharpMask.GetParamName(19);

            Assert.Equal(85, Gray(mean.Apply(Edge()), 7));
            Assert.Equal(20, thresholdBlur.Radius);
            Assert.Equal(20, unsharpMask.Amount);
        }

        [Fact]
        public void ThresholdBlurSmoothsSmallStepsAndKeepsStrongEdges()
        {
            Bitmap src = Columns(x => x < 6 ? 100 : x < 11 ? 110 : 255);

            // The 10-level step at column 6 is blended, so columns 5 and 6 end strictly between
            // 100 and 110. The 145-level step at column 11 stays sharp.
            Bitmap dst = new ThresholdBlur(20, 20).Apply(src);

            Assert.InRange(Gray(dst, 5), 101, 109);
            Assert.InRange(Gray(dst, 6), 101, 109);
            Assert.Equal(255, Gray(dst, 11));
        }

        [Fact]
        public void ThresholdBlurTreatsLeftAndRightBorderAlike()
        {
            // Columns 5 and 10 mirror each other on 16 columns, so any left-right difference in
            // the result comes from border handling.
            Bitmap src = Columns(x => x == 5 || x == 10 ? 90 : 0);

            AssertMirrored(new ThresholdBlur(20, 100).Apply(src));
        }

        [Fact]
        public void ThresholdBlurWiderThanTheImageStaysCentred()
        {
            // Radius 200 is capped to half of 64 columns; a hill symmetric about the middle.
            Bitmap src = Columns(x => 200 - 6 * Math.Abs(2 * x - 63) / 2, 64);

            Bitmap dst = new ThresholdBlur(200, 100).Apply(src);

            // In this hill, x and 63 - x have the same level, so columns 7 and 56, and columns 30
            // and 33, must match.
            Assert.Equal(Gray(dst, 7), Gray(dst, 56));
            Assert.Equal(Gray(dst, 30), Gray(dst, 33));
        }

        [Fact]
        public void BlursOfAn8bppGrayImageMatchThoseOfItsRgbCopy()
        {
            // GrayscaleRMY yields the 8bpp indexed input. Each blur must keep that format and give
            // the same image as blurring the copy made by new Bitmap(gray8).
            Bitmap gray8 = new GrayscaleRMY().Apply(Columns(x => x < 6 ? 100 : x < 11 ? 110 : 255));

            foreach (Filter blur in new Filter[] { new ThresholdBlur(20, 20), new Mean(3) })
            {
                Bitmap dst = blur.Apply(gray8);

                Assert.Equal(PixelFormat.Format8bppIndexed, dst.PixelFormat);
                Assert.True(Images.Same(blur.Apply(new Bitmap(gray8)), dst));
            }
        }

        [Fact]
        public void CorrelationOnAGrayscaleCopyBrushesTheResultOverTheColouredOriginal()
        {
            // The kernel's single central 1 copies each pixel, so any change to the red comes from
            // the gray pass and the brush.
            Correlation filter = new Correlation(new int[,] { { 0, 0, 0 }, { 0, 1, 0 }, { 0, 0, 0 } }, true, true, true, true);
            filter.SetBrushIndex(1);

            Bitmap dst = filter.Apply(Images.Solid(Color.Red));

            // The mid-gray mask mixes the gray 54 of red half and half with the red source.
            Assert.InRange(dst.GetPixel(4, 4).R, 153, 156);
            // Red is (54 + 255) / 2 = 154.5 and green is (54 + 0) / 2 = 27, each checked with room
            // for rounding.
            Assert.InRange(dst.GetPixel(4, 4).G, 26, 28);
        }

        [Fact]
        public void KernelsWiderThanTheImageKeepAFlatImageFlat()
        {
            // 0x646464 is 100 in every channel. A 41-column mean on 25 columns, and a Gaussian on
            // 3 columns, must not change a flat image.
            Assert.Equal(0x646464, Images.Rgb(new Mean(41).Apply(Images.Solid(Color.FromArgb(100, 100, 100), 25, 25)), 12, 12));
            Bitmap dst = new GaussianBlur().Apply(Images.Solid(Color.FromArgb(200, 200, 200), 3, 9));
            Assert.Equal(0xC8C8C8, Images.Rgb(dst, 1, 4));
        }

        [Fact]
        public void UnsharpMaskDeepensBothSidesOfAnEdge()
        {
            // Unsharp masking must push the dark side of the 64/192 edge below 64 and the light
            // side above 192.
            Bitmap dst = new UnsharpMask().Apply(Columns(x => x < 8 ? 64 : 192));

            Assert.True(Gray(dst, 7) < 64);
            Assert.True(Gray(dst, 8) > 192);
        }

        [Fact]
        public void UnsharpMaskBlursANewImageOrRadiusAfreshAfterTheAmountIsSet()
        {
            Bitmap edge = Columns(x => x < 8 ? 64 : 192);
            UnsharpMask filter = new UnsharpMask();
            filter.Apply(edge);
            filter.Amount = 20;

            // Amount is set after one image was filtered, yet it must not reuse that image's blur,
            // so flat 100 stays 100. After Radius changes, the result must equal that of a new
            // filter with radius 4.
            Assert.Equal(0x646464, Images.Rgb(filter.Apply(Images.Solid(Color.FromArgb(100, 100, 100))), 4, 4));
            filter.Radius = 4;
            filter.Amount = 20;
            Assert.True(Images.Same(new UnsharpMask { Radius = 4 }.Apply(edge), filter.Apply(edge)));
        }

        [Fact]
        public void GlowAddsAFifthOfTheBlurToAFifthMoreOfTheImage()
        {
            Bitmap dst = new UnsharpMask(true).Apply(Images.Solid(Color.FromArgb(100, 100, 100)));

            // 0x8C is 140: 100 * 1.2 from the image plus 100 * 0.2 from its blur, which equals the
            // image on flat input.
            Assert.Equal(0x8C8C8C, Images.Rgb(dst, 4, 4));
        }

        [Fact]
        public void NeonGlowPaintsDarkAreasInTheNeonColourAndLightOnesBlack()
        {
            UnsharpMask neon = new UnsharpMask(true, 0);
            neon.NeonColor = Color.FromArgb(100, 50, 200);

            // 0x8C46FF is the neon colour times 1.4: 140, 70, and 280 clipped to 255.
            Assert.Equal(0x8C46FF, Images.Rgb(neon.Apply(Images.Solid(Color.Black)), 4, 4));
            Assert.Equal(0, Images.Rgb(neon.Apply(Images.Solid(Color.White)), 4, 4));
        }

        [Fact]
        public void MotionBlurAtAngleZeroAveragesAlongTheRow()
        {
            Bitmap dst = new MotionBlur(0, 3).Apply(Edge());

            // Columns 4..10, three of them white.
            Assert.Equal(3 * 255 / 7, Gray(dst, 7));
            // Column 3 reads columns 0..6, all black.
            Assert.Equal(0, Gray(dst, 3));
        }

        [Fact]
        public void SpinBlurMixesAlongCirclesAroundTheCentre()
        {
            Bitmap dst = new SpinBlur(20).Apply(Edge());

            // Above the centre the circle crosses the edge; left and right of it, it runs along it.
            Assert.InRange(Gray(dst, 8, 1), 1, 254);
            // Row 6 is the centre row; there, columns 3 and 12 keep their level.
            Assert.Equal(0, Gray(dst, 3));
            Assert.Equal(255, Gray(dst, 12));
        }

        [Fact]
        public void VariableBlurGrowsFromNothingOnTheLeftToRadiusOnTheRight()
        {
            Bitmap dst = new VariableBlur(10).Apply(Columns(x => x % 2 == 0 ? 0 : 255));

            // At the left, the window is too small to mix, so columns 0 and 1 keep their levels.
            Assert.Equal(0, Gray(dst, 0));
            Assert.Equal(255, Gray(dst, 1));
            // At column 8 the window reaches 5 each side: columns 3..13, six of them white.
            Assert.Equal(6 * 255 / 11, Gray(dst, 8));
        }

        [Fact]
        public void VariableBlurGrowsFromLeftToRightDownTheColumnsToo()
        {
            // Even rows black, odd rows white.
            Bitmap src = Columns(x => x % 2 == 0 ? 0 : 255, 12, 16);
            // Rotating the 12 x 16 image by 90 degrees gives 16 columns and 12 rows, with the
            // stripes running along the rows.
            src.RotateFlip(RotateFlipType.Rotate90FlipNone);

            Bitmap dst = new VariableBlur(10).Apply(src);

            Assert.Equal(0, Gray(dst, 0, 6));
            Assert.Equal(255, Gray(dst, 0, 7));
            // Column 8 again has a window of 5 each side, now rows 1..11, and six of them are odd
            // and white.
            Assert.Equal(6 * 255 / 11, Gray(dst, 8, 6));
            // A single row has nothing to blur down its columns.
            Assert.Equal(0x646464, Images.Rgb(new VariableBlur(10).Apply(Columns(x => 100, 16, 1)), 15, 0));
        }

        [Fact]
        public void FilterBlurSpreadsAnEdgeOverFourColumnsByOneFourSixFourOne()
        {
            // Column 6 reaches white column 8 with weight 1. Column 7 gets 4 + 1, column 8 gets 6
            // + 4 + 1 and column 9 gets 4 + 6 + 4 + 1, all in sixteenths of 255.
            Bitmap dst = Filter.FilterBlur(Edge());

            Assert.Equal(255 * 1 / 16, Gray(dst, 6));
            Assert.Equal(255 * 5 / 16, Gray(dst, 7));
            Assert.Equal(255 * 11 / 16, Gray(dst, 8));
            Assert.Equal(255 * 15 / 16, Gray(dst, 9));
        }

        [Fact]
        public void BlurKeepsAFlatImageFlatAndSoftensAnEdge()
        {
            Bitmap flat = Images.Solid(Color.FromArgb(30, 120, 210), 16, 12);

            // Even radius 60 leaves a flat colour exactly as it was. Radius 4 lifts column 7 above
            // black and lowers column 8 below white.
            Assert.True(Images.Same(flat, new Blur(60).Apply(flat)));
            Bitmap dst = new Blur(4).Apply(Edge());
            Assert.InRange(Gray(dst, 7), 1, 127);
            Assert.InRange(Gray(dst, 8), 128, 254);
        }

        [Fact]
        public void BlurWiderThanTheImageStaysCentred()
        {
            // Radius 200 gives 101 taps, far more than 16 columns.
            Bitmap dst = new Blur(200).Apply(Columns(x => x == 0 || x == 15 ? 255 : 0));

            // White only in columns 0 and 15, the source is symmetric, so the result must keep 16
            // columns and stay mirrored.
            Assert.Equal(16, dst.Width);
            AssertMirrored(dst);
        }
    }
}
