/*
 * Tiles a grid of vector shapes over a copy of a bitmap. Settings come from Init, RandomValues, a
 * '#'-separated preset or saved string, or another instance. Draw paints an optional background
 * and then, for each grid cell, an optional checker rectangle, a shadow, a filled path and a
 * border. One opacity value is shared: setting Opacity re-applies alpha to Color1, Color2, Color3
 * and Color5 and passes the value to the three gradients. The single pen holds the border width,
 * dash style, joins, caps and the Color5 border color. ScaleFilter stores the original values in
 * fields, and ScaleBack restores them.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace Velnefen
{
	/// <summary>
	/// generate all kinds of shape in array, or single shape
	/// </summary>
	public sealed class CurvedShape : Filter
	{
		/// <summary>
		/// The shape type of this.  
		/// </summary>
		public ShapeType shapeType;

		/// <summary>
		/// ShapeType array, if you want to make your randomized case funnier, filtering the specific shapes.
		/// </summary>
		public ShapeType[] SHAPE_TYPE = {
											ShapeType.Curl1, 
											ShapeType.Curl2, 
											ShapeType.Curl3, 
											ShapeType.Curl4, 
											ShapeType.Curl5, 
											ShapeType.Curl6, 
											ShapeType.Curl7, 
											ShapeType.Curl8, 
											ShapeType.Curl9, 
											ShapeType.Curl10, 
											ShapeType.Curl11, 
											ShapeType.Curl12, 
											ShapeType.Curl13, 
											ShapeType.Heart1, 
											ShapeType.Heart2, ShapeType.Pie, ShapeType.Sphere1, ShapeType.Sphere2, ShapeType.Sphere3, ShapeType.Sphere4, ShapeType.Sphere5, ShapeType.Sphere6};

		bool curve;
		/// <summary>
		/// These defaults match what Init assigns. Width, Height, par1 and tension are percentages
		/// from 0 to 100, kept in range by their property setters.
		/// </summary>
		int count=8,width=100, height=100, angle=0,par1=70, tension=65,borderwidth=2;
		/// <summary>
		/// It uses SystemGDI+ Pen
		/// </summary>
		private Pen pen = new Pen(Color.Black,0);
		bool border, fill, antialias, roundEdge, fillOut;
		Color color5;
		int opacity;
		bool background,alternating;
		/// <summary>
		/// Written only by the Angle setter, as the negated angle in radians: 90 gives -π/2.
		/// </summary>
		double radangle;

		#region gradient
		bool useGradient1,useGradient2,useGradient3;
		public bool UseGradient1{
			get {return useGradient1;}
			set {useGradient1=value;}
		}
		public bool UseGradient2{
			get {return useGradient2;}
			set {useGradient2=value;}
		}
		public bool UseGradient3{
			get {return useGradient3;}
			set {useGradient3=value;}
		}
		public MCGradient gradient1=new MCGradient();
		public MCGradient gradient2=new MCGradient();
		public MCGradient gradient3=new MCGradient();
		public MCGradient GradientColor1{
			get {return gradient1;}
			set {
				// The incoming gradient is copied through the MCGradient constructor after the old
				// one is disposed, so this instance never shares the caller's object.
				if (gradient1!=null){gradient1.Dispose();gradient1=null;}
				gradient1=new MCGradient(value);
			}
		}
		public MCGradient GradientColor2{
			get {return gradient2;}
			set {
				if (gradient2!=null){gradient2.Dispose();gradient2=null;}
				gradient2=new MCGradient(value);
			}
		}
		public MCGradient GradientColor3{
			get {return gradient3;}
			set {
				if (gradient3!=null){gradient3.Dispose();gradient3=null;}
				gradient3=new MCGradient(value);
			}
		}
		#endregion

		#region Init(),Name()
		public override void Init()
		{
			// Type and shapeType refer to the same field; the second line writes it again
			// directly.
			Type=ShapeType.Star5_1;
			shapeType=ShapeType.Star5_1;
			curve = false;
			count = 8;
			width = 100;
			height = 100;
			angle = 0;
			par1 = 70;
			tension = 65;
			// Goes through the property so that pen.Width follows. BorderDashStyle and RoundEdge
			// below also configure the pen.
			BorderWidth=2;
			BorderDashStyle=System.Drawing.Drawing2D.DashStyle.Solid;
			RoundEdge=false;
			Border=true;
			Fill=true;
			antialias = true;
			fillOut = true;		
			opacity=100;
			background=true;
			alternating=false;
			radangle = 0;
			shadow=false;
			shadowX=8;
			shadowY=8;
			// Assigned to the field, not through the Color6 property, so Gray keeps its full alpha
			// instead of taking it from shadowOpacity.
			color6=Color.Gray;
			shadowOpacity=100;
		}
		public override string Name()
		{
			return "Curved Shape";
		}
		#endregion

		#region Open(),Preset,Save()
		string[] preset={"81#6#100#100#90#70#65#0#0#100#False#False#True#246,138,163#196,66,62#168,205,88#0,31,0#175,121,163#True#True#False#True#False#True#True#False#212,239,169$61,88,11$190,6,218$203,208,90$215,237,220$158,150,223$234,27,235$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$2$0$100$53$0#91,164,206$185,153,160$100,196,28$159,28,180$27,166,86$1,162,33$105,180,121$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$3$2$90$100$47$0#128,190,45$233,76,84$172,130,101$145,236,46$172,44,56$221,67,201$137,137,62$142,206,222$149,192,41$85,115,1$130,80,186$16,229,202$84,12,185$10,55,152$51,34,46$120,169,236$36,75,177$81,150,196$185,175,115$147,224,20$2$3$270$100$18$0#9#7#25#False#0,0,0",
										"101#4#100#100#0#70#65#0#0#100#True#True#True#226,123,210#172,42,60#48,68,112#0,32,0#9,95,227#True#True#True#True#False#False#False#True#212,239,169$61,88,11$190,6,218$203,208,90$215,237,220$158,150,223$234,27,235$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$2$0$100$53$0#91,164,206$185,153,160$100,196,28$159,28,180$27,166,86$1,162,33$105,180,121$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$3$2$90$100$47$0#40,133,194$106,35,101$62,161,38$145,236,46$172,44,56$221,67,201$137,137,62$142,206,222$149,192,41$85,115,1$130,80,186$16,229,202$84,12,185$10,55,152$51,34,46$120,169,236$36,75,177$81,150,196$185,175,115$147,224,20$0$3$307$100$37$0#6#12#25#False#0,0,0",
										"87#7#100#100#90#70#65#1#0#100#True#True#True#29,239,219#112,156,98#232,254,37#0,1,0#91,83,114#True#True#True#True#False#True#False#True#15,86,182$158,87,21$35,139,33$32,95,91$254,139,235$233,31,108$44,72,102$225,39,226$145,36,207$228,217,227$25,71,216$157,190,82$182,51,133$63,115,69$163,77,129$149,227,39$111,23,117$96,117,2$152,46,47$211,12,50$0$20$45$100$18$0#255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$8$0$100$0$0#252,222,220$165,52,161$204,238,147$128,255,0$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$3$90$100$2$0#19#0#100#False#211,202,193",
										"87#5#100#100#180#70#90#0#0#100#False#True#True#166,30,45#254,246,241#71,143,39#0,1,0#83,86,154#True#True#False#True#False#False#False#True#209,149,65$212,213,217$46,178,163$98,82,118$131,162,166$105,54,32$51,212,241$115,87,166$136,135,116$112,53,201$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$4$270$100$39$0#202,239,83$154,186,52$105,174,222$116,92,13$132,50,0$178,25,206$64,177,19$1,85,124$2,233,247$2,71,22$16,155,58$31,64,107$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$3$2$349$100$28$0#108,139,125$141,197,252$130,50,25$86,136,116$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$2$2$90$100$39$0#17#4#31#False#180,65,116",
										"94#6#65#65#0#0#70#0#0#100#False#False#True#255,0,0#125,157,83#187,40,108#0,16,0#48,24,93#False#True#True#True#False#False#False#True#75,220,39$47,164,91$23,98,149$128,255,0$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$3$3$235$100$111$0#254,45,62$104,55,35$23,48,165$135,64,213$167,79,94$137,33,237$222,172,95$227,17,131$78,132,43$159,164,115$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$2$10$270$100$35$0#38,234,103$120,228,50$115,128,167$70,120,187$45,248,216$80,69,52$31,96,131$125,159,120$241,196,124$127,234,85$243,94,90$2,41,143$169,200,85$81,235,137$151,149,67$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$2$1$100$20$0#4#4#25#True#0,0,0"};

		public override int PresetCount()
		{
			// Each entry in preset is one string in the same format that Open(string) reads.
			return preset.Length;
		}

		public override void Open(int index)
		{
			// A bad index or a malformed preset throws, and the exception is swallowed here.
			// Fields already assigned before the failing token keep their new values.
			try{
				Open(preset[index]);}
			catch{}
		}

		public override void Open(string file)
		{
			// The order of tokens must match Save. There are 34 '#'-separated tokens: seven ints,
			// border width, dash style, opacity, three bools, five colors, five bools, three
			// gradient flags, three gradient strings, then shadow X, Y, opacity, flag and color. A
			// gradient string uses '$' internally, so it must not contain '#'.
			string[] v=file.Split('#');
			int i=0;
			Type=ShapeProvider.IntToShapeType(int.Parse(v[i++]));
			Count=int.Parse(v[i++]);
			Width=int.Parse(v[i++]);
			Height=int.Parse(v[i++]);
			Angle=int.Parse(v[i++]);
			Parameter1=int.Parse(v[i++]);
			Tension=int.Parse(v[i++]);
			BorderWidth=int.Parse(v[i++]);
			// The number is cast directly to the DashStyle enum, so 0 is Solid and 1 is Dash.
			BorderDashStyle=(System.Drawing.Drawing2D.DashStyle)int.Parse(v[i++]);
			// Set before any color, because the Color1, Color2, Color3 and Color5 setters read
			// opacity to compute alpha.
			Opacity=int.Parse(v[i++]);
			Curve=bool.Parse(v[i++]);
			Border=bool.Parse(v[i++]);
			Fill=bool.Parse(v[i++]);
			Color1=FilterIO.StringToColor(v[i++]);
			Color2=FilterIO.StringToColor(v[i++]);
			Color3=FilterIO.StringToColor(v[i++]);
			Color4=FilterIO.StringToColor(v[i++]);
			Color5=FilterIO.StringToColor(v[i++]);
			Background=bool.Parse(v[i++]);
			Antialias=bool.Parse(v[i++]);
			RoundEdge=bool.Parse(v[i++]);
			FillOut=bool.Parse(v[i++]);
			Alternating=bool.Parse(v[i++]);
			UseGradient1=bool.Parse(v[i++]);
			UseGradient2=bool.Parse(v[i++]);
			UseGradient3=bool.Parse(v[i++]);
			GradientColor1.Open(v[i++]);
			GradientColor2.Open(v[i++]);
			GradientColor3.Open(v[i++]);
			ShadowX=int.Parse(v[i++]);
			ShadowY=int.Parse(v[i++]);
			// ShadowOpacity comes before Color6 because the Color6 setter takes its alpha from
			// shadowOpacity.
			ShadowOpacity=int.Parse(v[i++]);
			Shadow=bool.Parse(v[i++]);
			Color6=FilterIO.StringToColor(v[i++]);
		}

		public override string Save()
		{
			FilterIO f=new FilterIO('#');
			// Each Save* group and gradient is joined by the same separator, which reproduces the
			// flat token order that Open(string) parses.
			return
				f.SaveInt7(ShapeProvider.ShapeTypeToInt(Type),Count,Width,Height,Angle,Parameter1,Tension)+f.SEPERATOR+
				f.SaveInt3(BorderWidth,(int)BorderDashStyle,Opacity)+f.SEPERATOR+
				f.SaveBool3(Curve,Border,Fill) + f.SEPERATOR +
				f.SaveColor5(Color1,Color2,Color3,Color4,Color5) + f.SEPERATOR +
				f.SaveBool5(Background,Antialias,RoundEdge,FillOut,Alternating) + f.SEPERATOR +
				f.SaveBool3(UseGradient1,UseGradient2,UseGradient3) + f.SEPERATOR +
				GradientColor1.Save()+f.SEPERATOR+
				GradientColor2.Save()+f.SEPERATOR+
				GradientColor3.Save()+f.SEPERATOR+
				f.SaveInt3Bool1Color1(ShadowX,ShadowY,ShadowOpacity,Shadow,Color6);
		}
		#endregion
	
		#region ScaleFilter(),ScaleBack()
		int orgBorderWidth=0,orgShadowX=8,orgShadowY=8,orgCount=0;
		/// <summary>
		/// aScale is a percentage. Example: BorderWidth 2 at aScale 25 gives 0.5, which Math.Max
		/// raises to 1. Values that are zero stay zero. The par1 parameter hides the field of the
		/// same name and caps Count only for types that ShapeProvider.IsShape accepts. Calling this
		/// twice before ScaleBack overwrites the saved originals with scaled values.
		/// </summary>
		public override void ScaleFilter(float aScale,int par1)
		{
			orgBorderWidth=BorderWidth;
			orgShadowX=ShadowX;
			orgShadowY=ShadowY;
			orgCount=Count;
			if (BorderWidth!=0) BorderWidth=(int)Math.Max(1,((float)BorderWidth*aScale)/100f);
			if (ShadowX!=0) ShadowX=(int)Math.Max(1,((float)ShadowX*aScale)/100f);
			if (ShadowY!=0) ShadowY=(int)Math.Max(1,((float)ShadowY*aScale)/100f);
			if (par1!=0 && ShapeProvider.IsShape(Type)) Count=Math.Min(par1,Count);
		}
		public override void ScaleBack()
		{
			BorderWidth=orgBorderWidth;
			ShadowX=orgShadowX;
			ShadowY=orgShadowY;
			Count=orgCount;
		}
		#endregion

		#region Constructors, RandomValues()
		public CurvedShape()
		{
			// RandomValues runs after Init, so a default-constructed instance always starts with a
			// random shape from SHAPE_TYPE rather than Star5_1.
			Init();
			RandomValues(0);
		}

		public void RandomValues(int w)
		{
			// A new Random is created per call and shared with the gradients further down.
			System.Random r=new System.Random();
			Type=SHAPE_TYPE[r.Next(SHAPE_TYPE.Length)];
			// Count becomes 1 when r.Next(100) is a multiple of 4 (25 of the 100 values),
			// otherwise 1 to 10. It is therefore never 0 here.
			Count=(r.Next(100)%4==0)?1:((1)+r.Next(10));
			Curve=(r.Next(100)%2==0)?false:true;
			Angle=(r.Next(100)%4==0)?0:(r.Next(8))*45;
			Parameter1=(r.Next(100)%2==0)?70:r.Next(100);
			Tension=(r.Next(100)%3==0)?r.Next(100):(r.Next(100)%2==0)?0:65;
			Border=(r.Next(100)%2==0)?false:true;
			if (Count>0)
			{
				// When w is nonzero, this uses the Width left from before, because Width is
				// reassigned below. Example: w 400, Width 80, Count 3 gives 400*20/100 = 80, then
				// 80/4 = 20, so r.Next(20). With Width 100 the bound is Math.Max(1,0) = 1, so the
				// width is 0.
				if (w==0)
                    BorderWidth=(Border)?r.Next(4):0;
				else
                    BorderWidth=(Border)?r.Next(Math.Max(1,(w*(100-Width)/100)/(Count+1))):0;
			}
			// Multiples of 180 degrees give 80 to 100. Other angles give 60 to 70.
			Width=100-((Angle%180==0)?r.Next(21):(30+r.Next(11)));
			if (r.Next(100)%3==0) 
				Height=Math.Max(0,Math.Min(100,Width-50+((Angle%180==0)?r.Next(100):r.Next(70))));
			else 
				Height=Width;
			FillOut=(Count==1)?false:true;
			Background=(r.Next(100)%2==0)?true:false;
			// When Border is false, Fill is always true, so the shape is never left invisible.
			Fill=(!Border || r.Next(100)%4!=0)?true:false;
			BorderDashStyle=((r.Next(100)%4==0)?((r.Next(100)%4==0)?DashStyle.Dash:DashStyle.Dot):DashStyle.Solid);
			RoundEdge=(!Curve && r.Next(100)%2!=0)?false:true;
			Alternating=(!Border && Count==1)?false:(r.Next(100)%3==0)?true:false;
			Color1=System.Drawing.Color.FromArgb(r.Next(256),r.Next(256),r.Next(256));
			Color2=System.Drawing.Color.FromArgb(r.Next(256),r.Next(256),r.Next(256));
			Color3=System.Drawing.Color.FromArgb(r.Next(256),r.Next(256),r.Next(256));
			Color5=System.Drawing.Color.FromArgb(r.Next(256),r.Next(256),r.Next(256));
			// Reads the field count, which matches the Count set above. A shadow is possible only
			// for 1 or 2 shapes per side.
			Shadow=(count<3 && r.Next(100)%2==0)?true:false;
			ShadowX=r.Next(21);
			ShadowY=(r.Next(100)%2==0)?ShadowX:r.Next(21);
			if (r.Next(100)%4==0)
			{
				// Color6 is set before ShadowOpacity, but the ShadowOpacity setter re-applies
				// alpha to color6, so the final alpha comes from the new opacity (25 to 100).
				Color6=System.Drawing.Color.FromArgb(64+r.Next(192),64+r.Next(192),64+r.Next(192));
				ShadowOpacity=25+r.Next(76);
			}
			else
			{
				Color6=Color.Black;
				ShadowOpacity=25;
			}

			UseGradient1=(r.Next(100)%3==0)?true:false;
			UseGradient2=(r.Next(100)%3==0)?true:false;
			UseGradient3=(r.Next(100)%3==0)?true:false;
			// Each enabled gradient draws from the same Random instance, so the whole result
			// follows one seed.
			if (UseGradient1)
				gradient1.RandomValues(r);
			if (UseGradient2)
				gradient2.RandomValues(r);
			if (UseGradient3)
				gradient3.RandomValues(r);
		}

		public int Method
		{
			get 
			{
				// Returns the position of the current type in SHAPE_TYPE. A type not in the list,
				// such as Init's Star5_1, also yields 0, the same as Curl1.
				for(int i=0;i<SHAPE_TYPE.Length;i++)
					if (shapeType==SHAPE_TYPE[i]) 
						return i;
				return 0;
			}
		}

		public CurvedShape(string file)
		{
			Init();
			Open(file);
		}

        public CurvedShape(CurvedShape shape)
        {
            // Init runs first so the pen and gradients exist. The colors are then copied under
            // opacity 100, and Opacity re-applies the source's alpha afterwards. Color6 comes
            // before ShadowOpacity for the same reason.
            Init();
            Type = shape.Type;
            Curve = shape.Curve;
            Count = shape.Count;
            Width = shape.Width;
            Height = shape.Height;
            Angle = shape.Angle;
            Parameter1 = shape.Parameter1;
            Tension = shape.Tension;
            BorderWidth = shape.BorderWidth;
            BorderDashStyle = shape.BorderDashStyle;
            RoundEdge = shape.RoundEdge;
            Border = shape.Border;
            Fill = shape.Fill;
            Color1 = shape.Color1;
            Color2 = shape.Color2;
            Color3 = shape.Color3;
            Color4 = shape.Color4;
            Color5 = shape.Color5;
            Background = shape.Background;
            Antialias = shape.Antialias;
            FillOut = shape.FillOut;
            Alternating = shape.Alternating;
            Opacity = shape.Opacity;
            Shadow = shape.Shadow;
            ShadowX = shape.ShadowX;
            ShadowY = shape.ShadowY;
            Color6 = shape.Color6;
            ShadowOpacity = shape.ShadowOpacity;
            UseGradient1 = shape.UseGradient1;
            UseGradient2 = shape.UseGradient2;
            UseGradient3 = shape.UseGradient3;
            // These setters dispose the gradients created by field initializers and build copies
            // of the source's gradients.
            GradientColor1 = shape.GradientColor1;
            GradientColor2 = shape.GradientColor2;
            GradientColor3 = shape.GradientColor3;
        }

		#endregion

		public override void Dispose()
		{
			// Nulls each reference after disposing it, so a second Dispose call does nothing.
			if (pen!=null){pen.Dispose();pen=null;}
			if (gradient1!=null){gradient1.Dispose();gradient1=null;}
			if (gradient2!=null){gradient2.Dispose();gradient2=null;}
			if (gradient3!=null){gradient3.Dispose();gradient3=null;}
		}

		#region property
		/// <summary>
		/// Referenced by Method
		/// </summary>
		public ShapeType Type
		{
			get {return shapeType;}
			set {shapeType=value;}
		}

		public bool Curve
		{
			get {return curve;}
			set {curve=value;}
		}

		public int Count
		{
			get {return count;}
			// Negative values are ignored silently. Zero is allowed, and Draw then paints only the
			// background.
			set {if (value>=0) count=value;}
		}

		public int Width
		{
			get {return width;}
			// Out-of-range values are ignored rather than clamped. Draw treats the value as the
			// percentage of each cell the shape spans.
			set {if (value>=0 && value<=100) width=value;}
		}

		public int Height
		{
			get {return height;}
			set {if (value>=0 && value<=100) height=value;}
		}

		public int Angle
		{
			get {return angle;}
			// radangle is recomputed on each assignment, so the two values cannot drift apart.
			set {angle=value;radangle=-angle*System.Math.PI/180.0;}
		}

		public int Parameter1
		{
			get {return par1;}
			set {if (value>=0 && value <=100) par1=value;}
		}

		public int Tension
		{
			get {return tension;}
			set {if (value>=0 && value <=100) tension=value;}
		}

		public int BorderWidth
		{
			get {return borderwidth;}
			// Not range-checked. A border is drawn only when this value is nonzero and Border is
			// true.
			set {borderwidth=value;pen.Width=borderwidth;}
		}

		public bool Border
		{
			get {return border;}
			set {border=value;}
		}

		public bool Fill
		{
			get {return fill;}
			set {fill=value;}
		}

		public bool Antialias
		{
			get {return antialias;}
			set {antialias=value;}
		}

		public DashStyle BorderDashStyle
		{
			get {return pen.DashStyle;}
			set {pen.DashStyle=value;}
		}
						
		public bool RoundEdge
		{
			get {return roundEdge;}
			set 
			{
				roundEdge=value;
				// Round when true. Otherwise the pen uses bevel joins and flat line and dash caps,
				// which gives sharp-edged borders.
				pen.LineJoin=(roundEdge==true)?System.Drawing.Drawing2D.LineJoin.Round:System.Drawing.Drawing2D.LineJoin.Bevel;
				pen.StartCap=pen.EndCap=(roundEdge==true)?System.Drawing.Drawing2D.LineCap.Round:System.Drawing.Drawing2D.LineCap.Flat;
				pen.DashCap=(roundEdge==true)?System.Drawing.Drawing2D.DashCap.Round:System.Drawing.Drawing2D.DashCap.Flat;
			}
		}

		public bool FillOut
		{
			get {return fillOut;}
			set {fillOut=value;}
		}

		public bool Alternating
		{
			get {return alternating;}
			set {alternating=value;}
		}

		public bool Background
		{
			get {return background;}
			set {background=value;}
		}

		public Color Color1
		{
			get {return color1;}
			// Keeps the RGB and replaces alpha with GetAlpha(), so any alpha passed in is
			// discarded.
			set {color1=System.Drawing.Color.FromArgb(GetAlpha(),(int)value.R,(int)value.G,(int)value.B);}
		}

		public Color Color2
		{
			get {return color2;}
			set {color2=System.Drawing.Color.FromArgb(GetAlpha(),(int)value.R,(int)value.G,(int)value.B);}
		}

		public Color Color3
		{
			get {return color3;}
			set {color3=System.Drawing.Color.FromArgb(GetAlpha(),(int)value.R,(int)value.G,(int)value.B);}
		}

		public int Opacity
		{
			get {return opacity;}
			// Out-of-range values leave everything unchanged. In range, each color is reassigned
			// from its own RGB, so all of them take the new alpha, including the pen color through
			// Color5.
			set {if (value>=0 && value<=100) {opacity=value;Color1=color1;Color2=color2;Color3=color3;Color5=color5;gradient1.Opacity=value;gradient2.Opacity=value;gradient3.Opacity=value;}}
		}

		public Color Color4
		{
			get {return color4;}
			// Alpha is always 255, and green is nudged by one: G 255 becomes 254, and any other G
			// becomes G+1.
			set {color4=System.Drawing.Color.FromArgb((int)value.R,(value.G<255)?value.G+1:value.G-1,(int)value.B);}
		}

		public Color Color5
		{
			get {return color5;}
			// Also sets pen.Color, so the border uses the opacity-adjusted Color5.
			set {color5=System.Drawing.Color.FromArgb(GetAlpha(),(int)value.R,(int)value.G,(int)value.B);pen.Color=color5;}
		}
		#endregion

		#region Shadow
		bool shadow;
		public bool Shadow
		{
			get {return shadow;}
			set {shadow=value;}
		}

		/// <summary>
		/// shadow offset
		/// </summary>
		int shadowX=8,shadowY=8;
		public int ShadowX
		{
			get {return shadowX;}
			set {shadowX=value;}
		}
		public int ShadowY
		{
			get {return shadowY;}
			set {shadowY=value;}
		}
		#endregion

		#region Color6,shadowOpacity
		Color color6;
		int shadowOpacity;//0-100
		public Color Color6
		{
			get {return color6;}
			// Alpha comes from shadowOpacity: 50 gives 127.
			set {color6=System.Drawing.Color.FromArgb((int)((double)shadowOpacity*255.0/100.0),(int)value.R,(int)value.G,(int)value.B);}
		}
		public int ShadowOpacity
		{
			get {return shadowOpacity;}
			// Rebuilds color6 from its current RGB, so changing the opacity alone updates the
			// shadow alpha.
			set {if (value>=0 && value<=100) {shadowOpacity=value;color6=System.Drawing.Color.FromArgb((int)((double)shadowOpacity*255.0/100.0),(int)color6.R,(int)color6.G,(int)color6.B);}}
		}
		#endregion

		public override Bitmap Apply(Bitmap srcImg)
		{
			// Draws onto a clone so srcImg is unchanged. ApplyBrush receives both the original and
			// the drawn copy.
			Bitmap bmp=(Bitmap)srcImg.Clone();
			Graphics g=Graphics.FromImage(bmp);
			Draw(g,new RectangleF(0,0,bmp.Width,bmp.Height));
			g.Dispose();g=null;
			return ApplyBrush(srcImg,bmp);
		}

		public void Draw(Graphics g, RectangleF layoutRectangle)
		{
			// With no path, the background fills the whole rectangle, and the rotation argument is
			// 0.
			Draw(g,layoutRectangle,null,0);
		}

		/// <summary>
		/// Any exception is swallowed, so a failing draw leaves g partly painted without reporting
		/// an error.
		/// </summary>
		public override void Draw(Graphics g, RectangleF layoutRectangle, System.Drawing.Drawing2D.GraphicsPath layoutGraphicsPath, float rotationAngle)
		{
			try{
			Brush brush1,brush2,brush3;
			brush1=brush2=brush3=null;
			float x1=layoutRectangle.X,y1=layoutRectangle.Y,w1=layoutRectangle.Width,h1=layoutRectangle.Height;
			// Gradient brushes are built against the full layout rectangle, not each cell, so the
			// gradient spans the whole grid.
			if (useGradient1)
				brush1=gradient1.GetGradientBrush(layoutRectangle);
			else
				brush1=new SolidBrush(color1);
			if (useGradient2)
				brush2=gradient2.GetGradientBrush(layoutRectangle);
			else
				brush2=new SolidBrush(color2);
			if (background) {
				if (useGradient3)
					brush3=gradient3.GetGradientBrush(layoutRectangle);
				else
					brush3=new SolidBrush(color3);
				
				// When a layout path is supplied, only that path is filled with the background,
				// not the rectangle.
				if (layoutGraphicsPath==null)
					g.FillRectangle(brush3,layoutRectangle);
				else
					g.FillPath(brush3,layoutGraphicsPath);
				brush3.Dispose();
			}
			// This returns after the background, before the smoothing mode is changed.
			if (count==0) {brush1.Dispose();brush2.Dispose();
				return;
			}
			// Keeps the caller's mode so the checker rectangles below can be drawn with it.
			SmoothingMode sm=g.SmoothingMode;
			if (antialias==false) g.SmoothingMode=SmoothingMode.None;
			else g.SmoothingMode=SmoothingMode.AntiAlias;
			SolidBrush shadowBrush=new SolidBrush(color6);
			// The cell size is the shorter side divided by count, never below 1. Example: a
			// 300×200 area with count 4 gives 50-pixel cells.
			float m=Math.Max(1,Math.Min(w1,h1)/count);
			float x,y,w,h,cx,cy;
			// A single shape uses the whole rectangle instead of a square cell.
			if (count==1)cx=w=w1;else cx=w=m;
			if (count==1)cy=h=h1;else cy=h=m;
			// Continuing the 300×200 example: 6 by 4 cells, or 7 by 5 when fillOut adds an extra
			// row and column past the edge to cover the partial cells.
			int factorx=(int)(w1/w)+((fillOut==true)?1:0),factory=(int)(h1/h)+((fillOut==true)?1:0);
			float x00=0,y00=0;//OFFSET
			for(int i=0;i<factorx;i++)
			{
				for(int j=0;j<factory;j++) 
				{
					//position
					x00=x1+i*cx;
					y00=y1+j*cy;

					#region alternating
					//alternating case
					if (alternating)
					{
						SmoothingMode tempm=g.SmoothingMode;
						g.SmoothingMode=sm;
						// Even cells get brush2 and odd cells get brush1. This is the reverse of
						// the shape fill below, so each shape contrasts with its cell.
						g.FillRectangle((i+j)%2==0?brush2:brush1,x00,y00,cx,cy);
						g.SmoothingMode=tempm;
					}
					#endregion

					#region Width0-100,Height0-100
					if (!(Width==100)) {
						// w and h stay at the cell size unless scaled here. Example: a cell of 50
						// at Width 80 gives w 40, and x00 shifts right by 5 to centre the shape.
						w=cx*Width/100.0f;
						x00=x00+(cx-w)/2.0f;}
					if (!(Height==100)) {
						h=cy*Height/100.0f;
						y00=y00+(cy-h)/2.0f;}
					#endregion

					#region Shadow
					if (shadow==true)
					{
						// The pen is switched to the shadow color only for this outline and
						// restored to color5 afterwards, so the real border keeps its color.
						pen.Color=color6;
						GraphicsPath shadowPath=ShapeProvider.GetPath(shapeType,x00+shadowX,y00+shadowY,w,h,tension,par1,angle);
						// Uses the same fill-or-outline rule as the shape itself, so the shadow
						// matches what is drawn.
						if (fill==true || border==false || borderwidth==0) g.FillPath(shadowBrush,shadowPath);
						else if (border==true && borderwidth!=0) g.DrawPath(pen,shadowPath);
						pen.Color=color5;
						shadowPath.Dispose();
					}
					#endregion

					GraphicsPath path=ShapeProvider.GetPath(shapeType,x00,y00,w,h,tension,par1,angle);
					// Fills when Fill is set, or when no visible border would be drawn, so a shape
					// never ends up invisible.
					if (fill==true || border==false || borderwidth==0) 
						g.FillPath((i+j)%2==0?brush1:brush2,path);

					if (border==true && borderwidth!=0) g.DrawPath(pen,path);
					path.Dispose();

				}
			}
			shadowBrush.Dispose();
			brush1.Dispose();brush2.Dispose();
			}catch{}
		}
		#region GetAlpha()
		private int GetAlpha()
		{
			// Maps opacity from the range 0 to 100 onto 0 to 255, truncating: 50 gives 127 and 100
			// gives 255.
			return(int)((double)opacity*255.0/100.0);
		}
		#endregion

	}

} //end of namespace Velnefen
