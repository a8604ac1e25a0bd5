/*
 * Remaps a 24-bit image by looking up a source position for each output pixel in an array indexed
 * [x, y] that covers the whole image. OffsetFilter treats each entry as a displacement from the
 * output pixel. OffsetFilterAbs treats it as an absolute source pixel. OffsetFilterAntiAlias
 * treats it as a fractional position and blends up to four source pixels bilinearly. Each method
 * locks both bitmaps and walks the destination three bytes per pixel plus row padding. It unlocks
 * both before returning a new bitmap, and it never writes to the source.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    public class Deform
    {
        public Deform()
        {
        }

        public static unsafe Bitmap OffsetFilter(Bitmap srcImg, Point[,] offset)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            // Locking as Format24bppRgb yields three bytes per pixel in blue, green, red order
            // whatever the source's own format, and the index arithmetic below relies on that.
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, srcImg.Width, srcImg.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData dstData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            int stride = srcData.Stride;
            byte* dst = (byte*) dstData.Scan0.ToPointer();
            byte* src = (byte*) srcData.Scan0.ToPointer();
            // Padding comes from the source stride but is also applied to the destination, which
            // has the same width and pixel format.
            int rowPadding = srcData.Stride - srcImg.Width * 3;
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    int dx = offset[x, y].X;
                    int dy = offset[x, y].Y;
                    // Example: at output (10, 5) an offset of (-3, 2) reads source pixel (7, 7). A
                    // target outside the image leaves this destination pixel unwritten.
                    if (y + dy >= 0 && y + dy < height && x + dx >= 0 && x + dx < width)
                    {
                        *dst = src[(y + dy) * stride + (x + dx) * 3];
                        dst[1] = src[(y + dy) * stride + (x + dx) * 3 + 1];
                        dst[2] = src[(y + dy) * stride + (x + dx) * 3 + 2];
                    }
                    dst += 3;
                }
                dst += rowPadding;
            }
            srcImg.UnlockBits(srcData);
            bitmap.UnlockBits(dstData);
            return bitmap;
        }

        public static unsafe Bitmap OffsetFilterAbs(Bitmap srcImg, Point[,] offset)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, srcImg.Width, srcImg.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData dstData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            int stride = srcData.Stride;
            byte* dst = (byte*) dstData.Scan0.ToPointer();
            byte* src = (byte*) srcData.Scan0.ToPointer();
            int rowPadding = srcData.Stride - srcImg.Width * 3;
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    // Here the entry is the source coordinate itself, not a displacement from x
                    // and y.
                    int sx = offset[x, y].X;
                    int sy = offset[x, y].Y;
                    if (sy >= 0 && sy < height && sx >= 0 && sx < width)
                    {
                        *dst = src[sy * stride + sx * 3];
                        dst[1] = src[sy * stride + sx * 3 + 1];
                        dst[2] = src[sy * stride + sx * 3 + 2];
                    }
                    dst += 3;
                }
                dst += rowPadding;
            }
            srcImg.UnlockBits(srcData);
            bitmap.UnlockBits(dstData);
            return bitmap;
        }

        /// <summary>
        /// fp holds absolute, fractional source positions. A whole-number position gives one pixel
        /// weight 1 and copies it exactly.
        /// </summary>
        public static unsafe Bitmap OffsetFilterAntiAlias(Bitmap srcImg, FloatPoint[,] fp)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData dstData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            int rowPadding = srcData.Stride - width * 3;
            byte* src = (byte*) srcData.Scan0.ToPointer();
            // srcPixel advances in step with the output but all reads go through src plus
            // computed offsets.
            byte* srcPixel = src;
            byte* dst = (byte*) dstData.Scan0.ToPointer();
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    float px = (float) fp[x, y].X;
                    float py = (float) fp[x, y].Y;
                    // The integer part wraps into range, so a position past an edge samples from
                    // the opposite side. With width 100, px = -0.5 floors to -1, and -1 % 100 is
                    // -1, which becomes column 99.
                    int sx = (int) System.Math.Floor((double) px) % width;
                    int sy = (int) System.Math.Floor((double) py) % height;
                    if (sx < 0)
                        sx = width + sx;
                    if (sy < 0)
                        sy = height + sy;
                    // fx and fy are the fractional parts. For example, px = 10.25 gives column 10
                    // weight 0.75 and column 11 weight 0.25.
                    float fx = px - (float) System.Math.Floor((double) px);
                    float fy = py - (float) System.Math.Floor((double) py);
                    float f1x = 1f - fx;
                    float f1y = 1f - fy;
                    // In the locked layout index 2 is red and index 0 is blue.
                    byte* topLeft = src + (nint) srcData.Stride * (nint) sy + (nint) 3 * (nint) sx;
                    float r = f1x * f1y * (float) topLeft[2];
                    float g = f1x * f1y * (float) topLeft[1];
                    float b = f1x * f1y * (float) *topLeft;
                    float weight = f1x * f1y;
                    // Neighbours past the right or bottom edge are skipped, and weight renormalises
                    // the remaining weights so edge pixels are not darkened.
                    if (sx < width - 1)
                    {
                        byte* topRight = src + (nint) srcData.Stride * (nint) sy + (nint) 3 * (nint) sx + 3;
                        r = r + fx * f1y * (float) topRight[2];
                        g = g + fx * f1y * (float) topRight[1];
                        b = b + fx * f1y * (float) *topRight;
                        weight = weight + fx * f1y;
                    }
                    if (sy < height - 1)
                    {
                        byte* bottomLeft = src + (nint) srcData.Stride * (nint) (sy + 1) + (nint) 3 * (nint) sx;
                        r = r + f1x * fy * (float) bottomLeft[2];
                        g = g + f1x * fy * (float) bottomLeft[1];
                        b = b + f1x * fy * (float) *bottomLeft;
                        weight = weight + f1x * fy;
                    }
                    if (sx < width - 1 && sy < height - 1)
                    {
                        byte* bottomRight = src + (nint) srcData.Stride * (nint) (sy + 1) + (nint) 3 * (nint) sx + 3;
                        r = r + fx * fy * (float) bottomRight[2];
                        g = g + fx * fy * (float) bottomRight[1];
                        b = b + fx * fy * (float) *bottomRight;
                        weight = weight + fx * fy;
                    }
                    // When all four neighbours contributed, the weights sum to 1 and the division
                    // changes nothing. The cast truncates the result.
                    dst[2] = (byte) (r / weight);
                    dst[1] = (byte) (g / weight);
                    *dst = (byte) (b / weight);
                    srcPixel += 3;
                    dst += 3;
                }
                srcPixel += rowPadding;
                dst += rowPadding;
            }
            bitmap.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);
            return bitmap;
        }
    }
}
