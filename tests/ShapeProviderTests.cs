using System.Drawing;
using Xunit;

namespace Velnefen.Tests
{
    public class ShapeProviderTests
    {
        [Fact]
        public void ArrowNotchedTakesItsNotchDepthFromTheWidth()
        {
            PointF[] p = ShapeProvider.GetShape(ShapeType.ArrowNotched, new RectangleF(0, 0, 200, 40), 0, false);

            Assert.Equal(8, p.Length);
            Assert.Equal(new PointF(50, 20), p[7]);
        }
    }
}
