using System.Drawing;
using Xunit;

namespace Velnefen.Tests
{
    public class PolygonTests
    {
        // Bezier is off, so every point is an anchor. The new point goes halfway between the
        // selected point and the one before it; the removal shrinks the bounds to the points that
        // are left, and MoveResize maps those bounds onto the new rectangle (x2 across, x1/2 down).
        [Fact]
        public void InsertRemoveAndMoveResizeKeepPointsAndBoundsInStep()
        {
            PointF[] triangle = { new PointF(0, 0), new PointF(100, 0), new PointF(50, 80) };
            Polygon polygon = new Polygon(triangle, new RectangleF(0, 0, 100, 80), 0, false, true, false);

            polygon.Index = 1;
            polygon.InsertPoint();
            Assert.Equal(new PointF(50, 0), polygon.points[1]);

            polygon.Index = 2;
            polygon.RemovePoint();
            Assert.Equal(new[] { new PointF(0, 0), new PointF(50, 0), new PointF(50, 80) }, polygon.points);
            Assert.Equal(new RectangleF(0, 0, 50, 80), polygon.GetBounds());

            polygon.MoveResize(new RectangleF(10, 20, 100, 40));
            Assert.Equal(new[] { new PointF(10, 20), new PointF(110, 20), new PointF(110, 60) }, polygon.points);
            Assert.Equal(new RectangleF(10, 20, 100, 40), polygon.GetBounds());
        }

        // With bezier on, SetCurve adds handles round point 1; removing it drops them too, and the
        // bounds, the index and a later MoveResize follow the anchors that are left.
        [Fact]
        public void RemovingABezierAnchorDropsItsHandlesAndKeepsBoundsAndIndexInStep()
        {
            PointF[] points = { new PointF(0, 0), new PointF(200, 0), new PointF(90, 90), new PointF(0, 90) };
            Polygon polygon = new Polygon(points, new RectangleF(0, 0, 200, 90), 0, false, true, true);
            polygon.Index = 1;
            polygon.SetCurve(false);

            polygon.Index = 1;
            polygon.RemovePoint();

            Assert.Equal(new[] { new PointF(0, 0), new PointF(90, 90), new PointF(0, 90) }, polygon.points);
            Assert.Equal(new RectangleF(0, 0, 90, 90), polygon.GetBounds());
            polygon.MoveResize(new RectangleF(0, 0, 45, 45));
            Assert.Equal(new PointF(45, 45), polygon.points[1]);
            polygon.Index = 2;
            polygon.RemovePoint();
            Assert.InRange(polygon.Index, 0, polygon.points.Length - 1);
        }

        // Straightening the closing segment before anchor 0 removes the handles appended at the
        // end; anchor 0 stays selected and the bounds shrink back to the anchors.
        [Fact]
        public void SetLineBeforeTheFirstAnchorKeepsItSelected()
        {
            PointF[] points = { new PointF(0, 0), new PointF(100, 0), new PointF(100, 100), new PointF(0, 100) };
            Polygon polygon = new Polygon(points, new RectangleF(0, 0, 100, 100), 0, false, true, true);
            polygon.Index = 0;
            polygon.SetCurve(true);
            polygon.points[5] = new PointF(-30, 40);
            polygon.UpdateBounds();

            polygon.Index = 0;
            polygon.SetLine(true);

            Assert.Equal(points, polygon.points);
            Assert.Equal(0, polygon.Index);
            Assert.Equal(new RectangleF(0, 0, 100, 100), polygon.GetBounds());
        }

        // The text form stores whole coordinates and the node types; reading it back works out
        // the bounds from the points.
        [Fact]
        public void SavedTextReadsBackToTheSamePointsAndTypes()
        {
            PointF[] points = { new PointF(0, 0), new PointF(30, -10), new PointF(60, -10), new PointF(90, 0), new PointF(45, 40) };
            int[] types = { 1, 0, 0, 1, 1 };
            Polygon polygon = new Polygon(points, types, new RectangleF(0, -10, 90, 50), 0, false, true, true);

            Polygon copy = new Polygon(polygon.Save());

            Assert.Equal(points, copy.points);
            Assert.Equal(types, copy.types);
            Assert.Equal(new RectangleF(0, -10, 90, 50), copy.GetBounds());
        }
    }
}
