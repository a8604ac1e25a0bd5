/*
 * Enumerates six drawing styles, one each for hue, saturation, brightness, red, green and blue.
 */
namespace AdobeColorPicker
{
  public enum eDrawStyle
  {
    Hue,

    Saturation,

    Brightness,

    Red,

    Green,

    Blue
  }
}
