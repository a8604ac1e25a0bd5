using System;
using System.Drawing;
using System.Drawing.Drawing2D;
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

        // Every kind GetShape builds (it gives null for the kinds it has no outline for) must fit
        // its unrotated outline inside the rectangle asked for; a hair of slack covers float
        // rounding on the right and bottom edges.
        [Fact]
        public void EveryOutlineLiesInsideItsRectangle()
        {
            RectangleF rect = new RectangleF(10, 20, 200, 100);
            RectangleF slack = RectangleF.Inflate(rect, 0.01f, 0.01f);
            int kinds = 0;
            foreach (ShapeType type in Enum.GetValues(typeof(ShapeType)))
            {
                PointF[] p = ShapeProvider.GetShape(type, rect, 0, false);
                if (p == null)
                    continue;

                GraphicsPath path = new GraphicsPath();
                path.AddLines(p);
                Assert.True(slack.Contains(path.GetBounds()), type + " reaches " + path.GetBounds());
                kinds++;
            }
            Assert.True(kinds >= 100, kinds + " kinds");
        }
    }
}
