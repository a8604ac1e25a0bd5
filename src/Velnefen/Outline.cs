using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    /// <summary>
    /// Outline effect. Radius is shown as thickness and Spread as intensity.
    /// </summary>
    public class Outline : Filter
    {
        private int radius;
        private int spread;

        public override void Init()
        {
            Radius = 5;
            Spread = 40;
        }

        public override string Name()
        {
            return "Outline";
        }

        public override void Open(string file)
        {
            // Needs at least two '|' fields. Out-of-range numbers are dropped by the setters.
            string[] args = FilterIO.Split(file);
            Radius = int.Parse(args[0]);
            Spread = int.Parse(args[1]);
        }

        public override string Save()
        {
            FilterIO filterIO = new FilterIO();
            return filterIO.SaveInt2(Radius, Spread);
        }

        public override int GetParamCount()
        {
            return 20;
        }

        public override void SetParam(int index)
        {
            // Index 0 gives Radius 1 and Spread 20, index 19 gives Radius 10 and Spread 58.
            // Integer division makes each pair of indices share a Radius.
            Radius = 1 + index / 2;
            Spread = 20 + 2 * index;
        }

        public override string GetParamName(int index)
        {
            // Names the preset that SetParam would apply, and leaves the filter's settings as they are.
            return "Thickness = " + (1 + index / 2) + ", Intensity = " + (20 + 2 * index);
        }

        public Outline()
        {
            Init();
        }

        /// <summary>
        /// This constructor skips Init, so a rejected argument leaves its field at 0.
        /// </summary>
        public Outline(int r, int s)
        {
            Radius = r;
            Spread = s;
        }

        public int Radius
        {
            get
            {
                return radius;
            }

            set
            {
                // Values outside 1..200 are silently dropped and the previous radius stays.
                if (value >= 1 && value <= 200)
                {
                    radius = value;
                }
            }
        }

        public int Spread
        {
            get
            {
                return spread;
            }

            set
            {
                if (value >= 0 && value <= 100)
                {
                    spread = value;
                }
            }
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap dstImg = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            int stride = srcData.Stride;
            byte* src = (byte*)srcData.Scan0.ToPointer();
            byte* dst = (byte*)dstData.Scan0.ToPointer();
            int[] hb = new int[256];
            int[] hg = new int[256];
            int[] hr = new int[256];

            // The neighbourhood is the disc of pixels at most radius away: row v of it reaches
            // half[|v|] columns to each side. Parts outside the image are left out of it and of
            // area.
            int[] half = new int[radius + 1];
            for (int v = 0; v <= radius; v++)
                half[v] = (int)Math.Sqrt(radius * radius - v * v);

            byte* p;
            for (int y = 0; y < height; y++)
            {
                Array.Clear(hb, 0, 256);
                Array.Clear(hg, 0, 256);
                Array.Clear(hr, 0, 256);
                int area = 0;
                int top = Math.Max(y - radius, 0);
                int bottom = Math.Min(y + radius, height - 1);
                for (int x = 0; x < width; x++)
                {
                    // The histograms slide along the row: each disc row drops the column that left
                    // on the left and takes in the one that entered on the right.
                    for (int row = top; row <= bottom; row++)
                    {
                        int u = half[Math.Abs(row - y)];
                        int first = (x == 0) ? 0 : x + u;
                        if (x > 0 && x - 1 - u >= 0)
                        {
                            p = src + row * stride + (x - 1 - u) * 3;
                            hb[p[RGB.B]]--;
                            hg[p[RGB.G]]--;
                            hr[p[RGB.R]]--;
                            area--;
                        }
                        for (int i = first; i <= x + u && i < width; i++)
                        {
                            p = src + row * stride + i * 3;
                            hb[p[RGB.B]]++;
                            hg[p[RGB.G]]++;
                            hr[p[RGB.R]]++;
                            area++;
                        }
                    }
                    RGB rgb = pdnApply(area, hb, hg, hr);
                    p = dst + y * dstData.Stride + x * 3;
                    p[RGB.R] = rgb.Red;
                    p[RGB.G] = rgb.Green;
                    p[RGB.B] = rgb.Blue;
                }
            }
            dstImg.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);

            return ApplyBrush(srcImg, dstImg);
        }

        public RGB pdnApply(int area, int[] hb, int[] hg, int[] hr)
        {
            // With area 100 and spread 40, low is 30 and high is 70. A higher spread widens the
            // middle band being measured.
            int low = area * (100 - spread) / (2*100);            
            int high = area * (100 + spread) / (2 * 100);            
            
            //blue channel
            int b = 0;
            //find first none-zero bin
            int bi;
            // Bins 0..254 are read and bin 255 never is, so each histogram needs at least 255
            // entries.
            for (bi = 0; bi < 255 && hb[bi] == 0; bi++) ;
            //find the value for low threshold
            for (; bi < 255 && b < low; bi++) b += hb[bi];
            //find value for high threshold
            int bt = bi;
            for (; bt < 255 && b < high; b += hb[bt], bt++) ;

            //green channel
            int g = 0;
            //find first none-zero bin
            int gi;
            for (gi = 0; gi < 255 && hg[gi] == 0; gi++) ;
            //find the value for low threshold
            for (; gi < 255 && g < low; gi++) g += hg[gi];
            //find value for high threshold
            int gt = gi;
            for (; gt < 255 && g < high; g += hg[gt], gt++) ;

            //red channel
            int r = 0;
            //find first none-zero bin
            int ri;
            for (ri = 0; ri < 255 && hr[ri] == 0; ri++) ;
            //find the value for low threshold
            for (; ri < 255 && r < low; ri++) r += hr[ri];
            //find value for high threshold
            int rt = ri;
            for (; rt < 255 && r < high; r += hr[rt], rt++) ;

            // Each width is at most 255, so 255 minus it stays within a byte. A narrow band gives
            // near-white, a wide one darker.
            return new RGB((byte)(255 - (rt - ri)), (byte)(255 - (gt - gi)), (byte)(255 - (bt - bi)));
        }
    }
}
