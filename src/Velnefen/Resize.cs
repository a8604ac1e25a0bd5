using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    /// <summary>
    /// Resamples an image to exactly width x height with the chosen interpolation. The result is a
    /// new 24bpp bitmap; the source is left as it is.
    /// </summary>
    public sealed class Resize : Filter
    {
        private int width;
        private int height;
        private InterpolationMethod method;

        public override void Init()
        {
        }

        public Resize(int width, int height, InterpolationMethod method)
        {
            this.width = width;
            this.height = height;
            this.method = method;
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int srcWidth = srcImg.Width;
            int srcHeight = srcImg.Height;
            // Four source columns and rows per destination pixel, with their weights.
            int[,] xs = new int[this.width, 4];
            double[,] xw = new double[this.width, 4];
            int[,] ys = new int[this.height, 4];
            double[,] yw = new double[this.height, 4];
            Taps(this.width, srcWidth, xs, xw);
            Taps(this.height, srcHeight, ys, yw);

            Bitmap dstImg = new Bitmap(this.width, this.height, PixelFormat.Format24bppRgb);
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, srcWidth, srcHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, this.width, this.height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* src = (byte*)srcData.Scan0.ToPointer();
            byte* dst = (byte*)dstData.Scan0.ToPointer();
            int offset = dstData.Stride - this.width * 3;

            for (int y = 0; y < this.height; y++)
            {
                for (int x = 0; x < this.width; x++, dst += 3)
                {
                    double r = 0, g = 0, b = 0;
                    for (int j = 0; j < 4; j++)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            double w = yw[y, j] * xw[x, i];
                            byte* p = src + ys[y, j] * srcData.Stride + xs[x, i] * 3;
                            r += w * p[RGB.R];
                            g += w * p[RGB.G];
                            b += w * p[RGB.B];
                        }
                    }
                    // Bicubic can overshoot beside an edge, so the sums are clamped.
                    dst[RGB.R] = (byte)Math.Max(0, Math.Min(255, (int)(r + 0.5)));
                    dst[RGB.G] = (byte)Math.Max(0, Math.Min(255, (int)(g + 0.5)));
                    dst[RGB.B] = (byte)Math.Max(0, Math.Min(255, (int)(b + 0.5)));
                }
                dst += offset;
            }
            dstImg.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);

            return dstImg;
        }

        /// <summary>
        /// For each of size destination positions, the four source positions around its centre and
        /// their weights. Pixel centres line up, and positions beyond the border read the border
        /// pixel, so the edges do not fade.
        /// </summary>
        private void Taps(int size, int srcSize, int[,] index, double[,] weight)
        {
            double scale = (double)srcSize / size;
            for (int d = 0; d < size; d++)
            {
                double centre = (d + 0.5) * scale - 0.5;
                int first = (int)Math.Floor(centre) - 1;
                for (int k = 0; k < 4; k++)
                {
                    double t = Math.Abs(first + k - centre);
                    index[d, k] = Math.Max(0, Math.Min(srcSize - 1, first + k));
                    switch (this.method)
                    {
                        case InterpolationMethod.NearestNeighbor:
                            // Only the nearest tap counts; a tie goes to the right one.
                            weight[d, k] = (first + k - centre > -0.5 && first + k - centre <= 0.5) ? 1 : 0;
                            break;
                        case InterpolationMethod.Bilinear:
                            weight[d, k] = Math.Max(0, 1 - t);
                            break;
                        default:
                            // Cubic convolution with a = -0.5.
                            weight[d, k] = (t <= 1) ? (1.5 * t - 2.5) * t * t + 1
                                         : (t < 2) ? ((-0.5 * t + 2.5) * t - 4) * t + 2 : 0;
                            break;
                    }
                }
            }
        }
    }
}
