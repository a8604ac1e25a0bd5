/*
 * Draws a multi-coloured pattern over an image as a filter. Settings come from Init, from Open (a
 * numbered preset or a '#'-separated string that Save writes back in the same order), from
 * RandomValues, or from copying another instance. Apply clones the source bitmap and calls Draw,
 * which picks a drawing branch by shapeType and steps through the first colorcount entries of
 * COLORS, going back to the first colour after the last. Opacity is stored in the alpha of every
 * colour, so changing it rewrites COLORS, Color3 and Color5. The shared pen holds the border
 * width, dash style, joins and colour. ScaleFilter and ScaleBack must be called as a pair, because
 * ScaleBack restores values that ScaleFilter saved.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Velnefen
{
    /// <summary>
    /// A Filter whose state is a palette of MAX_COLORS colours, a shape type and layout numbers
    /// that Draw turns into concentric or offset circles, pie slices, stripes or a grid of tiled
    /// shapes.
    /// </summary>
    public sealed class MCShape: Filter
    {
        public static int MIN_COLORS = 2;
        public static int MAX_COLORS = 20;
        public static int MAX_COUNT = 100;

        /// <summary>
        /// The shape types RandomValues picks from; Method returns a position in this array. The
        /// first eight entries (AcentricCircles through Stripes1) have their own branches in Draw,
        /// and RandomValues tests Method &lt; 8 to treat them differently. Every later entry is
        /// drawn by the grid branch.
        /// </summary>
        public ShapeType[] SHAPE_TYPE = new ShapeType[] {
// Circles
ShapeType.AcentricCircles, ShapeType.Pie1,
// Square pie and inside shapes
ShapeType.SquarePie1, ShapeType.InsideCircles1, ShapeType.InsideCircles2, ShapeType.InsideSquares,	
// James Bond
ShapeType.JamesBond,
// Stripes
ShapeType.Stripes1,
// Ellipse and Rectangle
ShapeType.Ellipse, ShapeType.Rectangle,
// Triangles
ShapeType.TriangleBottom, ShapeType.RightTriangleBottom,
// Rhombus
ShapeType.Rhombus,
// Pentagon, Hexagon and Octagon
ShapeType.Pentagon, ShapeType.Hexagon, ShapeType.Octagon,
// Rounded Rectangles
ShapeType.RoundedRectangle1, ShapeType.RoundedRectangle2, ShapeType.RoundedRectangle3,
// Pacman, Crown, Dart, Kite, Lightning, SandGlass
ShapeType.Pacman, ShapeType.Crown1, ShapeType.Crown2,
ShapeType.Dart, ShapeType.Kite, ShapeType.Lightning, ShapeType.SandGlass,
// Arrows
ShapeType.ArrowRight, ShapeType.ArrowRightLeft, ShapeType.ArrowQuad, ShapeType.ArrowNotched, ShapeType.ArrowPentagon, ShapeType.ArrowChevron,
//Banner
ShapeType.Banner1, ShapeType.Banner2,
// Spiral
ShapeType.Spiral1, ShapeType.Spiral2, ShapeType.Spiral3, ShapeType.Spiral4,
// Crosses
ShapeType.Cross1,
ShapeType.BlockCross6_1, ShapeType.BlockCross6_2, ShapeType.BlockCross8_1, ShapeType.BlockCross8_2,
ShapeType.BlockCross16_1, ShapeType.BlockCross16_2, ShapeType.BlockCross24_1, ShapeType.BlockCross24_2,
ShapeType.BlockCross32_1, ShapeType.BlockCross32_2,
ShapeType.XFactor, ShapeType.Cross2, ShapeType.Cross3, ShapeType.Cross4, ShapeType.Cross5, ShapeType.Cross6, ShapeType.Cross7, ShapeType.Cross8,
// Stars
ShapeType.Star3_1, ShapeType.Star3_2,
ShapeType.Star4_1, ShapeType.Star4_2,
ShapeType.Star5_1, ShapeType.Star5_2,
ShapeType.Star6, ShapeType.Star6_Alternating,
ShapeType.Star7_1, ShapeType.Star7_2,
ShapeType.Star8, ShapeType.Star8_Alternating,
ShapeType.Star16_1, ShapeType.Star16_2, ShapeType.Star16_Alternating,
ShapeType.Star24_1, ShapeType.Star24_2, ShapeType.Star24_Alternating,
ShapeType.Star32_1, ShapeType.Star32_2, ShapeType.Star32_Alternating,
// Blocks
ShapeType.Squares3, ShapeType.Block1, ShapeType.Block2, ShapeType.Block3, ShapeType.Block4, ShapeType.Block5, ShapeType.Block6, ShapeType.Block7, ShapeType.Block8, ShapeType.Block9, ShapeType.Block10
};

        /// <summary>
        /// The currently selected shape, read by Draw to choose a branch and passed to
        /// ShapeProvider.GetShape for grid tiles.
        /// </summary>
        public ShapeType shapeType;

        /// <summary>
        /// Number of rings, slices, stripes or grid divisions. Draw paints a single flat colour
        /// when it is below 2.
        /// </summary>
        private int count;
        /// <summary>
        /// How many palette entries are cycled before the colour index wraps back to 0.
        /// </summary>
        private int colorcount;
        private bool curve;
        private int width;
        private int height;
        private int angle;
        private int borderwidth;
        private bool border;
        private bool fill;
        private Color color5;
        private bool antialias;
        private bool roundEdge;
        private bool fillOut;
        private int opacity;
        private bool background;
        /// <summary>
        /// Angle converted to radians with its sign flipped; the Angle setter keeps it in step with
        /// angle.
        /// </summary>
        private double radangle;
        /// <summary>
        /// Copies saved by ScaleFilter so that ScaleBack can restore border width and count after a
        /// scaled render.
        /// </summary>
        private int orgBorderWidth;
        private int orgCount;
        
        /// <summary>
        /// The palette. Every entry carries the alpha derived from opacity, which the Opacity
        /// setter, SetColor and RandomColors apply.
        /// </summary>
        public Color[] COLORS = new Color[MAX_COLORS];
        /// <summary>
        /// Border pen. BorderWidth sets its width, Color5 its colour, BorderDashStyle its dash and
        /// RoundEdge its joins and caps.
        /// </summary>
        Pen pen = new Pen(Color.Black, 0);

        /// <summary>
        /// Presets in the format Open(string) parses: 20 R,G,B colours, then shape id, count,
        /// width, height, curve, colour count, angle, opacity, border width, dash style as an int,
        /// border, background, background colour and border colour.
        /// </summary>
        string[] preset = new string[] {
"248,102,19#244,98,173#32,143,255#206,207,18#255,0,0#255,255,0#154,103,20#100,100,150#205,233,146#97,46,147#0,128,0#218,161,239#191,174,5#142,160,4#233,186,178#53,99,252#123,166,123#233,138,100#228,179,14#107,140,235"+
"#24"+"#18"+"#65"+"#65#False"+"#11"+"#0"+"#100"+"#3"+"#0#False#False#255,255,255#187,178,5"
,"53,52,153#149,114,50#224,217,155#207,115,62#144,80,245#163,20,144#154,110,84#223,158,108#157,19,16#241,167,14#248,157,1#3,139,139#65,255,91#8,187,231#188,9,31#170,203,169#23,93,3#210,36,77#129,86,150#44,247,95"+
"#70"+"#8"+"#80"+"#80#False"+"#10"+"#90"+"#100"+"#0"+"#0#False#True#0,23,99#191,188,214"
,"255,0,0#255,128,0#128,64,0#255,255,0#0,164,0#128,255,0#247,42,50#186,39,225#126,41,207#232,5,65#124,240,118#120,64,177#206,218,24#144,184,171#215,213,60#45,78,101#233,37,72#185,159,55#62,18,177#253,16,213"+
"#14"+"#24"+"#67"+"#67#False"+"#6"+"#90"+"#100"+"#1"+"#0#True#False#162,76,161#92,97,191"
,"0,128,164#0,128,164#32,32,32#32,32,32#0,128,164#0,128,164#0,200,0#0,200,0#255,255,255#0,200,0#0,200,0#120,64,177#206,218,24#144,184,171#215,213,60#45,78,101#233,37,72#185,159,55#62,18,177#253,16,213"+
"#14"+"#44"+"#67"+"#67#False"+"#11"+"#90"+"#100"+"#1"+"#0#True#False#162,76,161#92,97,191"
,"255,255,255#255,255,255#255,0,0#255,255,255#255,255,255#0,128,0#255,255,255#255,255,255#255,255,0#255,255,255#255,255,255#0,128,255#206,218,24#144,184,171#215,213,60#45,78,101#233,37,72#185,159,55#62,18,177#253,16,213"+
"#14"+"#46"+"#67"+"#67#False"+"#12"+"#90"+"#100"+"#1"+"#0#True#False#162,76,161#92,97,191"
,"142,155,255#0,53,155#156,51,255#255,255,0#255,0,0#255,128,255#158,204,56#255,255,128#135,94,38#255,128,0#255,255,0#255,0,0#255,49,156#192,192,192#255,49,156#0,0,255#190,1,0#255,128,0#255,202,0#96,96,96"+
"#14"+"#20"+"#65"+"#70#True"+"#20"+"#90"+"#100"+"#0"+"#0#False#False#170,41,1#187,33,247"
,"255,0,0#255,255,255#0,0,255#255,128,0#215,13,47#89,128,189#33,34,112#55,71,23#198,233,11#222,61,73#54,243,179#142,184,208#74,175,21#206,45,105#121,156,99#208,95,143#199,93,44#100,37,147#229,106,159#229,94,72"+
"#14"+"#9"+"#67"+"#67#False"+"#4"+"#0"+"#100"+"#1"+"#0#True#False#162,76,161#92,97,191"
,"154,155,126#161,2,22#230,153,127#244,21,1#98,176,48#64,38,121#61,110,230#59,207,99#164,68,199#110,95,116#132,233,186#70,88,99#130,104,35#46,20,109#195,160,37#238,118,216#182,163,202#4,155,95#48,94,204#26,253,189"+
"#1"+"#15"+"#100"+"#100#True"+"#4"+"#0"+"#100"+"#0"+"#0#False#False#227,240,126#216,206,22"
,"205,37,200#154,154,112#121,7,194#134,86,202#23,190,222#251,129,140#224,27,158#170,67,62#250,56,66#248,210,162#213,180,73#161,5,40#200,111,44#36,94,11#73,19,224#156,0,48#156,213,132#131,175,134#142,35,225#138,160,97"+
"#24"+"#12"+"#88"+"#88#False"+"#11"+"#0"+"#100"+"#0"+"#0#True#True#208,5,16#143,162,45"
,"50,91,144#116,221,176#197,81,57#141,197,250#83,184,137#157,203,210#72,49,197#71,10,254#168,21,11#104,4,127#73,115,245#252,222,80#134,106,92#223,43,34#78,55,183#163,138,66#142,243,129#131,180,162#108,235,80#145,204,200"+
"#24"+"#8"+"#88"+"#88#True"+"#4"+"#0"+"#100"+"#0"+"#0#False#True#144,77,85#253,211,49"
        };
        
// ----------------------------------------------------------------------
        public override void Init() {
            // A palette that runs from red to blue over indices 0 to 7, back to red by index 14,
            // then again from orange to aqua. Alpha is full here and is recomputed when Opacity is
            // set below.
            COLORS[0] = COLORS[14] = Color.FromArgb(255, 0, 0);			// red
            COLORS[1] = COLORS[13] = COLORS[15] = Color.FromArgb(255, 128, 0);			// orange
            COLORS[2] = COLORS[12] = COLORS[16] = Color.FromArgb(255, 255, 0);			// yellow
            COLORS[3] = COLORS[11] = COLORS[17] = Color.FromArgb(128, 255, 0);			// lemon
            COLORS[4] = COLORS[10] = COLORS[18] = Color.FromArgb(0, 255, 128);			// spring green
            COLORS[5] = COLORS[9] = COLORS[19] = Color.FromArgb(0, 255, 255);			// aqua
            COLORS[6] = COLORS[8] = Color.FromArgb(0, 128, 255);			// sky blue
            COLORS[7] = Color.FromArgb(0, 0, 255);			// blue

            // The setters run validation and side effects: Angle updates radangle, BorderWidth and
            // RoundEdge update the pen, and Opacity re-applies alpha to the palette and to both
            // extra colours.
            this.Type = ShapeType.Star5_1;
            this.TotCount = 20;
            this.ColorCount = 4;
            this.Curve = false;
            this.Width = 100;
            this.Height = 100;
            this.Angle = 0;
            this.BorderWidth = 2;
            this.BorderDashStyle = DashStyle.Solid;
            this.RoundEdge = false;
            this.Border = true;
            this.Fill = true;
            this.Antialias = true;
            this.FillOut = true;
            this.Opacity = 100;
            this.Background = true;

            radangle = 0;
        }

        public override string Name() {
            return "Multi Color Shape";
        }

        public override int PresetCount() {
            return preset.Length;
        }
        
        /// <summary>
        /// Loads the preset at index. An out-of-range index or any parse error is swallowed, so
        /// fields parsed before the failure keep their new values.
        /// </summary>
        public override void Open(int index) {
            try {
                Open(preset[index]);
            } catch {}
        }
        
        /// <summary>
        /// Reads the '#'-separated fields in the fixed order that Save writes them. Fill,
        /// RoundEdge, Antialias and FillOut are not stored and keep their current values.
        /// </summary>
        public override void Open(string file) {
            string[] parts = file.Split(new char[]{'#'});
            int index = 0;
            // The first MAX_COLORS parts are colours. They keep whatever alpha StringToColor gives
            // until the Opacity assignment below rewrites it.
            for( int i=0; i < MAX_COLORS; i++)
                COLORS[i] = FilterIO.StringToColor( parts[index++]);
                
            // The stored shape number is mapped by ShapeProvider rather than used as a position in
            // SHAPE_TYPE.
            this.Type = ShapeProvider.IntToShapeType(int.Parse(parts[index++]));
            this.TotCount = int.Parse( parts[index++]);
			this.Width = int.Parse( parts[index++]);
			this.Height = int.Parse( parts[index++]);
			this.Curve = bool.Parse(parts[index++]);
            this.ColorCount = int.Parse( parts[index++]);
			this.Angle = int.Parse( parts[index++]);
			this.Opacity = int.Parse( parts[index++]);
			this.BorderWidth = int.Parse( parts[index++]);
			// The integer is cast straight to DashStyle, where 0 is Solid, 1 is Dash and 2 is Dot.
			this.BorderDashStyle = (System.Drawing.Drawing2D.DashStyle) int.Parse( parts[index++]);
			this.Border = bool.Parse( parts[index++]);
			this.Background = bool.Parse( parts[index++]);
			
            // Read after Opacity so that the Color3 and Color5 setters apply the alpha for the
            // loaded opacity.
            this.Color3 = FilterIO.StringToColor( parts[index++]);
            this.Color5 = FilterIO.StringToColor( parts[index++]);
        }
 
        /// <summary>
        /// Builds the same '#'-separated layout that Open(string) parses, so a saved string can be
        /// reopened. As with Open, Fill, RoundEdge, Antialias and FillOut are left out.
        /// </summary>
        public override string Save() {
            FilterIO io = new FilterIO('#');
            string file = "";
            for( int i=0; i < MAX_COLORS; i++)
                file += io.SaveColor1(COLORS[i]) + io.SEPERATOR;
            file += io.SaveInt4Bool1(ShapeProvider.ShapeTypeToInt(this.Type), TotCount, Width, Height, Curve) + io.SEPERATOR
                + io.SaveInt3( ColorCount, Angle, Opacity) + io.SEPERATOR
                + io.SaveInt2Bool2( BorderWidth, (int)BorderDashStyle, Border, Background) + io.SEPERATOR
                + io.SaveColor2( Color3, Color5);
            
            return file;
        }

        /// <summary>
        /// Prepares for rendering at another scale by saving the border width and count first. For
        /// example, a border of 3 at aScale 50 becomes (int)1.5 = 1.
        /// </summary>
        public override void ScaleFilter(float aScale, int par1) {
            orgBorderWidth = BorderWidth;
            orgCount = TotCount;
            // A zero border is left untouched. Scaling a non-zero width can truncate it to 0,
            // which Draw then treats as having no border.
            if( BorderWidth !=0) BorderWidth = (int) (BorderWidth * aScale / 100f);
            // par1, when non-zero, caps the count for types that ShapeProvider reports as shapes,
            // so fewer, larger tiles are drawn at small scales.
            if( par1 != 0 && ShapeProvider.IsShape( this.Type)) TotCount = Math.Min(par1, TotCount);
        }
        
        /// <summary>
        /// Restores the values saved by the most recent ScaleFilter call.
        /// </summary>
        public override void ScaleBack() {
            BorderWidth = orgBorderWidth;
            TotCount = orgCount;
        }

// ----------------------------------------------------------------------
        public MCShape() {
            // Init runs first so that opacity is 100 and GetAlpha returns 255 before RandomValues
            // assigns colours.
            Init();
            // A width of 0 makes RandomValues choose a border of 0 to 3 pixels instead of one
            // derived from an image width.
            RandomValues( new Random(), 0);
        }
        
        public MCShape( string file) {
            // Open may stop partway through a malformed string and leave the remaining fields at
            // their Init values.
            Init();
            Open(file);
        }
        
        public MCShape( MCShape mcShape) {
            // Copies every setting except the Antialias-independent internals; the setters
            // recompute radangle and the pen from the copied values.
            for( int i=0; i < MAX_COLORS; i++)
                COLORS[i] = mcShape.COLORS[i];
            this.Type = mcShape.Type;
            this.TotCount = mcShape.TotCount;
            this.ColorCount = mcShape.ColorCount;
            this.Curve = mcShape.Curve;
            this.Width = mcShape.Width;
            this.Height = mcShape.Height;
            this.Angle = mcShape.Angle;
            this.BorderWidth = mcShape.BorderWidth;
            this.BorderDashStyle = mcShape.BorderDashStyle;
            this.RoundEdge = mcShape.RoundEdge;
            this.Border = mcShape.Border;
            this.Fill = mcShape.Fill;
            this.Color3 = mcShape.Color3;
            this.Color5 = mcShape.Color5;
            this.Background = mcShape.Background;
            this.Antialias = mcShape.Antialias;
            this.FillOut = mcShape.FillOut;
            // Set last, so its setter re-applies the copied opacity's alpha to the palette and to
            // both extra colours.
            this.Opacity = mcShape.Opacity;
        }

// ----------------------------------------------------------------------
        public int Method {
            // Linear search for shapeType in SHAPE_TYPE. A type that is not in the array reports
            // 0, the same as AcentricCircles.
            get {
                for( int i=0; i < SHAPE_TYPE.Length; i++)
                    if( shapeType == SHAPE_TYPE[i]) return i;
                return 0;
            }
        }
        
// ----------------------------------------------------------------------
        public ShapeType Type {
            get { return shapeType;}
            set { shapeType = value; }
        }
        
// ----------------------------------------------------------------------
        public int TotCount {
            get { return count;}
            set { count = value; }
        }

        public int ColorCount {
            get { return colorcount;}
            set { colorcount = value; }
        }

// ----------------------------------------------------------------------
        public int Angle {
            get { return angle;}
            // Values outside 0 to 360 are ignored without raising an error, leaving both angle and
            // radangle unchanged.
            set { if( value >= 0 && value <= 360) {
                    angle = value;
                    // For example, Angle 90 gives radangle -π/2. Draw negates it again for
                    // AcentricCircles and adds it directly for JamesBond.
                    radangle = -angle * Math.PI / 180.0;
                }
            }
         }
        
        public int Width {
            get { return width;}
            // Width and Height are percentages of a grid tile that the shape fills. Values outside
            // 0 to 100 are ignored.
            set { if( value >= 0 && value <= 100) width = value; }
        }
        public int Height {
            get { return height;}
            set { if( value >= 0 && value <= 100) height = value; }
        }
        
        public bool Curve {
            get { return curve;}
            set { curve = value; }
        }
        
// ----------------------------------------------------------------------
         public int BorderWidth {
            get { return borderwidth;}
            // Keeps the pen width equal to the border width so that every DrawX call in Draw uses
            // it.
            set { borderwidth = value; pen.Width = borderwidth;}
        }
        
       public bool Border {
            get { return border;}
            set { border = value; }
        }

        public bool Fill {
            get { return fill;}
            set { fill = value; }
        }
        
        public bool Antialias {
            get { return antialias;}
            set { antialias = value; }
        }
        
        public DashStyle BorderDashStyle {
            // Dash style is stored only on the pen, so it stays in step with pen rather than with
            // a separate field.
            get { return pen.DashStyle;}
            set { pen.DashStyle = value; }
        }

        public bool RoundEdge {
            get { return roundEdge;}
            set { roundEdge = value;
                // Round edges use round joins, caps and dash caps. Otherwise mitred joins are
                // clipped and the caps are flat.
                pen.LineJoin = roundEdge ? LineJoin.Round : LineJoin.MiterClipped;
                pen.StartCap = pen.EndCap = roundEdge ? LineCap.Round : LineCap.Flat;
                pen.DashCap = roundEdge ? DashCap.Round : DashCap.Flat;
            }
        }
        
        public bool FillOut {
            get { return fillOut;}
            set { fillOut = value; }
        }
        
        public bool Background {
            get { return background;}
            set { background = value; }
        }
        
// ----------------------------------------------------------------------
        public Color Color3 {
            get { return color3;}
            // Only the RGB of value is kept; alpha always comes from the current opacity. Draw
            // uses this colour for the background fill.
            set { color3 = Color.FromArgb( GetAlpha(), value.R, value.G, value.B); }
        }

        public Color Color5 {
            get { return color5;}
            set { color5 = Color.FromArgb( GetAlpha(), value.R, value.G, value.B);
                // The border colour lives in both color5 and the pen.
                pen.Color = color5;}
         }
        
        public int Opacity {
            get { return opacity;}
            // Out-of-range values are ignored. In range, the new alpha is written into all
            // MAX_COLORS palette entries.
            set { if( value >= 0 && value <= 100) {
                    opacity = value;
                    for( int i=0; i < MAX_COLORS; i++)
                        COLORS[i] = Color.FromArgb( GetAlpha(), COLORS[i].R, COLORS[i].G, COLORS[i].B);
                    // Reassigning the colours to themselves runs their setters, which replace the
                    // old alpha with the new one.
                    Color3 = color3;
                    Color5 = color5;
                }
            }
         }
       
// ----------------------------------------------------------------------
        public Color GetColor( int index) {
            // An index at or beyond MAX_COLORS, or a negative index that makes the array access
            // throw, returns Black.
            try {
                if( index < MAX_COLORS) return COLORS[index];
            } catch{}
            return Color.Black;
        }

// ----------------------------------------------------------------------
        public void SetColor( int index, Color color) {
            try {
                // Stores the colour with the current opacity's alpha. An out-of-range index throws
                // inside the try and the call does nothing.
                COLORS[index] = Color.FromArgb( GetAlpha(), color.R, color.G, color.B);
            } catch{}
        }

// ----------------------------------------------------------------------
        public void RandomColors() {
            RandomColors( new Random());
        }
        
        public void RandomColors( Random rand) {
            // Replaces all MAX_COLORS entries, not only the first colorcount, each with random RGB
            // and the current alpha.
            for( int i=0; i < MAX_COLORS; i++)
                COLORS[i] = Color.FromArgb( GetAlpha(), rand.Next( 256), rand.Next( 256), rand.Next( 256));
        }

// ----------------------------------------------------------------------
        public void RandomValues( Random rand, int w) {
            // Picks a uniformly random entry of SHAPE_TYPE as the new shape.
            int n = rand.Next( SHAPE_TYPE.Length);
            this.Type = SHAPE_TYPE[n];
            // About a third of draws (34 of the 100 values of Next(100)) give 2 to 4 colours; the
            // rest give 2 to 12.
            ColorCount = 2 + (rand.Next(100)%3==0 ? rand.Next( 3) : rand.Next(11));
            // The count is never below the number of colours, so each chosen colour can appear at
            // least once.
            TotCount = Math.Max( ColorCount, rand.Next(16));
			// Uses the Angle left from before this call, since the new angle is chosen further
			// down. For a multiple of 180 the result is 80 to 100, otherwise 70 to 80.
			Width = 100 - (Angle%180==0? rand.Next( 21) : 20 + rand.Next( 11));
			// Half the time the height is drawn from Width - 50 to Width + 49 and clamped to 0 to
			// 100. Otherwise the shape keeps equal sides.
			if( rand.Next(100)%2 == 0) Height = Math.Max( 0, Math.Min(100, Width - 50 + rand.Next( 100)));
			else Height = Width;
			Curve = rand.Next(100) %4 == 0;
			// Half the time 0, otherwise one of the eight multiples of 45 from 0 to 315.
			Angle = rand.Next(100)%2 == 0 ? 0 : rand.Next( 8) * 45;
            
			// The first eight SHAPE_TYPE entries are drawn edge to edge without a grid, so they
			// get no border and full size.
			if( Method < 8) {
			    Border = false;
			    BorderWidth = 0;
			    Width = Height = 100;
			} else {
    		    // A coin flip that is true when the draw is odd.
    		    Border = (rand.Next(100)%2==0 ? 0 : 1)!=0;
    		    if(count>0) {
    		        // With a known image width w the bound is the margin left per tile. For
    		        // example, w 400, Width 80 and count 9 give 400*20/100/10 = 8, so the width is
    		        // 0 to 7. Math.Max keeps the bound at least 1 for Next.
    		        if (w==0) BorderWidth = Border ? rand.Next(4) : 0;
    		        else BorderWidth = Border ? rand.Next( Math.Max(1, w*(100-Width)/100/(count+1))) : 0;
    		    }
    			// Chooses the final Width again with a wider band for angled shapes: 70 to 60 when
    			// the earlier angle is not a multiple of 180.
    			Width = 100 - (Angle%180==0? rand.Next( 21) : 30 + rand.Next( 11));
    			if( rand.Next(100)%3 == 0) Height = Math.Max( 0, Math.Min(100, Width - 50 + (Angle%180==0? rand.Next( 100) : rand.Next( 70))));
    			else Height = Width;
			}
						
            // FillOut is false only when the count is 1. It adds one extra row and column to the
            // grid so that tiles reach the image edges.
            FillOut = (count == 1 ? 0 : 1)!=0;
            Background = rand.Next(100)%2 == 0;
			// Shapes without a border are always filled, so they cannot end up invisible. Bordered
			// shapes are filled three times in four.
			Fill = (!Border ? 1 : rand.Next(100)%4 == 0 ? 0 : 1)!=0;
			// Solid three times in four. Otherwise Dash one time in four and Dot the rest.
			BorderDashStyle = rand.Next(100)%4 == 0 ? (rand.Next(100)%4 == 0 ? DashStyle.Dash : DashStyle.Dot) : DashStyle.Solid;
			// Curved outlines always get round edges, and other shapes get them half the time.
			RoundEdge = (Curve || rand.Next(100)%2 == 0 ? 1 : 0)!= 0;

            // The setters attach the current opacity's alpha to these fully opaque random colours.
            Color3 = Color.FromArgb( rand.Next( 256), rand.Next( 256), rand.Next( 256));
            Color5 = Color.FromArgb( rand.Next( 256), rand.Next( 256), rand.Next( 256));
            RandomColors( rand);
 
        }
        
// ----------------------------------------------------------------------
        public override Bitmap Apply( Bitmap srcImg) {

            // Draws onto a copy so that srcImg is unchanged. ApplyBrush in Filter receives both
            // the original and the drawn image.
            Bitmap newDstImg = (Bitmap) srcImg.Clone();
            Graphics g = Graphics.FromImage(newDstImg);
            Draw( g, new RectangleF( 0, 0, srcImg.Width, srcImg.Height));
            g.Dispose();
            g = null;
            return ApplyBrush( srcImg, newDstImg);
        }
        
        public void Draw( Graphics g, RectangleF layoutRectangle) {
            Draw( g, layoutRectangle, null, 0);
        }

        public override void Draw( Graphics g , RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle) {
            // Any exception during drawing is caught and ignored, leaving g with whatever was
            // drawn before the failure.
            try{
                float x = layoutRectangle.X, y = layoutRectangle.Y, width = layoutRectangle.Width, height = layoutRectangle.Height;

                SolidBrush brush = new SolidBrush( Color.Black);
                
// fill background
                if( background) {
                    // The background colour fills the given path when one is supplied, otherwise
                    // the whole rectangle.
                    brush.Color = color3;
                    if( layoutGraphicsPath == null) g.FillRectangle( brush, layoutRectangle);
                    else g.FillPath( brush, layoutGraphicsPath);
                }

// ---------
                if( count < 2) {
                       // With fewer than two elements there is nothing to alternate, so the area
                       // gets one flat fill in the first palette colour.
                       brush.Color = COLORS[0];
                       g.FillRectangle( brush, layoutRectangle);
                       brush.Dispose();
                       brush = null;
                       return;
                }
                
                // Each branch advances index after each use and resets it to 0 when it reaches
                // colorcount. For example, with 3 colours and 7 elements the order is
                // 0,1,2,0,1,2,0.
                int index = 0;    // colour number
                
                // Some branches below switch smoothing off again to keep axis-aligned edges crisp.
                g.SmoothingMode = antialias ? SmoothingMode.AntiAlias : SmoothingMode.None;
                
// ---------
                if( shapeType == ShapeType.AcentricCircles) {

                    // Circles fit the shorter side and are centred on the layout's centre.
                    float d = Math.Min( width, height);
                    float hx = x + width / 2, hy = y + height / 2;
                    
                    // Unit step so that the largest circle, of diameter (2*count-1)*dg, equals d.
                    float dg = d / (2 * count - 1);
                    // Each smaller circle moves dc further along the angle. For example, d 100 and
                    // count 3 give dg 20 and dc about 8.89: circles of 100, 60 and 20 offset by 0,
                    // 8.89 and 17.78, which keeps the smallest inside the largest.
                    float dc = (dg - dg / (count * count)) /2;
                    
                    // Drawn from largest to smallest so that each smaller circle is painted on
                    // top.
                    for( int i=count-1; i>=0; i--) {
                        float w = (2 * i + 1) * dg;
                        float dist = (count - 1 - i) * dc;

// color selection
                        brush.Color = COLORS[index++];
                        if( index == colorcount) index = 0;

                        // Because radangle is the negated angle, cos(-radangle) and sin(-radangle)
                        // move the centre in the direction of Angle.
                        g.FillEllipse( brush, (float)(hx + dist * Math.Cos( -radangle) - w/2), 
                            (float)(hy + dist * Math.Sin( -radangle) - w/2), w, w);
                    }
                } else if( shapeType == ShapeType.Pie1) {
                    for( int i=0;i<count;i++) {
                        brush.Color = COLORS[index++];
                        if( index == colorcount) index = 0;
                        
                        // Each slice sweeps one degree more than its integer share, or two when
                        // 360 is not divisible by count. For count 7 the share is 51, and the last
                        // slice starts at 2160/7 = 308 and reaches 361, so integer truncation
                        // leaves no gap.
                        if( 360%count == 0) g.FillPie( brush, x, y, width, height,
                            i * 360/count, 360/count + 1);
                        else g.FillPie( brush,  x, y, width, height,
                            i * 360/count, 360/count + 2);
                    }
                } else if( shapeType == ShapeType.SquarePie1) {  
                    // Graphics.Clear paints the whole drawing surface. It runs only at full
                    // opacity, so translucent colours still blend with the image.
                    if(opacity==100) g.Clear( COLORS[0]);
                    
                    // Doubles the rectangle around the same centre. The ellipse inscribed in it
                    // covers the original corners, so the wedges fill the rectangle completely.
                    RectangleF r=layoutRectangle;
                    r.X -= r.Width/2;
                    r.Y -= r.Height/2;
                    r.Width = 2f*r.Width;
                    r.Height = 2f*r.Height;
                    
                    for( int i=0;i<count;i++) {
                        brush.Color = COLORS[index++];
                        if( index == colorcount) index = 0;
                        
                        if( 360%count == 0) g.FillPie( brush, r.X, r.Y, r.Width, r.Height,
                            i * 360/count, 360/count + 1);
                        else  g.FillPie( brush, r.X, r.Y, r.Width, r.Height, 
                            i * 360/count, 360/count + 2);
                    }
                } else if( shapeType == ShapeType.InsideCircles1 || shapeType == ShapeType.InsideCircles2 || shapeType == ShapeType.InsideSquares) {
                    if( shapeType == ShapeType.InsideCircles1 || shapeType == ShapeType.InsideSquares) {   // clear background
                        if(opacity==100) g.Clear( COLORS[0]);
                    }
                    
                    // Squares are axis-aligned when the outer rotation is a multiple of 90, so
                    // anti-aliasing would only blur their edges.
                    if( shapeType == ShapeType.InsideSquares && rotationAngle%90==0) g.SmoothingMode = SmoothingMode.None;
                    
                    // Size step between successive nested shapes; count is at least 2 here.
                    float deltaW = count>1 ? width/count : width;
                    float deltaH = count>1 ? height/count : height;
                    
                    float stepX = 0, stepY = 0;
                    float h = 0, v = 0;
                    int cnt = count;
                    // InsideCircles1 starts three times larger than the area and runs three times
                    // as many steps, so its outer rings extend beyond the edges.
                    if( shapeType == ShapeType.InsideCircles1) cnt *= 3;
                    for( int i=0;i<cnt;i++) {
                        if( shapeType == ShapeType.InsideCircles1) {
                            // For example, width 100 and count 4 give deltaW 25, so sizes run 300,
                            // 275 … 25 across 12 steps. The negative offset stepX keeps each
                            // circle centred.
                            h = 3*width - i * deltaW;
                            v = 3*height - i * deltaH;
                            stepX = (width - h) /2;
                            stepY = (height - v) /2;
                    } else {
                            // Sizes shrink by deltaW each step; for width 100 and count 4 they are
                            // 100, 75, 50 and 25.
                            h = (int) (width - i * deltaW);
                            v = (int) (height - i * deltaH);
                            stepX = (width - h) /2;
                            stepY = (height - v) /2;
                        }

                        
                        // Only shapes at least one step in size are drawn, and the colour advances
                        // only when one is drawn.
                        if( h >= deltaW && v >= deltaH) {
                            brush.Color = COLORS[index++];
                            if( index == colorcount) index = 0;
                            
                            if( shapeType == ShapeType.InsideCircles1 || shapeType == ShapeType.InsideCircles2)
                                g.FillEllipse( brush, x + stepX, y + stepY, h, v);
                            else
                                g.FillRectangle( brush, x + stepX, y + stepY, h, v);
                        }
                    }               
                } else if( shapeType == ShapeType.JamesBond) {  
                    if(opacity==100) g.Clear( COLORS[0]);
                    
                    // Circle radius equals half the average of the sides. Every circle has its
                    // centre at distance d from the point (x + d, y + height/2), so all of them
                    // pass through that point.
                    float d = (width+height)/4;
                    double ang = 2 * Math.PI/count;
                    
                    for( int i=1;i<count+1;i++) {
                        // Centres are spaced 2π/count apart around the ring, rotated by radangle,
                        // starting from index 1.
                        float dx = (float)(d * Math.Cos( i*ang + radangle));
                        float dy = (float)(d * Math.Sin( i*ang + radangle));
                        
                        brush.Color = COLORS[index++];
                        if( index == colorcount) index = 0;
                        
                        // The left edge is (x + d + dx) - d, so the circle centre sits at x + d +
                        // dx.
                        g.FillEllipse( brush, x + d + dx - d, y + height/2 + dy - d, 2*d, 2*d);
                    }               
                } else if( shapeType == ShapeType.Stripes1 || shapeType == ShapeType.Stripes2) {
                    if(opacity==100) g.Clear( COLORS[0]);
                    
                    RectangleF lRect = new RectangleF( layoutRectangle.X, layoutRectangle.Y, layoutRectangle.Width, layoutRectangle.Height);
                    
                    // Horizontal or vertical stripes in an unrotated view have straight edges, so
                    // smoothing is turned off.
                    if( angle%90==0 && rotationAngle%90==0) g.SmoothingMode = SmoothingMode.None;

                    // Stripes are symmetric under a half turn, so only angle mod 180 sets the
                    // direction; the full angle still decides colour order below.
                    double ang = (angle%180) * Math.PI / 180;
                                    
                    // w is the rectangle's diagonal and a1 the diagonal's angle to the horizontal.
                    // The values that follow size a rotated rectangle that covers the layout.
                    double w = Math.Sqrt( lRect.Width*lRect.Width + lRect.Height*lRect.Height);
                    double a1 = Math.Acos( lRect.Width / w);
                    double a2 = Math.PI/2 - ang - a1;
                    
                    double d = ang > Math.PI/2 ? w*Math.Sin( a2) : w;
                    double hh = ang > Math.PI/2 ? w : w*Math.Cos( a2);
                    
                    double dist = Math.Sqrt( d*d + hh*hh)/2;
                    double a3 = Math.Atan( d / hh);
                    
                    double ang1 = a1 + a2 + a3;
                    double ang2 = a1 + a2 - a3;
                    
                    PointF center = new PointF( lRect.X + lRect.Width/2, lRect.Y + lRect.Height/2);

                    // The four corners lie at distance dist from the centre, with point2 and
                    // point3 opposite point0 and point1, so they form a rectangle centred on the
                    // layout.
                    PointF point0 = new PointF( (float)(center.X + dist*Math.Cos( ang1)), 
                                (float)(center.Y + dist*Math.Sin( ang1)));
                    PointF point1 = new PointF( (float)(center.X + dist*Math.Cos( ang2)), 
                                (float)(center.Y + dist*Math.Sin( ang2)));
                    PointF point2 = new PointF( (float)(center.X + dist*Math.Cos( ang1 - Math.PI)), 
                                (float)(center.Y + dist*Math.Sin( ang1 - Math.PI)));
                    PointF point3 = new PointF( (float)(center.X + dist*Math.Cos( ang2 - Math.PI)), 
                                (float)(center.Y + dist*Math.Sin( ang2 - Math.PI)));
                
                    // One stripe's step along the edge from point0 towards point3. Stripe i spans
                    // i to i+1 steps between the parallel edges point0–point3 and point1–point2.
                    PointF delta = new PointF( (point3.X - point0.X) / count, (point3.Y - point0.Y) / count);

                    PointF[] points = new PointF[4];
                    points[0] = new PointF( point0.X, point0.Y);
                    points[1] = new PointF( point1.X, point1.Y);
                    points[2] = new PointF( point2.X, point2.Y);
                    points[3] = new PointF( point3.X, point3.Y);

                    // Below 180 degrees colours are taken from the end of the palette backwards,
                    // so a direction and its reverse show the same sequence of colours.
                    for(int i=0; i<count; i++) {

                        // color selection
                        if( angle >= 180) brush.Color = COLORS[index];
                        else brush.Color = COLORS[colorcount-1-index];
                        
                        index++;
                        if( index == colorcount) index = 0;
                        
                        // The polygon is rebuilt for each stripe: the top edge is offset by i
                        // steps and the bottom edge by i+1.
                        points[0].X = point0.X + i * delta.X;
                        points[0].Y = point0.Y + i * delta.Y;
                        points[1].X = point1.X + i * delta.X;
                        points[1].Y = point1.Y + i * delta.Y;
                        points[2].X = point1.X + (i+1) * delta.X;
                        points[2].Y = point1.Y + (i+1) * delta.Y;
                        points[3].X = point0.X + (i+1) * delta.X;
                        points[3].Y = point0.Y + (i+1) * delta.Y;
                        
                        g.FillPolygon( brush, points);
                    }

                } else {
                    // Plain squares on an unrotated grid are axis-aligned, so smoothing is turned
                    // off for sharp tiles.
                    if( shapeType == ShapeType.Squares1 && angle%90==0 && rotationAngle%90==0) g.SmoothingMode = SmoothingMode.None;
					// Square tile side, taken from the shorter side divided by count and never
					// below 1 pixel. For example, a 300×200 area with count 4 gives 50.
					float delta = Math.Max(1, Math.Min( width, height) /  count);
					float dwidth, dheight, swidth, sheight;
					if( count == 1) {
						dwidth = swidth = width;
						dheight = sheight = height;
					} else
						dwidth = dheight = swidth = sheight = delta;

                    float x0, y0;
                    int k, n;

           			// Columns and rows that fit whole, plus one each when fillOut is set so that
           			// partial tiles cover the edges. The 300×200 example gives 7×5.
           			k = (int) (width / swidth) + (fillOut ? 1 : 0);
    				n = (int) (height / sheight) + (fillOut ? 1 : 0);
                    
               		for( int i=0;i<k;i++) {
        				for( int j=0;j<n;j++) {
        	                // color selection
                            brush.Color = COLORS[index++];
                            if( index == colorcount) index = 0;

        					x0 = x + i * dwidth;
                            y0 = y + j * dheight;

        					// Circles2 first fills the tile's two halves with the same colour
        					// before the shape is drawn.
        					if(shapeType == ShapeType.Circles2) {
        						g.FillRectangle( brush,  x0, y0, dwidth/2, dheight);
        						g.FillRectangle( brush,  x0 + dwidth/2, y0, dwidth/2, dheight);
        					}

        					// Width and Height shrink the shape within its tile and centre it. For
        					// example, Width 80 in a 50-pixel tile gives a 40-pixel shape offset
        					// by 5.
        					if( Width != 100) {
	                            swidth = dwidth * Width / 100f;
        					    x0 = x0 + (dwidth - swidth) / 2;
        					}
        					if( Height != 100) {
	                            sheight = dheight * Height / 100f;
        					    y0 = y0 + (dheight - sheight) / 2;
        					}
        				
                    		switch( shapeType) {
                    		    case ShapeType.Circles1: case ShapeType.Circles2:
         							// The ellipse is painted as two 180-degree halves.
         							g.FillPie( brush , x0, y0, swidth, sheight, 90, 180);
         							g.FillPie( brush, x0, y0, swidth, sheight, 270, 180);
        							if( border && borderwidth != 0)
        								g.DrawEllipse( pen, x0, y0, swidth, sheight);
                      			    break;
                   			
                   			    case ShapeType.Circles3:
        							g.FillEllipse( brush,  x0, y0, swidth, sheight);
        							if( border && borderwidth != 0)
        								g.DrawEllipse( pen, x0, y0, swidth, sheight);
                      			    break;

                   			    case ShapeType.Squares1:
        							g.FillRectangle( brush,  x0, y0, swidth, sheight);
                      			    break;

                   			    case ShapeType.Squares2:
        							g.FillRectangle( brush,  x0, y0, swidth, sheight);
                      			    break;
                      			    
                   			    case ShapeType.Pacman:
                      			        // The shape is filled when fill is set or when no border
                      			        // would be drawn, so it is always visible. The 315-degree
                      			        // sweep leaves a 45-degree mouth that starts at angle.
                      			        if( fill || !border || borderwidth == 0)
                    	      			   g.FillPie( brush,  x0, y0, swidth, sheight, angle, 315);
          							if( border && borderwidth != 0)
         								g.DrawPie( pen, x0, y0, swidth, sheight, angle, 315);
                      			    break;
                      			
                   			    case ShapeType.Ellipse:
                  			        if( fill || !border || borderwidth == 0)
                	      			   g.FillEllipse( brush,  x0, y0, swidth, sheight);
         							if( border && borderwidth != 0)
         								g.DrawEllipse( pen, x0, y0, swidth, sheight);
                      			    break;

                   			    default:
                    	            // With curve set, the outline points are joined by a smooth
                    	            // closed curve. Rounded rectangles are always drawn as
                    	            // polygons.
                    	            if( curve && shapeType != ShapeType.RoundedRectangle1 && shapeType != ShapeType.RoundedRectangle2 && shapeType != ShapeType.RoundedRectangle3 && shapeType != ShapeType.Ellipse) {
                    	    		    // ShapeProvider returns the outline points for this tile's
                    	    		    // box and angle; the final flag asks for points meant for
                    	    		    // a curve.
                    	    		    PointF[] p = ShapeProvider.GetShape( shapeType, x0, y0, swidth, sheight, angle, true);
                  			            if( fill || !border || borderwidth == 0)
                	      			        g.FillClosedCurve( brush, p);
           							    if( border && borderwidth != 0)
          								    g.DrawClosedCurve( pen, p);
                    			    } else {
                    			        PointF[] p = ShapeProvider.GetShape( shapeType, x0, y0, swidth, sheight, angle, false);
                  			            if( fill || !border || borderwidth == 0)
                	      			        g.FillPolygon( brush, p);
           							    if( border && borderwidth != 0)
          								    g.DrawPolygon( pen, p);
                    			    }
                      			    break;
          				    }
        				}
        			}
                }
                
                // Also reached only on the normal path; an exception skips it.
                brush.Dispose();
                brush = null;
            }catch( Exception ){
		} 
        }
                
        private int GetAlpha() {
            // Maps opacity 0 to 100 onto alpha 0 to 255, truncating. For example, 50 gives 127.5,
            // which becomes 127.
            return (int) (opacity * 255 / 100.0);
        }
    }
}
