/*
 * Checks Resize for each interpolation method. Each must give exactly the requested size in 24bpp
 * and keep a flat colour up to the corners. On a 5x upscale of a dark-to-light step, nearest
 * neighbour gives a hard step, bilinear gives an even ramp and bicubic overshoots on both sides.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace Velnefen.Tests
{
    public class ResizeTests
    {
        /// <summary>
        /// Builds a 4x3 image whose columns 0 and 1 are dark and columns 2 and 3 are light, then
        /// scales it 5 times to 20x15.
        /// </summary>
        static Bitmap Up(InterpolationMethod method, int dark, int light)
            => new Resize(20, 15, method).Apply(BlurTests.Columns(x => x < 2 ? dark : light, 4, 3));

        static int Gray(Bitmap bitmap, int x) => bitmap.GetPixel(x, 7).R;

        [Theory]
        [InlineData(InterpolationMethod.NearestNeighbor)]
        [InlineData(InterpolationMethod.Bilinear)]
        [InlineData(InterpolationMethod.Bicubic)]
        public void EveryMethodGivesExactlyTheSizeAskedAndKeepsAFlatImageToTheEdges(InterpolationMethod method)
        {
            // 200, 150, 100 is 0xC89664, the value checked at both corners.
            Bitmap src = Images.Solid(Color.FromArgb(200, 150, 100), 16, 12);

            // One size shrinks the source and the other grows it, with odd sizes in both.
            foreach (Size size in new[] { new Size(7, 5), new Size(33, 25) })
            {
                Bitmap dst = new Resize(size.Width, size.Height, method).Apply(src);

                Assert.Equal(size, dst.Size);
                Assert.Equal(PixelFormat.Format24bppRgb, dst.PixelFormat);
                Assert.Equal(0xC89664, Images.Rgb(dst, 0, 0));
                Assert.Equal(0xC89664, Images.Rgb(dst, size.Width - 1, size.Height - 1));
            }
        }

        [Fact]
        public void NearestNeighborOnlyRepeatsSourcePixels()
        {
            Bitmap dst = Up(InterpolationMethod.NearestNeighbor, 0, 255);

            // At scale 5, output columns 0 to 9 come from source columns 0 and 1.
            for (int x = 0; x < 20; x++)
                Assert.Equal(x < 10 ? 0 : 255, Gray(dst, x));
        }

        [Fact]
        public void BilinearRampsEvenlyAcrossAnEdge()
        {
            Bitmap dst = Up(InterpolationMethod.Bilinear, 0, 255);

            // The step from 0 to 255 spreads over five output pixels in steps of 51, which is 255
            // divided by 5.
            Assert.Equal(new[] { 0, 51, 102, 153, 204, 255 }, new[] { Gray(dst, 7), Gray(dst, 8), Gray(dst, 9), Gray(dst, 10), Gray(dst, 11), Gray(dst, 12) });
        }

        [Fact]
        public void BicubicOvershootsBesideAnEdge()
        {
            // Levels 64 and 192 leave room below and above, so an overshoot shows instead of being
            // clamped at 0 or 255.
            Bitmap dst = Up(InterpolationMethod.Bicubic, 64, 192);

            Assert.True(Gray(dst, 6) < 64);
            Assert.True(Gray(dst, 13) > 192);
        }
    }
}
