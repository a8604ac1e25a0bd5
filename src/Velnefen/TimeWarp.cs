using System.Drawing;

namespace Velnefen
{
    public sealed class TimeWarp : Filter
    {
        private int factor;

        public override void Init() => this.Factor = 10;

        public override string Name() => "Timewarp";

        public override void Open(string file) => this.Factor = int.Parse(file);

        public override string Save()
        {
            FilterIO filterIo = new FilterIO();
            return filterIo.SaveInt1(this.Factor);
        }

        public override int GetParamCount() => 20;

        public override void SetParam(int index) => this.Factor = 2 + index;

        public override string GetParamName(int index)
        {
            return "Factor = " + (object)(2 + index);
        }

        public TimeWarp() => this.Init();

        public TimeWarp(int factor) => this.Factor = factor;

        public int Factor
        {
            get => this.factor;
            set
            {
                // Out-of-range values are ignored and the previous factor stays, unlike Hue which
                // clamps.
                if (value < 0 || value > 100)
                    return;
                this.factor = value;
            }
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            FloatPoint[,] fp = new FloatPoint[width, height];
            // The integer map is filled alongside fp but only fp is passed on.
            Point[,] point = new Point[width, height];
            Point point1 = new Point();
            point1.X = width / 2;
            point1.Y = height / 2;
            for (int index1 = 0; index1 < width; ++index1)
            {
                for (int index2 = 0; index2 < height; ++index2)
                {
                    int num1 = index1 - point1.X;
                    int num2 = index2 - point1.Y;
                    double num3 = System.Math.Atan2((double) num2, (double) num1);
                    double num4 = System.Math.Sqrt((double) (num1 * num1 + num2 * num2));
                    // Source radius grows with the square root of the destination distance, so
                    // with factor 10 a pixel 100 away samples from 100 away and one 25 away
                    // samples from 50 away, stretching the centre outward.
                    double num5 = System.Math.Sqrt(num4) * (double) this.factor;
                    double num6 = (double) point1.X + num5 * System.Math.Cos(num3);
                    // A sample falling outside the image is pinned to column 0 (and row 0 below)
                    // instead of being dropped.
                    if (num6 >= 0.0 && num6 < (double) width)
                    {
                        fp[index1, index2].X = num6;
                        point[index1, index2].X = (int) num6;
                    }
                    else
                    {
                        fp[index1, index2].X = 0.0;
                        point[index1, index2].X = 0;
                    }
                    double num7 = (double) point1.Y + num5 * System.Math.Sin(num3);
                    if (num7 >= 0.0 && num7 < (double) height)
                    {
                        fp[index1, index2].Y = num7;
                        point[index1, index2].Y = (int) num7;
                    }
                    else
                    {
                        fp[index1, index2].Y = 0.0;
                        point[index1, index2].Y = 0;
                    }
                }
            }
            return this.ApplyBrush(srcImg, Deform.OffsetFilterAntiAlias(srcImg, fp));
        }
    }
}
