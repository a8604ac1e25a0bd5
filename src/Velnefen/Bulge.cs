/*
 * Bulges or pinches the image around its centre. Apply works out, for each destination pixel,
 * which source point it should sample, and passes that map to Deform.OffsetFilterAntiAlias.
 * ApplyBrush then combines the deformed image with the source. Amount is kept within -200 to 100
 * and sets the effect's strength and sign, and the parameter list steps through it in 15s.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
	/// <summary>
	/// Summary description for Bulge.
	/// </summary>
	public sealed class Bulge : Filter
	{
		private int amount;

		public override void Init()
		{
			Amount = 50;
		}

		public override string Name()
		{
			return "Bulge";
		}

		public override void Open(string file)
		{
			Amount = Int32.Parse(file);
		}

		public override string Save()
		{
			FilterIO fio = new FilterIO();
			return fio.SaveInt1(Amount);
		}

		public override int GetParamCount()
		{
			// Index 0 to 19 gives Amount -200 to 85 through SetParam.
			return 20;
		}

		public override void SetParam(int index)
		{
			Amount = -200 + 15 * index;
		}

		public override string GetParamName(int index)
		{
			// Names the Amount that SetParam would set, and leaves the filter's own as it is.
			return "Amount = " + (-200 + 15 * index);
		}

		public Bulge()
		{
			Init();
		}
		
		public Bulge(int amount)
		{
			Amount = amount;
		}

		public int Amount
		{
			set
			{
				// An out-of-range value is dropped and the previous one kept.
				if (value < -200 || value > 100) return;
				
				amount = value;
			}
			get
			{
				return amount;
			}
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int height = srcImg.Height;

			FloatPoint[,] xy = new FloatPoint[width, height];
			
			float cx, cy, radius;
			float x, y, distance, k, nx, ny;

			float r;
			float rx;
			float ry;

			cx = (float) width / 2.0f;
			cy = (float) height / 2.0f;

			radius = System.Math.Min(cx, cy);

			k = (float) amount / 100;

			for (int i = 0; i < width; i++)
			{
				rx = (float)i - cx;

				for (int j = 0; j < height; j++)
				{
					ry = (float)j - cy;

					r = (float) System.Math.Sqrt(rx * rx + ry * ry);

					distance = 1 - r / radius;

					// Only pixels inside the circle move. With Amount 50 (k 0.5) and radius 100, a
					// pixel 50 from the centre has distance 0.5 and factor 1 - 0.5 * 0.25 = 0.875,
					// so it samples from 43.75 out. A negative Amount gives a factor above 1
					// instead.
					if (distance > 0)
					{
						distance = 1 - k * distance * distance;
					
						nx = rx * distance;
						ny = ry * distance;

						x = nx + cx;
						y = ny + cy;
					}
					else
					{
						x = (float)i;
						y = (float)j;
					}

					// Points that land off the image fall back to (0, 0).
					if (x < 0 || x >= width) 
					{
						xy[i, j].X = xy[i, j].Y = 0;
						continue;
					}
					xy[i, j].X = x;

					if (y < 0 || y >= height) 
					{
						xy[i, j].X = xy[i, j].Y = 0;
						continue;
					}
					xy[i, j].Y = y;
				}
			}
			
			return ApplyBrush(srcImg, Deform.OffsetFilterAntiAlias(srcImg, xy));
		}
	}
}
