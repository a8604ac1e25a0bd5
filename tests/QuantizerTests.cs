/*
 * Checks the internal PaletteQuantizer through the public Quantizer base. The result is 8bpp
 * indexed, keeps the given palette order, and maps each opaque pixel to its nearest palette
 * colour. A fully transparent pixel goes to the first transparent palette entry, or to entry 0
 * when the palette has none.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using ImageManipulation;
using Xunit;

namespace Velnefen.Tests
{
    public class QuantizerTests
    {
        // PaletteQuantizer is internal to the library; it is built here as its own callers would
        // build it and then used through the public Quantizer base.
        static Quantizer PaletteQuantizer(params Color[] colors)
        {
            // The type is found by name in the assembly of Quantizer and built through its
            // ArrayList constructor, because it cannot be named from here.
            Type type = typeof(Quantizer).Assembly.GetType("ImageManipulation.PaletteQuantizer");
            return (Quantizer)Activator.CreateInstance(type, new object[] { new ArrayList(colors) });
        }

        [Fact]
        public void PaletteQuantizerMapsEachPixelToTheNearestPaletteColour()
        {
            Color dark = Color.FromArgb(10, 20, 30);
            Color red = Color.FromArgb(240, 10, 90);
            Color green = Color.FromArgb(10, 240, 90);
            Color yellow = Color.FromArgb(240, 240, 90);

            Bitmap dst = PaletteQuantizer(dark, red, green, yellow).Quantize(Images.Gradient(16, 12));

            Assert.Equal(PixelFormat.Format8bppIndexed, dst.PixelFormat);
            Assert.Equal(new Size(16, 12), dst.Size);
            // Entry 1 holds the second colour passed in, so palette indices follow the list order.
            Assert.Equal(red.ToArgb(), dst.Palette.Entries[1].ToArgb());
            // The four corners of the gradient are expected to map to dark, red, green and yellow,
            // one for each combination of low or high red with low or high green.
            Assert.Equal(dark.ToArgb(), dst.GetPixel(0, 0).ToArgb());
            Assert.Equal(red.ToArgb(), dst.GetPixel(15, 0).ToArgb());
            Assert.Equal(green.ToArgb(), dst.GetPixel(0, 11).ToArgb());
            Assert.Equal(yellow.ToArgb(), dst.GetPixel(15, 11).ToArgb());
        }

        [Fact]
        public void TransparentPixelsTakeTheFirstTransparentEntryOrElseEntryZero()
        {
            Color red = Color.FromArgb(240, 10, 90);
            Color blue = Color.FromArgb(10, 20, 240);
            Color clear = Color.FromArgb(0, 0, 0, 0);
            Bitmap src = new Bitmap(2, 1, PixelFormat.Format32bppArgb);
            // This pixel is blue with alpha 0; the next one is the same blue fully opaque.
            src.SetPixel(0, 0, Color.FromArgb(0, blue));
            src.SetPixel(1, 0, blue);

            Bitmap withClear = PaletteQuantizer(red, blue, clear).Quantize(src);
            Bitmap withoutClear = PaletteQuantizer(red, blue).Quantize(src);

            Assert.Equal(clear.ToArgb(), withClear.GetPixel(0, 0).ToArgb());
            Assert.Equal(blue.ToArgb(), withClear.GetPixel(1, 0).ToArgb());
            // With no transparent entry, the clear pixel falls to entry 0 (red) even though blue
            // matches its colour.
            Assert.Equal(red.ToArgb(), withoutClear.GetPixel(0, 0).ToArgb());
            Assert.Equal(blue.ToArgb(), withoutClear.GetPixel(1, 0).ToArgb());
        }
    }
}
