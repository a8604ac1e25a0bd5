/*
 * Declares the shared vocabulary of the effects code: enumerations naming effects, filter presets,
 * gradient and halftone kinds, interpolation methods and Lichtenstein styles, a double-precision
 * point, and IFilter, the contract each filter exposes. Through IFilter a caller sets a filter up
 * with Init, configures it through colours, sizes, shape, brush and numbered parameters, stores
 * and restores it as a string with Save and Open, and produces output with Apply or Draw. Enum
 * members get implicit values from zero in declaration order, so inserting or reordering members
 * changes any value stored as a number.
 */
using System;

namespace Velnefen
{
  /// <summary>
  /// default(EffectType) is AsciiArt, the first member, not None, which sits in the middle of the
  /// list.
  /// </summary>
  public enum EffectType
  {
    AsciiArt,
    BasicEffect,
    BlackPencil,
    Blur,
    BrightnessContrast,
    BrooklynBridge1,
    BrooklynBridge2,
    BrooklynBridge3,
    Buddha1,
    Buddha2,
    Bulge,
    CanvasSize,
    Che,
    CircularShape,
    CocaCola,
    CocaCola2,
    ColorAccent,
    Coupe,
    Crop,
    CurvedShape,
    CurledPage,
    Curles,
    CustomFilter,
    Dingbats,
    Dithering,
    Dots,
    EndlessSummer,
    Elvis,
    Elvis2,
    Emboss,
    ErrorDiffusion,
    Flags,
    FlagBackground,
    FrameBasic,
    FrameBrush,
    FrameParty0,
    FrameParty1,
    FrameParty2,
    GammaCorrection,
    Glass,
    Glow,
    GlowingEdges,
    Gradient,
    GradientBackground,
    Graffiti,
    Grayscale,
    Grid,
    Guns,
    Halftone,
    Histogram,
    Hue,
    HueSaturation,
    Impressionism,
    InsideCircles,
    InsideRectangles,
    Invert,
    Jitter,
    JPGQuality,
    KarenKain,
    Klee,
    Laplace,
    Lichtenstein,
    Line,
    MagicPen,
    Marilyn,
    Martini,
    Mean,
    Median,
    Mercedes,
    MCGradient,
    MCGradientBackground,
    MCShape,
    MildredScheel,
    Mondriaan,
    MotionBlur,
    Multiply,
    NeonArt,
    NeonGlow,
    NeonGlow2,
    NewImage,
    Noise,
    None,
    Offset,
    OilPainting,
    OldPhotography,
    Outline,
    OutlineTool,
    OutsideFrame,
    PanelsHue,
    PanelsHueModifier,
    PanelsPsychedelic,
    PanelsNeonArt,
    PanelsNeonGlow,
    PanelsNone,
    PanelsThreshold,
    Pixelate,
    Pointillisme,
    Kaleidoscope,

    Posterize,
    Psychedelic,
    RadialBlur,
    RadialStripes,
    RandomBackground,
    Raster,
    Redgreenblue,
    Relief,
    ReplaceColor,
    Resize,
    Rotate,
    RotateChannels1,
    RotateChannels2,
    RotateChannels3,
    RotateChannels4,
    RotateChannels5,
    AceRuminations,
    JohnRuminations,
    JapRuminations,
    Sachiko1,
    Sachiko2,
    SelfPortrait,
    Selfportret,
    Sepia,
    Shape,
    Shape1,
    ShapeBackground,
    Sharpen,
    Sketch,
    Skew,
    SlideShow,
    Smooth,
    Sobel,
    Solarize,
    SolidColor,
    SpeedSkater1,
    SpeedSkater2,
    SpeedSkater3,
    SpeedSkater4,
    Sphere,
    SpinBlur,
    Squares,
    Stripes,
    Swirl,
    Template,
    TenMarilyns,
    Text,

    Texture,
    Threshold,
    ThresholdBlur,
    ThresholdLines,
    ThresholdOutline,
    TileReflection,
    Tiles,
    TimeWarp,
    Twist,
    UnsharpMask,
    Wave,
    WillyBrandt,
    Whisky1,
    Whisky2,
    Whisky3,
    Whisky4,
    Whisky5,
    Whisky6,
    ZoomBlur
  }

  /// <summary>
  /// Numbering starts at Abc1 as 0, so adding a preset anywhere but the end shifts every later
  /// value.
  /// </summary>
  public enum FilterType
  {
    Abc1,
    Abc2,
    Abc3,
    Abc4,
    Abc5,
    Abc6,
    Abc7,
    Abc8,
    Abc9,
    Abc10,
    Abc11,
    Abc12,
    Abc13,
    Abc14,
    Abc15,
    Abc16,
    Abc17,
    Abc18,
    Abc19,
    Abc20,
    Abc21,
    Abc22,
    Abc23,
    Abc24,
    Aqua,
    Basic,
    Beach,
    Beer,
    Bevel1,
    BevelOutline1,
    BevelOutline2,
    Birthday1,
    Birthday2,
    Birthday3,
    Blur,
    Boom,
    Brush,
    Bronze,
    Button1,
    Button2,
    Button3,
    Button4,
    Button5,
    Button6,
    Button7,
    Button8,
    Cartoon1,
    Cartoon2,
    Cartoon3,
    Cartoon4,
    Cartoon5,
    Cartoon6,
    Cartoon7,
    Cartoon8,
    Cartoon9,
    Cartoon10,
    Curles1,
    Curles2,
    D3Text1,
    D3Text2,
    DarkGold,
    Dots,
    Copper1,
    Copper2,
    CutOut,
    Earthquake,
    Finesse,
    Fonts1,
    Fonts2,
    Fonts3,
    Fonts4,
    Fonts5,
    Fonts6,
    Gaspump,
    Glass,
    Glossy,
    Gold1,
    Gold2,
    Halftone,
    Holiday1,
    Holiday2,
    Holiday3,
    Holiday4,
    Holiday5,
    Holiday6,
    Hotdogs,
    Ice1,
    Ice2,
    Invert1,
    Invert2,
    LedDisplay,
    Lichtenstein,
    Google,
    Havana,
    Magazine1,
    Magazine2,
    Magazine3,
    Magazine4,
    Magazine5,
    Magazine6,
    Magazine7,
    Magazine8,
    Magazine9,
    Magazine10,
    Magazine11,
    Magazine12,
    Magazine13,
    Magazine14,
    Magazine15,
    Magazine16,
    Mars,
    Mondriaan1,
    Mondriaan2,
    Movies,
    Musichall,
    Neon,
    Orange,
    Outline,
    Pink,
    Popart1,
    Popart2,
    Popart3,
    Popart4,
    Radio1,
    Radio2,
    Retro1,
    Retro2,
    Retro3,
    Retro4,
    Retro5,
    Retro6,
    Retro7,
    RetroHotel1,
    RetroHotel2,
    RetroHotel3,
    RetroHotel4,
    Rock,
    Silver1,
    Silver2,
    Seventies1,
    Seventies2,
    Seventies3,
    Seventies4,
    Seventies5,
    Seventies6,
    Snickers,
    Speed1,
    Speed2,
    Stripes1,
    Stripes2,
    Sunset,
    Swoosh,
    Watermark,
    Wave,
    WhatsUp,
    Wow
  }

  /// <summary>
  /// Holds doubles, unlike System.Drawing.PointF, which holds floats.
  /// </summary>
  public struct FloatPoint
  {
    public double X;
    public double Y;

  }

  /// <summary>
  /// default(GradientType) is Linear.
  /// </summary>
  public enum GradientType
  {
    Linear,
    BiLinear,
    Radial,
    Square,
    Polygon
  }

  public enum HalftoneType
  {
    Color,
    Monochrome,
    Overlay,
    Pixelate
  }

  public interface IFilter
  {
    /// <summary>
    /// Kaleidoscope's Init resets its single parameter to its default, and its parameterless
    /// constructor calls Init.
    /// </summary>
    void Init();
    void Dispose();

    void Apply(System.Drawing.Bitmap srcImg, int dummy);

    System.Drawing.Bitmap Apply(System.Drawing.Rectangle rect);
    /// <summary>
    /// GlowingEdges implements this by chaining the Apply of two other filters, passing the first
    /// result to the second.
    /// </summary>
    System.Drawing.Bitmap Apply(System.Drawing.Bitmap srcImg);

    void Draw(
      System.Drawing.Graphics g,
      System.Drawing.RectangleF layoutRectangle,
      System.Drawing.Drawing2D.GraphicsPath layoutGraphicsPath,
      float rotationAngle);
    /// <summary>
    /// Restores state from a string; Kaleidoscope reads it with int.Parse, so it accepts only
    /// integer text.
    /// </summary>
    void Open(string file);
    void Open(int index);
    string Save();
    void ScaleFilter(float aScale, int par1);
    void ScaleBack();

    string Name();
    int PresetCount();

    System.Drawing.Color GetColor1();
    void SetColor1(System.Drawing.Color color);
    System.Drawing.Color GetColor2();
    void SetColor2(System.Drawing.Color color);
    int GetWidth();
    void SetWidth(int width);
    int GetHeight();
    void SetHeight(int height);
    ShapeType GetShapeType();
    void SetShapeType(ShapeType shapeType);

    /// <summary>
    /// Kaleidoscope reports 20 here, and both SetParam and GetParamName accept the same index
    /// range, 0 to 19, mapping it through one formula.
    /// </summary>
    int GetParamCount();
    string GetParamName(int index);
    void SetParam(int index);

    int GetBrushIndex();
    void SetBrushIndex(int index);
    bool GetBrushInvert();
    void SetBrushInvert(bool invert);

  }

  public enum InterpolationMethod
  {
    /// <summary>
    /// default(InterpolationMethod) is NearestNeighbor.
    /// </summary>
    NearestNeighbor,
    Bilinear,
    Bicubic,
  }

  public enum LichStyle
  {
    Dots,
    Solid,
    Stripes1,
    Stripes2,
  }
}
