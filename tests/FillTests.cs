using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Xunit;

namespace Velnefen.Tests
{
    public class FillTests
    {
        // Gradient end pixels are a step into the blend, and libgdiplus stretches angled
        // gradients a little, so gradient pixels are compared per channel within a few levels.
        static void AssertNear(int expected, Bitmap bitmap, int x, int y, int tolerance = 8)
        {
            Color c = bitmap.GetPixel(x, y);
            Assert.InRange(c.R, (expected >> 16) - tolerance, (expected >> 16) + tolerance);
            Assert.InRange(c.G, ((expected >> 8) & 0xFF) - tolerance, ((expected >> 8) & 0xFF) + tolerance);
            Assert.InRange(c.B, (expected & 0xFF) - tolerance, (expected & 0xFF) + tolerance);
        }

        [Fact]
        public void SolidColorBlendsAtItsOpacityAndHatchesInBothColours()
        {
            // Opacity 50 is alpha 127: red gives (255*127 + 128*128)/255 = 191, green and blue
            // 128*128/255 = 64.
            Bitmap solid = new SolidColor(Color.Red, Color.Blue, HatchStyle.Cross, 50, true)
                .Apply(Images.Solid(Color.FromArgb(128, 128, 128)));

            Assert.Equal(0xBF4040, Images.Rgb(solid, 3, 3));

            Bitmap hatch = new SolidColor(Color.Red, Color.Blue, HatchStyle.Cross, 100, false)
                .Apply(Images.Solid(Color.FromArgb(128, 128, 128), 16, 16));

            int red = 0, blue = 0;
            for (int y = 0; y < 16; y++)
                for (int x = 0; x < 16; x++)
                {
                    int p = Images.Rgb(hatch, x, y);
                    Assert.Contains(p, new[] { 0xFF0000, 0x0000FF });
                    if (p == 0xFF0000) red++; else blue++;
                }
            Assert.True(red > 16 && blue > 16);
        }

        [Fact]
        public void SolidColorFromTextWithAnOpacityOutOfRangeKeepsItsColoursAtFullOpacity()
        {
            Bitmap a = new SolidColor("200,30,40|0,0,0|Cross|150|True").Apply(Images.Solid(Color.Gray));

            Assert.Equal(0xC81E28, Images.Rgb(a, 3, 3));
        }

        [Fact]
        public void LinearGradientRunsFromLeftSurroundToRightCenter()
        {
            Gradient gradient = new Gradient();
            gradient.LeftSurround = Color.Red;
            gradient.RightCenter = Color.Blue;

            Bitmap a = gradient.Apply(Images.Gradient(100, 10));

            AssertNear(0xFF0000, a, 0, 5);
            AssertNear(0x800080, a, 50, 5);
            AssertNear(0x0000FF, a, 99, 5);
        }

        [Fact]
        public void GradientThresholdModeShowsTheGradientOnTheBrightSideOnly()
        {
            Bitmap src = BlurTests.Columns(x => x < 60 ? 30 : 220, 120, 40);
            Gradient plain = new Gradient() { LeftSurround = Color.Red, RightCenter = Color.Blue };
            Gradient gradient = new Gradient(true) { LeftSurround = Color.Red, RightCenter = Color.Blue, Min = 110 };

            Bitmap a = gradient.Apply(src);

            Assert.Equal(0, Images.Rgb(a, 20, 20));
            Assert.Equal(Images.Rgb(plain.Apply(src), 100, 20), Images.Rgb(a, 100, 20));
        }

        [Fact]
        public void MCGradientPresetZeroRunsThroughItsThreeColoursTopToBottom()
        {
            // Preset 0 is linear at 90 degrees with three stops: yellow, 254,50,72 and 60,30,142.
            MCGradient gradient = new MCGradient();
            gradient.Open(0);

            Bitmap a = gradient.Apply(Images.Gradient(100, 100));

            AssertNear(0xFFFF00, a, 50, 0);
            AssertNear(0xFE3248, a, 50, 50);
            AssertNear(0x3C1E8E, a, 50, 99);
        }

        // A popart gradient read back from its text into a plain one gets the popart threshold
        // settings and inner gradient, so it can be copied.
        [Fact]
        public void MCGradientReadWithPopartCopiesWithItsInnerGradient()
        {
            MCGradient loaded = new MCGradient(new MCGradient(1).Save());

            MCGradient copy = new MCGradient(loaded);

            Assert.Equal(1, copy.Popart);
            Assert.Equal(110, copy.Min);
            Assert.Equal(Color.FromArgb(0, 128, 255).ToArgb() & 0xFFFFFF, copy.gradient.GetColor(0).ToArgb() & 0xFFFFFF);
        }

        [Fact]
        public void MCShapePresetSevenDrawsRingsInItsFourColours()
        {
            // Preset 7 is InsideCircles1 with 15 steps over 4 colours, no background. On 200x200
            // the circles shrink from 600 across by 40/3 each, so the rings are 20/3 wide and the
            // last circle drawn, at the centre, is colour 44 % 4 = 0; going outwards the rings
            // are colours 3, 2, 1.
            MCShape shape = new MCShape();
            shape.Open(7);

            Bitmap a = shape.Apply(Images.Gradient(200, 200));

            Assert.Equal(0x9A9B7E, Images.Rgb(a, 100, 100));
            Assert.Equal(0xF41501, Images.Rgb(a, 110, 100));
            Assert.Equal(0xE6997F, Images.Rgb(a, 116, 100));
            Assert.Equal(0xA10216, Images.Rgb(a, 123, 100));
        }

        [Fact]
        public void CurvedShapePresetOneDrawsSpheresInItsTwoColoursInTurn()
        {
            // Preset 1 is Sphere5 in 4 by 4 cells of 50 pixels on 200x200, filled with colour 1
            // and colour 2 in a checkerboard; a cell centre lies inside all three ellipses of the
            // sphere, so it is filled.
            CurvedShape shape = new CurvedShape();
            shape.Open(1);

            Bitmap a = shape.Apply(Images.Gradient(200, 200));

            Assert.Equal(0xE27BD2, Images.Rgb(a, 25, 25));
            Assert.Equal(0xAC2A3C, Images.Rgb(a, 75, 25));
            Assert.Equal(0xAC2A3C, Images.Rgb(a, 25, 75));
            Assert.Equal(0xE27BD2, Images.Rgb(a, 175, 175));
        }
    }
}
