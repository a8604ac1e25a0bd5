using System;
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
            // This changes the filter's settings, so listing the names leaves the last listed
            // preset applied.
            SetParam(index);
            return "Thickness = " + Radius + ", Intensity = " + Spread;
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
