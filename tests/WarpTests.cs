/*
 * Checks three warp filters on gradient images. TileReflection must move pixels while keeping the
 * size, the 24bpp format and the constant blue level. Swirl must keep the centre pixel and move an
 * off-centre one. Kaleidoscope must leave no black pixel at either an odd or an even image size.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace Velnefen.Tests
{
    public class WarpTests
    {
        [Fact]
        public void TileReflectionMovesPixelsAndAveragesSourceSamples()
        {
            Bitmap src = Images.Gradient();

            // Default settings are used, so the test covers the filter as first shown.
            Bitmap dst = new TileReflection().Apply(src);

            Assert.Equal(src.Size, dst.Size);
            Assert.Equal(PixelFormat.Format24bppRgb, dst.PixelFormat);
            Assert.False(Images.Same(src, dst));
            // Every source pixel has blue 96, so every average of source samples keeps it.
            for (int y = 0; y < dst.Height; y++)
                for (int x = 0; x < dst.Width; x++)
                    Assert.Equal(96, dst.GetPixel(x, y).B);
        }

        [Fact]
        public void SwirlKeepsTheCentreAndTurnsPixelsAroundIt()
        {
            Bitmap src = Images.Gradient();

            Bitmap dst = new Swirl(50).Apply(src);

            // (8,6) is taken as the centre, and it must read the same before and after.
            Assert.Equal(Images.Rgb(src, 8, 6), Images.Rgb(dst, 8, 6));
            Assert.NotEqual(Images.Rgb(src, 3, 3), Images.Rgb(dst, 3, 3));
        }

        [Fact]
        public void KaleidoscopeLeavesNoBlackPixelWhereTheMappingHasNoSource()
        {
            // Every source pixel has blue 96, so no sample of it is black; odd and even sizes.
            foreach (Size size in new[] { new Size(127, 95), new Size(128, 96) })
            {
                // A pixel with no mapped source would keep blue 0, so checking blue on every pixel
                // finds gaps at either size.
                Bitmap dst = new Kaleidoscope(100).Apply(Images.Gradient(size.Width, size.Height));
                for (int y = 0; y < dst.Height; y++)
                    for (int x = 0; x < dst.Width; x++)
                        Assert.NotEqual(0, dst.GetPixel(x, y).B);
            }
        }
    }
}
