/*
 * Applies a separable correlation filter. Apply runs a horizontal pass with factorsX, then a
 * vertical pass with factorsY over that result, and disposes the intermediate bitmap. Each pass
 * locks the source and a new destination bitmap of the same size and walks the pixels with raw
 * pointers. For each channel it sums the weighted neighbours, divides by the weight sum and clamps
 * the result to 0..255. Near the borders only taps that land inside the image are used, and the
 * division uses the sum of those taps.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
	public class Correlation2 : Filter
	{
		/// <summary>
		/// Per-tap weights for each pass. Index size&gt;&gt;1 is the centre tap; lower indices lie
		/// left of or above the pixel.
		/// </summary>
		protected int[] factorsX;
		protected int[] factorsY;
		/// <summary>
		/// Kernel length, always odd; the half-width is size&gt;&gt;1. divX and divY hold the sums
		/// of all taps and are used for interior pixels.
		/// </summary>
		protected int size;
		protected int divX;
		protected int divY;

		public override void Init()
		{
		}

		/// <summary>
		/// Leaves every field unset, so a subclass must set size, both factor arrays and both
		/// divisors before Apply runs.
		/// </summary>
		protected Correlation2()
		{
		}

		public Correlation2(int[] factorsX, int[] factorsY)
		{
			size = factorsX.GetLength(0);
			// Both kernels must have the same odd length from 3 to 101. The centre tap then sits
			// at size>>1, and the half-width is at most 50.
			if ( (size != factorsY.GetLength(0)) || (size < 3) || (size > 101) || (size % 2 == 0) )
				throw new ArgumentException();

			this.factorsX = factorsX;
			this.factorsY = factorsY;
			divX = 0;
			divY = 0;
			// The sums are kept even when they come out zero or negative; each pass skips the
			// division when its sum is zero.
			for(int i = 0; i < size; i++)
			{
				divX += factorsX[i];
				divY += factorsY[i];
			}
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			// srcImg now names the horizontal result, so the Dispose below frees that intermediate
			// once ApplyY has read it.
			srcImg = ApplyX(srcImg);
			if (srcImg == null)
				return null;
			Bitmap dstImg = ApplyY(srcImg);
			srcImg.Dispose();
			return dstImg;
		}

		public unsafe Bitmap ApplyX(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int height = srcImg.Height;
			// Any format other than 8bpp indexed is read through LockBits as 24bpp RGB, so the
			// output is either 8bpp with the source palette or 24bpp.
			PixelFormat pxf = (srcImg.PixelFormat == PixelFormat.Format8bppIndexed) ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb;
			BitmapData bd = srcImg.LockBits( new Rectangle(0, 0, width, height), 
				ImageLockMode.ReadOnly, pxf );
			Bitmap dstImg = new Bitmap( width, height, pxf );
			// An 8bpp result keeps the source's palette, so its levels read as before.
			if (pxf == PixelFormat.Format8bppIndexed)
				dstImg.Palette = srcImg.Palette;
			BitmapData bdDst = dstImg.LockBits( new Rectangle(0, 0, width, height), 
				ImageLockMode.ReadWrite, pxf );
			// ps is the number of bytes per pixel. For 8bpp all three channel offsets are 0, so
			// the single byte is summed three times and written back three times with the same
			// value.
			int ps = (pxf == PixelFormat.Format8bppIndexed) ? 1 : 3;
			int cR = (ps == 1) ? 0 : RGB.R;
			int cG = (ps == 1) ? 0 : RGB.G;
			int cB = (ps == 1) ? 0 : RGB.B;
			int stride = bd.Stride;
			// offset skips the padding bytes at the end of each row, since Stride can exceed
			// width*ps. Source and destination paddings are tracked separately.
			int offset = stride - width*ps;
			int offsetDst = bdDst.Stride - width*ps;

			int x, y, i, sum, r, g, b, f;
			int radius = size >> 1;
			// Caps the half-width so the left and right edge loops cannot overlap on narrow
			// images. The taps are still read from the kernel's own centre, size>>1, and
			// the interior divides by the sum of the central taps it uses.
			int div = divX;
			// Example: size 7 on an image 4 pixels wide gives radius 3 > 2, so radius becomes 2
			// and div = factorsX[1] + ... + factorsX[5].
			if (radius > width/2)
			{
				radius = width/2;
				for (div = 0, i = (size>>1)-radius; i <= (size>>1)+radius; i++)
					div += factorsX[i];
			}
			unsafe
			{
				int beyond;
				byte * p = (byte *)bd.Scan0.ToPointer();
				byte * p1, pDst = (byte *)bdDst.Scan0.ToPointer();

				for(y = 0; y < height; y++)
				{
					// Left-edge pixels use the taps for columns 0 to min(x+radius, width-1).
					// Example with size 5 at x = 0: columns 0..2 use factorsX[2], [3] and [4], and
					// the result is divided by the sum of those three.
					for(x = 0; x < radius; x++, p += ps, pDst += ps)
					{
						sum = r = g = b = 0;
						beyond = x+radius+1;
						if (beyond > width)
							beyond = width;
						for( i = 0; i < beyond; i++ )
						{
							f = factorsX[i-x+(size>>1)];
							sum += f;
							// p1 stays in the current row; (i-x)*ps steps whole pixels to the left
							// or right of p.
							p1 = p + (i-x)*ps;
							r += f*p1[cR];
							g += f*p1[cG];
							b += f*p1[cB];
						}
						if (sum != 0)
						{
							// Integer division truncates toward zero, so a weighted sum of -7 over
							// 2 gives -3 before clamping.
							r /= sum;
							g /= sum;
							b /= sum;
						}
						// The clamp keeps results from negative weights, or from sums below the
						// full total, from wrapping when cast to byte.
						pDst[cR] = (byte)((r > 255)?255:((r < 0)?0:r));
						pDst[cG] = (byte)((g > 255)?255:((g < 0)?0:g));
						pDst[cB] = (byte)((b > 255)?255:((b < 0)?0:b));
					}
					// Interior pixels see the full window x-radius..x+radius, which the radius cap
					// keeps inside the row.
					for(; x < width-radius; x++, p += ps, pDst += ps)
					{
						r = g = b = 0;
						for( i = x-radius; i <= x+radius; i++ )
						{
							f = factorsX[i-x+(size>>1)];
							p1 = p + (i-x)*ps;
							r += f*p1[cR];
							g += f*p1[cG];
							b += f*p1[cB];
						}
						// Interior pixels use the precomputed sum; a zero sum leaves the raw
						// weighted value, then clamped.
						if (div != 0)
						{
							r /= div;
							g /= div;
							b /= div;
						}
						pDst[cR] = (byte)((r > 255)?255:((r < 0)?0:r));
						pDst[cG] = (byte)((g > 255)?255:((g < 0)?0:g));
						pDst[cB] = (byte)((b > 255)?255:((b < 0)?0:b));
					}
					// Right-edge pixels mirror the left edge: the taps run from x-radius to the
					// last column, and sum holds only those taps.
					for(; x < width; x++, p += ps, pDst += ps)
					{
						sum = r = g = b = 0;
						beyond = x-radius;
						if (beyond < 0)
							beyond = 0;
						for( i = beyond; i < width; i++ )
						{
							f = factorsX[i-x+(size>>1)];
							sum += f;
							p1 = p + (i-x)*ps;
							r += f*p1[cR];
							g += f*p1[cG];
							b += f*p1[cB];
						}
						if (sum != 0)
						{
							r /= sum;
							g /= sum;
							b /= sum;
						}
						pDst[cR] = (byte)((r > 255)?255:((r < 0)?0:r));
						pDst[cG] = (byte)((g > 255)?255:((g < 0)?0:g));
						pDst[cB] = (byte)((b > 255)?255:((b < 0)?0:b));
					}
					// Each pointer crosses its own row padding, so both start the next row at its
					// first pixel.
					p += offset;
					pDst += offsetDst;
				}
			}
			dstImg.UnlockBits(bdDst);
			srcImg.UnlockBits(bd);
			return ApplyBrush(srcImg, dstImg);
		}

		/// <summary>
		/// Uses the same three-region scheme as ApplyX, but along columns. Neighbours are whole
		/// rows apart, radius is capped at height/2, and div is rebuilt from the central factorsY
		/// taps.
		/// </summary>
		public unsafe Bitmap ApplyY(Bitmap srcImg)
		{
			int width = srcImg.Width;
			int height = srcImg.Height;
			PixelFormat pxf = (srcImg.PixelFormat == PixelFormat.Format8bppIndexed) ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb;
			BitmapData bd = srcImg.LockBits( new Rectangle(0, 0, width, height), 
				ImageLockMode.ReadOnly, pxf );
			Bitmap dstImg = new Bitmap( width, height, pxf );
			if (pxf == PixelFormat.Format8bppIndexed)
				dstImg.Palette = srcImg.Palette;
			BitmapData bdDst = dstImg.LockBits( new Rectangle(0, 0, width, height), 
				ImageLockMode.ReadWrite, pxf );
			int ps = (pxf == PixelFormat.Format8bppIndexed) ? 1 : 3;
			int cR = (ps == 1) ? 0 : RGB.R;
			int cG = (ps == 1) ? 0 : RGB.G;
			int cB = (ps == 1) ? 0 : RGB.B;
			int stride = bd.Stride;
			int offset = stride - width*ps;
			int offsetDst = bdDst.Stride - width*ps;

			int x, y, i, sum, r, g, b, f;
			int radius = size >> 1;
			int div = divY;
			if (radius > height/2)
			{
				radius = height/2;
				for (div = 0, i = (size>>1)-radius; i <= (size>>1)+radius; i++)
					div += factorsY[i];
			}
			unsafe
			{
				int beyond;
				byte * p = (byte *)bd.Scan0.ToPointer();
				byte * p1, pDst = (byte *)bdDst.Scan0.ToPointer();

				// Top rows use rows 0..min(y+radius, height-1). Every pixel in such a row shares
				// the same vertical clipping, so the x loop covers the full row.
				for(y = 0; y < radius; y++)
				{
					for(x = 0; x < width; x++, p += ps, pDst += ps)
					{
						sum = r = g = b = 0;
						beyond = y+radius+1;
						if (beyond > height)
							beyond = height;
						for( i = 0; i < beyond; i++ )
						{
							f = factorsY[i-y+(size>>1)];
							sum += f;
							// Vertical steps move by the source stride, so the row padding is
							// crossed correctly.
							p1 = p + (i-y)*stride;
							r += f*p1[cR];
							g += f*p1[cG];
							b += f*p1[cB];
						}
						if (sum != 0)
						{
							r /= sum;
							g /= sum;
							b /= sum;
						}
						pDst[cR] = (byte)((r > 255)?255:((r < 0)?0:r));
						pDst[cG] = (byte)((g > 255)?255:((g < 0)?0:g));
						pDst[cB] = (byte)((b > 255)?255:((b < 0)?0:b));
					}
					p += offset;
					pDst += offsetDst;
				}
				for(; y < height-radius; y++)
				{
					for(x = 0; x < width; x++, p += ps, pDst += ps)
					{
						r = g = b = 0;
						for( i = y-radius; i <= y+radius; i++ )
						{
							f = factorsY[i-y+(size>>1)];
							p1 = p + (i-y)*stride;
							r += f*p1[cR];
							g += f*p1[cG];
							b += f*p1[cB];
						}
						if (div != 0)
						{
							r /= div;
							g /= div;
							b /= div;
						}
						pDst[cR] = (byte)((r > 255)?255:((r < 0)?0:r));
						pDst[cG] = (byte)((g > 255)?255:((g < 0)?0:g));
						pDst[cB] = (byte)((b > 255)?255:((b < 0)?0:b));
					}
					p += offset;
					pDst += offsetDst;
				}
				// Bottom rows use rows y-radius up to height-1, divided by the sum of those taps.
				for(; y < height; y++)
				{
					for(x = 0; x < width; x++, p += ps, pDst += ps)
					{
						sum = r = g = b = 0;
						beyond = y-radius;
						if (beyond < 0)
							beyond = 0;
						for( i = beyond; i < height; i++ )
						{
							f = factorsY[i-y+(size>>1)];
							sum += f;
							p1 = p + (i-y)*stride;
							r += f*p1[cR];
							g += f*p1[cG];
							b += f*p1[cB];
						}
						if (sum != 0)
						{
							r /= sum;
							g /= sum;
							b /= sum;
						}
						pDst[cR] = (byte)((r > 255)?255:((r < 0)?0:r));
						pDst[cG] = (byte)((g > 255)?255:((g < 0)?0:g));
						pDst[cB] = (byte)((b > 255)?255:((b < 0)?0:b));
					}
					p += offset;
					pDst += offsetDst;
				}
			}
			dstImg.UnlockBits(bdDst);
			srcImg.UnlockBits(bd);
			return ApplyBrush(srcImg, dstImg);
		}
	}
}
