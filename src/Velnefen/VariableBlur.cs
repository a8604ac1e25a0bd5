using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
	/// <summary>
	/// Implements a blur with variable blur radius.
	/// </summary>
	public class VariableBlur : Filter
	{
		// blur radius
		private int radius = 0;
		
		public override void Init()					{ Radius = 10; }
		public override String Name()				{ return "Variable Blur"; }
		public override void Open(String file)			{ Radius = Int32.Parse(file); }
		public override String Save()				{ FilterIO IO = new FilterIO(); return IO.SaveInt1(Radius); }
		public override int GetParamCount()			{ return 12; }
		/// <summary>
		/// Preset index 0 to 11 gives a radius of 2 to 24 in steps of 2.
		/// </summary>
		public override void SetParam(int index)		{ Radius = 2 + 2 * index; }
		
		/// <summary>
		/// initializes a new instance of the VariableBlur class
		/// </summary>
		public VariableBlur()					{ Init(); }
		public VariableBlur( int radius )			{ Radius = radius; }
		
		/// <summary>
		/// blur radius (0 - no change)
		/// </summary>
		public int Radius
		{
			get { return radius; }
			set
			{
				// Values outside 0 to 100 are ignored without an error, so the radius keeps its
				// previous value.
				if ((value >= 0) && (value <= 100) && (value != radius))
				{
					radius = value;
				}
			}
		}
		
		
		/// <summary>
		/// Gives a fraction of the radius that grows from 0 at the left edge towards 1 at the
		/// right. For example, with width 200, x 100 and radius 10, the fraction is 0.5 and the
		/// window is 5 pixels each side.
		/// </summary>
		protected virtual float blurRadiusAt( int x, int y, int width, int height )
		{
			return (float) x / (float) width;
		}
		
		/// <summary>
		/// Apply blur filter
		/// </summary>
		/// <param name="srcImg">Original image</param>
		/// <returns>resultant image</returns>
		public override Bitmap Apply( Bitmap srcImg )
		{
			// The same horizontal pass runs on the image turned 90 degrees, which blurs it
			// vertically. It is then turned back so the output keeps the input orientation.
			Bitmap turned = ApplyX(srcImg);
			turned.RotateFlip(RotateFlipType.Rotate90FlipNone);
			srcImg = ApplyX(turned, true);
			turned.Dispose();
			srcImg.RotateFlip(RotateFlipType.Rotate270FlipNone);
			
			return srcImg;
		}
		
		/// <param name="turned">The image is turned a quarter clockwise, so the blur radius is
		/// taken where the pixel lies in the unturned image: column y, row width - 1 - x.</param>
		protected unsafe Bitmap ApplyX( Bitmap srcImg, bool turned = false )
		{
			// A zero radius needs no averaging. A copy is returned so the caller always gets a new
			// bitmap.
			if (radius == 0)
			{
				return (Bitmap) srcImg.Clone( );
			}
			
			// get source image size
			int	width	= srcImg.Width;
			int	height	= srcImg.Height;
			PixelFormat PF = PixelFormat.Format24bppRgb;
	
			// create new image
			Bitmap dstImg = new Bitmap( width, height, PF );
	
			// lock images
			BitmapData dstData = dstImg.LockBits(
				new Rectangle( 0, 0, width, height ), 
				ImageLockMode.ReadWrite, PF );
	
			BitmapData srcData = srcImg.LockBits(
				new Rectangle( 0, 0, width, height ), 
				ImageLockMode.ReadOnly, PF );
	
			// Rows are padded up to the stride, so the pointers skip this many bytes after each
			// row.
			int offset = srcData.Stride - width * 3;
			int lastIndex = width - 1;
			
			// red, green and blue accumulation
			int[]	accR = new int[width];
			int[]	accG = new int[width];
			int[]	accB = new int[width];
	
			int count;
			byte* src;
			byte* dst;
			int i, j, k;
			
			src			= (byte*) srcData.Scan0.ToPointer( );
			dst			= (byte*) dstData.Scan0.ToPointer( );
			
			// for each line
			for ( int y = 0; y < height; y++ )
			{
				// for each pixel
				for ( int x = 0; x < width; x++, src += 3 )
				{
					i		= x;
					// Running sums along the row: accR[i] holds the sum of red over pixels 0 to i.
					// Any window sum is then one subtraction.
					accR[i]	= *( src + RGB.R );
					accG[i]	= *( src + RGB.G );
					accB[i]	= *src;
					
					if ( x != 0 )
					{
						accR[i] += accR[i - 1];
						accG[i] += accG[i - 1];
						accB[i] += accB[i - 1];
					}
				}

				// for each pixel
				for ( int x = 0; x < width; x++ )
				{
					// calculate average
					count	= (int) ( ( turned ? blurRadiusAt( y, width - 1 - x, height, width ) : blurRadiusAt( x, y, width, height ) ) * radius );
					// The window covers count pixels on each side plus the centre.
					int	size	= count * 2 + 1;
					int	outR	= 0;
					int	outG	= 0;
					int	outB	= 0;

					// If the window runs past the right edge, the last pixel is counted once for
					// each missing position, as if it repeated.
					k = x + count;
					if ( k > lastIndex )
					{
						int excess	= k - lastIndex;
						int	lk	= lastIndex;
						outR	+= ( accR[lk] - ( lk > 0 ? accR[lk - 1] : 0 ) ) * excess;
						outG	+= ( accG[lk] - ( lk > 0 ? accG[lk - 1] : 0 ) ) * excess;
						outB	+= ( accB[lk] - ( lk > 0 ? accB[lk - 1] : 0 ) ) * excess;
						k		= lastIndex;
					}

					// j is the index just before the window, because accR[k] - accR[j] sums pixels
					// j+1 to k.
					j = x - count - 1;
					if ( j < 0 )
					{
						// j is negative here, so this adds pixel 0 once for each position left of
						// the image, -j times in all. Setting j to 0 then leaves pixel 0 to the
						// subtraction.
						outR	-= accR[0] * j;
						outG	-= accG[0] * j;
						outB	-= accB[0] * j;
						j		= 0;
					}

					outR	+= accR[k] - accR[j];
					outG	+= accG[k] - accG[j];
					outB	+= accB[k] - accB[j];

					// The sum always spans size positions, so the result stays within 0 to 255.
					// For example, 11 pixels of value 100 sum to 1100, and 1100 / 11 gives 100.
					dst[RGB.R]	= (byte) ( outR / size );
					dst[RGB.G]	= (byte) ( outG / size );
					dst[RGB.B]	= (byte) ( outB / size );
					dst += 3;
				}

				src += offset;
				dst += offset;
			}

			// unlock images
			dstImg.UnlockBits( dstData );
			srcImg.UnlockBits( srcData );


			return ApplyBrush( srcImg, dstImg );
		}
	}
}
