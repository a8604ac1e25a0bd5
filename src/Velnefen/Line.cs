using System;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace Velnefen {
	/// <summary>
	/// Line tool for dragging. Each redraw paints the original image back over the previous stroke
	/// and then draws the current one.
	/// </summary>
	public class Line : Filter {

		private PointF		p1;		// first point
		private PointF		p2;		// second point
		private PointF		oldP2;	// third(actually second) point for clipping
		private Pen			pen;	// pen, foe line to be drawed
		private bool		antiAlias;

		private TextureBrush	brush;
		private Pen				erasePen;

		public override void Init() { }
		public override String Name() { return "Line"; }

		public Line(PointF point1, PointF point2, Pen linePen, bool AntiAlias, Bitmap orgImg) {
			pen	= linePen;
			p1	= point1;
			p2	= point2;
			oldP2	= point2;
			antiAlias=AntiAlias;

			// The texture is the unmodified image, so painting with it restores what the last
			// stroke covered.
			brush	= new TextureBrush(orgImg, new Rectangle(0,0,orgImg.Width, orgImg.Height));
			// The erase pen is 10 wider than the line so it also covers anti-aliased edges.
			erasePen	= new Pen(brush, pen.Width+10); 
		}

		public PointF P2 {
			// The old end point is kept in oldP2, so the next redraw knows which stroke to erase.
			set { oldP2 = p2; p2 = value; }
		}

		public override void Dispose() {
			if (brush != null) { brush.Dispose(); brush = null; }
			if (erasePen != null) { erasePen.Dispose(); erasePen = null; }
		}
		
		public override void Apply(Bitmap srcImg, int dummy) {
			Graphics g		= Graphics.FromImage(srcImg);
				// The squares around both ends, four pen widths across, restore end caps that the
				// wide erase line alone would miss.
				g.FillRectangle(brush, p1.X-2*erasePen.Width, p1.Y-2*erasePen.Width, 4*erasePen.Width, 4*erasePen.Width);
				g.FillRectangle(brush, oldP2.X-2*erasePen.Width, oldP2.Y-2*erasePen.Width, 4*erasePen.Width, 4*erasePen.Width);

				g.DrawLine(erasePen, p1, oldP2);	// draw one
				// draw line in MouseMove
				g.SmoothingMode = antiAlias ? SmoothingMode.AntiAlias : SmoothingMode.None;
				g.DrawLine(pen, p1, p2);
				g.Dispose();
				g = null;
		}

		/// <summary>
		/// Final commit of the current segment onto a copy, with no erase pass.
		/// </summary>
		public override Bitmap Apply(Bitmap srcImg) {
			Bitmap tmpImg	= (Bitmap)srcImg.Clone();
			Graphics tmpGC	= Graphics.FromImage(tmpImg);
				tmpGC.SmoothingMode = antiAlias ? SmoothingMode.AntiAlias : SmoothingMode.None;
				tmpGC.DrawLine(pen, p1, p2);
			tmpGC.Dispose();
			tmpGC = null;
			return ApplyBrush(srcImg, tmpImg);
		}
	}
}
