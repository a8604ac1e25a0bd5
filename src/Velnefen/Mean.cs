/*
 * Mean filter: setting Radius builds horizontal and vertical kernels of all ones with that length,
 * and sets both divisors to the length. Correlation2's passes then average each window.
 */
using System;
using System.Drawing.Imaging;

namespace Velnefen
{
	public sealed class Mean : Correlation2
	{
		private int radius;

		public override void Init()
		{
			Radius = 3;
		}

		public override string Name() { return "Mean"; }

		public override void Open(String file)
		{
			// Int32.Parse throws on text that is not an integer, while an even or out-of-range
			// value is dropped by the Radius setter.
			Radius = Int32.Parse(file);
		}

		public override String Save()
		{
			FilterIO filterIO = new FilterIO();
			return filterIO.SaveInt1(Radius);
		}

		/// <summary>
		/// Twenty presets: through SetParam, index 0..19 gives Radius 3, 5, ..., 41.
		/// </summary>
		public override int GetParamCount() { return 20; }

		public override void SetParam(int index)
		{
			Radius = 3+2*index;
		}

		public override String GetParamName(int index) 
		{
			// Names the radius SetParam would set, and leaves the filter's own radius as it is.
			return "Radius = " + (3+2*index);
		}

		public Mean()
		{
			Init();
		}

		public Mean(int radius)
		{
			Radius = radius;
		}

		public int Radius
		{
			get 
			{
				return radius;
			}
			set
			{
				// Rejected values leave the kernel unchanged. radius is the full kernel length, so
				// 3 means a 3x3 window.
				if ( (value < 3) || (value > 99) || (value % 2 == 0) )
					return;
				if (value == radius)
					return;

				radius = value;

				size = radius;

				if (factorsX != null)
					factorsX = null;
				if (factorsY != null)
					factorsY = null;
				factorsX = new int[size];
				factorsY = new int[size];
				for (int x = 0; x < size; x++)
				{
					factorsX[x] = 1;
					factorsY[x] = 1;
				}
				divX = size;
				divY = size;
			}
		}
	}
}
