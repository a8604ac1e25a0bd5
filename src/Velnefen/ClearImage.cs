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

			// The clone keeps the source size and pixel format, so the cleared copy matches the
			// source for blending through the brush.
			Bitmap tmp = (Bitmap) srcImg.Clone();
			Graphics gp = Graphics.FromImage(tmp);

			// The whole copy is overwritten, so no source pixels survive before the brush blend.
			gp.Clear(color);

			gp.Dispose();
			gp = null;

			return ApplyBrush(srcImg, tmp);			
		}
	}
}
