/*
 * Produces a glowing-edges image by running a threshold blur and then a Sobel filter over its
 * result.
 */
using System.Drawing;

namespace Velnefen
{
  public sealed class GlowingEdges: Filter
  {
    public override void Init() {
    }

    public override string Name() {
      return "Glowing Edges";
    }

    public GlowingEdges() {
    }
    public override Bitmap Apply(Bitmap srcImg) {
      ThresholdBlur tlb = new ThresholdBlur(20, 20);
      // srcImg is reassigned, so the Sobel pass sees the blurred image rather than the input.
      srcImg = tlb.Apply(srcImg);
      Sobel s = new Sobel(false);
      return s.Apply(srcImg);
    }
  }

}
