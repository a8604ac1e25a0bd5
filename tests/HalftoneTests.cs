/*
 * Checks Halftone in two ways. In colour mode it keeps the source colours in the cells. In
 * monochrome mode, when the cell size divides the image, white stays white out to the last row and
 * column. It also checks that asking for a preset name does not change the chosen type.
 */
using System.Drawing;
using Xunit;

namespace Velnefen.Tests
{
    public class HalftoneTests
    {
        [Fact]
        public void ColorHalftoneCarriesTheSourceColours()
        {
            Bitmap src = Images.Solid(Color.Red, 16, 12);
            using (Graphics g = Graphics.FromImage(src))
                g.FillRectangle(Brushes.Blue, 8, 0, 8, 12);

            // Size 4 cells fall wholly inside each 8-pixel-wide half, so (2,5) samples only red
            // and (11,5) samples only blue.
            Bitmap dst = new Halftone(HalftoneType.Color, 4, Color.White, Color.Black).Apply(src);

            Assert.Equal(0xFF0000, Images.Rgb(dst, 2, 5));
            Assert.Equal(0x0000FF, Images.Rgb(dst, 11, 5));
        }

        [Fact]
        public void MonochromeHalftoneOfWhiteStaysWhiteWhenTheSizeDividesTheImage()
        {
            // A 20x20 image with size 10 splits into exactly two cells each way, so row 19 and
            // column 19 belong to a full cell.
            Bitmap dst = new Halftone(HalftoneType.Monochrome, 10, Color.White, Color.Black).Apply(Images.Solid(Color.White, 20, 20));

            Assert.Equal(0xFFFFFF, Images.Rgb(dst, 19, 10));
            Assert.Equal(0xFFFFFF, Images.Rgb(dst, 10, 19));
        }

        [Fact]
        public void ParamNamesLeaveTheChosenTypeAlone()
        {
            Halftone halftone = new Halftone(HalftoneType.Monochrome, 4, Color.White, Color.Black);

            // Reading the name of preset 3 must only return the text; Type stays Monochrome.
            Assert.Equal("Pixelate", halftone.GetParamName(3));
            Assert.Equal(HalftoneType.Monochrome, halftone.Type);
        }
    }
}
