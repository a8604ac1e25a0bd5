namespace Velnefen {
        using System.Drawing;
        using System.Drawing.Imaging;
        using System.Drawing.Drawing2D;
        public class Erase:Filter {
		private bool ellipse;
		private RectangleF size;
		private RectangleF paddedSize;
		private SolidBrush solidBrush;
		private bool startErase = false;

                public override void Init() {}

		public override string Name() {
			return "Erase";
		}
		private TextureBrush brush;
		public Erase(bool Ellipse, RectangleF fillSize, Color color, Bitmap orgImg) {
			ellipse = Ellipse;
			size = fillSize;
			paddedSize = fillSize;
			solidBrush = new SolidBrush(color);
			brush = new TextureBrush(orgImg, 
				new Rectangle(0, 0, orgImg.Width, orgImg.Height));
		}

		public Erase(bool Ellipse, RectangleF fillSize, Color color) {
			ellipse = Ellipse;
			size = fillSize;
			paddedSize = fillSize;
			solidBrush = new SolidBrush(color);
		}

		public bool StartErase {
			set { startErase = value; }
		}

		public RectangleF FillSize {
			set {
				// The padded area is built from the previous rectangle, 50 pixels larger on every
				// side, before size takes the new value.
				paddedSize = new RectangleF(size.X - 50, size.Y - 50,
					size.Width + 100, size.Height + 100);
				size = value;
			}
		}

		/// <summary>
		/// Releases the solid brush and, when the original image was given, the texture brush.
		/// </summary>
		public  override void Dispose() {
			if(solidBrush != null)
				solidBrush.Dispose();
			if(brush != null)
				brush.Dispose();
		}

		 public  override Bitmap Apply(Bitmap srcImg) {
			 Bitmap img = (Bitmap) srcImg.Clone();
			 Graphics g = Graphics.FromImage(img);
			 if(ellipse) g.FillEllipse(solidBrush, size);
			 else g.FillRectangle(solidBrush, size);
			 g.Dispose();
			 g = null;
			 return ApplyBrush(srcImg, img);
		 }

		/// <summary>
		/// Draws straight onto srcImg; brush is set only by the constructor that takes orgImg, and
		/// this path uses it while startErase is false. Without it only the new area is filled.
		/// </summary>
		public override void Apply(Bitmap srcImg, int dummy) {
			 Graphics g = Graphics.FromImage(srcImg);
			// Until StartErase is set, the padded old area is first repainted from the original
			// image, then the new area is filled with the solid colour.
			if(!startErase && brush != null) {
				if(ellipse) g.FillEllipse(brush, paddedSize);
				else g.FillRectangle(brush, paddedSize);
			}
			 if(ellipse) g.FillEllipse(solidBrush, size);
			 else g.FillRectangle(solidBrush, size);
			 g.Dispose();
			 g = null;
		 }
	}
}
