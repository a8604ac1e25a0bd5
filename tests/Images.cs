/*
 * Builds small 24bpp test bitmaps, either a red and green ramp or a solid fill, and compares
 * bitmaps pixel by pixel on their RGB values with alpha masked off.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen.Tests
{
    /// <summary>Small 24bpp test images and pixel reads shared by the tests.</summary>
    static class Images
    {
        /// <summary>A width x height 24bpp image with red rising to the right and green rising downwards.</summary>
        public static Bitmap Gradient(int width = 16, int height = 12)
        {
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            // Width and height must each be at least 2, since the divisors are width - 1 and
            // height - 1; at width 100, x = 50 gives red 50*255/99 = 128.
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bitmap.SetPixel(x, y, Color.FromArgb(x * 255 / (width - 1), y * 255 / (height - 1), 96));
            return bitmap;
        }

        public static Bitmap Solid(Color color, int width = 8, int height = 8)
        {
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(color);
            return bitmap;
        }

        /// <summary>
        /// Masking drops alpha, so pure blue reads as 0x0000FF.
        /// </summary>
        public static int Rgb(Bitmap bitmap, int x, int y) => bitmap.GetPixel(x, y).ToArgb() & 0xFFFFFF;

        public static bool Same(Bitmap a, Bitmap b)
        {
            // Checking size first keeps the loop below from reading past the edge of b.
            if (a.Width != b.Width || a.Height != b.Height)
                return false;
            for (int y = 0; y < a.Height; y++)
                for (int x = 0; x < a.Width; x++)
                    if (Rgb(a, x, y) != Rgb(b, x, y))
                        return false;
            return true;
        }
    }
}
