using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Velnefen
{
    /// <summary>
    /// A pattern of one shape type in one colour, e.g. dots or stripes, drawn by an MCShape with
    /// two colours. Shapes sit in a grid of Count square cells across the width; stripes and the
    /// other area types are drawn as MCShape draws them, Count of them over the image.
    /// </summary>
    public sealed class Shape : Filter
    {
        private MCShape mcShape = new MCShape();
        private int count;
        private bool shift;

        public override void Init() {
            // MCShape's defaults replace the random values its constructor draws.
            mcShape.Init();
            mcShape.ColorCount = 2;
            Type = ShapeType.Ellipse;
            Border = false;
            Color1 = Color2 = Color.Black;
            Color3 = Color.White;
            Count = 10;
            Shift = false;
        }

        public override string Name() {
            return "Shape";
        }

        public Shape(int dummy) {
            Init();
        }

        public ShapeType Type {
            get { return mcShape.Type; }
            set { mcShape.Type = value; }
        }

        public int Angle {
            get { return mcShape.Angle; }
            set { mcShape.Angle = value; }
        }

        public bool Background {
            get { return mcShape.Background; }
            set { mcShape.Background = value; }
        }

        public bool Border {
            get { return mcShape.Border; }
            set { mcShape.Border = value; }
        }

        public Color Color1 {
            get { return mcShape.GetColor(0); }
            set { mcShape.SetColor(0, value); }
        }

        public Color Color2 {
            get { return mcShape.GetColor(1); }
            set { mcShape.SetColor(1, value); }
        }

        /// <summary>
        /// The background colour.
        /// </summary>
        public Color Color3 {
            get { return mcShape.Color3; }
            set { mcShape.Color3 = value; }
        }

        public int Count {
            get { return count; }
            set { count = value; }
        }

        public int Width {
            get { return mcShape.Width; }
            set { mcShape.Width = value; }
        }

        public int Height {
            get { return mcShape.Height; }
            set { mcShape.Height = value; }
        }

        /// <summary>
        /// Moves every other row of shapes half a cell to the left.
        /// </summary>
        public bool Shift {
            get { return shift; }
            set { shift = value; }
        }

        /// <summary>
        /// The result is 32bpp ARGB, all opaque, so that a caller's MakeTransparent keeps its
        /// format; libgdiplus leaves the key colour opaque white in other formats.
        /// </summary>
        public override Bitmap Apply(Bitmap srcImg) {
            Bitmap dstImg = new Bitmap(srcImg.Width, srcImg.Height, PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(dstImg);
            g.Clear(Color.White);
            Draw(g, new RectangleF(0, 0, srcImg.Width, srcImg.Height), null, 0);
            g.Dispose();
            g = null;
            return ApplyBrush(srcImg, dstImg);
        }

        public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle) {
            mcShape.TotCount = count;
            if (!ShapeProvider.IsShape(Type)) {
                mcShape.Draw(g, layoutRectangle, layoutGraphicsPath, rotationAngle);
                return;
            }
            // MCShape cuts the shorter side of its rectangle into TotCount cells. One cell more
            // over a rectangle one cell wider than the area, and at least as tall, gives cells of
            // width / count, with room for the half cell that a shifted row shows at the right.
            float x = layoutRectangle.X, y = layoutRectangle.Y, w = layoutRectangle.Width, h = layoutRectangle.Height;
            float d = w / count;
            mcShape.TotCount = count + 1;
            // With Shift the even rows are drawn first and the odd rows then half a cell to the
            // left, each pass clipped to its own rows.
            for (int odd = 0; odd < (shift ? 2 : 1); odd++) {
                GraphicsState state = g.Save();
                if (shift) {
                    GraphicsPath rows = new GraphicsPath();
                    for (float y0 = y + odd * d; y0 < y + h; y0 += 2 * d)
                        rows.AddRectangle(new RectangleF(x, y0, w, d));
                    g.SetClip(rows, CombineMode.Intersect);
                    rows.Dispose();
                }
                mcShape.Draw(g, new RectangleF(x - odd * d / 2, y, w + d, Math.Max(w, h) + d), layoutGraphicsPath, rotationAngle);
                g.Restore(state);
            }
        }
    }
}
