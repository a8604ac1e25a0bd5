/*
 * Copies the source into a new 24-bit bitmap while reordering each pixel's red, green and blue
 * bytes according to type, which is set only through the constructor and is 1 by default. The
 * source and the result then go to ApplyBrush. Types 1 to 5 each pick one reordering; any other
 * value writes no pixel bytes.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
	/// <summary>
	/// Summary description for RotateChannels.
	/// </summary>
	public sealed class RotateChannels : Filter
	{
		private int type;

		public override void Init()
		{
			this.type = 1;
		}

		public override string Name()
		{
			return "Rotate Channels";
		}

		public RotateChannels()
		{
			Init();
		}

		public RotateChannels(int type)
		{
			this.type = type;
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			// get width and height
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

			// get source image offset
			int offset = srcData.Stride - width * 3;

			unsafe
			{
				byte * src, dst;

				src = (byte *) srcData.Scan0.ToPointer();
				dst = (byte *) destData.Scan0.ToPointer();

				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++, src += 3, dst += 3)
					{
						// Types 1, 3 and 4 swap one pair: G with B, R with B, and R with G. Types
						// 2 and 5 move all three channels: 2 takes R from B, G from R and B from
						// G, and 5 takes R from G, G from B and B from R.
						switch(type)
						{
							case 1:
								dst[RGB.R] = src[RGB.R];
								dst[RGB.G] = src[RGB.B];
								dst[RGB.B] = src[RGB.G];
								break;

							case 2:
								dst[RGB.R] = src[RGB.B];
								dst[RGB.G] = src[RGB.R];
								dst[RGB.B] = src[RGB.G];
								break;

							case 3:
								dst[RGB.R] = src[RGB.B];
								dst[RGB.G] = src[RGB.G];
								dst[RGB.B] = src[RGB.R];
								break;

							case 4:
								dst[RGB.R] = src[RGB.G];
								dst[RGB.G] = src[RGB.R];
								dst[RGB.B] = src[RGB.B];
								break;

							case 5:
								dst[RGB.R] = src[RGB.G];
								dst[RGB.G] = src[RGB.B];
								dst[RGB.B] = src[RGB.R];
								break;
						}
					}
					// Skips the row padding so both pointers start at the next row.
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
