using System.Drawing;
using Xunit;

namespace Velnefen.Tests
{
    public class DrawingToolTests
    {
        [Fact]
        public void PencilDrawsThePolylineOnACopy()
        {
            Bitmap src = Images.Solid(Color.White, 24, 24);
            Pencil pencil = new Pencil(new Pen(Color.Blue, 3), false);
            pencil.Points = new[] { new PointF(2, 4), new PointF(20, 4), new PointF(20, 20) };

            Bitmap dst = pencil.Apply(src);

            Assert.Equal(0x0000FF, Images.Rgb(dst, 10, 4));
            Assert.Equal(0x0000FF, Images.Rgb(dst, 20, 12));
            Assert.Equal(0xFFFFFF, Images.Rgb(dst, 10, 12));
            Assert.Equal(0xFFFFFF, Images.Rgb(src, 10, 4));
        }

        // A click gives coincident points: a one-pixel pen sets the pixel at the point, and a
        // wider pen leaves a dot of its width round the point.
        [Fact]
        public void PencilClickLeavesADotAtThePoint()
        {
            Bitmap src = Images.Solid(Color.White, 24, 24);
            Pencil pencil = new Pencil(new Pen(Color.Blue, 1), false);
            pencil.Points = new[] { new PointF(5, 5), new PointF(5, 5) };
            Bitmap thin = pencil.Apply(src);
            pencil = new Pencil(new Pen(Color.Blue, 5), false);
            pencil.Points = new[] { new PointF(12, 12) };
            Bitmap wide = pencil.Apply(src);

            Assert.Equal(0x0000FF, Images.Rgb(thin, 5, 5));
            Assert.Equal(0xFFFFFF, Images.Rgb(thin, 4, 4));
            Assert.Equal(0x0000FF, Images.Rgb(wide, 12, 12));
            Assert.Equal(0x0000FF, Images.Rgb(wide, 10, 12));
            Assert.Equal(0xFFFFFF, Images.Rgb(wide, 12, 16));
        }

        // While dragging, each Apply(bmp, 0) repaints the previous stroke from the original with a
        // wide texture pen before drawing the current one. (60,10) lies on the first stroke but
        // outside the end squares, so only that repaint brings it back.
        [Fact]
        public void LineDragRepaintsTheOldStrokeFromTheOriginalAndDrawsTheNewOne()
        {
            Bitmap org = Images.Gradient(100, 100);
            Bitmap bmp = (Bitmap)org.Clone();
            Line line = new Line(new PointF(10, 10), new PointF(90, 10), new Pen(Color.Blue, 3), false, org);

            line.Apply(bmp, 0);
            Assert.Equal(0x0000FF, Images.Rgb(bmp, 60, 10));

            line.P2 = new PointF(10, 90);
            line.Apply(bmp, 0);

            Assert.Equal(Images.Rgb(org, 60, 10), Images.Rgb(bmp, 60, 10));
            Assert.Equal(0x0000FF, Images.Rgb(bmp, 10, 60));
        }

        [Fact]
        public void EraseFillsTheEllipseWithItsColour()
        {
            Bitmap src = Images.Gradient(24, 24);
            Erase erase = new Erase(true, new RectangleF(4, 4, 16, 12), Color.FromArgb(200, 10, 20));

            Bitmap dst = erase.Apply(src);

            Assert.Equal(0xC80A14, Images.Rgb(dst, 12, 10));
            Assert.Equal(Images.Rgb(src, 4, 4), Images.Rgb(dst, 4, 4));
            Assert.Equal(Images.Rgb(src, 22, 22), Images.Rgb(dst, 22, 22));
        }

        // Without the original image there is nothing to repaint the old area from, so drawing in
        // place fills only the new area.
        [Fact]
        public void EraseWithoutTheOriginalFillsInPlace()
        {
            Bitmap bmp = Images.Gradient(24, 24);
            Erase erase = new Erase(false, new RectangleF(4, 4, 8, 8), Color.FromArgb(200, 10, 20));

            erase.Apply(bmp, 0);

            Assert.Equal(0xC80A14, Images.Rgb(bmp, 8, 8));
            Assert.Equal(Images.Rgb(Images.Gradient(24, 24), 16, 16), Images.Rgb(bmp, 16, 16));
        }

        // On 200x200 with 20-pixel shapes and no border, the ellipse has radius
        // (200 - 1.5*20)/2 = 85 round the centre, so Spacing 4 puts one shape at each quarter.
        [Fact]
        public void CircularMagicPenStampsSpacingShapesRoundTheEllipse()
        {
            MagicPen pen = new MagicPen(Color.Red, Color.Black, true);
            pen.Type = ShapeType.Ellipse;
            pen.BorderWidth = 0;
            pen.Spacing = 4;
            pen.RandomColor = false;
            pen.RandomBorderColor = false;
            pen.RandomAngle = false;

            Bitmap dst = pen.Apply(Images.Solid(Color.White, 200, 200));

            Assert.Equal(0xFF0000, Images.Rgb(dst, 185, 100));
            Assert.Equal(0xFF0000, Images.Rgb(dst, 100, 15));
            Assert.Equal(0xFF0000, Images.Rgb(dst, 15, 100));
            Assert.Equal(0xFF0000, Images.Rgb(dst, 100, 185));
            Assert.Equal(0xFFFFFF, Images.Rgb(dst, 160, 40));
            Assert.Equal(0xFFFFFF, Images.Rgb(dst, 100, 100));
        }
    }
}
