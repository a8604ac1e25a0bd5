/*
 * Holds a gradient of up to twenty colour stops, turns it into a GDI+ brush and paints it over a
 * copy of an image. The master arrays COLORS and POSITIONS keep all twenty stops. The Count setter
 * copies the first count of them into the private colors and positions arrays, rescaling positions
 * so the last active stop sits at 1, and GetGradientBrush hands those arrays to a ColorBlend.
 * Presets and saved settings are '$'-separated strings that Open parses and Save writes in the
 * same field order. Count must be set before Opacity, SetColor or the brush are used, because
 * those write or read the active arrays.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace Velnefen {
	/// <summary>
	/// MCGradient
	/// Multi-Color Gradient Class
	/// </summary>
	public sealed class MCGradient : Filter {

		/// <summary>
		/// The order of this table defines the shape indices: Method returns a position in it, and
		/// RandomValues picks a shape by a random index into it.
		/// </summary>
		public ShapeType[] SHAPE_TYPE = new ShapeType[] {
			ShapeType.Ellipse,ShapeType.Rectangle,ShapeType.TriangleBottom,ShapeType.RightTriangleBottom,ShapeType.Rhombus,
			ShapeType.Pentagon,ShapeType.Hexagon,ShapeType.Octagon,ShapeType.RoundedRectangle1,ShapeType.RoundedRectangle2,
			ShapeType.RoundedRectangle3,ShapeType.Pacman,ShapeType.Crown1,ShapeType.Crown2,ShapeType.Dart,
			ShapeType.Kite,ShapeType.Lightning,ShapeType.SandGlass,ShapeType.ArrowRight,ShapeType.ArrowRightLeft,
			ShapeType.ArrowQuad,ShapeType.ArrowNotched,ShapeType.ArrowPentagon,ShapeType.ArrowChevron,ShapeType.Banner1,
			ShapeType.Banner2,ShapeType.Spiral1,ShapeType.Spiral2,ShapeType.Spiral3,ShapeType.Spiral4,
			ShapeType.Cross1,ShapeType.BlockCross6_1,ShapeType.BlockCross6_2,ShapeType.BlockCross8_1,ShapeType.BlockCross8_2,
			ShapeType.BlockCross16_1,ShapeType.BlockCross16_2,ShapeType.BlockCross24_1,ShapeType.BlockCross24_2,ShapeType.BlockCross32_1,
			ShapeType.BlockCross32_2,ShapeType.XFactor,ShapeType.Cross2,ShapeType.Cross3,ShapeType.Cross4,
			ShapeType.Cross5,ShapeType.Cross6,ShapeType.Cross7,ShapeType.Cross8,ShapeType.Star3_1,
			ShapeType.Star3_2,ShapeType.Star4_1,ShapeType.Star4_2,ShapeType.Star5_1,ShapeType.Star5_2,
			ShapeType.Star6,ShapeType.Star6_Alternating,ShapeType.Star7_1,ShapeType.Star7_2,ShapeType.Star8,
			ShapeType.Star8_Alternating,ShapeType.Star16_1,ShapeType.Star16_2,ShapeType.Star16_Alternating,ShapeType.Star24_1,
			ShapeType.Star24_2,ShapeType.Star24_Alternating,ShapeType.Star32_1,ShapeType.Star32_2,ShapeType.Star32_Alternating,
			ShapeType.Squares3,ShapeType.Block1,ShapeType.Block2,ShapeType.Block3,ShapeType.Block4,
			ShapeType.Block5,ShapeType.Block6,ShapeType.Block7,ShapeType.Block8,ShapeType.Block9,
			ShapeType.Block10};

		/// <summary>
		/// Master colour stops for all MAX_COLORS slots, including ones beyond the active count, so
		/// raising Count later brings back colours that were set earlier.
		/// </summary>
		public Color[] COLORS = new Color[MAX_COLORS];
		/// <summary>
		/// Master stop positions in their own scale; the active positions are these divided by
		/// POSITIONS[count-1], so only the master values of active stops relative to the last
		/// active one matter.
		/// </summary>
		public float[] POSITIONS = new float[MAX_COLORS];
		private Color tpcColor = Color.FromArgb(255,255,254);

		/// <summary>
		/// Each preset lists 20 colours as R,G,B, then type, count, angle, opacity, shape index and
		/// popart, then optionally 20 positions. For example, the first ends in 0$3$90$100$0$0:
		/// Linear, three colours, 90 degrees, full opacity, shape 0, no popart, and with no
		/// positions Open spaces them evenly.
		/// </summary>
		private String[] preset = new String[] {
			"255,255,0$254,50,72$60,30,142$128,255,0$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$3$90$100$0$0",
			"255,255,0$235,20,90$16,82,168$128,255,0$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$3$90$100$0$0",
			"192,28,50$255,200,0$46,154,60$128,255,0$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$3$90$100$0$0",
			"255,30,40$255,200,0$80,176,198$128,255,0$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$3$90$100$0$0",
			"115,36,151$254,50,72$255,186,20$128,255,0$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$3$90$100$0$0",
			"0,138,226$40,8,135$255,0,90$128,255,0$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$3$90$100$0$0",
			"240,20,4$255,255,0$255,255,0$128,255,0$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$2$90$100$0$0",
			"0,128,255$230,114,95$255,255,0$128,255,0$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$2$3$61$100$37$0",
			"140,215,32$196,51,103$21,148,218$112,207,189$204,1,19$254,19,160$4,153,132$134,39,54$64,208,136$68,50,161$18,238,134$40,203,130$213,223,69$113,119,6$179,98,119$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$3$90$100$31$0",
			"115,107,252$100,65,80$251,177,65$129,225,5$194,224,122$108,69,42$101,210,154$246,117,233$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$11$0$100$28$0$0$0.1712$0.1712$0.2866$0.2866$0.3202$0.3202$0.3306$0.3306$0.4132$0.4132$0.4132$0.4132$0.4132$0.5246$0.5542$0.5608$0.5608$0.5608$1$",
			"248,183,99$242,215,146$252,141,33$237,53,51$192,62,60$135,47,59$48,76,123$12,10,11$94,48,74$175,74,78$222,110,73$12,10,11$175,74,78$208,99,79$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$11$90$100$67$0$0$0.1734388$0.3060685$0.3813104$0.442524$0.4858838$0.5241423$0.5356199$0.5802549$0.6121371$0.647845$0.6599669$0.6720887$0.6842105$0.7368421$0.7894737$0.8421053$0.8947368$0.9473684$1$",
			"152,70,61$129,241,248$255,255,0$128,255,0$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$2$0$100$22$0",
			"3,103,208$145,56,225$45,22,24$247,109,236$125,109,152$80,66,51$158,84,144$163,139,67$42,114,101$71,194,7$41,25,255$153,174,112$183,53,14$174,164,255$77,119,109$196,34,5$97,69,16$240,110,78$95,245,59$0,255,255$0$3$90$100$34$0",
			"80,33,249$78,136,13$231,61,136$232,43,3$87,246,179$137,240,41$230,236,158$203,219,63$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$3$90$100$35$0",
			"43,149,255$218,36,13$254,90,55$98,145,41$49,158,42$122,142,66$14,28,4$162,143,52$11,253,89$243,202,70$176,8,156$62,123,223$169,13,126$3,96,168$38,64,154$67,166,88$170,175,146$51,161,77$233,121,78$0,255,255$2$3$0$100$47$0",
			"243,136,88$215,38,108$182,69,153$123,72,228$239,178,85$231,173,117$72,198,250$11,137,4$180,10,227$220,59,196$183,74,41$145,116,108$85,251,30$248,61,73$175,106,205$196,34,5$97,69,16$240,110,78$95,245,59$0,255,255$0$2$0$100$23$0",
			"86,146,198$174,60,118$51,243,252$221,85,81$226,19,42$6,30,71$109,221,146$228,242,211$170,48,243$169,222,181$179,31,212$17,64,121$30,18,114$56,196,239$72,77,89$108,211,149$193,162,167$55,111,101$126,216,111$171,189,171$0$8$325$100$61$0",
			"56,96,207$146,234,210$29,226,121$22,228,178$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$4$90$100$61$0",
			"64,64,96$222,222,232$222,222,232$222,222,232$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$0$2$45$100$67$0",
			"128,128,128$192,192,192$192,192,192$192,192,192$255,0,0$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$4$3$0$100$24$0$0$0.02457302$0.1052632$0.1578947$0.2105263$0.2631579$0.3157895$0.368421$0.4210526$0.4736842$0.5263158$0.5789474$0.6315789$0.6842105$0.7368421$0.7894737$0.8421053$0.8947368$0.9473684$1$",
			"128,0,0$255,0,0$255,0,0$255,0,0$0,255,128$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$4$3$0$100$25$0$0$0.02457302$0.1052632$0.1578947$0.2105263$0.2631579$0.3157895$0.368421$0.4210526$0.4736842$0.5263158$0.5789474$0.6315789$0.6842105$0.7368421$0.7894737$0.8421053$0.8947368$0.9473684$1$",
			"160,64,0$255,128,64$255,128,64$255,128,64$255,0,0$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$4$3$0$100$24$0$0$0.02457302$0.1052632$0.1578947$0.2105263$0.2631579$0.3157895$0.368421$0.4210526$0.4736842$0.5263158$0.5789474$0.6315789$0.6842105$0.7368421$0.7894737$0.8421053$0.8947368$0.9473684$1$",
			"0,0,160$0,128,255$0,128,255$0,128,255$0,128,255$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$4$3$0$100$75$0$0$0.02457302$0.1052632$0.1578947$0.2105263$0.2631579$0.3157895$0.368421$0.4210526$0.4736842$0.5263158$0.5789474$0.6315789$0.6842105$0.7368421$0.7894737$0.8421053$0.8947368$0.9473684$1$",
			"0,128,0$0,192,0$0,192,0$0,192,0$0,128,255$0,255,255$0,128,255$0,0,255$0,128,255$0,255,255$0,255,128$128,255,0$255,255,0$255,128,0$255,0,0$255,128,0$255,255,0$128,255,0$0,255,128$0,255,255$4$3$0$100$23$0$0$0.02457302$0.1052632$0.1578947$0.2105263$0.2631579$0.3157895$0.368421$0.4210526$0.4736842$0.5263158$0.5789474$0.6315789$0.6842105$0.7368421$0.7894737$0.8421053$0.8947368$0.9473684$1$"
		};

		/// <summary>
		/// Resets to defaults: stops 0 to 14 run red to blue and back, mirrored around stop 7, and
		/// stops 15 to 19 repeat stops 1 to 5.
		/// </summary>
		public override void Init() {

			COLORS[0]=COLORS[14]=Color.FromArgb(255,0,0);
			COLORS[1]=COLORS[13]=COLORS[15]=Color.FromArgb(255,128,0);
			COLORS[2]=COLORS[12]=COLORS[16]=Color.FromArgb(255,255,0);
			COLORS[3]=COLORS[11]=COLORS[17]=Color.FromArgb(128,255,0);
			COLORS[4]=COLORS[10]=COLORS[18]=Color.FromArgb(0,255,128);
			COLORS[5]=COLORS[9]=COLORS[19]=Color.FromArgb(0,255,255);
			COLORS[6]=COLORS[8]=Color.FromArgb(0,128,255);
			COLORS[7]=Color.FromArgb(0,0,255);

			// Evenly spaced master positions i/19, from 0 at stop 0 to 1 at stop 19.
			for (int i=0;i<MAX_COLORS;i++) POSITIONS[i] = (float)i/(float)(MAX_COLORS-1);

			type	= GradientType.Linear;
			// Count runs before Opacity because the Opacity setter writes into the colors array
			// that Count creates.
			Count	= 8;
			Angle	= 0;

			Opacity	= 100;

			this.ShapeType = ShapeType.Star5_1;

			// Only a gradient constructed with a positive popart reaches this branch, since Popart
			// is assigned before Init in that constructor.
			if (popart > 0) {
				color		= Color.Black;
				min			= 110;
				invert		= false;
				thresholdChanged=true;
				levels		= 255;
				// The inner gradient is built with popart 0, so its own Init skips this branch and
				// does not recurse.
				if (gradient == null) gradient = new MCGradient();
				gradient.Count = 2;
				gradient.SetColor(0, Color.FromArgb(0,128,255));
				gradient.SetColor(1, Color.FromArgb(128,0,128));
			}
		}

		public override String Name() { return "Gradient"; }

		public override int PresetCount() { return preset.Length; }

		/// <summary>
		/// Any exception, including an index outside the preset table or a bad token, is swallowed,
		/// so fields parsed before the failure keep their new values.
		/// </summary>
		public override void Open(int index) { 
			try {
				Open(preset[index]); 
			} catch { 
			}
		}
		/// <summary>
		/// Tokens are read strictly in order through current, so the layout must match Save: 20
		/// colours, type, count, angle, opacity, shape, popart, then optional positions.
		/// </summary>
		public override void Open(String file) { 
			String[] tokens = file.Split(new char[]{'$'});
			
			int current = 0;

			for (int i=0;i<MAX_COLORS;i++) { COLORS[i] = FilterIO.StringToColor(tokens[current++]); }

			// The type number is cast directly to the enum rather than passed through
			// IntToGradientType.
			Type			= (GradientType) Int32.Parse(tokens[current++]);
			// A count outside 1 to MAX_COLORS is ignored by the setter, and the previous count
			// stays.
			Count			= Int32.Parse(tokens[current++]);
			Angle			= Int32.Parse(tokens[current++]);

			// Opacity rewrites the alpha of all 20 colours just parsed, so the alpha carried by
			// the colour tokens does not survive.
			Opacity			= Int32.Parse(tokens[current++]);
			this.ShapeType	= ShapeProvider.IntToShapeType(Int32.Parse(tokens[current++]));
			// A popart value that is already set wins over the file. The token is still consumed
			// so later tokens keep their offsets. A popart read here takes the threshold settings
			// and inner gradient that Init gives a popart gradient.
			if (Popart==0) {
				Popart		= Int32.Parse(tokens[current++]);
				if (Popart > 0) {
					MCGradient defaults = new MCGradient(Popart);
					color = defaults.color; min = defaults.min; invert = defaults.invert;
					thresholdChanged = true; levels = defaults.levels; gradient = defaults.gradient;
				}
			}
			else current++;
			// Position parsing uses the invariant culture, so a file reads the same under any
			// locale; a parse failure leaves the positions already read in place.
			try {
				// Tokens remaining after popart mean positions follow; a file ending in a trailing
				// '$' leaves one empty last token, which is never read.
				if (current < tokens.Length) {
					for (int i=0;i<MAX_COLORS;i++) { POSITIONS[i] = Single.Parse(tokens[current++], NumberFormatInfo.InvariantInfo); }
				}
				else {
					for (int i=0;i<MAX_COLORS;i++)  POSITIONS[i] = (float) i / (float) (MAX_COLORS-1); 
				}
			}
			catch { }
			
			// Count was applied before the positions were parsed, so reassigning it recomputes the
			// active positions from the new POSITIONS.
			Count			= count;
		}	
		/// <summary>
		/// Writes the same token order that Open reads, with a trailing separator after every
		/// value, including the last position.
		/// </summary>
		public override String Save() { 
			FilterIO io		= new FilterIO();
			String saveStr	= "";
			String SEPARATOR= "$";

			for (int i=0; i<MAX_COLORS; i++) { saveStr += io.SaveColor1(COLORS[i]) + SEPARATOR; }

			saveStr	+= ((int)Type).ToString() + SEPARATOR;
			saveStr	+= Count			+ SEPARATOR;
			saveStr	+= Angle			+ SEPARATOR;

			saveStr	+= Opacity + SEPARATOR;
			saveStr	+= ShapeProvider.ShapeTypeToInt(shapeType) + SEPARATOR;
			saveStr	+= Popart + SEPARATOR;

			for (int i=0; i<MAX_COLORS; i++) { saveStr += io.SaveFloat1(POSITIONS[i]) + SEPARATOR; }

			return saveStr;
		}

		// int to GradientType
		public static GradientType IntToGradientType(int type) {
			// Unknown numbers fall back to Linear, so the mapping never throws.
			switch (type) {
				case 1:		return GradientType.BiLinear;
				case 2:		return GradientType.Radial;
				case 3:		return GradientType.Square;
				case 4:		return GradientType.Polygon;
				default:	return GradientType.Linear;
			}
		}

		// GradientType to int
		public static int GradientTypeToInt(GradientType type) {
			// Inverse of IntToGradientType; for example Radial gives 2, and Polygon gives 4.
			switch (type) {
				case GradientType.Linear:	return 0;
				case GradientType.BiLinear:	return 1;
				case GradientType.Radial:	return 2;
				case GradientType.Square:	return 3;
				case GradientType.Polygon:	return 4;
				default:					return 0;
			}
		}

		/// <summary>
		/// Plain static fields, so both array sizes and loop bounds follow whatever value is
		/// current when an instance is built.
		/// </summary>
		public static int MIN_COLORS=2;
		public static int MAX_COLORS=20;
		
		private Color[]			colors;	// colors' array
		private float[]			positions; // positions' array
		private int				count;	// the number of colors(2-20)
		private int				angle;	// the angle of MCGradient
		private GradientType	type;	// the type of MCGradient
		private ShapeType		shapeType; // the shape of MCGradient
		private int				opacity;
		private Color			color;
		private int				popart;
		private int				min;
		private	bool			invert;
		public	bool			thresholdChanged; // true if threshold value changed
		private int				levels;
		public MCGradient		gradient;// if popart>0

		/// <summary>
		/// Field initializers create COLORS and POSITIONS before Init fills them.
		/// </summary>
		public MCGradient() {
			Init();
		}

		/// <summary>
		/// Popart is set before Init so that Init's popart branch sets up the threshold settings
		/// and inner gradient.
		/// </summary>
		public MCGradient(int popart) {
			Popart = popart;
			Init();
		}

		/// <summary>
		/// After Init, popart is 0, so Open reads the popart value from the file instead of keeping
		/// one.
		/// </summary>
		public MCGradient(String file) {
			Init();
			Open(file);
		}

		/// <summary>
		/// copy constructor
		/// </summary>
		public MCGradient(MCGradient mcGradient) {
			// Init is not called here, so every value comes from the source, and the master arrays
			// are filled before Count copies from them.
			for (int i=0; i<MAX_COLORS; i++) {
				COLORS[i]	= mcGradient.COLORS[i];
				POSITIONS[i]= mcGradient.POSITIONS[i];
			}
			Type		= mcGradient.Type;
			Count		= mcGradient.Count;
			Angle		= mcGradient.Angle;

			Opacity		= mcGradient.Opacity;
			this.ShapeType = mcGradient.ShapeType;
			Popart		= mcGradient.Popart;
			if (Popart > 0) {
				color		= mcGradient.ThresholdColor;
				min			= mcGradient.Min;
				invert		= mcGradient.Invert;
				thresholdChanged=true;
				levels		= mcGradient.Levels;
				// The inner gradient is copied recursively, so the two objects do not share it.
				gradient	= new MCGradient(mcGradient.gradient);
			}
		}
		
		// get GradientType
		/// <summary>
		/// property
		/// </summary>
		public GradientType Type {
			get { return type; }
			set { type = value; }
		}
		
		// listbox item index
		public int GetGradientIndex() {
			// List positions skip BiLinear, which falls to the default 0 like Linear; Radial gives
			// 1 here but 2 from GradientTypeToInt.
			switch (type) {
				case GradientType.Linear:	return 0;
				case GradientType.Radial:	return 1;
				case GradientType.Square:	return 2;
				case GradientType.Polygon:	return 3;
				default:					return 0;
			}
		}

		// set the count of colors
		/// <summary>
		/// property
		/// </summary>
		public int Count {
			get { return count; }
			set { 
				// the count of colors is between 1 and MAX_COLORS
				if (value > 0 && value <= MAX_COLORS) {
					count	= value;
					// if old resource exist, realease it
					if (colors		!= null) colors		= null;
					if (positions	!= null) positions	= null;
						
					colors		= new Color[count];
					positions	= new float[count];
					for (int i=0; i<count; i++) {
						colors[i]	= COLORS[i];
						// Worked example with evenly spaced master positions and count 3:
						// POSITIONS[2] is 2/19, so the active positions are 0, 0.5 and 1.
						positions[i]= POSITIONS[i]/POSITIONS[count-1];
					}
					// The ends are forced to exactly 0 and 1. With count 1 the second assignment
					// wins, leaving one position of 1.0.
					positions[0]		= 0.0f;
					positions[count-1]	= 1.0f;
				}
			}
		}
		
		// get the angle
		/// <summary>
		/// property
		/// </summary>
		public int Angle {
			get { return angle; }
			// 0 to 360 inclusive; other values are ignored.
			set { if (value >= 0 && value <= 360) angle = value; }
		}

		public int Opacity {
			get { return opacity; }
			set { 
				if (value >= 0 && value <= 100) {
					opacity		= value;
					// Alpha goes onto every master stop, not just the active ones, so stops
					// activated later share the opacity.
					for (int i=0; i<MAX_COLORS; i++) COLORS[i] = Color.FromArgb(GetAlpha(), (int)COLORS[i].R, (int)COLORS[i].G, (int)COLORS[i].B);
					for (int i=0; i<count;i++) 		 colors[i]	= COLORS[i];
				}
			}
		}

		/// <summary>
		/// property
		/// </summary>
		public int Method {
			get {
				// A shape missing from SHAPE_TYPE reports 0, the same index as Ellipse.
				for (int i=0; i<SHAPE_TYPE.Length; i++) { if (shapeType == SHAPE_TYPE[i]) { return i; } }
				return 0;
			}
		}
		public ShapeType ShapeType {
			get { return shapeType; }
			set { shapeType = value; }
		}

		public int Popart {
			get { return popart; }
			set	{ popart	= value;	}
		}
		public Color ThresholdColor {
			get { return color; }
			set	{ color		= value;	}
		}
		public bool Invert {
			get { return invert; }
			set	{ invert	= value;	}
		}
		public int Levels {
			get { return levels; }
			set	{ levels	= value;	}
		}
		public int Min {
			get { return min; }
			set	
			{ 
				// Values outside 0 to 255 are ignored.
				if (value >= 0 && value <= 255) min = value;
			}
		}

		/// <summary>
		/// get the color of a specific position
		/// </summary>
		public Color GetColor(int index) {
			// Active stops come from colors and inactive ones from COLORS; a negative index throws
			// inside the try and yields Black, as does any index of MAX_COLORS or more.
			try {
				if (index < count)				return colors[index];
				else if (index < MAX_COLORS)	return COLORS[index];
			} catch {}
			return Color.Black;
		}

		/// <summary>
		/// set a specific color
		/// </summary>
		public void SetColor(int index, Color color) {
			try {
				// The current opacity alpha replaces the alpha of the given colour.
				COLORS[index]	= Color.FromArgb(GetAlpha(), (int)color.R, (int)color.G, (int)color.B);
				// For an index at or beyond count this throws after COLORS was written, so an
				// inactive stop is still stored in the master array.
				colors[index]	= COLORS[index];
			} catch {}
		}

		public float GetPosition(int index) {
			try {
				// Inactive stops are rescaled by the last active master position, the same way
				// Count rescales active ones.
				if (index < count)				return positions[index];
				else if (index < MAX_COLORS)	return POSITIONS[index]/POSITIONS[count-1];
			} catch {}
			return 0.0f;
		}

		public void SetPosition(int index, float position) {
			try {
				positions[index]	= position;
				// The position is given on the active 0-to-1 scale and converted back to the
				// master scale. An index at or beyond count throws on the line above and changes
				// nothing.
				POSITIONS[index]	= positions[index] * POSITIONS[count-1];
			} catch {}
		}

		// when remove a color, reset positions to avoid 'strange' positions case
		public void ResetPositions() {
			try {
				for (int i=0; i<MAX_COLORS; i++) POSITIONS[i] = (float)i/(float)(MAX_COLORS-1);
				// Reassigning Count rebuilds the active positions from the freshly spaced master
				// array.
				Count	= count;
			} catch {}
		}

		// add random positions into inner colors 
		public void RandomPositions(Random rand) {
			try {
				POSITIONS[0]	= 0.0f;
				POSITIONS[MAX_COLORS-1]= 1.0f;

				bool doubled	= false; // near doubled
				// Each step adds rand.Next((1-prev)*1000)/5000, which is under a fifth of the
				// remaining gap: with prev 0.5, at most 499/5000, about 0.0998. Positions
				// therefore never decrease and stay below 1 before the last stop.
				for (int i=1;i<MAX_COLORS-1;i++) {
					if (doubled) {
						POSITIONS[i] = POSITIONS[i-1] + ((float)rand.Next((int)((1-POSITIONS[i-1])*1000f))/5000.0f);
						doubled = false;
					}
					else {
						// From the third stop on, about one draw in three reuses the previous
						// position, giving a hard colour edge; the stop after it always advances
						// by a normal random step.
						if (i>1 && rand.Next(100)%3==0) { doubled = true; }
						// Only the master array changes here; the active positions refresh at the
						// next Count assignment.
						POSITIONS[i] = POSITIONS[i-1]+ (doubled?0:((float)rand.Next((int)((1-POSITIONS[i-1])*1000f))/5000.0f));
					}
				}
			} catch {}
		}
		
		// for random filter
		public void RandomColors() { RandomColors(new Random()); }

		/// <summary>
		/// random MCGradient
		/// </summary>
		public void RandomColors(Random rand) {
			// Every stop gets a new colour, so stops that a later, larger Count makes active are
			// random too. Count is then reassigned to copy the active ones into colors.
			for (int i=0; i<MAX_COLORS; ++i) {
				COLORS[i] = Color.FromArgb(GetAlpha(), rand.Next(256), rand.Next(256), rand.Next(256));
			}
			Count = count;
		}
		
		public void RandomValues(Random rand) {
			// Of rand.Next(100) values, 25 are divisible by 4, so about a quarter of calls choose
			// Square or Radial, split evenly, and the rest choose Linear.
			Type = rand.Next(100)%4==0 ? (rand.Next(100)%2==0?GradientType.Square:GradientType.Radial) : GradientType.Linear;
			int shape=rand.Next(SHAPE_TYPE.Length);
			this.ShapeType = SHAPE_TYPE[shape];
			
			// Half the time a multiple of 90 from 0 to 270, otherwise a multiple of 45 from 0 to
			// 315.
			Angle = (rand.Next(100)%2==0? (rand.Next(4)*90) : (rand.Next(8)*45));

			RandomColors(rand);
			// Radial gradients always get evenly spaced positions.
			if (rand.Next(100)%2==0 && Type!=GradientType.Radial)
				RandomPositions(rand);
			else ResetPositions();

			// c2 is 0 or 1 on one branch, and rand.Next(7) or rand.Next(19) on the other, so Count
			// ends between 2 and 20.
			int c1=2, c2=(rand.Next(100)%2!=0? (rand.Next(100)%2!=0?0:1):(rand.Next(100)%2==0? rand.Next(7):rand.Next(MAX_COLORS-1)));
			// This final assignment also rescales any random positions set above.
			Count = c1 + c2;
		}

		/// <summary>
		/// get the gradient color
		/// </summary>
		public Brush GetGradientBrush(RectangleF rect) {

			// The ColorBlend receives the active arrays themselves, sized to count.
			ColorBlend cb = new ColorBlend(count);
			cb.Colors	= colors;
			cb.Positions= positions;

			// for radial
			if (type == GradientType.Radial || type == GradientType.Square || type == GradientType.Polygon) {
				PathGradientBrush brush;
				if (type == GradientType.Radial) {
					GraphicsPath path = new GraphicsPath();
					// The ellipse is built on the rectangle returned by Gradient.GetCircleRect
					// rather than on rect.
					path.AddEllipse(Gradient.GetCircleRect(rect));
					brush = new PathGradientBrush(path);
					path.Dispose();
				}
				else if (type == GradientType.Polygon) {
					brush = new PathGradientBrush(ShapeProvider.GetShape(shapeType, rect, 0, false), WrapMode.Clamp);
				}
				else {
					GraphicsPath path = new GraphicsPath();
					path.AddRectangle(rect);
					brush = new PathGradientBrush(path);
					path.Dispose();
				}
				// Centre and surround are set from the first and last active colours, but the
				// interpolation colours assigned next also drive the blend.
				brush.CenterColor	= colors[0];
				brush.SurroundColors= new Color[] {colors[count-1]};
				brush.InterpolationColors = cb;

				return brush;
			}

			// for linear and bi-linear
			LinearGradientBrush b = new LinearGradientBrush(rect, colors[0], colors[count-1], angle);
				b.InterpolationColors	= cb;
			return b;
		}

		// apply this filter
		public override Bitmap Apply(Bitmap srcImg) {
			int w = srcImg.Width;
			int h = srcImg.Height;
			// The gradient is painted over a clone, so srcImg stays as it was until ApplyBrush
			// combines the two images.
			Bitmap gradientImg	= (Bitmap)srcImg.Clone();
				using (Graphics gc	= Graphics.FromImage(gradientImg)) { 
					Draw(gc, new RectangleF(0, 0, w, h)); 
				}
			thresholdChanged = true;
			return ApplyBrush(srcImg, gradientImg);
		}
	
		/// <summary>
		/// draw into graphics
		/// </summary>
		public void Draw(Graphics g, RectangleF layoutRectangle) {
			// Draws without a clipping path and without rotation, over the whole rectangle.
			Draw(g, layoutRectangle, null, 0);
		}
		public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle) {

			Brush brush = GetGradientBrush(layoutRectangle);
			// Polygon ignores layoutGraphicsPath and fills the shape built on the rectangle.
			if (type == GradientType.Polygon) {
				GraphicsPath path = new GraphicsPath();
				path.AddPolygon(ShapeProvider.GetShape(shapeType, layoutRectangle, 0, false));
				// The smoothing mode is set on the caller's Graphics and stays set after this
				// method returns.
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.FillPath(brush, path);
				path.Dispose();
				path	= null;
			}
			else if (layoutGraphicsPath == null) g.FillRectangle(brush, layoutRectangle);
			else g.FillPath(brush, layoutGraphicsPath);

			brush.Dispose();
			brush	= null;
		}

		/// <summary>
		/// Maps opacity 0 to 100 onto alpha 0 to 255 and truncates: 100 gives 255, 50 gives 127.
		/// </summary>
		private int GetAlpha() { return (int) (opacity*255/100.0); }
	}
}
