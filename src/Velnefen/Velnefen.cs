/*
 * Defines a set of image filters built on Filter, plus a range pair and a histogram summary used
 * alongside them. Most filters hold range-checked parameters. Init resets them, Save writes them
 * to a string and Open parses that string back in the same field order. Apply returns a new Bitmap
 * and leaves the source as it was. The per-pixel filters lock source and result as 24bpp RGB, walk
 * each row and skip the padding at the end of it, then pass both bitmaps to ApplyBrush. SolidColor
 * can also paint straight into a Graphics through Draw. RangeD carries the ranges handed to
 * HSLLinear, and Histogram2 computes its statistics once, when it is built from a count array.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;

namespace Velnefen
{
#region Filter

#region Solid Color

/// <summary>
/// Fills the image with a solid color, a hatch pattern or a texture image.
/// </summary>
public class SolidColor : Filter
{
    /// <summary>
    /// Colour of the solid brush and the hatch foreground; when set through ForeColor its alpha is
    /// replaced by the one derived from opacity.
    /// </summary>
    private Color		foreColor;
    private Color		backColor;
    private HatchStyle	hatchStyle;
    /// <summary>
    /// Percentage kept within 0..100 by the Opacity setter and turned into an alpha value by
    /// Util.GetAlpha.
    /// </summary>
    private int			opacity;
    /// <summary>
    /// When no texture is in use, picks the solid brush over the hatch brush in Draw.
    /// </summary>
    private bool		solid;
    private SolidBrush	solidBrush;
    private HatchBrush	hatchBrush;
    /// <summary>
    /// Draw uses the texture brush only when this is set and imgBrush exists.
    /// </summary>
    private bool		useImage;
    /// <summary>
    /// Bitmap loaded for the texture brush; disposed when a new image is loaded and in Dispose.
    /// </summary>
    private Bitmap		image;
    private TextureBrush imgBrush;

    /// <summary>
    /// Path of the loaded texture, written by Save; an empty string means no texture.
    /// </summary>
    private string imageName = "";

    /// <summary>
    /// Init sets the defaults and, through its Opacity assignment, builds both brushes.
    /// </summary>
    public SolidColor()
    {
        Init();
    }

    /// <summary>
    /// The colours go straight into the fields, and Opacity is assigned after them so that its
    /// setter stamps the alpha on both and rebuilds the brushes.
    /// </summary>
    public SolidColor(Color aForeColor, Color aBackColor, HatchStyle aHatchStyle,
        int aOpacity, bool aSolid)
    {
        Init();

        foreColor = aForeColor;
        backColor = aBackColor;
        hatchStyle = aHatchStyle;
        Opacity = aOpacity;
        Solid = aSolid;
    }

    /// <summary>
    /// Loading brush from file
    /// </summary>
    public SolidColor(String file)
    {
        Init();
        Open(file);
    }

    /// <summary>
    /// Clone from another brush instance
    /// </summary>
    public SolidColor (SolidColor solidColor)
    {
        Init();
        foreColor = solidColor.ForeColor;
        backColor = solidColor.BackColor;
        hatchStyle = solidColor.hatchStyle;
        opacity = solidColor.opacity;
        Solid = solidColor.Solid;

        imageName = solidColor.Image;
        if (imageName.Length != 0) Image = imageName;
        UseImage = solidColor.UseImage;
        Opacity = opacity;
    }

    /// <summary>
    /// The Solid Part Color
    /// </summary>
    public Color ForeColor
    {
        get {return foreColor;}
        set 
        {
            // Only RGB is kept from the assigned colour; its alpha is replaced, so opacity alone
            // decides transparency.
            foreColor	= Color.FromArgb (Util.GetAlpha (opacity),
                value.R, value.G, value.B);
            // Both brushes are rebuilt because the hatch brush also paints with foreColor.
            CreateSolidBrush();
            CreateHatchBrush();
        }
    }

    /// <summary>
    /// The Background Color
    /// </summary>
    public Color BackColor
    {
        get {return backColor;}
        set 
        {
            // Also rebuilds the solid brush, although only the hatch brush uses backColor.
            backColor	= Color.FromArgb (Util.GetAlpha (opacity),
                value.R, value.G, value.B);
            CreateSolidBrush();
            CreateHatchBrush();
        }
    }

    public bool Solid
    {
        get {return solid;}
        // No brush rebuild is needed, since Draw chooses between the existing brushes each time.
        set {solid = value;}
    }

    public HatchStyle FillStyle
    {
        get {return hatchStyle;}
        set {
            hatchStyle = value;
            CreateHatchBrush();
        }
    }

    private void CreateSolidBrush	 ()
    {
        // The old brush is disposed before it is replaced, so its GDI+ resources do not wait for
        // finalization.
        if (solidBrush != null) solidBrush.Dispose();
        solidBrush = new SolidBrush (foreColor);
    }

    private void CreateHatchBrush	 ()
    {
        if (hatchBrush != null) hatchBrush.Dispose();
        hatchBrush = new System.Drawing.Drawing2D.HatchBrush (hatchStyle, foreColor, backColor);
    }

    public bool UseImage
    {
        get {return useImage;}
        set {useImage = value;}
    }

    public string Image
    {
        get {return imageName;}
        // On success this replaces the bitmap and texture brush, records the path and turns
        // useImage on.
        set {
            try 
            {
                if (image != null)           image.Dispose();
                image		= new Bitmap(value);
                if (image != null) {
                    if (imgBrush != null)	 imgBrush.Dispose();
                    imgBrush  	= new System.Drawing.TextureBrush (image);
                    imageName 	= value;
                    useImage    = true;
                }
            } catch {
                if (imgBrush != null) 
                {
                    imgBrush.Dispose ();
                    imgBrush    = null;
                }
                imageName = "";
                useImage  = false;
            }
        }
    }

    public int Opacity
    {
        get {return opacity;}
        set {
            // A value outside 0..100 is ignored without error, and the previous opacity stays.
            if (value>=0 && value<=100) {
                opacity=value;
                // Assigning each colour to itself runs its setter, which re-stamps the new alpha
                // and rebuilds both brushes.
                ForeColor	= foreColor;
                BackColor	= backColor;
            }
        }
    }

    public override void Dispose()
    {
        // Each reference is set to null after disposal, so a second call does nothing and Draw can
        // still recreate the solid or hatch brush on demand.
        if (solidBrush != null)
        {
            solidBrush.Dispose ();
            solidBrush = null;
        }

        if (hatchBrush != null)
        {
            hatchBrush.Dispose ();
            hatchBrush = null;
        }

        if (imgBrush != null)
        {
            imgBrush.Dispose ();
            imgBrush = null;
        }

        if (image != null)
        {
            image.Dispose ();
            image = null;
        }
    }

    public override Bitmap Apply(Bitmap srcImg)
    {
        // The fill covers the whole clone, so the source shows only where the brush's alpha or
        // texture lets it through.
        Bitmap dstImg		= (Bitmap) srcImg.Clone ();
        Graphics g			= System.Drawing.Graphics.FromImage (dstImg);
        Draw (g, new System.Drawing.RectangleF (0, 0, dstImg.Width, dstImg.Height), null, 0);
        g.Dispose ();		g = null;
        return dstImg;
    }

    public override void Draw (Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
    {
        Brush brush		= null;
        // Precedence is texture first, then solid, then hatch; a missing solid or hatch brush is
        // created on demand.
        if (useImage && imgBrush != null)
        {
            brush		= imgBrush;
        }
        else if (solid)
        {
            if (solidBrush == null)
                CreateSolidBrush ();
            brush		= solidBrush;
        }
        else
        {
            if (hatchBrush == null) 
                CreateHatchBrush ();
            brush		= hatchBrush;
        }
        if (brush == null) return;

        // A given path is filled in place of the rectangle.
        if (layoutGraphicsPath == null)
            g.FillRectangle (brush, layoutRectangle);
        else
            g.FillPath (brush, layoutGraphicsPath);
    }

    public override void Init ()
    {
        // Fields are set directly first so that the Opacity assignment below stamps its alpha on
        // these colours when it rebuilds the brushes.
        foreColor		= Color.Black;
        backColor		= Color.White;
        hatchStyle 		= HatchStyle.BackwardDiagonal;

        UseImage 		= false;
        Opacity  		= 100;
        Solid    		= true;
    }

    public override String Name() {
        return "Color and Texture";
    }

    public override void Open(String file) {
        Init();

        // Fields in order: fore colour, back colour, hatch style name, opacity, solid flag, then
        // an optional image path and use-image flag. Fewer than five fields makes the indexing
        // throw.
        String[]	ss =FilterIO.Split (file);
        int			i=0;
        foreColor	= FilterIO.StringToColor	(ss[i++]);
        backColor	= FilterIO.StringToColor	(ss[i++]);
        hatchStyle	= Util.GetHatchStyle			(ss[i++]);
        Opacity		= int.Parse (ss[i++]);
        Solid		= bool.Parse(ss[i++]);

        if (i<ss.Length) imageName = ss[i++];
        // Loading the image forces UseImage to true, so the stored flag read next overrides it.
        if (imageName.Length != 0) Image = imageName;
        if (i<ss.Length) UseImage	= bool.Parse	(ss[i++]);
        // The colours above were set directly. Assigning Opacity last applies its alpha to both
        // colours and rebuilds the solid and hatch brushes. A stored opacity outside 0..100 is
        // refused by the setter and leaves the 100 from Init.
        Opacity		= opacity;
    }

    public override String Save() {
        FilterIO	fio	= new FilterIO();
        // Writes fields in the order that Open reads them; the colours are taken from the
        // properties, so they carry the opacity-derived alpha.
        return fio.SaveColor2		(ForeColor, BackColor)
            +fio.SEPERATOR+Enum.GetName(typeof(HatchStyle), hatchStyle)
            +fio.SEPERATOR+fio.SaveInt1Bool1(Opacity, Solid)
            +fio.SEPERATOR+imageName
            +fio.SEPERATOR+fio.SaveBool1	(UseImage);
    }
}

#endregion

#region Saturation Correction

/// <summary>
/// Saturation correction.
/// </summary>
/// 
/// <remarks>
/// <para>The filter performs saturation correction of <b>RGB</b> color image. It converts image to
/// <b>HSL</b> color space and does manipulations in Saturation channel.</para>
/// <para><note>Only RGB color images are accepted.</note></para>
/// </remarks>
/// 
public class SaturationCorrection : Filter
{
    /// <summary>
    /// Does the actual pixel work; this class only maps adjustValue onto its input and output
    /// saturation ranges.
    /// </summary>
    private HSLLinear	baseFilter		= new HSLLinear();
    /// <summary>
    /// Kept within -1..1 by the AdjustValue setter.
    /// </summary>
    private double		adjustValue = 0.05;

    public SaturationCorrection()
    {
        Init();
    }

    /// <summary>
    /// Does not call Init, but the AdjustValue setter still configures the base filter.
    /// </summary>
    public SaturationCorrection(double adjustValue)
    {
        AdjustValue	= adjustValue;
    }

    private	void AdjustBaseFilter ()
    {
        // For 0.2 this gives input 0..0.8 and output 0.2..1. For -0.2 it gives input 0.2..1 and
        // output 0..0.8.
        if ( adjustValue > 0 )
        {
            baseFilter.InSaturation  = new RangeD( 0, 1 - adjustValue );
            baseFilter.OutSaturation = new RangeD( adjustValue, 1 );
        }
        else
        {
            baseFilter.InSaturation  = new RangeD( (-adjustValue), 1 );
            baseFilter.OutSaturation = new RangeD( 0, 1 + adjustValue );
        }
    }

    // AdjustValue property  
    public double AdjustValue
    {
        get { return adjustValue; }
        set
        {
            // Clamped, not rejected: 1.5 becomes 1 and -3 becomes -1.
            adjustValue		= System.Math.Max( -1, System.Math.Min( 1, value));
            AdjustBaseFilter ();
        }
    }

    public override void Init () 
    {
        AdjustValue		= 0.05;
    }

    public override String Name() {
        return "Saturation";
    }

    public override void Open(String file) {
        // Parsed with the current culture, matching the ToString in Save.
        AdjustValue = Double.Parse (file);
    }

    public override String Save() {
        return AdjustValue.ToString ();
    }

    // Apply filter to an image
    public override Bitmap Apply(Bitmap srcImg)
    {
        // Only an exact zero skips the work; a clone is returned so the caller always owns a new
        // bitmap.
        if ( adjustValue == 0 )
            return (Bitmap) srcImg.Clone();

        // The base filter's result is returned as is, without going through ApplyBrush.
        return baseFilter.Apply (srcImg);
    }
}

#endregion

#region Hue Modifier

/// <summary>
/// Hue modifier.
/// </summary>
/// 
public class HueModifier : Filter
{
    /// <summary>
    /// Shift in degrees, clamped to -180..180 by the Hue setter.
    /// </summary>
    private int hue = 0;

    // Hue property
    public int Hue
    {
        get { return hue; }
        set
        {
            hue = System.Math.Max( -180, System.Math.Min( 180, value ) );
        }
    }

    public HueModifier()
    {
        Init();
    }

    /// <summary>
    /// Does not call Init; the Hue setter clamps the given value.
    /// </summary>
    public HueModifier(int hue)
    {
        Hue			= hue;
    }

    public override void Init () 
    {
        Hue			= 0;
    }

    public override String Name() {
        return "Hue";
    }

    public override void Open(String file) {
        Hue	= Int32.Parse (file);
    }

    public override String Save() {
        FilterIO	fio	= new FilterIO();
        return fio.SaveInt1(Hue);
    }
    /// <summary>
    /// Apply filter to an image.
    /// </summary>
    public override Bitmap Apply (Bitmap srcImg)
    {
        // With no shift, a clone is returned so the caller still gets a bitmap of its own.
        if (hue == 0) return (Bitmap) srcImg.Clone();

        // get source image size
        int width = srcImg.Width;
        int height = srcImg.Height;
        // Both bitmaps are locked in this format, so every pixel is three bytes in both buffers.
        PixelFormat	pixelFormat = PixelFormat.Format24bppRgb;

        Bitmap dstImg	= new Bitmap (width, height, pixelFormat);

        // lock destination bitmap data
        BitmapData dstData = dstImg.LockBits(
            new Rectangle(0, 0, width, height),
            ImageLockMode.ReadWrite, pixelFormat);

        BitmapData srcData	=	srcImg.LockBits(
            new Rectangle(0, 0, width, height),
            ImageLockMode.ReadOnly, pixelFormat);

        // Rows are padded to the stride, a multiple of four bytes. For width 5 that is 15 data
        // bytes, stride 16 and offset 1. The same offset serves the result because width and
        // format match.
        int offset			= srcData.Stride - width * 3;

        // One pair of converters is reused for every pixel.
        RGB		rgb	= new RGB();
        HSL		hsl	= new HSL();

        unsafe 
        {
            byte * src		= (byte *) srcData.Scan0.ToPointer ();
            byte * dst		= (byte *) dstData.Scan0.ToPointer ();

            for (int y=0;y<height;y++)
            {
                for (int x=0;x<width;x++)
                {
                    # region Do Your Operation Here!
                    rgb.Red	 = src[RGB.R];
                    rgb.Green = src[RGB.G];
                    rgb.Blue  = src[RGB.B];

                    ColorConverter.RGB2HSL (rgb, hsl);

                    // Wraps the shifted hue into 0..359: 350 + 30 = 380 becomes 20, and 10 - 30 =
                    // -20 becomes 340.
                    hsl.Hue += hue;
                    if (hsl.Hue<0) hsl.Hue += 360;
                    if (hsl.Hue>359) hsl.Hue -= 360;

                    ColorConverter.HSL2RGB (hsl, rgb);

                    dst[RGB.R] = rgb.Red;
                    dst[RGB.G] = rgb.Green;
                    dst[RGB.B] = rgb.Blue;
                    #endregion

                    src	+= 3;
                    dst	+= 3;
                }
                src	+= offset;
                dst	+= offset;
            }
        }

        dstImg.UnlockBits (dstData);
        srcImg.UnlockBits (srcData);

        // The result is passed with the source to ApplyBrush, whose bitmap is returned.
        return ApplyBrush (srcImg, dstImg);
    }
}

#endregion

#region Grayscale RMY

/// <summary>
/// Convert Grayscale By Color R.M.Y Group.
/// </summary>
///
public sealed class GrayscaleRMY : Grayscale
{   
    /// <summary>
    /// Default constructor.
    /// </summary>
    ///
    public GrayscaleRMY() : 
        base (0.5f, 0.419f, 0.081f)
    {
    }
}

#endregion

#region Tile Reflection

/// <summary>
/// Averages ten sub-pixel samples per pixel. Each sample point is rotated by angle, pushed along
/// both rotated axes by a tangent term that repeats every size pixels, rotated back and wrapped
/// around the image edges.
/// </summary>
public sealed class TileReflection : Filter
{
    private int angle;
    private int size;
    private int curvature;

    #region Convert parameter to filter obj
    /// <summary>
    /// Convert parameter value to filter object. This function should be implement one to one to SetParam function.
    /// </summary>
    public override void Init()
    {
        // These defaults are all inside the setters' ranges.
        Angle		= 30;
        Size		= 40;
        Curvature	= 8;
    }
    public override String Name() 
    {
        return "Tile Reflection";
    }

    public override void Open(String file) 
    {
        String[]	ss = FilterIO.Split (file);
        // Each value goes through its setter, so an out-of-range entry leaves the current value.
        Angle		= int.Parse (ss[0]);
        Size		= int.Parse (ss[1]);
        Curvature	= int.Parse (ss[2]);
    }

    public override String Save() 
    {
        FilterIO	fio	= new FilterIO();
        return fio.SaveInt3(Angle, Size, Curvature);
    }
    #endregion

    #region Params Contril
    /// <summary>
    /// SetParam expects indices 0..19.
    /// </summary>
    public override int GetParamCount()
    {
        return 20;
    }

    public override void SetParam(int index)
    {
        // Index 0 gives angle -45 and size 5, and index 18 gives 45 and 95. At index 19 the angle
        // 50 is outside -45..45, so Angle keeps its previous value.
        Angle		= -45 + 5 * index;
        Size		= 5	+ 5 * index;
    }

    /// <summary>
    /// Index 2 gives "Angle = -35, Size = 15".
    /// </summary>
    public override string GetParamName(int index)
    {
        // Names the Angle and Size that SetParam would set, and leaves the filter's own as they are.
        return "Angle = " + (-45 + 5 * index) + ", Size = " + (5 + 5 * index);
    }
    #endregion

    public TileReflection()
    {
        Init();
    }

    public int Angle
    {
        get {return angle;}
        // Out-of-range values are ignored, here and in the other two setters.
        set {if (value>=-45 && value<=45) angle = value;}
    }

    public int Size
    {
        get {return size;}
        set {if (value>=2 && value<=200) size = value;}
    }

    public int Curvature
    {
        get {return curvature;}
        set {if (value>=-20 && value<=20) curvature = value;}
    }

    public override Bitmap Apply (Bitmap srcImg)
    {
        // get source image size
        int width		= srcImg.Width;
        int height		= srcImg.Height;
        float xc		= width /2f;
        float yc		= height/2f;

        float s		= (float) Math.Sin (angle * Math.PI/180);
        float c		= (float) Math.Cos (angle * Math.PI/180);
        // The tangent of uu*a repeats every size pixels, which makes the tiles size pixels wide in
        // the rotated frame.
        float a		= (float) Math.PI/size;
        float f		= curvature;
        // Squaring while keeping the sign makes the strength grow faster than curvature: 8 gives
        // 6.4, -5 gives -2.5 and 20 gives 40.
        f			= f*f/10 * Math.Sign (f);

        int N		= 3;
        // Ten sample offsets, N*N+1 with N = 3.
        int n		= N*N+1;
        PointF[] ucs = new PointF[n];

        for (int i=0;i<n;i++)
        {
            // u0 is the fractional part of 3i/10 and u1 is i/10. For i = 4 that gives 0.2 and 0.4.
            // The pair is then rotated by the same angle as the tiles.
            double u0 	= (double) (i * N) / n;
            double u1 	= (double) (i) / n;
            u0 			= u0 - (int)u0;
            ucs[i]		= new PointF ((float) (c*u0 + s*u1), (float) (c*u1 - s*u0));
        }

        PixelFormat	pixelFormat = PixelFormat.Format24bppRgb;

        Bitmap dstImg	= new Bitmap (width, height, pixelFormat);

        // lock destination bitmap data
        BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height),
            ImageLockMode.ReadWrite, pixelFormat);

        BitmapData srcData	=	srcImg.LockBits(new Rectangle(0, 0, width, height),
            ImageLockMode.ReadOnly, pixelFormat);

        int offset			= srcData.Stride - width * 3;

        unsafe 
        {
            byte * src		= (byte *) srcData.Scan0.ToPointer ();
            byte * dst		= (byte *) dstData.Scan0.ToPointer ();

            for (int y=0;y<height;y++)
            {
                float yf		= y - yc;

                for (int x=0;x<width;x++)
                {
                    float sumr	= 0;
                    float sumg	= 0;
                    float sumb	= 0;
                    float xf	= x - xc;

                    // Each offset sample is rotated into the tile frame, distorted by the tangent
                    // term and rotated back to image coordinates.
                    foreach (PointF uc in ucs)
                    {	
                        float xf1	= xf + uc.X;
                        float yf1	= yf - uc.Y;

                        float uu	= c * xf1 + s * yf1;
                        float vv	= - s * xf1 + c * yf1;

                        uu			+= f*(float)Math.Tan (uu*a);
                        vv			+= f*(float)Math.Tan (vv*a);

                        xf1			= c * uu - s * vv;
                        yf1			= s * uu + c * vv;

                        // The cast truncates toward zero before wrapping.
                        int x1		= (int) ((xf1 + xc));
                        int y1		= (int) ((yf1 + yc));
                        // C# % keeps the sign of the dividend, so a second wrap handles values
                        // below -width. For width 100, -3 gives 97, and -250 gives -50, then 50.
                        x1			= (x1+width)%width;
                        if (x1<0)   x1	= (x1+width)%width;
                        y1			= (y1+height)%height;
                        if (y1<0) y1	= (y1+height)%height;

                        // The source is addressed from its base pointer by row and column, which
                        // is why src is never advanced here.
                        byte * p		= src + srcData.Stride*y1 + 3*(x1);

                        sumr			+= *(p+RGB.R);
                        sumg			+= *(p+RGB.G);
                        sumb			+= *(p+RGB.B);
                    }

                    // The sums are divided by n to average the ten samples.
                    dst[RGB.R] = (byte) (sumr / n);
                    dst[RGB.G] = (byte) (sumg / n);
                    dst[RGB.B] = (byte) (sumb / n);

                    dst	+= 3;
                }
                // dst skips the row padding; source padding matches because both images share
                // width and format.
                dst	+= offset;
            }
        }

        dstImg.UnlockBits (dstData);
        srcImg.UnlockBits (srcData);

        return ApplyBrush (srcImg, dstImg);
    }
}

#endregion

#region Swirl

public sealed class Swirl : Filter
{
    /// <summary>
    /// Swirl strength, accepted only within 0..100.
    /// </summary>
    private int degree;

    #region Convert parameter to filter obj
    /// <summary>
    /// Convert parameter value to filter object. This function should be implement one to one to SetParam function.
    /// </summary>
    public override void Init()
    {
        Degree						= 8;
    }
    public override String Name() 
    {
        return "Swirl";
    }

    public override void Open(String file) 
    {
        Degree						= int.Parse (file);
    }

    public override String Save() 
    {
        FilterIO	fio	= new FilterIO();
        return fio.SaveInt1(Degree);
    }
    #endregion

    #region Params Contril
    public override int GetParamCount()
    {
        return 20;
    }

    public override void SetParam(int index)
    {
        // Index 0 gives 5 and index 19 gives 81, all within the setter's range.
        Degree						= 5 + 4 * index;
    }

    public override string GetParamName(int index)
    {
        return "Degree = " + (5 + 4 * index);
    }
    #endregion

    public Swirl()
    {
        Init();
    }

    public Swirl(int degree)
    {
        // Does not call Init; an out-of-range degree leaves the field at 0, so Apply returns a
        // clone.
        Degree = degree;
    }

    public int Degree
    {
        get { return degree; }
        set
        {
            if ( ( value >= 0 ) && ( value <= 100 ) )
            {
                degree = value;
            }
        }
    }

    public override Bitmap Apply (Bitmap srcImg)
    {
        if ( degree == 0 )
        {	
            return (Bitmap) srcImg.Clone ();
        }

        // get source image size
        int width = srcImg.Width;
        int height = srcImg.Height;
	
        // For each result pixel, holds the source coordinates to read from; the map goes to
        // Deform.OffsetFilterAntiAlias.
        FloatPoint[,]	displacementMap	= new FloatPoint[width,height];

        // Integer division puts the centre at (2, 2) for a 5 by 5 image.
        Point center = new Point (width/2, height/2);

        unsafe {
            for (int i=0; i<width; i++)
            {
                for (int j=0; j<height; j++)
                {
                    int dx = i - center.X;
                    int dy = j - center.Y;
                    double angle1 = Math.Atan2 ((double)dy, (double)dx);
                    double radius = Math.Sqrt ((double)(dx * dx + dy * dy));
                    // The added angle in radians grows with distance from the centre: degree 8 at
                    // radius 100 adds 0.8.
                    double angle2 = angle1 + ((double) degree) * radius / 1000.0;

                    double newX = center.X + radius * Math.Cos (angle2);
                    // Each axis falls back to the pixel's own coordinate separately when the
                    // rotated position leaves the image.
                    if ((newX >= 0) && (newX < width))
                    {
                        displacementMap[i,j].X = newX;
                    }
                    else
                    {
                        displacementMap[i,j].X = i;
                    }

                    double newY = center.Y + radius * Math.Sin (angle2);
                    if ((newY >= 0) && (newY < height))
                    {
                        displacementMap[i,j].Y = newY;
                    }
                    else
                    {
                        displacementMap[i,j].Y = j;
                    }
                }
            }
        }

        return ApplyBrush (srcImg, Deform.OffsetFilterAntiAlias (srcImg, displacementMap));
    }
}

#endregion

#region Replace Color

/// <summary>
/// Copies every pixel, replacing any whose three channels each lie within tolerance of OldColor by
/// NewColor's RGB. Alpha is not compared or written.
/// </summary>
public sealed class ReplaceColor : Filter
{
    /// <summary>
    /// Allowed range 0..255 per channel; the setter ignores anything else.
    /// </summary>
    private int				tolerance;

    #region Convert parameter to filter obj
    /// <summary>
    /// Convert parameter value to filter object. This function should be implement one to one to SetParam function.
    /// </summary>
    public override void Init()
    {
        // Old and new colours are both white, so the default leaves the image visibly unchanged.
        Tolerance				= 0;
        OldColor				= Color.White;
        NewColor				= Color.White;
    }
    public override String Name() 
    {
        return "Replace Color";
    }

    public override void Open(String file) 
    {
        String[]	ss =FilterIO.Split (file);
        // Field order is tolerance, old colour, new colour, matching Save.
        Tolerance	= int.Parse (ss[0]);
        OldColor	= FilterIO.StringToColor(ss[1]);
        NewColor	= FilterIO.StringToColor(ss[2]);
    }

    public override String Save() 
    {
        FilterIO	fio	= new FilterIO();
        return fio.SaveInt1Color2 (Tolerance, OldColor, NewColor);
    }
    #endregion

    #region Constructor
    public ReplaceColor()
    {
        Init();
    }

    /// <summary>
    /// Does not call Init; an out-of-range tolerance leaves it at 0, which means exact matches
    /// only.
    /// </summary>
    public ReplaceColor(Color oldColor, Color newColor, int tolerance)
    {
        OldColor =   oldColor;
        NewColor =   newColor;
        Tolerance =  tolerance;
    }
    #endregion

    #region Properties
    public Color OldColor
    {
        // Stored in color1, which Apply compares against; NewColor likewise uses color2 for the
        // replacement.
        get {return color1;}
        set {color1 = value;}
    }

    public Color NewColor
    {
        get {return color2;}
        set {color2 = value;}
    }

    public int Tolerance
    {
        get {return tolerance;}
        set {if (value>=0 && value <= 255) tolerance = value;}
    }
    #endregion

    public override Bitmap Apply (Bitmap srcImg)
    {
        // get source image size
        int width			= srcImg.Width;
        int height			= srcImg.Height;
        PixelFormat	pixelFormat = PixelFormat.Format24bppRgb;

        Bitmap dstImg		= new Bitmap (width, height, pixelFormat);

        // lock destination bitmap data
        BitmapData dstData  = dstImg.LockBits(
            new Rectangle(0, 0, width, height),
            ImageLockMode.ReadWrite, pixelFormat);

        BitmapData srcData	=	srcImg.LockBits(
            new Rectangle(0, 0, width, height),
            ImageLockMode.ReadOnly, pixelFormat);

        int offset			= srcData.Stride - width * 3;

        unsafe 
        {
            byte * src		= (byte *) srcData.Scan0.ToPointer ();
            byte * dst		= (byte *) dstData.Scan0.ToPointer ();

            for (int y=0;y<height;y++)
            {
                for (int x=0;x<width;x++)
                {
                    // The test is a per-channel box in int arithmetic, so bounds may fall outside
                    // 0..255 harmlessly. With OldColor (200,100,50) and tolerance 10, the accepted
                    // ranges are R 190..210, G 90..110 and B 40..60.
                    if ( src[RGB.R] >= (color1.R - tolerance) && src[RGB.R] <= (color1.R + tolerance) &&
                        src[RGB.G] >= (color1.G - tolerance) && src[RGB.G] <= (color1.G + tolerance) &&
                        src[RGB.B] >= (color1.B - tolerance) && src[RGB.B] <= (color1.B + tolerance))
                    {
                        dst[RGB.R] = color2.R;
                        dst[RGB.G] = color2.G;
                        dst[RGB.B] = color2.B;
                    }
                    else
                    {
                        dst[RGB.R] = src[RGB.R];
                        dst[RGB.G] = src[RGB.G];
                        dst[RGB.B] = src[RGB.B];
                    }

                    src	+= 3;
                    dst	+= 3;
                }
                src	+= offset;
                dst	+= offset;
            }
        }

        dstImg.UnlockBits (dstData);
        srcImg.UnlockBits (srcData);

        return ApplyBrush (srcImg, dstImg);
    }
}

#endregion

#region Stevenson Arce Dithering

/// <summary>
/// Stevenson Arce Dithering algorithm.
/// </summary>
/// 
/// <remarks>The class describes Stevenson Arce Dithering algorithm.</remarks>
/// 
public class StevensonArceDithering : ErrorDiffusionDithering
{
    // matrix koefficients
    private static int[] coef1 = new int[] { 12, 26, 30, 16 };
    /// <summary>
    /// The weights across the four groups (32, then coef1, coef2 and coef3) total 32 + 84 + 50 + 34
    /// = 200, which is why every share is divided by 200.
    /// </summary>
    private static int[] coef2 = new int[] { 12, 26, 12 };
    /// <summary>
    /// Outer weights for the third row below the current one.
    /// </summary>
    private static int[] coef3 = new int[] {  5, 12, 12,  5 };

    /// <summary>
    /// Initialize the filter.
    /// </summary>
    public override void Init()
    {
    }

    /// <summary>
    /// Do the diffusion.
    /// </summary>
    ///
    /// <param name="error">Error value.</param>
    /// <param name="ptr">Pointer to current pixel.</param>
    ///
    protected override unsafe void Diffuse(int error, byte* ptr)
    {
        // Each share is error * weight / 200 in integer arithmetic, clamped to 0..255. Error 40
        // with weight 26 adds 5, and error -40 subtracts 5, because division truncates toward
        // zero.
        int g;

        // right pixel
        if (x < widthM1 - 1)
        {
            // Adds 32/200 of the error to the RGB.R byte at ptr, only when x < widthM1 - 1.
            g = ptr[RGB.R] + error * 32 / 200;
            g = (g < 0) ? 0 : (g > 255) ? 255 : g;
            ptr[RGB.R] = (byte) g;
        }

        // middle pixel of the next line
        if ( y < heightM1 )
        {
            // ptr keeps moving one stride per block. Each later block needs a stricter y bound, so
            // it can only run when the earlier ones did, and ptr is then on the right row.
            ptr += stride;
            int i = -3, j = 0;

            while ( i <= 3 )
            {
                // Offsets whose x + i falls outside 0..width-1 are skipped, so the edge columns
                // get fewer shares.
                if ( (x + i >= 0) && (x + i < width) )
                {
                    g = ptr[i] + error * coef1[j] / 200;
                    g = (g < 0) ? 0 : (g > 255) ? 255 : g;
                    ptr[i] = (byte) g;
                }
                i += 2;
                j++;
            }
        }

        // middle pixel of the next line
        if ( y < heightM1 - 1 )
        {
            // Second row below, with byte offsets -2, 0 and 2.
            ptr += stride;
            int i = -2, j = 0;

            while ( i <= 2 )
            {
                if ( (x + i >= 0) && (x + i < width) )
                {
                    g = ptr[i] + error * coef2[j] / 200;
                    g = (g < 0) ? 0 : (g > 255) ? 255 : g;
                    ptr[i] = (byte) g;
                }
                i += 2;
                j++;
            }
        }

        // middle pixel of the next line
        if ( y < heightM1 - 2 )
        {
            // Third row below, with byte offsets -3, -1, 1 and 3.
            ptr += stride;
            int i = -3, j = 0;

            while ( i <= 3 )
            {
                if ( (x + i >= 0) && (x + i < width) )
                {
                    g = ptr[i] + error * coef3[j] / 200;
                    g = (g < 0) ? 0 : (g > 255) ? 255 : g;
                    ptr[i] = (byte) g;
                }
                i += 2;
                j++;
            }
        }
    }
}

#endregion
#endregion

#region #Statistics

/// <summary>
/// Defines a range, contains minimum and maximum values.
/// </summary>
/// 
/// <remarks>The structure is used to keep minimum and maximum values for some
/// type (like double). The goal to keep such values in one variable is to
/// simplify usage of some functions/methods, so they may deal with single variable
/// instead of two.
/// </remarks>
/// 
public struct RangeD
{
    /// <summary>
    /// Minimum value.
    /// </summary>
    private double	min;
    /// <summary>
    /// Maximum value.
    /// </summary>
    private double max;

    /// <summary>
    /// Minimum value.
    /// </summary>
    /// 
    public double Min
    {
        get { return min; }
        set { min = value; }
    }

    /// <summary>
    /// Maximum value.
    /// </summary>
    /// 
    public double Max
    {
        get { return max; }
        set { max = value; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RangeD"/> structure.
    /// </summary>
    /// 
    /// <param name="min">Minimum value.</param>
    /// <param name="max">Maximum value.</param>
    /// 
    public RangeD( double min, double max )
    {
        this.min = min;
        this.max = max;
    }
}


/// <summary>
/// Histogram class.
/// </summary>
public class Histogram2
{
    /// <summary>
    /// Histogram values.
    /// </summary>
    private int[]	values;
    /// <summary>
    /// These values are computed once in the constructor and do not follow later changes to the
    /// array.
    /// </summary>
    private double	mean;
    private double	stdDev;
    private int		median;
    private	int		min,
        max;

    /// <summary>
    /// Histogram values.
    /// </summary>
    public int[] Values
    {
        get { return values; }
    }

    /// <summary>
    /// Histogram mean value.
    /// </summary>
    public double Mean
    {
        get { return mean; }
    }

    public double StdDev
    {
        get {return stdDev;}
    }

    public int Median
    {
        get {return median;}
    }

    public int Min
    {
        get {return min;}
    }

    public int Max
    {
        get {return max;}
    }

    public Histogram2( int[] values )
    {
        // The array reference is stored, not copied, so changes the caller makes show through
        // Values.
        this.values = values;
        int i, tot = values.Length;

        // min and max end up as the lowest and highest index with a non-zero count: {0,3,0,5,0}
        // gives 1 and 3. With all counts zero, max stays 0 and min equals the array length.
        max = 0;
        min = tot;
        for (i=0; i<tot; i++)
        {
            if (values[i] != 0)
            {
                if (i > max) max = i;
                if (i < min) min = i;
            }
        }

        // mean value
        this.mean	= Statistics.Mean( values );
        this.stdDev	= Statistics.StdDev (values);
        this.median	= Statistics.Median (values);
    }

    /// <summary>
    /// Calculate and returns image range.
    /// </summary>
    /// 
    /// <param name="percent">Percent of the most counted pixels to ignore
    /// (valid range is <b>0</b>..<b>100</b>).</param>
    /// 
    /// <remarks>The method calculates image range by finding such point in histogram
    /// when pixels of specified amount have value lower than the found point; and
    /// counting pixels from the end of histogram to find such maximum value, when
    /// pixels of specified amount have higher value.</remarks>
    /// 
    public Range GetRange(double percent)
    {
        // Delegated to Statistics on every call; nothing is cached.
        return Statistics.GetRange (values, percent);
    }
}
#endregion
}
