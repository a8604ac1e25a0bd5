/// <summary>
/// Holds a rectangle as four integer edges: left, top, right and bottom.
/// </summary>
internal struct RECT
{
  public int left;
  public int top;
  public int right;
  public int bottom;
}
