namespace Velnefen
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Forms;

    /// <summary>
    /// An deformation filter providing a wave like effect.
    /// </summary>
    public sealed class Wave : Filter
    {
        int amplitudeH;
        int amplitudeV;
        int frequencyH;
        int frequencyV;
        bool symmetric;

        /// <summary>
        /// Sets the amplitude and frequency of the wave.
        /// </summary>
        public override void Init()
        {
            AmplitudeH = 20;
            AmplitudeV = 20;
            FrequencyH = 50;
            FrequencyV = 50;
            symmetric = false;
        }

        /// <summary>
        /// Returns the filter's name.
        /// </summary>
        public override String Name() { return "Wave"; }

        public override void Open(String file)
        {
            String[] tokens = FilterIO.Split(file);

            // Tokens are read in the order SaveInt4Bool1 writes them. A value outside its range is
            // silently ignored by its setter, so the previous value stays.
            AmplitudeH = int.Parse(tokens[0]);
            AmplitudeV = int.Parse(tokens[1]);
            FrequencyH = int.Parse(tokens[2]);
            FrequencyV = int.Parse(tokens[3]);
            symmetric = bool.Parse(tokens[4]);
        }

        public override String Save()
        {
            FilterIO filterIO = new FilterIO();

            return filterIO.SaveInt4Bool1(AmplitudeH, AmplitudeV, FrequencyH, FrequencyV, symmetric);
        }

        public override int GetParamCount()
        {
            return 20;
        }

        public override void SetParam(int index)
        {
            // Presets raise amplitude and frequency together. Index 0 gives 5 and 10, and index 19
            // gives 100 and 200, which stays within both setter ranges.
            AmplitudeH = AmplitudeV = 5  + 5  * index;
            FrequencyH = FrequencyV = 10 + 10 * index;
        }

        /// <summary>
        /// Initializes a new <see cref="Wave"/> instance.
        /// </summary>
        public Wave() { Init(); }

        
        /// <summary>
        /// Initializes a new <see cref="Wave"/> instance.
        /// </summary>
        /// <param name="amplitudeH">The horizontal amplitude of the wave.</param>
        /// <param name="amplitudeV">The vertical amplitude of the wave.</param>
        /// <param name="frequencyH">The horizontal frequency of the wave.</param>
        /// <param name="frequencyV">The vertical frequency of the wave.</param>
        public Wave(int amplitudeH, int amplitudeV, int frequencyH, int frequencyV)
        {
            // This constructor skips Init, so any argument outside its range leaves that field at
            // 0 and symmetric stays false. A zero frequency would make Apply divide by zero.
            AmplitudeH = amplitudeH;
            AmplitudeV = amplitudeV;
            FrequencyH = frequencyH;
            FrequencyV = frequencyV;
        }

        /// <summary>
        /// Gets or sets whether the background should be symmetric.
        /// </summary>
        public bool Symmetric
        {
            get { return symmetric; }
            set { symmetric = value; }
        }

        /// <summary>
        /// Gets or sets the horizontal amplitude of the wave.
        /// </summary>
        /// <remarks>
        /// Minimum = 1, Maximum = 500
        /// </remarks>
        public int AmplitudeH
        {
            get { return amplitudeH; }
            set
            {
                // Out-of-range values are ignored rather than clamped, and no exception is thrown.
                // The same pattern is used by every range-checked setter in these filters.
                if (value >= 1 && value <= 500)
                    amplitudeH = value;
            }
        }

        /// <summary>
        /// Gets or sets the vertical amplitude of the wave.
        /// </summary>
        /// <remarks>
        /// Minimum = 1, Maximum = 500
        /// </remarks>
        public int AmplitudeV
        {
            get { return amplitudeV; }
            set
            {
                if (value >= 1 && value <= 500)
                    amplitudeV = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal frequency of the wave.
        /// </summary>
        /// <remarks>
        /// Minimum = 2, Maximum = 1000
        /// </remarks>
        public int FrequencyH
        {
            get { return frequencyH; }
            set
            {
                if (value >= 2 && value <= 1000)
                    frequencyH = value;
            }
        }

        /// <summary>
        /// Gets or sets the vertical frequency of the wave.
        /// </summary>
        /// <remarks>
        /// Minimum = 2, Maximum = 1000
        /// </remarks>
        public int FrequencyV
        {
            get { return frequencyV; }
            set
            {
                if (value >= 2 && value <= 1000)
                    frequencyV = value;
            }
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int width  = srcImg.Width;
            int height = srcImg.Height;
            // Only the fractional offsets are handed to the deformation. intOffsets holds truncated
            // copies that nothing reads afterwards.
            FloatPoint[,] offsets = new FloatPoint[width, height];
            Point[,] intOffsets = new Point[width, height];
            Point center = new Point();
            center.X = width / 2;
            center.Y = height / 2;

            #region Deformation function

            double PI2 = 2.0 * Math.PI;
            double dx, dy;
            double fx, fy;

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // The vertical sine term shifts x and the horizontal cosine term shifts y, so
                    // each axis is displaced by the other coordinate's wave. With amplitudeV 20
                    // and frequencyV 50, row 12 or 13 moves sampling about 20 pixels sideways.
                    dx = amplitudeV * Math.Sin(PI2 * (float)y / frequencyV);
                    dy = amplitudeH * Math.Cos(PI2 * (float)x / frequencyH);

                    fx = x + dx; fy = y + dy;

                    // A displaced coordinate that falls outside the image is pinned to 0 rather
                    // than clamped to the nearest edge, so pixels near the borders sample from
                    // column 0 or row 0.
                    if (fx >= 0 && fx < width)
                    {
                        offsets[x, y].X = fx;
                        intOffsets[x, y].X = (int)fx;
                    }
                    else
                    {
                        offsets[x, y].X = 0;
                        intOffsets[x, y].X = 0;
                    }

                    if (fy >= 0 && fy < height)
                    {
                        offsets[x, y].Y = fy;
                        intOffsets[x, y].Y = (int)fy;
                    }
                    else
                    {
                        offsets[x, y].Y = 0;
                        intOffsets[x, y].Y = 0;
                    }
                }
            }
            #endregion

            return ApplyBrush(srcImg, Deform.OffsetFilterAntiAlias(srcImg, offsets));
        }
    }	
}
