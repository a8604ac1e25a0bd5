/*
 * Warps the image radially about its centre. Each output pixel samples the source in the same
 * direction, at the square root of its own distance times Factor. The sample positions are
 * collected into a FloatPoint array and passed to Deform.OffsetFilterAntiAlias, which blends
 * bilinearly. That result then goes through ApplyBrush with the source.
 */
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

        /// <summary>
        /// Index 0 to 19 gives Factor 2 to 21.
        /// </summary>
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
                // Values outside 0..100 are ignored and the previous factor stays. Factor 0 maps
                // every pixel onto the centre.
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
            Point[,] point = new Point[width, height];
            Point center = new Point();
            center.X = width / 2;
            center.Y = height / 2;
            for (int x = 0; x < width; ++x)
            {
                for (int y = 0; y < height; ++y)
                {
                    int dx = x - center.X;
                    int dy = y - center.Y;
                    double angle = System.Math.Atan2((double) dy, (double) dx);
                    double dist = System.Math.Sqrt((double) (dx * dx + dy * dy));
                    // With Factor 10, distances 25, 100 and 400 sample from 50, 100 and 200.
                    // Pixels nearer than Factor squared pull from farther out, pixels beyond it
                    // pull from nearer in, and the circle of radius Factor squared stays in place.
                    double srcDist = System.Math.Sqrt(dist) * (double) this.factor;
                    double sx = (double) center.X + srcDist * System.Math.Cos(angle);
                    // Each axis is checked on its own. An out-of-range coordinate becomes 0, so
                    // such pixels sample along the left column or top row instead of being wrapped
                    // by OffsetFilterAntiAlias.
                    if (sx >= 0.0 && sx < (double) width)
                    {
                        fp[x, y].X = sx;
                        point[x, y].X = (int) sx;
                    }
                    else
                    {
                        fp[x, y].X = 0.0;
                        point[x, y].X = 0;
                    }
                    double sy = (double) center.Y + srcDist * System.Math.Sin(angle);
                    if (sy >= 0.0 && sy < (double) height)
                    {
                        fp[x, y].Y = sy;
                        point[x, y].Y = (int) sy;
                    }
                    else
                    {
                        fp[x, y].Y = 0.0;
                        point[x, y].Y = 0;
                    }
                }
            }
            return this.ApplyBrush(srcImg, Deform.OffsetFilterAntiAlias(srcImg, fp));
        }
    }
}
