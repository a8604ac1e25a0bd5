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
		private PointF		p3;		// third(actually second) point for clipping
		private Pen			pen;	// pen, foe line to be drawed
		private bool		antiAlias;

		private TextureBrush	brush;
		private Pen				pen2;

		public override void Init() { }
		public override String Name() { return "Line"; }

		public Line(PointF point1, PointF point2, Pen linePen, bool AntiAlias, Bitmap orgImg) {
			pen	= linePen;
			p1	= point1;
			p2	= point2;
			p3	= point2;
			antiAlias=AntiAlias;

			// The texture is the unmodified image, so painting with it restores what the last
			// stroke covered.
			brush	= new TextureBrush(orgImg, new Rectangle(0,0,orgImg.Width, orgImg.Height));
			// The erase pen is 10 wider than the line so it also covers anti-aliased edges.
			pen2	= new Pen(brush, pen.Width+10); 
		}

		public PointF P2 {
			// The old end point is kept in p3, so the next redraw knows which stroke to erase.
			set { p3 = p2; p2 = value; }
		}

		public override void Dispose() {
			if (brush != null) { brush.Dispose(); brush = null; }
			if (pen2 != null) { pen2.Dispose(); pen2 = null; }
		}
		
		public override void Apply(Bitmap srcImg, int dummy) {
			Graphics g		= Graphics.FromImage(srcImg);
				// The squares around both ends, four pen widths across, restore end caps that the
				// wide erase line alone would miss.
				g.FillRectangle(brush, p1.X-2*pen2.Width, p1.Y-2*pen2.Width, 4*pen2.Width, 4*pen2.Width);
				g.FillRectangle(brush, p3.X-2*pen2.Width, p3.Y-2*pen2.Width, 4*pen2.Width, 4*pen2.Width);

				g.DrawLine(pen2, p1, p3);	// draw one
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
