using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
	public class Pencil : Filter
	{
		PointF[] points;
		Pen pen;
		bool antiAlias;

		public override void Init(){
		}
		public override string Name(){
			return "Pencil";
		}

		public Pencil(Pen pencilPen, bool antiAlias){
			pen=pencilPen;
			this.AntiAlias=antiAlias;
		}

		public PointF[] Points{
			set{
				points=value;
			}
		}
		public bool AntiAlias{
			set{
				antiAlias=value;
			}
			get{
				return antiAlias;
			}
		}

		public override Bitmap Apply(Bitmap srcImg){
			Bitmap dstImg=(Bitmap)srcImg.Clone();
			Graphics g=Graphics.FromImage(dstImg);
			this.Draw(g,dstImg);
			g.Dispose();g=null;

			// Draws on a clone so srcImg stays unchanged for ApplyBrush.
			return this.ApplyBrush(srcImg,dstImg);			
		}
		/// <summary>
		/// Draws directly onto srcImg; dummy is unused.
		/// </summary>
		public override void Apply(Bitmap srcImg, int dummy){
			Graphics g=Graphics.FromImage(srcImg);
			this.Draw(g,srcImg);
			g.Dispose();g=null;
		}
		private void Draw(Graphics g, Bitmap dstImg){
			bool allPointsAreSame=true;
			// Empty points fails at points[0] below; null throws here.
			for(int i=0;i<points.Length-1;i++){
				if(points[i].X!=points[i+1].X || points[i].Y!=points[i+1].Y){
					allPointsAreSame=false;
					break;
				}
			}

			// Coincident points draw a dot the pen's width, centred on the point.
			if(allPointsAreSame ){
				//just one dot
				if(pen.Width==1)
				{
					g.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.None;
					// A 1x1 fill at (X, Y) sets the pixel at the point; DrawLines needs two
					// distinct points, so coincident points take this path.
					g.FillRectangle(pen.Brush,points[0].X,points[0].Y,1,1);
				}
				else
				{
					g.SmoothingMode=(antiAlias)? System.Drawing.Drawing2D.SmoothingMode.AntiAlias : System.Drawing.Drawing2D.SmoothingMode.None;
					g.FillEllipse(pen.Brush,points[0].X-pen.Width/2,points[0].Y-pen.Width/2,pen.Width,pen.Width);
				}
			}
			else{
				g.SmoothingMode=(antiAlias)? System.Drawing.Drawing2D.SmoothingMode.AntiAlias : System.Drawing.Drawing2D.SmoothingMode.None;
				g.DrawLines(pen,points);
			}

		}

	}
}
