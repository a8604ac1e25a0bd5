/*
 * Renders a gradient the size of the source image, optionally overlays a threshold mask of that
 * source, and hands source and result to ApplyBrush. GetGradientBrush picks a linear, bilinear,
 * radial or square brush from the current type, LeftSurround and RightCenter colors and angle, and
 * both Draw and Apply fill with it. Init sets defaults, the copy constructor copies every setting,
 * and Save and Open turn the settings into text and back in one fixed field order. In threshold
 * mode (th), Apply reads Min, Invert and ThresholdColor through thresholdImg and thresholdChanged.
 */
namespace Velnefen
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Drawing.Drawing2D;
	public sealed class Gradient: Filter {
		private int angle;
		private GradientType type;

		public bool th = false;
		private Bitmap thresholdImg = null;
		private Color color;
		private int min;
		private bool invert = false;

		public override void Init() {
			type = GradientType.Linear;
			RightCenter = Color.FromArgb(128,0,128);
			LeftSurround = Color.FromArgb(0,128,255);
			Angle = 0;

			Min = 110;
			Invert = false;
			ThresholdColor = Color.Black;
			thresholdChanged = true;
		}

		public override string Name() { 
			return "Gradient";
		}

		/// <summary>
		/// Fields are read in the order Save writes them: type number, angle, center, surround,
		/// min, invert, threshold color, so a change to one method needs the same change in the
		/// other.
		/// </summary>
		public override void Open(string file) {
			string [] words = FilterIO.Split(file);
			int index = 0;
			Type = (GradientType) int.Parse(words[index++]);
			Angle = int.Parse(words[index++]);
			RightCenter = FilterIO.StringToColor(words[index++]);
			LeftSurround = FilterIO.StringToColor(words[index++]);
			Min = int.Parse(words[index++]);
			Invert = bool.Parse(words[index++]);
			ThresholdColor = FilterIO.StringToColor(words[index++]);
			thresholdChanged = true;
		}

		public override string Save() {
			FilterIO f = new FilterIO();
			return ((int) Type) + f.SEPERATOR +
				f.SaveInt1Color2(Angle, RightCenter, LeftSurround) + f.SEPERATOR +
				f.SaveInt1Bool1Color1(Min, Invert, ThresholdColor);
		}

		public bool thresholdChanged = true;

		private Color tpcColor = Color.FromArgb(255,255,254);

		public Gradient() {
			Init();
		}

		public Gradient(bool threshold) {
			th = threshold;
			Init();
		}

		public Gradient(Gradient gradient) {
			Type = gradient.Type;
			RightCenter = gradient.RightCenter;
			LeftSurround = gradient.LeftSurround;
			Angle = gradient.Angle;
			th = gradient.th;
			ThresholdColor = gradient.ThresholdColor;
			Min = gradient.Min;
			Invert = gradient.Invert;
		}

		public GradientType Type {
					
			get {
				return type; 
			}
			set {
				type = value;
			}

		}

		/// <summary>
		/// Any type other than the four listed gets index 0, the same as Linear.
		/// </summary>
		public int GetGradientIndex() {
			if(type == GradientType.Linear)
				return 0;
			else if(type == GradientType.BiLinear)
				return 1;
			else if(type == GradientType.Radial)
				return 2;
			else if(type == GradientType.Square)
				return 3;
			else
				return 0;
		}

		public Color LeftSurround {
					
			get {
				return color1;
			}
			set {
				color1 = value;
			}

		}

		public Color RightCenter {
					
			get {
				return color2;
			}
			set {
				color2 = value;
			}

		}

		public int Angle {
					
			set {
				// Out-of-range values are ignored and the old angle stays, e.g. after Init, Angle
				// = 400 leaves it at 0.
				if(value >= 0 && value <=360)
					angle = value;
			}

			get {
				return angle;
			}

		}

		public Color ThresholdColor {
			
			get {
				return color;
			}
			set {
				color = value;
			}
		}

		public bool Invert {
			get {
				return invert;
			}
			set {
				invert = value;
			}
		}

		public int Min {
			
			get {
				return min;
			}
			set {
				if(value >= 0 && value <= 255) min = value;
			}
		}
		
		
		public void RandomValues(Random rand) {
			// Half the time the angle is 0, 90, 180 or 270, otherwise any value from 0 to 359. The
			// nested coin flips give Linear 1/2, Radial 1/4, BiLinear 1/8 and Square 1/8.
			Angle = (rand.Next(100)%2 == 0) ? rand.Next(4) * 90  : rand.Next(360);
			Type = (rand.Next(100)%2 == 0) ? GradientType.Linear : ((rand.Next(100)%2 == 0) ?
				GradientType.Radial : ((rand.Next(100)%2 == 0) ?
				GradientType.BiLinear : GradientType.Square));
			RightCenter = Color.FromArgb(rand.Next(256),rand.Next(256),rand.Next(256));
			LeftSurround = Color.FromArgb(rand.Next(256),rand.Next(256),rand.Next(256));
		}

		public Brush GetGradientBrush(RectangleF rect) {
			if(type == GradientType.BiLinear) {
				LinearGradientBrush brush = new LinearGradientBrush(rect, color1, color2, angle);
				// LeftSurround at both ends and RightCenter in the middle, so the gradient mirrors
				// about the center along the angle.
				Color[] colors = {color1, color2, color1 };
				float[] pos = {0,0.5f, 1};
				ColorBlend blend = new ColorBlend(3);
				blend.Colors = colors;
				blend.Positions = pos;
				brush.InterpolationColors = blend;
				return brush;
			} else if(type == GradientType.Radial || type == GradientType.Square) {
				GraphicsPath path = new GraphicsPath();
				if(type == GradientType.Radial)
					path.AddEllipse(GetCircleRect(rect));
				else
					path.AddRectangle(rect);
				PathGradientBrush brush = new PathGradientBrush(path);
				path.Dispose();
				// For radial and square gradients RightCenter is the center and LeftSurround the
				// edge; the angle is not used.
				brush.CenterColor = color2;
				Color[] colors = {color1};
				brush.SurroundColors = colors;
				return brush;
			} else {
				LinearGradientBrush brush = new LinearGradientBrush(rect, color1, color2, angle);
				return brush;
			}
		}

		public void Draw(Graphics g, RectangleF layoutRectangle) {
			Draw(g, layoutRectangle, null, 0);
		}


		public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle) {
			Brush brush = GetGradientBrush(layoutRectangle);
			g.FillRectangle(brush, layoutRectangle);
			brush.Dispose();
			brush = null;
		}

		public override Bitmap Apply(Bitmap srcImg) {
			int w = srcImg.Width;
			int h = srcImg.Height;

			if(th) {
				if(thresholdImg == null || thresholdChanged) {
					if(thresholdImg != null) {
						thresholdImg.Dispose();
						thresholdImg = null;
					}
					// The near-white tpcColor marks the pixels that the color key later makes
					// transparent. Invert swaps which of Threshold's two outputs gets that key
					// color and which gets ThresholdColor.
					Threshold threshold = new Threshold(min, 255, 
						(invert) ? tpcColor : color,
						(invert) ? color : tpcColor);
					// A 32bpp ARGB copy, for libgdiplus keys out tpcColor only in a bitmap with alpha.
					thresholdImg = new Bitmap(threshold.Apply(srcImg));
					threshold.Dispose();
					threshold = null;
				}
			}
			// Set after every Apply, so the next call in threshold mode builds thresholdImg again.
			thresholdChanged = true;

			// Only the threshold pixels that are not tpcColor are drawn over the gradient.
			Bitmap img = new Bitmap(w, h, PixelFormat.Format24bppRgb);
			Rectangle rect = new Rectangle(0, 0, w, h);
			Graphics g = Graphics.FromImage(img);
			Brush brush = GetGradientBrush(rect);
			
			g.FillRectangle(brush, rect);
			brush.Dispose();
			brush = null;
			if(th) {
				if(thresholdImg != null) {
					ImageAttributes attr = new ImageAttributes();
					attr.SetColorKey(tpcColor, tpcColor);
					g.SmoothingMode = SmoothingMode.AntiAlias;
					g.DrawImage(thresholdImg, new Rectangle(0, 0, w, h), 0, 
						0, w, h, GraphicsUnit.Pixel, attr);
					attr.Dispose();
					attr = null;
				}
			}
			g.Dispose();
			g = null;

			return ApplyBrush(srcImg, img);
		}

		public static RectangleF GetCircleRect(RectangleF rect) {
			// d is the diagonal plus 5% so the ellipse covers the corners. For a 100x100 rect at
			// 0,0: d = 148.49, giving X -34.25, Y -24.25, width 158.49, height 148.49, which puts
			// the center 5 pixels left of the rect's center.
			float d = (float) (1.05 * Math.Sqrt(rect.Width*rect.Width + rect.Height*rect.Height));
			return new RectangleF(rect.X + rect.Width/2f - d/2f - rect.Width/10f, rect.Y + rect.Height/2f - d/2f,
				d + rect.Width/10, d);
		}

	}
}
