using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace ImageManipulation
{
	/// <summary>
	/// Turns an image into an 8bpp indexed copy. A subclass gives the palette and picks the
	/// index of each pixel.
	/// </summary>
	public abstract class Quantizer
	{
		/// <summary>
		/// Only a single pass over the pixels is made, so singlePass is not kept.
		/// </summary>
		public Quantizer(bool singlePass)
		{
		}

		/// <summary>
		/// The caller owns the returned bitmap. The source is read as 32bpp ARGB, so alpha reaches
		/// QuantizePixel whatever the source format.
		/// </summary>
		public unsafe Bitmap Quantize(Image source)
		{
			int width = source.Width;
			int height = source.Height;
			Rectangle bounds = new Rectangle(0, 0, width, height);

			Bitmap copy = new Bitmap(source);
			Bitmap output = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
			output.Palette = GetPalette(output.Palette);

			BitmapData srcData = copy.LockBits(bounds, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			BitmapData dstData = output.LockBits(bounds, ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);

			// Padding bytes at the end of each row: 4 bytes a pixel in the source, 1 in the output.
			int srcOffset = srcData.Stride - width * 4;
			int dstOffset = dstData.Stride - width;

			byte* src = (byte*)srcData.Scan0.ToPointer();
			byte* dst = (byte*)dstData.Scan0.ToPointer();

			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					*dst = QuantizePixel((Color32*)src);
					src += 4;
					dst++;
				}
				src += srcOffset;
				dst += dstOffset;
			}
			output.UnlockBits(dstData);
			copy.UnlockBits(srcData);
			copy.Dispose();

			return output;
		}

		protected abstract unsafe byte QuantizePixel(Color32* pixel);

		protected abstract ColorPalette GetPalette(ColorPalette original);

		/// <summary>
		/// One 32bpp ARGB pixel as it lies in memory: blue, green, red, alpha. ARGB reads the same
		/// four bytes as one int, so 0xAARRGGBB.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		public struct Color32
		{
			[FieldOffset(0)]
			public byte Blue;
			[FieldOffset(1)]
			public byte Green;
			[FieldOffset(2)]
			public byte Red;
			[FieldOffset(3)]
			public byte Alpha;
			[FieldOffset(0)]
			public int ARGB;
		}
	}
}
