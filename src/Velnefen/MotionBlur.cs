/*
 * Averages each pixel with the pixels along a straight line through it, sampling 2 × Radius + 1
 * points in the direction set by Angle. Radius and Angle are the only state, and Open reads them
 * back in the order Save writes them, radius first. Apply fills a new 24-bit bitmap and passes it
 * to ApplyBrush with the source. A zero radius instead returns a plain clone without calling
 * ApplyBrush.
 */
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

        /// <summary>
        /// Index 0 to 19 gives radius 2 to 40 and leaves Angle unchanged.
        /// </summary>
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
                // Values outside 0..100 are ignored rather than clamped, so the previous radius
                // stays.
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
            if (this.radius == 0)
                return (Bitmap) srcImg.Clone();
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData dstData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            int stride = srcData.Stride;
            int rowPadding = stride - width * 3;
            // The direction is measured from 180 degrees. Angle 0 gives π, where cos is -1 and sin
            // is almost 0, so the line is horizontal. Angle 90 gives π/2, so the line is vertical.
            double rad = (180.0 - (double) this.angle) / 180.0 * System.Math.PI;
            double cos = System.Math.Cos(rad);
            double sin = System.Math.Sin(rad);
            byte* src = (byte*) srcData.Scan0.ToPointer();
            byte* dst = (byte*) dstData.Scan0.ToPointer();
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    int radius = this.radius;
                    int count = 0;
                    int r = 0;
                    int g = 0;
                    int b = 0;
                    for (int i = -radius; i < radius + 1; ++i)
                    {
                        // Truncation toward zero can land two values of i on the same pixel. At
                        // Angle 45, i = 1 gives (-0.707, 0.707), which truncates to (0, 0), so the
                        // centre pixel is counted twice.
                        int dx = (int) ((double) i * cos);
                        int dy = (int) ((double) i * sin);
                        // Samples outside the image are skipped and not counted, so pixels near an
                        // edge average fewer samples.
                        if (x + dx >= 0 && x + dx < width && y + dy >= 0 && y + dy < height)
                        {
                            // Offsets are added to src, which already sits on the current
                            // pixel, so dx and dy are relative to it.
                            byte* p = src + (nint) dy * (nint) stride + (nint) dx * (nint) 3;
                            r += (int) p[2];
                            g += (int) p[1];
                            b += (int) *p;
                            ++count;
                        }
                    }
                    if (count == 0)
                    {
                        dst[2] = src[2];
                        dst[1] = src[1];
                        *dst = *src;
                    }
                    else
                    {
                        // Integer division truncates each channel's average.
                        dst[2] = (byte) (r / count);
                        dst[1] = (byte) (g / count);
                        *dst = (byte) (b / count);
                    }
                    src += 3;
                    dst += 3;
                }
                src += rowPadding;
                dst += rowPadding;
            }
            bitmap.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);
            return this.ApplyBrush(srcImg, bitmap);
        }
    }
}
