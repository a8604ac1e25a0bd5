/*
 * Builds a new 8-bit grayscale bitmap from a 24-bit RGB bitmap. Each output pixel is a weighted
 * sum of the source pixel's three channels. Each subclass fixes the weights through the base
 * constructor. Apply then passes the source and the result to ApplyBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen {
	public abstract class Grayscale : Filter {
		float cr;
		float cg;
		float cb;

		public override void Init() { }

		public override string Name()
		{
			return "Grayscale";
		}

		public Grayscale(float cr, float cg, float cb) 
		{
		    this.cr = cr;
		    this.cg = cg;
		    this.cb = cb;
		}

		public override unsafe Bitmap Apply(Bitmap srcImg) 
		{
			// Only 24-bit RGB input is accepted, because the loop reads three bytes per pixel.
			if ( srcImg.PixelFormat != PixelFormat.Format24bppRgb )
				throw new ArgumentException();

			int width = srcImg.Width;
			int height = srcImg.Height;

			BitmapData srcData = srcImg.LockBits(
				new Rectangle( 0, 0, width, height ),
				ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb );

			Bitmap bitmap = Image.CreateGrayscaleImage( width, height );

			BitmapData dstData = bitmap.LockBits(
				new Rectangle( 0, 0, width, height ),
				ImageLockMode.ReadWrite,
				PixelFormat.Format8bppIndexed );

			// Rows can be padded past the pixel data. With width 10 and a 32-byte source stride,
			// offset is 32 - 30 = 2 bytes skipped after each row.
			int offset = srcData.Stride - width * 3;
			int offsetD = dstData.Stride - width;

			byte * src = (byte *) srcData.Scan0.ToPointer( );
			byte * dst = (byte *) dstData.Scan0.ToPointer( );

			for ( int y = 0; y < height; y++ ) 
			{
				for ( int x = 0; x < width; x++ ) 
				{
					*dst = (byte)(cr * src[RGB.R] + cg * src[RGB.G] + cb * src[RGB.B]);
					++dst;
					src += 3;
				}
				src += offset;
				dst += offsetD;
			}

			bitmap.UnlockBits( dstData );
			srcImg.UnlockBits( srcData );

			return ApplyBrush(srcImg, bitmap);
		}
	}

	/// <summary>
	/// The BT.709 weights sum to 1.0, so a white pixel maps to 255.
	/// </summary>
	public sealed class GrayscaleBT709 : Grayscale 
	{
		// constructor
		public GrayscaleBT709(  ) : base(0.2125f, 0.7154f, 0.0721f)
		{
		}

		public static int GetGrayscaleBT709(byte R, byte G, byte B)
		{
			return (int)((0.2125f * R) + (0.7154f * G) + (0.0721f * B));
		}
	}
}
