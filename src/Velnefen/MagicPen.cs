/*
 * Stamps shapes onto a bitmap in one of two ways. Along a path of points, it places one shape each
 * time the path has moved far enough. In circular mode, it spaces shapes evenly around an ellipse
 * centred in a rectangle. All drawing goes through DrawShape, which uses the shared brush, pen,
 * shadowBrush and shadowPen after Apply or Draw load them with Color1 and Color2; random colors
 * may overwrite them per shape. Settings round-trip through a '#'-separated string that Open reads
 * and Save writes. ScaleFilter must come before ScaleBack, which restores the sizes ScaleFilter
 * stored.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Velnefen
{
	public class MagicPen : Filter
	{
		/// <summary>
		/// CircularShape is set before Init because Init picks its size and spacing defaults from
		/// it.
		/// </summary>
		public MagicPen(bool circularShape)
		{
			CircularShape = circularShape;
			this.Init();
		}

		/// <summary>
		/// The colors are assigned after Init, which would otherwise reset them to white and black;
		/// they take the alpha of the opacity Init set.
		/// </summary>
		public MagicPen(Color color1, Color color2, bool circularShape)
		{
			CircularShape = circularShape;
			this.Init();
			this.Color1 = color1;
			this.Color2 = color2;
		}

		/// <summary>
		/// Init runs with circular mode off, then Open overrides every setting the string carries.
		/// </summary>
		public MagicPen(string file)
		{
			this.Init();
			this.Open(file);
		}

		/// <summary>
		/// Copies the settings without calling Init. Color1 and Color2 are copied before Opacity,
		/// and Color3 before ShadowOpacity, so the later opacity setters rebuild those colors with
		/// the copied alpha.
		/// </summary>
		public MagicPen(MagicPen magicPen)
		{
			Type = magicPen.Type;
			Curve = magicPen.Curve;
			Width = magicPen.Width;
			Height = magicPen.Height;
			BorderWidth = magicPen.BorderWidth;
			Fill = magicPen.Fill;
			Spacing = magicPen.Spacing;
			Angle = magicPen.Angle;
			Antialias = magicPen.Antialias;
			BorderDashStyle = magicPen.BorderDashStyle;
			RoundEdge = magicPen.RoundEdge;
			Color1 = magicPen.Color1;
			Color2 = magicPen.Color2;
			Opacity = magicPen.Opacity;
			RandomSize = magicPen.RandomSize;
			RandomColor = magicPen.RandomColor;
			RandomBorderColor = magicPen.RandomBorderColor;
			RandomAngle = magicPen.RandomAngle;
			RandomSpacing = magicPen.RandomSpacing;
			CircularShape = magicPen.CircularShape;
			Shadow = magicPen.Shadow;
			ShadowX = magicPen.ShadowX;
			ShadowY = magicPen.ShadowY;
			Color3 = magicPen.Color3;
			ShadowOpacity = magicPen.ShadowOpacity;
		}
		
		/// <summary>
		/// Property setters such as BorderWidth, BorderDashStyle and Color3 dereference these
		/// objects, so call Dispose only when the pen is no longer used.
		/// </summary>
		public override void Dispose()
		{
			if (pen != null)
			{
				pen.Dispose(); 
				pen = null;
			}
			if (brush != null)
			{
				brush.Dispose();
				brush = null;
			}
			if (shadowBrush != null)
			{
				shadowBrush.Dispose();
				shadowBrush = null;
			}
			if (shadowPen != null)
			{
				shadowPen.Dispose();
				shadowPen = null;
			}
		}

		public bool Preview
		{
			get{ return preview;}
			set{ preview = value;}
		}
		
		/// <summary>
		/// Path points for non-circular drawing. Apply reads points.Length, so this must be set
		/// unless Preview is on or circular mode is used.
		/// </summary>
		public PointF[] Points
		{
			set{ points = value; }
		}

		/// <summary>
		/// Returns the position of the current shape in SHAPE_TYPE. A shape missing from the table
		/// also yields 0, which is the position of Ellipse.
		/// </summary>
		public int Method
		{
			get
			{
				for (int m=0; m<SHAPE_TYPE.Length; m++)
				{
					if (shapeType == SHAPE_TYPE[m])
						return m;
				}
				return 0;
			}
		}
		public ShapeType Type
		{
			get{ return shapeType;}
			set{ shapeType = value;}
		}
		public bool Curve
		{
			get{ return curve;}
			set{ curve = value;}
		}
		public int Width
		{
			get{ return width;}
			set{ width = value;}
		}
		public int Height
		{
			get{ return height;}
			set{ height = value;}
		}
		/// <summary>
		/// Also sets the pen width, so outlines follow the new value right away.
		/// </summary>
		public int BorderWidth
		{
			get{ return borderWidth;}
			set{ borderWidth = value; pen.Width = borderWidth;}
		}
		public bool Fill
		{
			get{ return fill;}
			set{ fill = value;}
		}
		public int Spacing
		{
			get{ return spacing;}
			set{ spacing = value;}
		}
		/// <summary>
		/// Stores degrees and keeps radangle as the negated angle in radians; for example, 90 gives
		/// -π/2.
		/// </summary>
		public int Angle
		{
			get{ return angle;}
			set{ angle = value; radangle= -2* angle * Math.PI / 360;}
		}
		public bool Antialias
		{
			get{return antialias;}
			set{antialias = value;}
		}
		public DashStyle BorderDashStyle
		{
			get{return pen.DashStyle;}
			set{pen.DashStyle = value;}
		}
		public bool RoundEdge
		{
			get{return roundEdge; }
			set{roundEdge = value; pen.LineJoin = roundEdge?System.Drawing.Drawing2D.LineJoin.Round:System.Drawing.Drawing2D.LineJoin.MiterClipped;}
		}
		/// <summary>
		/// The incoming alpha is discarded and replaced by the one derived from Opacity; Color2
		/// works the same way.
		/// </summary>
		public Color Color1
		{
			get{ return color1;}
			set{ color1 = Color.FromArgb(GetAlpha(), value.R, value.G, value.B);}
		}
		public Color Color2
		{
			get{ return color2;}
			set{ color2 = Color.FromArgb(GetAlpha(), value.R, value.G, value.B);}
		}
		/// <summary>
		/// Values outside 0 to 100 are ignored. An accepted value rebuilds the alpha of Color1 and
		/// Color2; for example, 50 gives alpha 127.
		/// </summary>
		public int Opacity
		{
			get{ return opacity;}
			set{ 
				if (value>=0 && value <=100)
				{
					opacity = value;
					color1 = Color.FromArgb(GetAlpha(), color1.R, color1.G, color1.B);
					color2 = Color.FromArgb(GetAlpha(), color2.R, color2.G, color2.B);
				}
			}
		}
		public bool RandomSize
		{
			get{ return randomSize;}
			set{ randomSize = value;}
		}
		public bool RandomColor
		{
			get{ return randomColor;}
			set{ randomColor = value;}
		}
		public bool RandomBorderColor
		{
			get{ return randomBorderColor;}
			set{ randomBorderColor = value;}
		}
		public bool RandomAngle
		{
			get{ return randomAngle;}
			set{ randomAngle = value;}
		}
		public bool RandomSpacing
		{
			get{ return randomSpacing;}
			set{ randomSpacing = value;}
		}
		
		public bool CircularShape
		{
			get{ return circularShape;}
			set{ circularShape = value;}
		}
		public bool Shadow
		{
			get{ return shadow;}
			set{ shadow = value;}
		}
		public int ShadowX
		{
			get{ return shadowX;}
			set{ shadowX = value;}
		}
		public int ShadowY
		{
			get{ return shadowY;}
			set{ shadowY = value;}
		}
		/// <summary>
		/// The alpha comes from ShadowOpacity as a percentage (25 gives 63), and shadowBrush is
		/// updated at once.
		/// </summary>
		public Color Color3
		{
			get{ return color3;}
			set{ color3 = Color.FromArgb((shadowOpacity*255)/100, value.R, value.G, value.B);shadowBrush.Color = color3;}
		}
		/// <summary>
		/// Values outside 0 to 100 are ignored; an accepted value rebuilds Color3's alpha and the
		/// shadow brush color.
		/// </summary>
		public int ShadowOpacity
		{
			get{ return shadowOpacity;}
			set{ 
				if (value>=0 && value <=100)
				{
					shadowOpacity = value;
					color3 = Color.FromArgb((shadowOpacity*255)/100, color3.R, color3.G, color3.B);
                    shadowBrush.Color = color3;
				}
			}
		}
		/// <summary>
		/// Resets every setting and picks a random shape from SHAPE_TYPE. Circular mode gets
		/// smaller shapes and a Spacing of 24, which in that mode is the number of shapes around
		/// the ellipse rather than a gap. Opacity is set before Color1 and Color2 so both get full
		/// alpha.
		/// </summary>
		public override void Init()
		{
			System.Random rand = new System.Random();
		
			Type = SHAPE_TYPE[rand.Next(SHAPE_TYPE.Length)];
			Angle = 0;
			
			if (CircularShape)
			{
				Width = 20;
				Height = 20;
				BorderWidth = 1;
				Spacing = 24;
			}
			else
			{
				Width = 40;
				Height = 40;
				BorderWidth = 2;
				Spacing = 5;
			}
			Opacity = 100;
			Curve = false;
			Antialias = true;
			RoundEdge = false;
			Fill = true;
			RandomSize = false;
			RandomColor = true;
			RandomBorderColor = true;
			RandomAngle = true;
			RandomSpacing = false;
			Color1 = Color.White;
			Color2 = Color.Black;
			this.brush.Color = Color1;
			this.pen.Color = Color2;
			this.BorderWidth = borderWidth;
			this.BorderDashStyle = DashStyle.Solid;
			preview = false;
			shadow = false;
			shadowX = 8;
			shadowY = 8;
			this.color3 = Color.Gray;
			this.shadowOpacity = 100;
			this.shadowBrush.Color = color3;
		}
		public override string Name()
		{
			if (CircularShape)
				return "Circular Shape";
			else
				return "Magic Pen";
		}
		/// <summary>
		/// Presets are offered only in circular mode.
		/// </summary>
		public override int  PresetCount()
		{
			if (CircularShape)
				return preset.Length;
			else
				return 0;
		}
		/// <summary>
		/// Any exception, such as an index outside the preset array or a malformed preset, is
		/// swallowed, leaving in place the fields applied before it.
		/// </summary>
		public override void Open(int index)
		{
			try
			{
				this.Open(this.preset[index]);
			}
			catch{}// its ok
		}
		
		/// <summary>
		/// Reads fields by position, in the order Save writes them; a missing or malformed field
		/// among the first eighteen throws out of this method. The trailing shadow and dash fields
		/// are optional: their defaults are set first, and a failure inside that block is
		/// swallowed, keeping what was read so far. Opacity comes before the colors, and
		/// ShadowOpacity before Color3, so each color takes the loaded alpha.
		/// </summary>
		public override void Open(string file)
		{
			string[] parts = file.Split(new char[]{'#'});
			int i=0;
			Type = ShapeProvider.IntToShapeType(int.Parse(parts[i++]));
			Angle = int.Parse(parts[i++]);
			Width = int.Parse(parts[i++]);
			Height = int.Parse(parts[i++]);
			BorderWidth = int.Parse(parts[i++]);
			Spacing = int.Parse(parts[i++]);
			Opacity = int.Parse(parts[i++]);
			Curve = bool.Parse(parts[i++]);
			Antialias = bool.Parse(parts[i++]);
			RoundEdge = bool.Parse(parts[i++]);
			Fill = bool.Parse(parts[i++]);
			RandomSize = bool.Parse(parts[i++]);
			RandomColor = bool.Parse(parts[i++]);
			RandomBorderColor = bool.Parse(parts[i++]);
			RandomAngle = bool.Parse(parts[i++]);
			RandomSpacing = bool.Parse(parts[i++]);
			Color1 = FilterIO.StringToColor(parts[i++]);
			Color2 = FilterIO.StringToColor(parts[i++]);
			try // not all files have these (new versions added these)
			{ 
				CircularShape = false;
				Shadow = false;
				BorderDashStyle = DashStyle.Solid;
				if (i < parts.Length)
				{
					CircularShape = bool.Parse(parts[i++]);
					ShadowX = int.Parse(parts[i++]);
					ShadowY = int.Parse(parts[i++]);
					ShadowOpacity = int.Parse(parts[i++]);
					Shadow = bool.Parse(parts[i++]);
					Color3 = FilterIO.StringToColor(parts[i++]);
					BorderDashStyle = (DashStyle)int.Parse(parts[i++]);
				}
			}catch
			{}
			// Syncs the drawing objects with the loaded settings, because the color setters only
			// update the fields.
			this.brush.Color = Color1;
			this.pen.Color = Color2;
			this.pen.Width = borderWidth;
			preview = false;
		}
		
		/// <summary>
		/// Writes the settings in the order Open parses them, with the circular, shadow and dash
		/// fields last.
		/// </summary>
		public override string Save()
		{
			FilterIO fio = new FilterIO('#');
			return  
				fio.SaveInt7( ShapeProvider.ShapeTypeToInt(Type),Angle, Width, Height, BorderWidth, Spacing, Opacity) +  fio.SEPERATOR+
				fio.SaveBool4(Curve, Antialias, RoundEdge, Fill) + fio.SEPERATOR+
				fio.SaveBool5(RandomSize, RandomColor, RandomBorderColor, RandomAngle, RandomSpacing) + fio.SEPERATOR+
				fio.SaveColor2(Color1, Color2) + fio.SEPERATOR +
				fio.SaveBool1(CircularShape) + fio.SEPERATOR +
				fio.SaveInt3Bool1Color1(ShadowX, ShadowY, ShadowOpacity, Shadow, Color3) +  fio.SEPERATOR
				+ fio.SaveInt1((int)BorderDashStyle);
		}
		
		/// <summary>
		/// Sizes saved by ScaleFilter for ScaleBack. Only one level is kept, so a second
		/// ScaleFilter overwrites them.
		/// </summary>
		int orgWidth;
		int orgHeight;
		int orgBorderWidth;

		/// <summary>
		/// aScale is a percentage with a floor of 1: Width 40 at 50 becomes 20, and BorderWidth 2
		/// at 30 gives 0.6, which is raised to 1.
		/// </summary>
		public override void ScaleFilter(float aScale, int par1)
		{
			orgWidth = Width;
			orgHeight = Height;
			orgBorderWidth = BorderWidth;
			
			Width = (int)(Math.Max(1, ((((float)Width) * aScale) / 100)));
			Height = (int)(Math.Max(1, ((((float)Height) * aScale) / 100)));
			BorderWidth = (int)(Math.Max(1, ((((float)BorderWidth) * aScale) / 100)));
		}
		public override void ScaleBack()
		{
			Width = orgWidth;
			Height = orgHeight;
			BorderWidth = orgBorderWidth;
		}

		/// <summary>
		/// The order matters: Method returns positions in this table, and Init picks a random entry
		/// from it.
		/// </summary>
		public ShapeType[] SHAPE_TYPE = 
			{
				ShapeType.Ellipse, 
				ShapeType.Rectangle, 
				ShapeType.TriangleBottom,
				ShapeType.RightTriangleBottom,  
				ShapeType.Rhombus,
				ShapeType.Pentagon,
				ShapeType.Hexagon,
				ShapeType.Octagon,
				ShapeType.RoundedRectangle1,
				ShapeType.RoundedRectangle2,
				ShapeType.RoundedRectangle3,
				ShapeType.Pacman,
				ShapeType.Crown1,
				ShapeType.Crown2,
				ShapeType.Dart,
				ShapeType.Kite,
				ShapeType.Lightning,
				ShapeType.SandGlass,
				ShapeType.ArrowRight,
				ShapeType.ArrowRightLeft,					
				ShapeType.ArrowQuad,
				ShapeType.ArrowNotched,
				ShapeType.ArrowPentagon,
				ShapeType.ArrowChevron,
				ShapeType.Banner1,
				ShapeType.Banner2,	
				ShapeType.Spiral1,
				ShapeType.Spiral2,
				ShapeType.Spiral3,
				ShapeType.Spiral4,			
				ShapeType.Cross1,
				ShapeType.BlockCross6_1,
				ShapeType.BlockCross6_2,	
				ShapeType.BlockCross8_1,
				ShapeType.BlockCross8_2,
				ShapeType.BlockCross16_1,
				ShapeType.BlockCross16_2,
				ShapeType.BlockCross24_1,
				ShapeType.BlockCross24_2,
				ShapeType.BlockCross32_1,
				ShapeType.BlockCross32_2,
				ShapeType.XFactor,
				ShapeType.Cross2,
				ShapeType.Cross3,
				ShapeType.Cross4,
				ShapeType.Cross5,
				ShapeType.Cross6,
				ShapeType.Cross7,
				ShapeType.Cross8,				
				ShapeType.Star3_1,
				ShapeType.Star3_2,
				ShapeType.Star4_1,
				ShapeType.Star4_2,
				ShapeType.Star5_1,
				ShapeType.Star5_2,
				ShapeType.Star6,
				ShapeType.Star6_Alternating,
				ShapeType.Star7_1,
				ShapeType.Star7_2,
				ShapeType.Star8,
				ShapeType.Star8_Alternating,
				ShapeType.Star16_1,
				ShapeType.Star16_2,
				ShapeType.Star16_Alternating,
				ShapeType.Star24_1,
				ShapeType.Star24_2,
				ShapeType.Star24_Alternating,
				ShapeType.Star32_1,
				ShapeType.Star32_2,
				ShapeType.Star32_Alternating,
				ShapeType.Squares3,
				ShapeType.Block1,
				ShapeType.Block2,
				ShapeType.Block3,	
				ShapeType.Block4,
				ShapeType.Block5,	
				ShapeType.Block6,		
				ShapeType.Block7,		
				ShapeType.Block8,		
				ShapeType.Block9,
				ShapeType.Block10				
			};
		/// <summary>
		/// Shared drawing objects reused by every DrawShape call; their colors are overwritten per
		/// shape when random colors are on.
		/// </summary>
		private SolidBrush brush = new SolidBrush(System.Drawing.Color.White);
		private SolidBrush shadowBrush = new SolidBrush(System.Drawing.Color.Gray);
		private Pen pen = new Pen(System.Drawing.Color.Black, 0);
		private Pen shadowPen = new Pen(Color.Gray);
		private PointF[] points;
		private ShapeType shapeType;
		private int width = 40;
		private int height = 40;
		private bool curve;
		private bool antialias;
		private bool roundEdge;
		private int opacity;
		private bool fill;
		private int borderWidth;
		private int spacing = 5;
		private int angle;
		private double radangle;
		private bool preview;
		private bool randomSize;
		private bool randomColor;
		private bool randomBorderColor;
		private bool randomAngle;
		private bool randomSpacing;
		private bool circularShape;
		private bool shadow;
		private int shadowX = 0;
		private int shadowY = 0;
		private int shadowOpacity = 0;
		
		/// <summary>
		/// Preset strings in the format Open parses; PresetCount exposes them only in circular
		/// mode.
		/// </summary>
		private string[] preset = new string[]{
												  "67#0#32#32#0#12#100#False#True#False#True#False#False#True#False#False#0,0,255#64,0,0#True#4#4#25#True#0,0,0",
												  "43#315#34#34#2#12#100#True#True#False#True#False#False#False#False#False#225,231,69#46,8,3#True#6#6#25#True#0,0,0",
												  "74#84#50#50#0#30#100#True#True#True#True#True#False#False#False#False#255,255,0#255,255,0#True#3#3#30#True#0,0,0"
											  };
		
		/// <summary>
		/// Draws on a clone so the source stays untouched. In path mode, a shape goes at the first
		/// point and then at each point at least max(Width, Height) plus the spacing away from the
		/// last stamped point. With 40 by 40 shapes and spacing 5, that distance is 45 pixels.
		/// </summary>
		public override Bitmap Apply(Bitmap srcImg)
		{
			Bitmap resultBitmap = (Bitmap)srcImg.Clone();

			Graphics graph = Graphics.FromImage(resultBitmap);
			if (CircularShape)
			{
				Draw(graph, new RectangleF(0, 0, srcImg.Width, srcImg.Height));
			}
			else
			{
				if (preview)
				{
					// Create the precalc points from the srcImg size
					points = new PointF[200];
					// Preview builds a sample path of 200 points on a cosine curve. step uses
					// integer division, so a 250-pixel-wide image gives 2. alpha makes the 200
					// points cover two thirds of a period, starting at a quarter of the height.
					double step = (srcImg.Width / 100);
					double alpha = 2.0 * Math.PI / 100.0 / 3.0;
					for (int i = 0; i < 200; i++)
					{
						points[i] = new Point((int)(i * step), (int)(srcImg.Height / 2 - ((srcImg.Height / 4) * Math.Cos(alpha * i))));
					}
				}
                if (points.Length > 0) 
				{
					graph.SmoothingMode = antialias? SmoothingMode.AntiAlias : SmoothingMode.None;
					brush.Color = color1;
					pen.Color = color2;
					System.Random rand = new System.Random();
					int w = width;
					int h = height;
					if (randomSize)
					{
						// Random size gives a square shape with a side from 1 to max(Width,
						// Height), chosen again after each stamped shape.
						w = h = 1+ rand.Next(Math.Max(width, height));
					}
					int a = angle;
					int s = spacing;
					int lastI = 0;
					for (int i = 0; i < points.Length; i++) 
					{
						if (randomSpacing) 
						{
							// Random spacing picks a new gap from 0 to 100 at every point, not
							// only at stamped ones.
							s = rand.Next(101);
						}
						// The distance threshold uses the configured Width and Height, not the
						// randomized w and h.
						if (i == 0 || Math.Sqrt((points[i].X-points[lastI].X)*(points[i].X-points[lastI].X)+(points[i].Y-points[lastI].Y)*(points[i].Y-points[lastI].Y))>=(Math.Max(width, height)+s))
						{
							DrawShape(graph, rand, i, w, h, a);
							if (randomSize)
							{
								w = h = 1+ rand.Next(Math.Max(width, height));
							}
							lastI = i;
						}
					}
				}
			}
			graph.Dispose();
			graph = null;
			return ApplyBrush(srcImg, resultBitmap);
		} // apply

		/// <summary>
		/// Draws incrementally, straight onto srcImg, and does nothing in circular mode. The loop
		/// replays the spacing rule over all points, and a shape is drawn only when the final point
		/// qualifies, at that final point. Random spacing is chosen once per call, and DrawShape
		/// may still randomize the configured Angle.
		/// </summary>
		public override void Apply(Bitmap srcImg, int dummy)
		{
			if (CircularShape)
			{
				return;
			}

			if (points.Length>0) 
			{
				int lastI = 0;
				bool drawThis = true;
				System.Random rand = new System.Random();
				int w = width;
				int h = height;
				int s = spacing;
				if (randomSpacing)
				{
					s = rand.Next(101);
				}
				if (randomSize)
				{
					w = h = 1+ rand.Next(Math.Max(width, height));
				}
				for (int i = 0; i < points.Length; i++) 
				{
					if (i == 0 || Math.Sqrt((points[i].X-points[lastI].X)*(points[i].X-points[lastI].X)+(points[i].Y-points[lastI].Y)*(points[i].Y-points[lastI].Y))>=(Math.Max(width, height)+s))
					{
						lastI = i;
						drawThis = true;
					} else
					{
						drawThis = false;
					}
				}
				if (drawThis)
				{
					Graphics graph = Graphics.FromImage(srcImg);
					graph.SmoothingMode = antialias? SmoothingMode.AntiAlias : SmoothingMode.None;
					brush.Color = color1;
					pen.Color = color2;
					DrawShape(graph, rand, lastI, w,h,angle);
					graph.Dispose();
					graph = null;
				}
			}
		}
		/// <summary>
		/// Draws the circular arrangement with no path and no rotation.
		/// </summary>
		public void Draw(Graphics g, RectangleF layoutRectangle)
		{
			Draw(g, layoutRectangle, null, 0.0F);
		}

		/// <summary>
		/// Places Spacing shapes on an ellipse whose radii leave room for 1.5 times the larger
		/// shape side plus the border. A 200 by 200 rectangle with 20 by 20 shapes and border 1
		/// gives radii of 84.5. stepRad is negative, so the shapes go round in decreasing angle;
		/// Spacing 24 gives 15-degree steps, and Spacing 0 draws nothing.
		/// </summary>
		public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
		{
            g.SmoothingMode = antialias ? SmoothingMode.AntiAlias : SmoothingMode.None;
			brush.Color = color1;
			pen.Color = color2;
			System.Random rand = new System.Random();
			int w = width;
			int h = height;
			if (randomSize)
			{
				w = h = 1+ rand.Next(Math.Max(width, height));
			}
			int a = angle;
			double ellipseX =(layoutRectangle.Width - 1.5*Math.Max(width, height)-BorderWidth)/2;
			double ellipseY =(layoutRectangle.Height - 1.5*Math.Max(width, height)-BorderWidth)/2;
			PointF center = new PointF(layoutRectangle.X + layoutRectangle.Width/2,layoutRectangle.Y + layoutRectangle.Height/2);
			double startRad = 0;
			double endRad = 2*Math.PI;
			double stepRad =  (startRad - endRad) / spacing;
			for (int i = 0; i < spacing; i++) 
			{
				DrawShape(g, rand, (float)(center.X+ellipseX*Math.Cos(startRad+i*stepRad)), (float)(center.Y+ ellipseY*Math.Sin(startRad+i*stepRad)), w, h, a);
				if (randomSize)
				{
					w = h = 1+ rand.Next(Math.Max(width, height));	
				}
			}
		}
		
		/// <summary>
		/// Centres a shape on path point i.
		/// </summary>
		private void DrawShape(Graphics g, System.Random rand, int i, int w, int h, int a)
		{
			DrawShape(g, rand, points[i].X, points[i].Y, w, h, a);
		}
		
		/// <summary>
		/// Draws one shape centred on (x, y), where w/2 and h/2 use integer division. Random colors
		/// keep the opacity alpha, and a random angle from 0 to 359 replaces a.
		/// </summary>
		private void DrawShape(Graphics g, System.Random rand, float x, float y, int w, int h, int a)
		{
			if (randomColor)
			{	
				brush.Color = System.Drawing.Color.FromArgb(GetAlpha(), rand.Next(256), rand.Next(256), rand.Next(256));						
			}
			if (randomBorderColor)
			{	
				pen.Color = System.Drawing.Color.FromArgb(GetAlpha(), rand.Next(256), rand.Next(256), rand.Next(256));
			}
			if (randomAngle)
			{
				a = rand.Next(360);
			}

			// set the shadow shapes and inset points
			float shadowInsetX = 0;
			float shadowInsetY = 0;
			float insetW = 0;
			float insetH = 0;
			// The shadow pen is a fresh copy of pen, so it shares width and dash style, recoloured
			// with Color3. The shadow is shifted by the shadow offset less half the border
			// (ShadowX 8 with border 3 gives 7) and shrunk by the border width. It is drawn first,
			// so the shape covers it.
			if (shadow)
			{	
				if (shadowPen != null)
					shadowPen.Dispose();
				shadowPen = (Pen)pen.Clone();
				shadowPen.Color = color3;
                shadowInsetX = shadowX - borderWidth / 2;
				shadowInsetY = shadowY - borderWidth / 2;
				insetW = -borderWidth;
				insetH = -borderWidth;
			}

			// Pacman is drawn as a 315-degree pie starting at the angle. A border width of 0
			// forces a fill even when Fill is off, so the shape stays visible. The shadow is
			// either filled or outlined, while the shape itself can get both.
			if (shapeType == ShapeType.Pacman)
			{
				if (shadow)
				{
					if (fill || borderWidth == 0)
					{
						g.FillPie(shadowBrush, x-w/2 + shadowInsetX, y-h/2 + shadowInsetY, w + insetW, h + insetH, a, 315);
					} 
					else if (borderWidth != 0)
					{
						g.DrawPie(shadowPen, x-w/2 + shadowInsetX, y-h/2 + shadowInsetY, w + insetW, h + insetH, a, 315);
					}
				}
				if (fill || borderWidth == 0)
				{
					g.FillPie(brush, x-w/2,y-h/2, w, h, a, 315);
				} 
				if (borderWidth != 0)
				{
					g.DrawPie(pen, x-w/2,y-h/2, w, h, a, 315);
				}
			} else if (shapeType == ShapeType.Ellipse)
			{
				if (shadow)
				{
					if (fill || borderWidth == 0)
					{
						g.FillEllipse(shadowBrush, x-w/2 + shadowInsetX, y-h/2 + shadowInsetY, w + insetW, h + insetH);
					}
					else if (borderWidth != 0)
					{
						g.DrawEllipse(shadowPen, x-w/2 + shadowInsetX, y-h/2 + shadowInsetY, w + insetW, h + insetH);
					}
				}
						
				if (fill || borderWidth == 0)
				{
					g.FillEllipse(brush, x-w/2,y-h/2, w, h);
				}
				if (borderWidth != 0)
				{
					g.DrawEllipse(pen, x-w/2,y-h/2, w, h);
				}
			}
			else if (!curve || Type==ShapeType.RoundedRectangle1 || Type==ShapeType.RoundedRectangle2 || Type ==ShapeType.RoundedRectangle3 || Type ==ShapeType.Ellipse)
			{
				// Without Curve, and always for the rounded rectangles, ShapeProvider returns
				// polygon points that are drawn with straight edges.
				if (shadow)
				{
					PointF[] shadowPolygon = ShapeProvider.GetShape(shapeType, x-w/2 + shadowInsetX, y-h/2 + shadowInsetY, w + insetW, h + insetH, a, false);
					if (fill || borderWidth == 0)
					{
						g.FillPolygon(shadowBrush, shadowPolygon);
					} 
					else if (borderWidth != 0)
					{
						g.DrawPolygon(shadowPen, shadowPolygon);
					}
				}
				PointF[] polygon = ShapeProvider.GetShape(shapeType, x-w/2,y-h/2, w, h, a, false);
				if (fill || borderWidth == 0)
				{
					g.FillPolygon(brush, polygon);
				} 
				if (borderWidth != 0)
				{
					g.DrawPolygon(pen, polygon);
				}
			} else
			{
				// With Curve on, the points are requested with the curve flag and drawn as closed
				// curves through them.
				if (shadow)
				{
					PointF[] shadowPolygon = ShapeProvider.GetShape(shapeType, x-w/2 + shadowInsetX, y-h/2 + shadowInsetY, w + insetW, h + insetH, a, true);
					if (fill || borderWidth == 0)
					{
						g.FillClosedCurve(shadowBrush, shadowPolygon);
					} 
					else if (borderWidth != 0)
					{
						g.DrawClosedCurve(shadowPen, shadowPolygon);
					}
				}
				PointF[] polygon = ShapeProvider.GetShape(shapeType, x-w/2,y-h/2, w, h, a, true);
				if (fill || borderWidth == 0)
				{
					g.FillClosedCurve(brush, polygon);
				} 
				if (borderWidth != 0)
				{
					g.DrawClosedCurve(pen, polygon);
				}
			}			
		}

		/// <summary>
		/// Maps Opacity from a percentage to 0 to 255 with integer division; for example, 100 gives
		/// 255 and 50 gives 127.
		/// </summary>
		private int GetAlpha()
		{
			return (opacity*255)/100;
		}	
	}
}
