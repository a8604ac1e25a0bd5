/*
 * Sorts pixels into two classes by testing a per-pixel level against the inclusive range Min..Max.
 * Pixels inside the range become Color2. Pixels outside become Color1, or in Grayscale mode their
 * own gray rounded down to a multiple of 16. Method picks the level (0 luminance, 1 red, 2 green,
 * 3 blue), and Grayscale forces luminance. The result goes through ApplyBrush with the source.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    public partial class Threshold : Filter
    {
        private int min;
        private int max;
        private int method;
        private bool grayscale;

        public override void Init()
        {
            this.Min = 128;
            this.Max = (int) byte.MaxValue;
            this.Method = 0;
            this.Color1 = Color.Black;
            this.Color2 = Color.White;
        }

        public override string Name() => "Threshold";

        public override void Open(string file)
        {
            string[] strArray = FilterIO.Split(file);
            // Fields are read in the order Save writes them: min, max, method, color1, color2. A
            // string with fewer than five fields throws.
            this.Min = int.Parse(strArray[0]);
            this.Max = int.Parse(strArray[1]);
            this.Method = int.Parse(strArray[2]);
            this.Color1 = FilterIO.StringToColor(strArray[3]);
            this.Color2 = FilterIO.StringToColor(strArray[4]);
        }

        public override string Save()
        {
            FilterIO filterIo = new FilterIO();
            return filterIo.SaveInt3Color2(this.Min, this.Max, this.Method, this.Color1, this.Color2);
        }

        public override int GetParamCount() => 20;

        /// <summary>
        /// Moves only the lower bound: index 0 to 19 gives Min 50 to 145, and Max keeps its value.
        /// </summary>
        public override void SetParam(int index) => this.Min = 50 + 5 * index;

        public override string GetParamName(int index)
        {
            return "Threshold = " + (object)(50 + 5 * index);
        }

        public Threshold() => this.Init();

        public Threshold(bool grayscale)
        {
            this.Init();
            this.Grayscale = grayscale;
        }

        public Threshold(byte min, byte max)
        {
            this.Init();
            // The two arguments are sorted, so they may come in either order. The Min and Max
            // setters themselves do no such check.
            this.Min = (int) System.Math.Min(min, max);
            this.Max = (int) System.Math.Max(min, max);
        }

        public Threshold(int min, int max, Color color1, Color color2)
        {
            this.Init();
            this.Min = System.Math.Min(min, max);
            this.Max = System.Math.Max(min, max);
            this.Color1 = color1;
            this.Color2 = color2;
        }

        public int Min
        {
            get => this.min;
            set => this.min = value;
        }

        public int Max
        {
            get => this.max;
            set => this.max = value;
        }

        public int Method
        {
            get => this.method;
            set => this.method = value;
        }

        public Color Color1
        {
            get => this.color1;
            set => this.color1 = value;
        }

        public Color Color2
        {
            get => this.color2;
            set => this.color2 = value;
        }

        public bool Grayscale
        {
            get => this.grayscale;
            set => this.grayscale = value;
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData dstData = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            int rowPadding = srcData.Stride - width * 3;
            byte level = 0;
            byte* src = (byte*) srcData.Scan0.ToPointer();
            byte* dst = (byte*) dstData.Scan0.ToPointer();
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    // Luminance weights red, green and blue as 0.2125, 0.7154 and 0.0721, read
                    // from src[2], src[1] and src[0]. Pure red gives 54.19, truncated to 54, which
                    // is below the default Min of 128 and so becomes Color1.
                    if (this.method == 0 || this.grayscale)
                        level = (byte) (0.2125f * src[2] + 0.7154f * src[1] + 0.0721f * *src);
                    else if (this.method == 1)
                        level = src[2];
                    else if (this.method == 2)
                        level = src[1];
                    else if (this.method == 3)
                        level = *src;
                    if (this.grayscale)
                    {
                        // Grayscale mode never uses Color1. Outside the range, integer division
                        // rounds the level down to its 16-wide band: 200 gives 192 and 15 gives 0.
                        int posterized = (level / 16) * 16;
                        dst[2] = (byte) (level >= this.min && level <= this.max ? (int) this.color2.R : posterized);
                        dst[1] = (byte) (level >= this.min && level <= this.max ? (int) this.color2.G : posterized);
                        *dst = (byte) (level >= this.min && level <= this.max ? (int) this.color2.B : posterized);
                    }
                    else
                    {
                        // Both bounds are inclusive, so with the defaults a level of exactly 128
                        // already gets Color2.
                        dst[2] = level >= this.min && level <= this.max ? this.color2.R : this.color1.R;
                        dst[1] = level >= this.min && level <= this.max ? this.color2.G : this.color1.G;
                        *dst = level >= this.min && level <= this.max ? this.color2.B : this.color1.B;
                    }
                    src += 3;
                    dst += 3;
                }
                src += rowPadding;
                dst += rowPadding;
            }
            bmp.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);
            return this.ApplyBrush(srcImg, bmp);
        }
    }
}
