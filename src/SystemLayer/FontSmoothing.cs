/*
 * Lists two font rendering choices, sharp or smooth.
 */
namespace SystemLayer
{
  public enum FontSmoothing
  {
    Sharp, Smooth
  }
}
