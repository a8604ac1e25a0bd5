/*
 * Paints a copy of the source entirely in FillColor, which is white by default, and hands the
 * source and the copy to ApplyBrush; the Graphics is disposed before the return.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
	/// <summary>
	/// Summary description for ClearImage.
	/// </summary>
	public sealed class ClearImage : Filter
	{
		private Color color;

		public override void Init()
		{
			FillColor = Color.White;
		}

		public override string Name()
		{
			return "Clear Image";
		}

		public ClearImage()
		{
			Init();
		}

		public ClearImage(Color fillColor)
		{
			FillColor = fillColor;
		}

		public Color FillColor
		{
			set
			{
				color = value;
			}
			get
			{
				return color;
			}
		}

		public override Bitmap Apply(Bitmap srcImg)
		{
			int w  = srcImg.Width;
			int h = srcImg.Height;

			// Cloning keeps the source's size and pixel format for the filled result.
			Bitmap dstImg = (Bitmap) srcImg.Clone();
			Graphics g = Graphics.FromImage(dstImg);

			g.Clear(color);

			g.Dispose();
			g = null;

			return ApplyBrush(srcImg, dstImg);			
		}
	}
}
