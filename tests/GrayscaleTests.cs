/*
 * Checks the three grayscale conversions by converting pure red, pure green and pure blue, each at
 * 255. The resulting gray levels show each formula's channel weight, truncated to an integer. The
 * tests also check the output format and size, that FilterGray keeps 24bpp, that non-24bpp input
 * is refused, and that an empty Correlation copies an 8bpp image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace Velnefen.Tests
{
    public class GrayscaleTests
    {
        /// <summary>A 3x1 24bpp image: pure red, pure green, pure blue.</summary>
        static Bitmap RedGreenBlue()
        {
            Bitmap bitmap = new Bitmap(3, 1, PixelFormat.Format24bppRgb);
            bitmap.SetPixel(0, 0, Color.FromArgb(255, 0, 0));
            bitmap.SetPixel(1, 0, Color.FromArgb(0, 255, 0));
            bitmap.SetPixel(2, 0, Color.FromArgb(0, 0, 255));
            return bitmap;
        }

        /// <summary>
        /// Each expected level is multiplied by 0x010101, which repeats it in R, G and B (54
        /// becomes 0x363636). This is compared with the 24-bit value of each output pixel.
        /// </summary>
        static void AssertGrayLevels(Bitmap result, PixelFormat format, int red, int green, int blue)
        {
            Assert.Equal(format, result.PixelFormat);
            Assert.Equal(new Size(3, 1), result.Size);
            Assert.Equal(new[] { red * 0x010101, green * 0x010101, blue * 0x010101 },
                         new[] { Images.Rgb(result, 0, 0), Images.Rgb(result, 1, 0), Images.Rgb(result, 2, 0) });
        }

        [Fact]
        public void GrayscaleBT709WeighsRedGreenBlueAsPoint2125Point7154Point0721()
        {
            // The levels are each weight times 255 with the fraction dropped: 0.2125 gives 54.19
            // and so 54, 0.7154 gives 182.4 and so 182, 0.0721 gives 18.38 and so 18.
            AssertGrayLevels(new GrayscaleBT709().Apply(RedGreenBlue()), PixelFormat.Format8bppIndexed, 54, 182, 18);
        }

        [Fact]
        public void GrayscaleRMYWeighsRedGreenBlueAsPoint5Point419Point081()
        {
            // Truncation shows here: 0.5 times 255 is 127.5, which gives 127 rather than 128.
            AssertGrayLevels(new GrayscaleRMY().Apply(RedGreenBlue()), PixelFormat.Format8bppIndexed, 127, 106, 20);
        }

        [Fact]
        public void GrayscaleYWeighsRedGreenBlueAsPoint299Point587Point114()
        {
            AssertGrayLevels(new GrayscaleY().Apply(RedGreenBlue()), PixelFormat.Format8bppIndexed, 76, 149, 29);
        }

        [Fact]
        public void FilterGrayKeeps24bppRgbWithBT709LevelsInAllThreeChannels()
        {
            AssertGrayLevels(Filter.FilterGray(RedGreenBlue()), PixelFormat.Format24bppRgb, 54, 182, 18);
        }

        [Fact]
        public void GrayscaleRejectsAnImageThatIsNot24bppRgb()
        {
            Bitmap argb = new Bitmap(4, 4, PixelFormat.Format32bppArgb);

            // A 32bpp ARGB image must raise ArgumentException rather than be converted.
            Assert.Throws<ArgumentException>(() => new GrayscaleY().Apply(argb));
        }

        [Fact]
        public void CorrelationWithNothingSelectedCopiesAn8bppGrayImageWithItsPalette()
        {
            Bitmap gray8 = new GrayscaleY().Apply(RedGreenBlue());

            Bitmap copy = new Correlation(false, false, false, false).Apply(gray8);

            Assert.NotSame(gray8, copy);
            // The copy keeps the 8bpp format and the same gray levels, so the palette came through
            // with it.
            AssertGrayLevels(copy, PixelFormat.Format8bppIndexed, 76, 149, 29);
        }
    }
}
