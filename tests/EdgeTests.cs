/*
 * Checks the edge filters by running each one on a small test image and reading single pixels of
 * the result. Sobel results are compared against values computed from the source pixels. The other
 * filters are checked against fixed black or white levels at columns beside the edge of
 * BlurTests.Edge and at columns away from it.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace Velnefen.Tests
{
    public class EdgeTests
    {
        /// <summary>
        /// Reads only the red channel, which for the gray results here stands for the level. The
        /// default row 6 keeps every edge check on one row.
        /// </summary>
        static int Gray(Bitmap bitmap, int x, int y = 6) => bitmap.GetPixel(x, y).R;

        [Fact]
        public void SobelXWeighsTheLeftToRightChangeFourTimes()
        {
            Bitmap src = Images.Gradient();

            Bitmap dst = new SobelX().Apply(src);

            // The Sobel kernel weights three rows 1, 2, 1. Where red changes only along x, every
            // row gives the same two-column difference, so the result is four times it: a
            // difference of 20 expects red 80.
            int red = src.GetPixel(6, 5).R - src.GetPixel(4, 5).R;
            // The mask drops alpha so the expected colour compares as a 24-bit RGB value.
            Assert.Equal(Color.FromArgb(4 * red, 0, 0).ToArgb() & 0xFFFFFF, Images.Rgb(dst, 5, 5));
        }

        [Fact]
        public void SobelYWeighsTheTopToBottomChangeFourTimes()
        {
            Bitmap src = Images.Gradient();

            Bitmap dst = new SobelY().Apply(src);

            int green = src.GetPixel(5, 6).G - src.GetPixel(5, 4).G;
            Assert.Equal(Color.FromArgb(0, 4 * green, 0).ToArgb() & 0xFFFFFF, Images.Rgb(dst, 5, 5));
        }

        [Fact]
        public void SobelDrawsBothGradientsDarkOnWhite()
        {
            // Red changes only across, green only down, blue not at all.
            Bitmap src = Images.Gradient();
            Bitmap dx = new SobelX().Apply(src);
            Bitmap dy = new SobelY().Apply(src);

            Bitmap dst = new Sobel().Apply(src);

            // The combined Sobel is expected to be the inverse of each single-direction result, so
            // a change that lights SobelX darkens this image by the same amount.
            Assert.Equal(255 - dx.GetPixel(5, 5).R, dst.GetPixel(5, 5).R);
            Assert.Equal(255 - dy.GetPixel(5, 5).G, dst.GetPixel(5, 5).G);
            Assert.Equal(255, dst.GetPixel(5, 5).B);
        }

        [Fact]
        public void SobelTakesAn8bppGrayImageAndA32bppImage()
        {
            // The first source is 8bpp indexed (grayscale output) and the second is the 32bpp copy
            // that new Bitmap(Image) makes, so the same expected levels cover both formats.
            foreach (Bitmap src in new[] { new GrayscaleRMY().Apply(BlurTests.Edge()), new Bitmap(BlurTests.Edge()) })
            {
                Bitmap dst = new Sobel().Apply(src);

                Assert.Equal(0, Gray(dst, 7));
                Assert.Equal(0, Gray(dst, 8));
                Assert.Equal(255, Gray(dst, 3));
                Assert.Equal(255, Gray(dst, 12));
            }
        }

        [Fact]
        public void LaplaceBlackensFlatAreasAndLightsTheBrightSideOfAnEdge()
        {
            Bitmap dst = new Laplace().Apply(BlurTests.Edge());

            Assert.Equal(0, Gray(dst, 12));
            Assert.Equal(255, Gray(dst, 8));
            // Column 7 is the dark side of the edge; its negative response is expected to clamp to
            // 0.
            Assert.Equal(0, Gray(dst, 7));
        }

        [Fact]
        public void GlowingEdgesLightsEdgesOnBlack()
        {
            Bitmap dst = new GlowingEdges().Apply(BlurTests.Edge());

            Assert.Equal(255, Gray(dst, 7));
            Assert.Equal(255, Gray(dst, 8));
            Assert.Equal(0, Gray(dst, 3));
            Assert.Equal(0, Gray(dst, 12));
        }

        [Fact]
        public void OutlineDrawsANewImageDarkBesideAnEdgeAndWhiteElsewhere()
        {
            Bitmap src = BlurTests.Edge();

            Bitmap dst = new Outline(2, 40).Apply(src);

            Assert.NotSame(src, dst);
            Assert.Equal(PixelFormat.Format24bppRgb, dst.PixelFormat);
            // Column 8 is beside the edge and expected near black, while column 7 and the flat
            // column 3 stay white.
            Assert.Equal(1, Gray(dst, 8));
            Assert.Equal(255, Gray(dst, 7));
            Assert.Equal(255, Gray(dst, 3));
            // The source still reads 255 at column 8, so Outline wrote into a new bitmap rather
            // than into src.
            Assert.Equal(255, Gray(src, 8));
        }

        [Fact]
        public void OutlineCountsOnlyNeighboursInsideTheImage()
        {
            // A flat neighbourhood is white wherever the disc is cut by the border.
            Bitmap dst = new Outline(5, 40).Apply(Images.Solid(Color.FromArgb(90, 90, 90), 16, 12));

            Assert.Equal(0xFFFFFF, Images.Rgb(dst, 0, 0));
            Assert.Equal(0xFFFFFF, Images.Rgb(dst, 15, 11));
            Assert.Equal(0xFFFFFF, Images.Rgb(dst, 8, 6));
        }
    }
}
