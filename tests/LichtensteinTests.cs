/*
 * Checks Lichtenstein on an image that has a red left half and a skin-coloured right half. Each
 * fill style is tested for the colour that its region gets: Solid gives a flat colour, Dots gives
 * dots on white, and Stripes1 gives bands. Black lines are tested for being drawn over the colour
 * boundary. Black lines are off in every test except the last, so that only the fill shows.
 */
using System.Drawing;
using Xunit;

namespace Velnefen.Tests
{
    public class LichtensteinTests
    {
        // Red on the left half, skin on the right; the default Lichtenstein classes them as red
        // and skin.
        static Bitmap RedAndSkin()
        {
            Bitmap bitmap = Images.Solid(Color.Red, 40, 30);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Brush skin = new SolidBrush(Color.FromArgb(230, 150, 120)))
                g.FillRectangle(skin, 20, 0, 20, 30);
            return bitmap;
        }

        /// <summary>
        /// Drops alpha so a palette colour can be compared with Images.Rgb.
        /// </summary>
        static int Rgb(Color color) => color.ToArgb() & 0xFFFFFF;

        [Fact]
        public void FlatStylePaintsEachColourClassInItsFlatColour()
        {
            Lichtenstein lichtenstein = new Lichtenstein();
            lichtenstein.SkinStyle = LichStyle.Solid;
            lichtenstein.BlackLines = false;

            Bitmap a = lichtenstein.Apply(RedAndSkin());

            Assert.Equal(new Size(40, 30), a.Size);
            Assert.Equal(Rgb(lichtenstein.RedColor), Images.Rgb(a, 5, 5));
            Assert.Equal(Rgb(lichtenstein.SkinColor), Images.Rgb(a, 30, 5));
        }

        [Fact]
        public void DotsStyleFillsItsRegionWithDotsOfItsColourOnWhite()
        {
            // Skin is dotted by default; size 10 gives 10 pixel cells, every other row shifted
            // half a cell.
            Lichtenstein lichtenstein = new Lichtenstein();
            lichtenstein.BlackLines = false;

            Bitmap a = lichtenstein.Apply(RedAndSkin());

            Assert.Equal(Rgb(lichtenstein.SkinColor), Images.Rgb(a, 25, 5));
            // Rows 0 to 9 have dots centred at x 25, so x 30 lies on a cell border and stays
            // white. Rows 10 to 19 are shifted by 5, so their dot is centred at x 30 and (30,15)
            // is skin.
            Assert.Equal(0xFFFFFF, Images.Rgb(a, 30, 5));
            Assert.Equal(Rgb(lichtenstein.SkinColor), Images.Rgb(a, 30, 15));
            Assert.Equal(Rgb(lichtenstein.RedColor), Images.Rgb(a, 5, 5));
        }

        [Fact]
        public void StripesStyleFillsItsRegionWithBandsOfItsColourAndWhite()
        {
            Lichtenstein lichtenstein = new Lichtenstein();
            lichtenstein.SkinStyle = LichStyle.Stripes1;
            lichtenstein.BlackLines = false;

            Bitmap a = lichtenstein.Apply(RedAndSkin());

            int skin = 0, white = 0;
            for (int y = 0; y < 30; y++)
                for (int x = 20; x < 40; x++)
                {
                    if (Images.Rgb(a, x, y) == Rgb(lichtenstein.SkinColor)) skin++;
                    if (Images.Rgb(a, x, y) == 0xFFFFFF) white++;
                }
            // The skin half has 600 pixels, and more than 100 of each colour shows that both the
            // bands and the white between them are present.
            Assert.True(skin > 100 && white > 100);
            Assert.Equal(Rgb(lichtenstein.RedColor), Images.Rgb(a, 5, 5));
        }

        [Fact]
        public void BlackLinesDrawTheEdgesOverTheColours()
        {
            Lichtenstein lichtenstein = new Lichtenstein();
            lichtenstein.SkinStyle = LichStyle.Solid;

            Bitmap a = lichtenstein.Apply(RedAndSkin());

            int black = 0;
            // The band x 16 to 23 spans the boundary at x 20. At least 20 black pixels over its 20
            // rows means about one per row.
            for (int y = 5; y < 25; y++)
                for (int x = 16; x < 24; x++)
                    if (Images.Rgb(a, x, y) == 0) black++;
            Assert.True(black >= 20);
            Assert.Equal(Rgb(lichtenstein.RedColor), Images.Rgb(a, 5, 15));
            Assert.Equal(Rgb(lichtenstein.SkinColor), Images.Rgb(a, 30, 15));
        }
    }
}
