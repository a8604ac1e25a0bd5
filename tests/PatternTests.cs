using System.Drawing;
using Xunit;

namespace Velnefen.Tests
{
    public class PatternTests
    {
        static readonly int White = 0xFFFFFF, Black = 0, Red = 0xFF0000, Yellow = 0xFFFF00, Blue = 0x0000FF;

        [Fact]
        public void MondriaanSeedGivesItsOwnCompositionAtTheSourceSize()
        {
            Bitmap src = Images.Gradient(48, 40);

            Bitmap a = new Mondriaan(3).Apply(src);

            Assert.Equal(src.Size, a.Size);
            Assert.True(Images.Same(a, new Mondriaan(3).Apply(src)));
            Assert.False(Images.Same(a, new Mondriaan(4).Apply(src)));
            for (int y = 0; y < a.Height; y++)
                for (int x = 0; x < a.Width; x++)
                    Assert.Contains(Images.Rgb(a, x, y), new[] { White, Black, Red, Yellow, Blue });
        }

        [Fact]
        public void MondriaanSeedTwelveDrawsTheFixedComposition()
        {
            // The first draw of seed 12 is a multiple of 10, which picks the fixed layout: red
            // from 10% to 60% across and 10% to 60% down, yellow at the top right, blue at the
            // bottom right, and a black line across the whole width at 75% down.
            Bitmap a = new Mondriaan(12).Apply(Images.Gradient(100, 80));

            Assert.Equal(Red, Images.Rgb(a, 30, 16));
            Assert.Equal(Yellow, Images.Rgb(a, 75, 16));
            Assert.Equal(Blue, Images.Rgb(a, 70, 64));
            Assert.Equal(White, Images.Rgb(a, 5, 3));
            Assert.Equal(Black, Images.Rgb(a, 40, 60));
            Assert.Equal(White, Images.Rgb(a, 40, 55));
        }

        [Fact]
        public void StripesAreBandsOfTheTwoColoursAtTheAngle()
        {
            Shape stripes = new Shape(0);
            stripes.Type = ShapeType.Stripes1;
            stripes.Angle = 60;
            stripes.Background = true;
            stripes.Color1 = Color.Blue;
            stripes.Color2 = Color.White;
            stripes.Count = 6;

            Bitmap a = stripes.Apply(Images.Gradient(24, 24));

            // 3 right and 5 up runs along a 60 degree band, so a pixel there has the same colour
            // wherever both are plain band colours (the edges between bands are blended).
            int blue = 0, white = 0;
            for (int y = 5; y < 24; y++)
                for (int x = 0; x < 21; x++)
                {
                    int p = Images.Rgb(a, x, y), q = Images.Rgb(a, x + 3, y - 5);
                    if ((p == Blue || p == White) && (q == Blue || q == White))
                        Assert.Equal(p, q);
                    if (p == Blue) blue++;
                    if (p == White) white++;
                }
            Assert.True(blue > 100 && white > 100);
        }
    }
}
