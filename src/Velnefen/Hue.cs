/*
 * Gives every pixel one fixed hue angle H. Each pixel is converted with RGB2HSL, only its Hue is
 * overwritten, and then it is converted back with HSL2RGB. The new 24-bit bitmap is handed to
 * ApplyBrush along with the source. The preset methods offer 24 hues in 15-degree steps, and Open
 * and Save keep H as a single integer.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    public class Hue : Filter
    {
        private int h;

        public override void Init() => this.H = 0;

        public override string Name() => "Hue";

        public override void Open(string file) => this.H = int.Parse(file);

        public override string Save() => new FilterIO().SaveInt1(this.H);

        public override int GetParamCount() => 24;

        /// <summary>
        /// Index 0 to 23 gives 0 to 345 degrees.
        /// </summary>
        public override void SetParam(int index) => this.H = 15 * index;

        public override string GetParamName(int index)
        {
            return "Hue = " + (15 * index);
        }

        public Hue() => this.Init();

        public Hue(int h) => this.H = h;

        public int H
        {
            get => this.h;
            // Out-of-range values are clamped, not rejected: -20 stores 0 and 400 stores 360.
            set => this.h = System.Math.Max(0, System.Math.Min(360, value));
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData dstData = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            int offset = srcData.Stride - width * 3;
            RGB rgb = new RGB();
            HSL hsl = new HSL();
            byte* src = (byte*) srcData.Scan0.ToPointer();
            byte* dst = (byte*) dstData.Scan0.ToPointer();
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    rgb.Red = src[RGB.R];
                    rgb.Green = src[RGB.G];
                    rgb.Blue = src[RGB.B];
                    ColorConverter.RGB2HSL(rgb, hsl);
                    // The hue is replaced, not shifted, so every output pixel gets the same hue
                    // angle.
                    hsl.Hue = this.h;
                    ColorConverter.HSL2RGB(hsl, rgb);
                    dst[RGB.R] = rgb.Red;
                    dst[RGB.G] = rgb.Green;
                    dst[RGB.B] = rgb.Blue;
                    src += 3;
                    dst += 3;
                }
                src += offset;
                dst += offset;
            }
            bmp.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);
            return this.ApplyBrush(srcImg, bmp);
        }
    }
}
