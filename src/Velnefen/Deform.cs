using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    public class Deform
    {
        public Deform()
        {
        }

        /// <summary>
        /// Offsets are relative: each destination pixel copies the source pixel displaced by
        /// offset[x, y]. The array is indexed [x, y], so it must be at least width by height.
        /// </summary>
        public static unsafe Bitmap OffsetFilter(Bitmap srcImg, Point[,] offset)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData bitmapdata1 = srcImg.LockBits(new Rectangle(0, 0, srcImg.Width, srcImg.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData bitmapdata2 = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            int stride = bitmapdata1.Stride;
            IntPtr scan0_1 = bitmapdata2.Scan0;
            IntPtr scan0_2 = bitmapdata1.Scan0;
            byte* pointer1 = (byte*) scan0_1.ToPointer();
            byte* pointer2 = (byte*) scan0_2.ToPointer();
            int num1 = bitmapdata1.Stride - srcImg.Width * 3;
            for (int index1 = 0; index1 < height; ++index1)
            {
                for (int index2 = 0; index2 < width; ++index2)
                {
                    int index3 = offset[index2, index1].X;
                    int index4 = offset[index2, index1].Y;
                    // Displacements pointing off the image leave that destination pixel at the new
                    // bitmap's initial value.
                    if (index1 + index4 >= 0 && index1 + index4 < height && index2 + index3 >= 0 && index2 + index3 < width)
                    {
                        *pointer1 = pointer2[(index1 + index4) * stride + (index2 + index3) * 3];
                        pointer1[1] = pointer2[(index1 + index4) * stride + (index2 + index3) * 3 + 1];
                        pointer1[2] = pointer2[(index1 + index4) * stride + (index2 + index3) * 3 + 2];
                    }
                    pointer1 += 3;
                }
                // Padding step uses the source stride; the destination has the same size and
                // format, so its stride matches.
                pointer1 += num1;
            }
            srcImg.UnlockBits(bitmapdata1);
            bitmap.UnlockBits(bitmapdata2);
            return bitmap;
        }

        /// <summary>
        /// Same as OffsetFilter, but offset holds absolute source coordinates rather than
        /// displacements.
        /// </summary>
        public static unsafe Bitmap OffsetFilterAbs(Bitmap srcImg, Point[,] offset)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData bitmapdata1 = srcImg.LockBits(new Rectangle(0, 0, srcImg.Width, srcImg.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData bitmapdata2 = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            int stride = bitmapdata1.Stride;
            IntPtr scan0_1 = bitmapdata2.Scan0;
            IntPtr scan0_2 = bitmapdata1.Scan0;
            byte* pointer1 = (byte*) scan0_1.ToPointer();
            byte* pointer2 = (byte*) scan0_2.ToPointer();
            int num1 = bitmapdata1.Stride - srcImg.Width * 3;
            for (int index1 = 0; index1 < height; ++index1)
            {
                for (int index2 = 0; index2 < width; ++index2)
                {
                    int index3 = offset[index2, index1].X;
                    int index4 = offset[index2, index1].Y;
                    if (index4 >= 0 && index4 < height && index3 >= 0 && index3 < width)
                    {
                        *pointer1 = pointer2[index4 * stride + index3 * 3];
                        pointer1[1] = pointer2[index4 * stride + index3 * 3 + 1];
                        pointer1[2] = pointer2[index4 * stride + index3 * 3 + 2];
                    }
                    pointer1 += 3;
                }
                pointer1 += num1;
            }
            srcImg.UnlockBits(bitmapdata1);
            bitmap.UnlockBits(bitmapdata2);
            return bitmap;
        }

        /// <summary>
        /// Bilinear sampling at fractional source positions: each output pixel blends up to four
        /// neighbours weighted by how close the sample point lies to each.
        /// </summary>
        public static unsafe Bitmap OffsetFilterAntiAlias(Bitmap srcImg, FloatPoint[,] fp)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData bitmapdata1 = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData bitmapdata2 = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            int num1 = bitmapdata2.Stride - width * 3;
            byte* pointer1 = (byte*) bitmapdata2.Scan0.ToPointer();
            // pointer2 advances in step with the output but all reads go through pointer1 plus
            // computed offsets.
            byte* pointer2 = pointer1;
            byte* pointer3 = (byte*) bitmapdata1.Scan0.ToPointer();
            for (int index = 0; index < height; ++index)
            {
                for (int x1 = 0; x1 < width; ++x1)
                {
                    float x2 = (float) fp[x1, index].X;
                    float num2 = (float) fp[x1, index].Y;
                    // Coordinates are wrapped into the image, so a map value of width + 3 reads
                    // column 3.
                    int num3 = (int) System.Math.Floor((double) x2) % width;
                    int num4 = (int) System.Math.Floor((double) num2) % height;
                    if (num3 < 0)
                        num3 = width + num3;
                    if (num4 < 0)
                        num4 = height + num4;
                    // Fractional parts give the weights; for x = 4.25 the left pixel gets 0.75 and
                    // the right 0.25.
                    float num5 = x2 - (float) System.Math.Floor((double) x2);
                    float num6 = num2 - (float) System.Math.Floor((double) num2);
                    float num7 = 1f - num5;
                    float num8 = 1f - num6;
                    float num9 = 0.0f;
                    float num10 = 0.0f;
                    float num11 = 0.0f;
                    float num12 = 0.0f;
                    byte* pointer4 = pointer1 + (nint) bitmapdata2.Stride * (nint) num4 + (nint) 3 * (nint) num3;
                    float num13 = num9 + num7 * num8 * (float) pointer4[2];
                    float num14 = num10 + num7 * num8 * (float) pointer4[1];
                    float num15 = num11 + num7 * num8 * (float) *pointer4;
                    float num16 = num12 + num7 * num8;
                    // Neighbours past the right or bottom edge are skipped, and num16 renormalises
                    // the remaining weights so edge pixels are not darkened.
                    if (num3 < width - 1)
                    {
                        byte* pointer5 = pointer1 + (nint) bitmapdata2.Stride * (nint) num4 + (nint) 3 * (nint) num3 + 3;
                        num13 = num13 + num5 * num8 * (float) pointer5[2];
                        num14 = num14 + num5 * num8 * (float) pointer5[1];
                        num15 = num15 + num5 * num8 * (float) *pointer5;
                        num16 = num16 + num5 * num8;
                    }
                    if (num4 < height - 1)
                    {
                        byte* pointer6 = pointer1 + (nint) bitmapdata2.Stride * (nint) (num4 + 1) + (nint) 3 * (nint) num3;
                        num13 = num13 + num7 * num6 * (float) pointer6[2];
                        num14 = num14 + num7 * num6 * (float) pointer6[1];
                        num15 = num15 + num7 * num6 * (float) *pointer6;
                        num16 = num16 + num7 * num6;
                    }
                    if (num3 < width - 1 && num4 < height - 1)
                    {
                        byte* pointer7 = pointer1 + (nint) bitmapdata2.Stride * (nint) (num4 + 1) + (nint) 3 * (nint) num3 + 3;
                        num13 = num13 + num5 * num6 * (float) pointer7[2];
                        num14 = num14 + num5 * num6 * (float) pointer7[1];
                        num15 = num15 + num5 * num6 * (float) *pointer7;
                        num16 = num16 + num5 * num6;
                    }
                    pointer3[2] = (byte) (num13 / num16);
                    pointer3[1] = (byte) (num14 / num16);
                    *pointer3 = (byte) (num15 / num16);
                    pointer2 += 3;
                    pointer3 += 3;
                }
                pointer2 += num1;
                pointer3 += num1;
            }
            bitmap.UnlockBits(bitmapdata1);
            srcImg.UnlockBits(bitmapdata2);
            return bitmap;
        }
    }
}
