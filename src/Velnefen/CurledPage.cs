using System;
using System.Drawing;

namespace Velnefen
{
    /// <summary>
    /// Pushes each pixel outward from the centre by an amount strongest along the diagonals, then
    /// samples the source through an offset table.
    /// </summary>
    public sealed class CurledPage : Filter
    {
        private int stretch;

        public CurledPage()
        {
            Init();
        }

        /// <summary>
        /// An out-of-range stretch is ignored by the setter, leaving the field at its default 0,
        /// which makes Apply return a plain clone.
        /// </summary>
        public CurledPage(int stretch)
        {
            this.Stretch = stretch;
        }

        public int Stretch
        {
            get
            {
                return this.stretch;
            }
            set
            {
                // Values outside 0..100 are silently dropped and the previous stretch is kept.
                if (value >= 0 && value <= 100)
                {
                    this.stretch = value;
                }
            }
        }

		public override void Init() {
			Stretch = 50;
		}

		public override string Name() {
			return "Curled Page";
		}
		
		public override Bitmap Apply(Bitmap srcImg) {
			// Zero stretch gives no distortion, so the table work is skipped and a copy is
			// returned.
			if (stretch == 0)
				return (Bitmap) srcImg.Clone();

			int width = srcImg.Width;
			int height = srcImg.Height;

			FloatPoint[,] offset = new FloatPoint[width,height];
			Point[,] intOffset = new Point[width,height];

			Point center = default(Point);
			center.X = width / 2;
			center.Y = height / 2;
			
			// prepare offset tables
			double angle, radius, cosAngle, xDistortion, yDistortion;
			int dx, dy;
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					dx = x - center.X;
					dy = y - center.Y;

					// calculate angle and radius of vector
					angle  = Math.Atan2(dy, dx);
					// dx and dy are ints, so dx*dx + dy*dy overflows once the half-diagonal passes
					// about 46,340 pixels.
					radius = Math.Sqrt(dx * dx + dy * dy);

					// calculate distortion
					cosAngle = Math.Cos(angle - Math.PI / 4);
					// cos² of the angle less pi/4 peaks at 1 on the 45 and 225 degree diagonals
					// and is 0 on the other two; at stretch 50 a diagonal point at radius 100 is
					// read from radius 150.
					double r = radius + stretch * radius * cosAngle * cosAngle / 100;

					// calculate x
					xDistortion = center.X + r * Math.Cos(angle);
					if ((xDistortion >= 0) && (xDistortion < width))
					{
						offset[x, y].X = xDistortion;
						intOffset[x, y].X = (int) xDistortion;
					}
					else
					{
						// A sample point outside the image maps to the corner (0,0).
						offset[x, y].X = offset[x, y].Y = 0;
						intOffset[x, y].X = intOffset[x, y].Y = 0;
					}

					// calculate y
					yDistortion = center.Y + r * Math.Sin(angle);
					// The x check is repeated so a point already sent to (0,0) by the x test stays
					// there instead of regaining a y.
					if ((yDistortion >= 0) && (yDistortion < height) &&
						(xDistortion >= 0) && (xDistortion < width))
					{
						offset[x, y].Y = yDistortion;
						intOffset[x, y].Y = (int) yDistortion;
					}
					else
					{
						offset[x, y].X = offset[x, y].Y = 0;
						intOffset[x, y].X = intOffset[x, y].Y = 0;
					}
				}
			}

			// get distorted image
			return this.ApplyBrush(srcImg, Deform.OffsetFilterAntiAlias(srcImg, offset));
		}

		public override void Open(string file) {
			this.Stretch = int.Parse(file);
		}
		
		/// <summary>
		/// Save the settings of the filter
		/// </summary>
		public override string Save() {
			FilterIO FilterIO = new FilterIO();
			return FilterIO.SaveInt1(this.Stretch);
		}
		
		/// <summary>
		/// Get the number of possible parameters for the filter
		/// </summary>
		public override int GetParamCount() {
			return 20;
		}
		
		/// <summary>
		/// (The set of parameters is linear not multidimensional,
		/// so an index is the parameter to use for this filter,
		/// and the index of the next parameter.)
		/// </summary>
		/// <param name="index">Get the new parameters for this filter</param>
		public override void SetParam(int index) {
			// Index 0 to 19 gives stretch 10 to 86 in steps of 4; higher indices pass 100 and are
			// ignored by the setter.
			Stretch = 10 + (4 * index);
		}
		
		/// <summary>
		/// Get the name of the parameter.
		/// </summary>
		public override string GetParamName(int index) {
			// Names the stretch that SetParam would set, and leaves the filter's own as it is.
			return "Stretch = " + (10 + (4 * index)).ToString();
		}
    }
}
