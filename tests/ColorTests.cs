/*
 * Checks the colour filters by applying each one to a solid or gradient image and comparing a
 * pixel with a value worked out by hand. It also tests the RGB/HSL converter directly. Colours are
 * compared as 24-bit integers, so expected values are masked with 0xFFFFFF to drop alpha.
 */
using System.Drawing;
using Xunit;

namespace Velnefen.Tests
{
    public class ColorTests
    {
        [Fact]
        public void BrightnessContrastShiftsThenStretchesRoundingHalvesUp()
        {
            // 1, 2, 3 plus 0.5 * 255 give 128.5, 129.5, 130.5; factor 2 then doubles the distance from 128.
            BrightnessContrast filter = new BrightnessContrast { AdjustValue = 0.5, Factor = 2 };

            Bitmap dst = filter.Apply(Images.Solid(Color.FromArgb(1, 2, 3)));

            // Each sum is first rounded up to 129, 130 and 131. The factor then doubles each
            // distance from 128, giving 130, 132 and 134.
            Assert.Equal(Color.FromArgb(130, 132, 134).ToArgb() & 0xFFFFFF, Images.Rgb(dst, 4, 4));
        }

        [Fact]
        public void HueGivesEveryPixelTheChosenHue()
        {
            Bitmap dst = new Hue(120).Apply(Images.Solid(Color.Red));

            // Red given hue 120 keeps saturation 1 and luminance 0.5, which is pure green.
            Assert.Equal(0x00FF00, Images.Rgb(dst, 4, 4));
        }

        [Fact]
        public void HueOf360IsTheSameAsHueOf0()
        {
            Bitmap src = Images.Gradient();

            Assert.True(Images.Same(new Hue(0).Apply(src), new Hue(360).Apply(src)));
            // Blue given hue 360 must come out red, the colour of hue 0.
            Assert.Equal(0xFF0000, Images.Rgb(new Hue(360).Apply(Images.Solid(Color.Blue)), 4, 4));
        }

        [Fact]
        public void HueSaturationRotatesHueAcrossZero()
        {
            // Red at 0 degrees turned back by 120 wraps to 240, pure blue.
            Bitmap dst = new HueSaturation { Hue = -120 }.Apply(Images.Solid(Color.Red));

            Assert.Equal(0x0000FF, Images.Rgb(dst, 4, 4));
        }

        [Fact]
        public void HueSaturationLowersSaturation()
        {
            // -0.5 maps saturation 0.5..1 onto 0..0.5, so red (saturation 1) ends at 0.5.
            Bitmap dst = new HueSaturation { AdjustValue = -0.5 }.Apply(Images.Solid(Color.Red));

            // Saturation 0.5 at luminance 0.5 gives 0.75 * 255 = 191.25 and 0.25 * 255 = 63.75,
            // rounded to 191 and 64.
            Assert.Equal(Color.FromArgb(191, 64, 64).ToArgb() & 0xFFFFFF, Images.Rgb(dst, 4, 4));
        }

        [Fact]
        public void HSLLinearWithZeroWidthInRangeSendsAllToOneEnd()
        {
            Bitmap src = Images.Solid(Color.FromArgb(200, 100, 50));

            // (200, 100, 50) has luminance 250 / 510, about 0.49. toGray sends every saturation
            // below 1 to Out.Min 0, giving gray 125. toFull sends any saturation above 0 to
            // Out.Max 1, so the channels become 2 * 0.49 * 255 = 250 and 0, and the hue is kept.
            HSLLinear toGray = new HSLLinear { InSaturation = new RangeD(1, 1), OutSaturation = new RangeD(0, 0) };
            HSLLinear toFull = new HSLLinear { InSaturation = new RangeD(0, 0), OutSaturation = new RangeD(1, 1) };

            Assert.Equal(Color.FromArgb(125, 125, 125).ToArgb() & 0xFFFFFF, Images.Rgb(toGray.Apply(src), 4, 4));
            Assert.Equal(Color.FromArgb(250, 83, 0).ToArgb() & 0xFFFFFF, Images.Rgb(toFull.Apply(src), 4, 4));
        }

        [Fact]
        public void ConverterGivesHueOfPureColourAndRoundTripsClosely()
        {
            HSL hsl = new HSL();
            // Pure green has maximum 1 and minimum 0, which gives saturation 1 and luminance 0.5.
            ColorConverter.RGB2HSL(new RGB(0, 255, 0), hsl);
            Assert.Equal(120, hsl.Hue);
            Assert.Equal(1f, hsl.Saturation);
            Assert.Equal(0.5f, hsl.Luminance);

            // Orange lies at 29.9 degrees; the whole-degree hue must round to 30, not drop to 29.
            RGB rgb = new RGB();
            ColorConverter.RGB2HSL(new RGB(255, 127, 0), hsl);
            ColorConverter.HSL2RGB(hsl, rgb);
            Assert.Equal(30, hsl.Hue);
            Assert.Equal(255, rgb.Red);
            Assert.InRange(rgb.Green, 126, 128);
            Assert.Equal(0, rgb.Blue);
        }

        [Fact]
        public void SepiaTintsGray()
        {
            Bitmap dst = new Sepia().Apply(Images.Solid(Color.FromArgb(200, 200, 200)));

            Assert.Equal(Color.FromArgb(249, 186, 144).ToArgb() & 0xFFFFFF, Images.Rgb(dst, 4, 4));
        }

        [Fact]
        public void RedGreenBlueMovesEachChannelByItsPercent()
        {
            // Red +50% of the way to 255, green -50% of its value, blue untouched.
            Bitmap dst = new Redgreenblue(50, -50, 0).Apply(Images.Solid(Color.FromArgb(200, 100, 50)));

            // Red is 200 + 0.5 * 55 = 227.5, kept as 227; green is 100 - 50 = 50.
            Assert.Equal(Color.FromArgb(227, 50, 50).ToArgb() & 0xFFFFFF, Images.Rgb(dst, 4, 4));
        }

        [Fact]
        public void RotateChannelsMovesBlueToRedRedToGreenGreenToBlue()
        {
            Bitmap dst = new RotateChannels(2).Apply(Images.Solid(Color.FromArgb(200, 100, 50)));

            Assert.Equal(Color.FromArgb(50, 200, 100).ToArgb() & 0xFFFFFF, Images.Rgb(dst, 4, 4));
        }

        [Fact]
        public void UniformNoiseShiftsAllChannelsAlikeWithinAmount()
        {
            // Every pixel must keep equal channels and stay within 20 below and 19 above 128. At
            // least one pixel must change.
            Bitmap dst = new Noise(40, true).Apply(Images.Solid(Color.FromArgb(128, 128, 128), 16, 12));

            bool changed = false;
            for (int y = 0; y < dst.Height; y++)
                for (int x = 0; x < dst.Width; x++)
                {
                    Color c = dst.GetPixel(x, y);
                    Assert.Equal(c.R, c.G);
                    Assert.Equal(c.R, c.B);
                    Assert.InRange(c.R, 108, 147);
                    changed |= c.R != 128;
                }
            Assert.True(changed);
        }

        [Fact]
        public void ReplaceColorReplacesOnlyColoursWithinTolerance()
        {
            Bitmap src = Images.Solid(Color.FromArgb(205, 95, 50));
            // The body differs from (200, 100, 50) by 5 and the corner by 11, so tolerance 10
            // replaces the body only.
            src.SetPixel(0, 0, Color.FromArgb(211, 100, 50));

            Bitmap dst = new ReplaceColor(Color.FromArgb(200, 100, 50), Color.Blue, 10).Apply(src);

            Assert.Equal(0x0000FF, Images.Rgb(dst, 4, 4));
            Assert.Equal(Color.FromArgb(211, 100, 50).ToArgb() & 0xFFFFFF, Images.Rgb(dst, 0, 0));
        }

        [Fact]
        public void FilterReplaceColorReplacesTheExactColourOnly()
        {
            Bitmap src = Images.Solid(Color.FromArgb(200, 100, 50));
            // A difference of one in red is enough to keep the corner pixel.
            src.SetPixel(0, 0, Color.FromArgb(201, 100, 50));

            Bitmap dst = Filter.FilterReplaceColor(src, Color.FromArgb(200, 100, 50), Color.Blue);

            Assert.Equal(0x0000FF, Images.Rgb(dst, 4, 4));
            Assert.Equal(Color.FromArgb(201, 100, 50).ToArgb() & 0xFFFFFF, Images.Rgb(dst, 0, 0));
        }
    }
}
