/*
 * Tints the image sepia. Each pixel's luminance is shifted into a warm tone per channel and
 * blended with the original, and Percentage (0 to 100, default 100) gives the tone's weight. Only
 * 24-bit RGB sources are accepted; any other format throws ArgumentException. Save writes
 * Percentage as plain text and Open parses it back, and the parameter list steps Percentage down
 * from 100 in 5s.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
	/// <summary>
	/// Summary description for Sepia.
	/// </summary>
	public sealed class Sepia : Filter
	{
		private int p;

		public override void Init()
		{
			Percentage = 100;
		}

		public override string Name()
		{
			return "Sepia";
		}

		public override void Open(string file)
		{
			Percentage = Int32.Parse(file);
		}

		public override string Save()
		{
			return Percentage.ToString();
		}

		public override int GetParamCount()
		{
			return 20;
		}

		public override void SetParam(int index)
		{
			// Index 0 to 19 gives 100 down to 5.
			Percentage = 100 - 5 * index;
		}

		public override string GetParamName(int index)
		{
			return "Percentage = " + (100 - 5 * index);
		}

		public Sepia()
		{
			Init();
		}
		
		public int Percentage
		{
			set
			{
				// Out-of-range values, including ones read by Open, are ignored.
				if (value < 0 || value > 100) return;
				
				p = value;
			}
			get
			{
				return p;
			}
		}
	
		public override Bitmap Apply(Bitmap srcImg)
		{
			// check pixel format
			if (srcImg.PixelFormat != PixelFormat.Format24bppRgb)
				throw new ArgumentException();

			// get source image size
			int width  = srcImg.Width;
			int height = srcImg.Height;

			Bitmap dest = new Bitmap(width, height, PixelFormat.Format24bppRgb);

			// lock dest image
			BitmapData destData = dest.LockBits(
				new Rectangle(0, 0, width, height), 
				ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

			// lock source image
			BitmapData srcData = srcImg.LockBits(
				new Rectangle(0, 0, width, height), 
				ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

			int offset = srcData.Stride - width * 3;

			unsafe
			{
				byte* src, dst;
				byte gray;
				int tmp;

				src = (byte *) srcData.Scan0.ToPointer();
				dst = (byte *) destData.Scan0.ToPointer();

				// processing
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++, src += 3, dst += 3)
					{
						// The weights sum to 1, so gray stays within 0 to 255.
						gray = (byte) (0.299 * src[RGB.R] +
							0.587 * src[RGB.G] +
							0.114 * src[RGB.B]);

						// r
						tmp = gray + 49;
						// The tone is gray + 49, gray - 14 and gray - 56, clamped to 0 to 255. The
						// blend uses integer division, which truncates. Pixel (200, 100, 50) gives
						// gray 124 and tone (173, 110, 68), and at Percentage 50 it becomes (186,
						// 105, 59).
						dst[RGB.R] = (byte) ((
							p * ((tmp > 255) ? 255 : tmp) +
							(100 - p) * src[RGB.R]) / 100);

						// g
						tmp = gray - 14;
						dst[RGB.G] = (byte) ((
							p * ((tmp < 0) ? 0 : tmp) +
							(100 - p) * src[RGB.G]) / 100);

						// b
						tmp = gray - 56;
						dst[RGB.B] = (byte) ((
							p * ((tmp < 0) ? 0 : tmp) +
							(100 - p) * src[RGB.B]) / 100);
					}
					src += offset;
					dst += offset;
				}
			}

			// unlock destination images
			dest.UnlockBits(destData);

			// unlock source images
			srcImg.UnlockBits(srcData);

			return ApplyBrush(srcImg, dest);
		}
	}
}
