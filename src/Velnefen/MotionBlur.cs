using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    public class MotionBlur : Filter
    {
        private int radius;
        private int angle;

        public override void Init()
        {
            this.Radius = 10;
            this.Angle = 0;
        }

        public override string Name() => "Motion Blur";

        public override void Open(string file)
        {
            string[] strArray = FilterIO.Split(file);
            this.Radius = int.Parse(strArray[0]);
            this.Angle = int.Parse(strArray[1]);
        }

        public override string Save()
        {
            FilterIO filterIo = new FilterIO();
            return filterIo.SaveInt2(this.Radius, this.Angle);
        }

        public override int GetParamCount() => 20;

        public override void SetParam(int index) => this.Radius = 2 + 2 * index;

        public override string GetParamName(int index)
        {
            return "Radius = " + (object)(2 + 2 * index);
        }

        public MotionBlur() => this.Init();

        public MotionBlur(int angle, int radius)
        {
            this.Radius = radius;
            this.Angle = angle;
        }

        public int Radius
        {
            get => this.radius;
            set
            {
                // Values outside 0 to 100 are ignored and the old radius is kept.
                if (value < 0 || value > 100 || value == this.radius)
                    return;
                this.radius = value;
            }
        }

        public int Angle
        {
            get => this.angle;
            set => this.angle = value;
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            // Radius 0 returns a plain copy without running ApplyBrush.
            if (this.radius == 0)
                return (Bitmap) srcImg.Clone();
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData bitmapdata1 = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData bitmapdata2 = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            int stride = bitmapdata2.Stride;
            int num1 = stride - width * 3;
            // Angle is in degrees and converted to radians with a 180-degree flip, so angle 0
            // samples along the horizontal axis.
            double num2 = (180.0 - (double) this.angle) / 180.0 * System.Math.PI;
            double num3 = System.Math.Cos(num2);
            double num4 = System.Math.Sin(num2);
            IntPtr scan0_1 = bitmapdata2.Scan0;
            byte* pointer1 = (byte*) scan0_1.ToPointer();
            IntPtr scan0_2 = bitmapdata1.Scan0;
            byte* pointer2 = (byte*) scan0_2.ToPointer();
            for (int index1 = 0; index1 < height; ++index1)
            {
                for (int index2 = 0; index2 < width; ++index2)
                {
                    int num5 = this.radius;
                    int num6 = 0;
                    int num7 = 0;
                    int num8 = 0;
                    int num9 = 0;
                    // Samples 2 * radius + 1 points along the line through the pixel; radius 10
                    // gives 21 taps.
                    for (int index3 = -num5; index3 < num5 + 1; ++index3)
                    {
                        // Truncation toward zero can map neighbouring taps to the same pixel,
                        // weighting it more than once in the average.
                        int index4 = (int) ((double) index3 * num3);
                        int index5 = (int) ((double) index3 * num4);
                        if (index2 + index4 >= 0 && index2 + index4 < width && index1 + index5 >= 0 && index1 + index5 < height)
                        {
                            // Offsets are added to pointer1, which already sits on the current
                            // pixel, so index4 and index5 are relative to it.
                            byte* numPtr = pointer1 + (nint) index5 * (nint) stride + (nint) index4 * (nint) 3;
                            num7 += (int) numPtr[2];
                            num8 += (int) numPtr[1];
                            num9 += (int) *numPtr;
                            ++num6;
                        }
                    }
                    // Only happens if no tap lands inside the image; the source pixel is copied as
                    // is.
                    if (num6 == 0)
                    {
                        pointer2[2] = pointer1[2];
                        pointer2[1] = pointer1[1];
                        *pointer2 = *pointer1;
                    }
                    else
                    {
                        pointer2[2] = (byte) (num7 / num6);
                        pointer2[1] = (byte) (num8 / num6);
                        *pointer2 = (byte) (num9 / num6);
                    }
                    pointer1 += 3;
                    pointer2 += 3;
                }
                pointer1 += num1;
                pointer2 += num1;
            }
            bitmap.UnlockBits(bitmapdata1);
            srcImg.UnlockBits(bitmapdata2);
            return this.ApplyBrush(srcImg, bitmap);
        }
    }
}
