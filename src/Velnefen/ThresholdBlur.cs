using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
	/// <summary>
	/// Implements a blur with preserves edges at certain thresholds.
	/// </summary>
	public class ThresholdBlur : Filter
	{
		// Kernel array.
		protected int[] factors;
		protected int size;
		
		// Blur radius.
		private int radius;
		
		// Maximum difference in color (0-100).
		private int threshold;

		public override void Init()	{ Radius = 20; Threshold = 20; }
		public override String Name()	{ return "Edge Preserving Blur"; }
		public override void Open(String file)
		{
			String[] param = FilterIO.Split(file);
			Radius = Int32.Parse(param[0]);
			Threshold = Int32.Parse(param[1]);
		}
		public override String Save()
		{
			FilterIO IO = new FilterIO();
			return IO.SaveInt2(Radius, Threshold);
		}
		public override int GetParamCount()		{ return 20; }
		/// <summary>
		/// Preset index 0 to 19 gives a radius of 5 to 100.
		/// </summary>
		public override void SetParam(int index)	{ Radius = 5 + 5 * index; }
		public override string GetParamName(int index)
		{
			return "Radius = " + (5 + 5 * index).ToString();
		}
		
		/// <summary>
		/// initializes a new instance of the ThresholdBlur class
		/// </summary>
		public ThresholdBlur()					{ Init(); }
		public ThresholdBlur( int radius, int threshold )	{ Radius = radius; Threshold = threshold; }
		
		/// <summary>
		/// blur radius (5 - 200, default 20).
		/// </summary>
		public int Radius
		{
			get { return radius; }
			set
			{
				// Values outside 5 to 200 are ignored. The kernel is rebuilt only when the radius
				// actually changes.
				if ((value >= 5) && (value <= 200) && (value != radius))
				{
					radius = value;
					UpdateKernel( );
				}
			}
		}
		
		/// <summary>
		/// maximum difference in color (0 - 100)
		/// </summary>
		public int Threshold
		{
			get { return threshold; }
			set
			{
				if ((value >= 0) && (value <= 100))
				{
					threshold = value;
				}
			}
		}
		
		/// <summary>
		/// update kernel factors
		/// </summary>
		private void UpdateKernel()
		{
			// initialize kernel factors
			int		r = ((50 * radius) + 100 ) / 100;
			
			int		ksize;
					
			// size of factor array must be odd number
			ksize = r;
					
			// An odd length keeps one centre tap with the same number of taps on each side.
			if (( ksize % 2 == 0 ) && ( ksize > 0 ))
				ksize--;

			// not less then 3
			if (ksize < 3)
				return;

			// initialize variables
			size = ksize;

			// reallocate array if required
			if (factors != null)
			{
				factors = null;
			}

			factors = new int[size];

			// calculte kernel

			// half size
			ksize /= 2;

			// 2 * r^2
			int	er2 = 2 * radius * radius;
			double x = ksize;
			// The centre weight is scaled so that the outermost tap comes out at 1. For radius 20
			// the half size is 5 and er2 is 800, so the centre is exp(3.125), about 22, and each
			// edge tap is 22.76 * exp(-3.125), which gives 1.
			double quad = Math.Exp(x * x * 100.0 / er2);
			factors[ksize] = (int) quad;

			// all other
			for (int i = 1; i <= ksize; i++)
			{
				double i2 = i;
				int share = (int)(quad * Math.Exp(-i2 * i2 * 100.0 / er2));

				factors[ksize + i] = share;
				factors[ksize - i] = share;
			}
		}
		
		/// <summary>
		/// Apply blur filter
		/// </summary>
		/// <param name="srcImg">Original image</param>
		/// <returns>resultant image</returns>
		public override Bitmap Apply( Bitmap srcImg )
		{
			// If any step throws, the bitmap is returned as it stood at that point. This may
			// include only the horizontal pass.
			try
			{
				// Horizontal pass.
				srcImg = ApplyX(srcImg);
				
				// Vertical pass.
				
				// Take advantage of Microsoft's optimisations and rotate and flip instead.
				srcImg.RotateFlip(RotateFlipType.Rotate90FlipNone);
				
				// Blur in the X axis.
				Bitmap turned = srcImg;
				srcImg = ApplyX(srcImg);
				turned.Dispose();
				
				// Take advantage of Microsoft's optimisations and rotate and flip instead.
				srcImg.RotateFlip(RotateFlipType.Rotate270FlipNone);
			}
			catch
			{
			}
			
			return srcImg;
		}

		/// <summary>
		/// Apply blur image
		/// </summary>
		/// <param name="srcImg">Original image</param>
		/// <returns>Blured image</returns>
		unsafe public Bitmap ApplyX( Bitmap srcImg )
		{
			// get source image size
			int	width	= srcImg.Width;
			int	height	= srcImg.Height;

			PixelFormat PF = PixelFormat.Format24bppRgb;

			// check pixel format
			if ( srcImg.PixelFormat == PixelFormat.Format8bppIndexed) { PF = PixelFormat.Format8bppIndexed; }

			// lock source bitmap data
			BitmapData srcData = srcImg.LockBits(
				new Rectangle( 0, 0, width, height ),
				ImageLockMode.ReadOnly, PF );

			// create new image; an 8bpp result keeps the source's palette
			Bitmap dstImg = new Bitmap( width, height, PF );
			if ( PF == PixelFormat.Format8bppIndexed ) { dstImg.Palette = srcImg.Palette; }

			// lock destination bitmap data
			BitmapData dstData = dstImg.LockBits(
				new Rectangle( 0, 0, width, height ),
				ImageLockMode.ReadWrite, PF );

			// Bytes per pixel. For 8bpp all three channel indices point at the same byte, so one
			// value is filtered three times.
			int	ps = ( PF == PixelFormat.Format8bppIndexed ) ? 1 : 3;
			int	cR = ( ps == 1 ) ? 0 : RGB.R;
			int	cG = ( ps == 1 ) ? 0 : RGB.G;

			// raw data
			int	stride = srcData.Stride;
			// The pointers already move width * ps bytes per row, so only the row padding is
			// skipped here.
			int	rowPadding = stride - width * ps;

			int  y;
			int  x;
			int i;
			int j;
			int halfSize;
			int divisorR;
			int divisorG;
			int divisorB;
			int dR;
			int dG;
			int dB;
			int newSize;
			int factor;

			int n = 0;
			int m = 0;
			
			// calculate half size
			halfSize = size >> 1;

			// use only a half of kernel if image's width is less
			if ( halfSize > width / 2 )
			{
				halfSize = width / 2;
			}

			byte * src;
				System.IntPtr ptr = srcData.Scan0;
				src = (byte*) ptr.ToPointer();
			byte * dst;
				ptr = dstData.Scan0;
				dst = (byte*) ptr.ToPointer( );
			
			for ( y = 0; y < height; y++, src += rowPadding, dst += rowPadding )
			{
				// for the left border of the image
				for ( x = 0; x < halfSize; x++, src += ps, dst += ps )
				{
					// initial values
					int	r = src[cR];
					int	g = src[cG];
					int	b = src[0];

					// The kernel index for neighbour i is j = hk + i = i - x + (size >> 1), so the
					// centre pixel uses the kernel's own centre even when halfSize is capped.
					int	hk = (size >> 1) - x;

					// apply 
					dR		= 0;
					dG		= 0;
					dB		= 0;
					divisorR	= 0;
					divisorG	= 0;
					divisorB	= 0;

					// At the left border only neighbours from column 0 onward are read. Columns
					// outside the image are left out of both the sum and the divisor.
					newSize = x + halfSize + 1;

					if ( newSize > width )
					{
						newSize = width;
					}

					for ( i = 0; i < newSize; i++ )	// 0
					{
						j			= hk + i;
						factor		= factors[j];

						byte * p	= ( src + ( i - x ) * ps );

						n			= r - p[cR];
						
						// Each channel is tested separately. A neighbour counts only where its
						// value is within the threshold of the centre's. The centre itself always
						// passes, since its difference is 0.
						if ((n >= -this.threshold) && (n <= this.threshold))
						{
							divisorR	+= factor;
							dR			+= factor * p[cR];
						}

						n			= g - p[cG];

						if ((n >= -this.threshold) && (n <= this.threshold))
						{
							divisorG	+= factor;
							dG		    += factor * p[cG];
						}

						n			= b - p[0];

						if ((n >= -this.threshold) && (n <= this.threshold))
						{
							divisorB	+= factor;
							dB			+= factor * p[0];
						}
					}

					// fit the result
					if ( divisorR != 0 )
						dR /= divisorR;
					if ( divisorG != 0 )
						dG /= divisorG;
					if ( divisorB != 0 )
						dB /= divisorB;

					// Clamps each channel to a byte before it is stored.
					dst[cR] = (dR > 255) ? (byte) 255 : ((dR < 0) ? (byte) 0: (byte) dR);
					dst[cG] = (dG > 255) ? (byte) 255 : ((dG < 0) ? (byte) 0: (byte) dG);
					dst[0] = (dB > 255) ? (byte) 255 : ((dB < 0) ? (byte) 0: (byte) dB);
				}

				// process middle part of the line
				for ( x = halfSize; x < width - halfSize; x++, src += ps, dst += ps )
				{
					// initial values
					int	r = src[cR];
					int	g = src[cG];
					int	b = src[0];

					int	hk = (size >> 1) - x;

					// apply
					dR		= 0;
					dG		= 0;
					dB		= 0;
					divisorR	= 0;
					divisorG	= 0;
					divisorB	= 0;


					for ( i = x - halfSize; i <= x + halfSize; i++ )	// 1
					{
						j			= hk + i;
						factor		= factors[j];

						byte * p	= ( src + ( i - x ) * ps );
						
						n			= r - p[cR];
						
						if ((n >= -this.threshold) && (n <= this.threshold))
						{
							divisorR	+= factor;
							dR			+= factor * p[cR];
						}
					
						n			= g - p[cG];
					
						if ((n >= -this.threshold) && (n <= this.threshold))
						{
							divisorG	+= factor;
							dG		    += factor * p[cG];
						}

						n			= b - p[0];
					
						if ((n >= -this.threshold) && (n <= this.threshold))
						{
							divisorB	+= factor;
							dB			+= factor * p[0];
						}
					}

					// fit the result
					if ( divisorR != 0 )
						dR /= divisorR;
					if ( divisorG != 0 )
						dG /= divisorG;
					if ( divisorB != 0 )
						dB /= divisorB;

					dst[cR] = (dR > 255) ? (byte) 255 : ((dR < 0) ? (byte) 0: (byte) dR);
					dst[cG] = (dG > 255) ? (byte) 255 : ((dG < 0) ? (byte) 0: (byte) dG);
					dst[0] = (dB > 255) ? (byte) 255 : ((dB < 0) ? (byte) 0: (byte) dB);
				}

				// for the right border of the image
				for ( x = width - halfSize; x < width; x++, src += ps, dst += ps )
				{
					// initial values
					int	r = src[cR];
					int	g = src[cG];
					int	b = src[0];

					int	hk = (size >> 1) - x;

					//apply
					dR		= 0;
					dG		= 0;
					dB		= 0;
					divisorR	= 0;
					divisorG	= 0;
					divisorB	= 0;

					// At the right border only neighbours up to the last column are read, starting
					// halfSize pixels to the left.
					m = x - halfSize;
					if ( m < 0 )
						m = 0;

					for ( i = m; i < width; i++ )
					{
						j			= hk + i;
						factor		= factors[j];
						byte * p	= ( src + ( i - x ) * ps );
						
						n			= r - p[cR];
						
						if ((n >= -this.threshold) && (n <= this.threshold))
						{
							divisorR	+= factor;
							dR			+= factor * p[cR];
						}
					
						n			= g - p[cG];
					
						if ((n >= -this.threshold) && (n <= this.threshold))
						{
							divisorG	+= factor;
							dG		    += factor * p[cG];
						}

						n			= b - p[0];
					
						if ((n >= -this.threshold) && (n <= this.threshold))
						{
							divisorB	+= factor;
							dB			+= factor * p[0];
						}
					}

					// fit the result
					if ( divisorR != 0 )
						dR /= divisorR;
					if ( divisorG != 0 )
						dG /= divisorG;
					if ( divisorB != 0 )
						dB /= divisorB;

					dst[cR] = (dR > 255) ? (byte) 255 : ((dR < 0) ? (byte) 0: (byte) dR);
					dst[cG] = (dG > 255) ? (byte) 255 : ((dG < 0) ? (byte) 0: (byte) dG);
					dst[0] = (dB > 255) ? (byte) 255 : ((dB < 0) ? (byte) 0: (byte) dB);
				}
			} //y

			// unlock images
			dstImg.UnlockBits( dstData );
			srcImg.UnlockBits( srcData );


			return ApplyBrush( srcImg, dstImg );
		}
	}
}
