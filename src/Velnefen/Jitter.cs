/*
 * Produces a frosted-glass effect by filling each output pixel with a source pixel chosen at
 * random up to Radius pixels away on each axis. Both bitmaps are locked as 24-bit RGB and walked
 * with raw pointers. The radius can come from a parsed string, from a parameter index, or from a
 * constructor, and it is saved through FilterIO. The jittered image is then passed with the source
 * to the inherited ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
	public class Jitter : Filter {
		private int radius;
		public override void Init()
		{
			Radius = 2;

		}
		public override string Name()
		{
			return "Frosted Glass";
		}
		public override void Open( string file)
		{
			// Parse string
			Radius = Int32.Parse(file);
		}

		public override string Save()
		{
			FilterIO io = new FilterIO();
			return io.SaveInt1(Radius);
		}
		public override int GetParamCount() 
		{
			return 32/2;
		}
		/// <summary>
		/// Index 0 gives radius 1 and index 15 gives 31, so only odd radii are offered.
		/// </summary>
		public override void SetParam(int index)
		{
			Radius = 1 + index*2;	
		}

		public override string GetParamName(int index)
		{
			return "Radius = " + (1 + index*2).ToString();
		}
		private bool copyBefore = true;			// seed with original before jitter

		public Jitter() 
		{
			Init();
		}


		public Jitter( int radius)
		{
			Radius = radius;
		}

		public int Radius
		{
			get { return radius; }
			set 
			{ 
				// A value outside 1 to 32 is ignored and the previous radius is kept.
				if( value >= 1 && value <= 32 )
				{
					radius = value;
				}
			}
		}

		public bool CopyBefore
		{
			get { return copyBefore; }
			set 
			{ 
				copyBefore = value;
			}
		}

		public override unsafe Bitmap Apply( Bitmap srcImg)
		{

			int width  = srcImg.Width;
			int height = srcImg.Height;

			// Create a new image to receive the jittered pixels
			Bitmap returnImg = new Bitmap(width, height, PixelFormat.Format24bppRgb);

			// Setup for direct bitmap manipulation
			BitmapData returnData = returnImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

			// Calculate adjusts
			int adjustOffset = (srcData.Stride - (width * 3));
			int srcStride = srcData.Stride;

			int sx, sy;
			// rand.Next(radius2) yields 0 to 2r, so subtracting radius gives offsets from -r to r;
			// with radius 2 that is -2 to 2.
			int radius2 = radius * 2 + 1;
			Random rand = new Random();

			// Perform the jitter

			unsafe 
			{
				byte * src = (byte *)srcData.Scan0.ToPointer();
				byte * dst = (byte *)returnData.Scan0.ToPointer();

				// Seeding with the source means pixels whose random source falls outside the image
				// keep their original colour.
				if( copyBefore )
				{
					Win32.memcpy( dst, src, srcStride * height);
				}
				for(int y = 0; y < height; y++)
				{
					for(int x = 0; x < width; x++)
					{
						sx = x + rand.Next(radius2) - radius; 
						sy = y + rand.Next(radius2) - radius; 
						if( sx >= 0 && sy >= 0 && sx < width && sy < height)
						{
							byte * p = src + (sy * srcStride) + sx * 3;

							(*(dst + RGB.R)) = (*(p + RGB.R));
							(*(dst + RGB.G)) = (*(p + RGB.G));
							(*(dst + RGB.B)) = (*(p));
						}
						dst += 3;		
					}
					// Skips the row padding after width*3 bytes so dst starts the next row on its
					// stride.
					dst += adjustOffset;		
				}
			}
			// Prepare for Return
			returnImg.UnlockBits(returnData);
			srcImg.UnlockBits(srcData);

			return ApplyBrush ( srcImg, returnImg);
		}
	}
}
