/*
 * Turns a ShapeType and a box (x, y, width, height) into geometry. GetShape builds a polygon as a
 * PointF array, choosing the shape with a switch and placing each vertex at a fixed fraction of
 * the width and height; it then turns the points about the box centre by polar rotation when
 * Rotate allows it. GetPath instead fills a GDI+ GraphicsPath with cardinal-spline curves,
 * ellipses or a pie, closes its figures and rotates the path with a Matrix. The two switches list
 * different ShapeType values: a type GetShape does not list leaves its array null, and a type
 * GetPath does not list leaves the path empty. The overloads of GetShape and GetPath all forward
 * to the full x, y, w, h forms. Smaller helpers sort types (NoAntialias, IsShape, Rotate), give
 * Bezier types a per-point int array (GetTypes), recompute the bounds of rotated points
 * (GetRectangle) and turn points or a corner about a rectangle's centre; every member is static
 * and no state is kept between calls.
 */
namespace Velnefen {
    using System;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// Represents a Shape provider
    /// </summary>
    public class ShapeProvider {

        /// <summary>
        /// Constructs a new ShapeProvider
        /// </summary>
        public ShapeProvider() {
        }

        /// <summary>
        /// Converts a ShapeType to an Int
        /// </summary>
        /// <param name="type">the ShapeType to convert</param>
        /// <returns>the Integer representation of the ShapeType</returns>
        public static int ShapeTypeToInt(ShapeType type) {
            // The cast yields the enum's underlying value, so IntToShapeType gives the same member
            // back for any value produced here.
            return (int)type;
        }

        /// <summary>
        /// Converts an Int to a ShapeType
        /// </summary>
        /// <param name="i">Integer identifier of the ShapeType</param>
        /// <returns>the ShapeType</returns>
        public static ShapeType IntToShapeType(int i) {
            // C# does not check an int cast to an enum, so any integer comes back, including
            // values that name no ShapeType member; such values fall to the default branch of the
            // switches below.
            return (ShapeType)(i);
        }

        /// <summary>
        /// Whether antialiasing should not be possible
        /// </summary>
        /// <param name="type">the ShapeType</param>
        /// <returns>whether anialiasing should be off</returns>
        public static bool NoAntialias(ShapeType type) {
            // Every type listed here gets an outline in GetShape made only of horizontal and
            // vertical edges before any rotation (the rectangle, the four spirals, the three
            // blocky crosses, Squares3 and the ten Block shapes).
            switch (type) {
                case ShapeType.Rectangle:
                case ShapeType.Spiral1:
                case ShapeType.Spiral2:
                case ShapeType.Spiral3:
                case ShapeType.Spiral4:
                case ShapeType.Cross1:
                case ShapeType.Cross4:
                case ShapeType.Cross5:
                case ShapeType.Squares3:
                case ShapeType.Block1:
                case ShapeType.Block2:
                case ShapeType.Block3:
                case ShapeType.Block4:
                case ShapeType.Block5:
                case ShapeType.Block6:
                case ShapeType.Block7:
                case ShapeType.Block8:
                case ShapeType.Block9:
                case ShapeType.Block10:
                    return true;
            }
            // Every other type, and any integer cast to ShapeType that names no member, reports
            // false.
            return false;
        }

        /// <summary>
        /// Whether the shape type is valid
        /// </summary>
        /// <param name="type">the ShapeType</param>
        /// <returns>whether it is indeed a shape</returns>
        public static bool IsShape(ShapeType type){
            // Sixteen types count as non-shapes. Text is among them even though GetShape gives it
            // a plain rectangle. Pie, which GetPath draws, is not listed, so IsShape(Pie) is true.
            if(type == ShapeType.Text || 
                type == ShapeType.InsideCircles1 ||
                type == ShapeType.InsideCircles2 ||
                type == ShapeType.Pie1 ||
                type == ShapeType.Pie2 ||
                type == ShapeType.SquarePie1 ||
                type == ShapeType.SquarePie2 ||
                type == ShapeType.Circles1 ||
                type == ShapeType.Circles2 ||
                type == ShapeType.Circles3 ||
                type == ShapeType.JamesBond ||
                type == ShapeType.InsideSquares ||
                type == ShapeType.Squares1 ||
                type == ShapeType.Squares2 ||
                type == ShapeType.Stripes1 ||
                type == ShapeType.Stripes2)
                return false;
            // Every value not in the list above counts as a shape, including values that name no
            // ShapeType member.
            return true;
        }

        /// <summary>
        /// Gets the ShapeType[] representation of any composite shape such as intertwined spirals
        /// </summary>
        /// <param name="shapeType">the shape</param>
        /// <returns>the array of shape types representing the composite shape</returns>
        public static int[] GetTypes(ShapeType shapeType) {
            // Stays null for any type that is not a Bezier type, so callers must check for null
            // before indexing the result.
            int[] shapeTypes = null;
            switch(shapeType) {
                // Each array below has exactly as many entries as GetShape returns points for the
                // same type: 2 for Bezier1, 4 for Bezier2 to Bezier4, then 5, 6, 7 and 8. That
                // lets the two arrays be walked in step, index by index.
                case ShapeType.Bezier1:
                    shapeTypes = new int[2];
                    shapeTypes[0] = 1;
                    shapeTypes[1] = 1;
                    break;
                // The three types share one pattern because GetShape gives each of them four
                // points.
                case ShapeType.Bezier2:
                case ShapeType.Bezier3:
                case ShapeType.Bezier4:
                    shapeTypes = new int[4];
                    shapeTypes[0] = 1;
                    shapeTypes[1] = 0;
                    shapeTypes[2] = 0;
                    shapeTypes[3] = 1;
                    break;
                case ShapeType.Bezier5:
                    shapeTypes = new int[5];
                    shapeTypes[0] = 1;
                    shapeTypes[1] = 0;
                    shapeTypes[2] = 0;
                    shapeTypes[3] = 1;
                    shapeTypes[4] = 1;
                    break;
                case ShapeType.Bezier6:
                    shapeTypes = new int[6];
                    shapeTypes[0] = 1;
                    shapeTypes[1] = 1;
                    shapeTypes[2] = 0;
                    shapeTypes[3] = 0;
                    shapeTypes[4] = 1;
                    shapeTypes[5] = 1;
                    break;
                // The 1, 0, 0 group repeats, so entries 0, 3 and 6 are 1. These are the first,
                // middle and last of the seven points GetShape places for Bezier7.
                case ShapeType.Bezier7:
                    shapeTypes = new int[7];
                    shapeTypes[0] = 1;
                    shapeTypes[1] = 0;
                    shapeTypes[2] = 0;
                    shapeTypes[3] = 1;
                    shapeTypes[4] = 0;
                    shapeTypes[5] = 0;
                    shapeTypes[6] = 1;
                    break;
                // Two 1, 0, 0, 1 groups placed back to back. Entries 3 and 4 are both 1, matching
                // GetShape's fourth and fifth Bezier8 points, (x + w, y + h/8) and (x + w, y +
                // 6h/8).
                case ShapeType.Bezier8:
                    shapeTypes = new int[8];
                    shapeTypes[0] = 1;
                    shapeTypes[1] = 0;
                    shapeTypes[2] = 0;
                    shapeTypes[3] = 1;
                    shapeTypes[4] = 1;
                    shapeTypes[5] = 0;
                    shapeTypes[6] = 0;
                    shapeTypes[7] = 1;
                    break;
            }
            return shapeTypes;
        }

        /// <summary>
        /// Gets the Point set indicating the shape
        /// </summary>
        /// <param name="type">the shape</param>
        /// <param name="rect">the rectangle that contains the shape</param>
        /// <param name="angle">the rotation angle of the shape</param>
        /// <returns>the array of points</returns>
        public static PointF[] GetShape(ShapeType type, RectangleF rect, double angle, bool curve) {
            // Unpacks the rectangle into x, y, width and height and passes count 0. The full
            // overload sets count itself in every branch that reads it.
            return ShapeProvider.GetShape(type, rect.X, rect.Y, rect.Width, rect.Height, angle, 0, curve);
        }

        /// <summary>
        /// Gets the Point set indicating the shape
        /// </summary>
        /// <param name="type">the shape</param>
        /// <param name="p">the upper left hand corner</param>
        /// <param name="w">the width of the shape</param>
        /// <param name="h">the height of the shape</param>
        /// <param name="angle">the rotation angle</param>
        /// <returns>the array of points</returns>
        public static PointF[] GetShape(ShapeType type, PointF p, float w, float h, double angle, bool curve) {
            // Same as the rectangle form, with the corner given as a point and the size given
            // apart.
            return ShapeProvider.GetShape(type, p.X, p.Y, w, h, angle, 0, curve);
        }

        /// <summary>
        /// Gets the Point set indicating the shape
        /// </summary>
        /// <param name="type">the shape</param>
        /// <param name="x">the x coordinate</param>
        /// <param name="y">the y coordinate</param>
        /// <param name="w">the width</param>
        /// <param name="h">the height</param>
        /// <returns>the array of points</returns>
        public static PointF[] GetShape(ShapeType type, float x, float y, float w, float h, bool curve) {
            // Passes angle 0. Rotate returns false for 0, so the points come back unrotated.
            return ShapeProvider.GetShape(type, x, y, w, h, 0, 0, curve);
        }

        /// <summary>
        /// Gets the Point set indicating the shape
        /// </summary>
        /// <param name="type">the shape</param>
        /// <param name="x">the x coordinate</param>
        /// <param name="y">the y coordinate</param>
        /// <param name="w">the width</param>
        /// <param name="h">the height</param>
        /// <param name="angle">the rotation angle of the shape</param>
        /// <return>the array of points</returns>
        public static PointF[] GetShape(ShapeType type, float x, float y, float w, float h, double angle, bool curve) {
            // The usual entry point when a rotation is wanted. It only adds the count argument of
            // 0.
            return ShapeProvider.GetShape(type, x, y, w, h, angle, 0, curve);
        }

        /// <summary>
        /// Maps Cross1 to 11 and every other type to -1.
        /// </summary>
        public static int GetIndex(ShapeType type) {
            switch(type) {
                case ShapeType.Cross1: return 11;
            }
            return -1;
        }

        /// <summary>
        /// Gets the Point set indicating the shape
        /// </summary>
        /// <param name="type">the shape</param>
        /// <param name="x">the x coordinate</param>
        /// <param name="y">the y coordinate</param>
        /// <param name="w">the width</param>
        /// <param name="h">the height</param>
        /// <param name="angle">the rotation angle of the shape</param>
        /// <param name="count">the number (if appropriate) of objects in the shape</param>
        /// <return>the array of points</returns>
        public static PointF[] GetShape(ShapeType type, float x, float y, float w, float h, double angle, int count, bool curve) {
            // The switch fills this array. A type with no case leaves it null.
            PointF[] p = null;
            // With curve set, every type except Ellipse is shrunk by 10% on each side before any
            // vertex is placed. For x = 0 and w = 100, x becomes 10 and w becomes 80, so all
            // vertices fall in 10..90. The rotation centre at the end is taken from these shrunk
            // values too.
            if(curve && type != ShapeType.Ellipse) {
                x += w * 0.1F;
                y += h * 0.1F;
                w *= 0.8F;
                h *= 0.8F;
            }
            // Fractions reused by many cases: hw is a half, qw a third, rw a quarter, and hw2
            // three quarters of the width; hh, qh, rh and hh2 are the same for the height. For w =
            // 120 this gives hw = 60, qw = 40, rw = 30 and hw2 = 90.
            float hw = w / 2;
            float qw = w / 3;
            float rw = w / 4;
            float hw2 = w - rw;
            float hh = h / 2;
            float qh = h / 3;
            float rh = h / 4;
            float hh2 = h - rh;
            float dx = 0;
            float dy = 0;
            float dx2 = 0;
            float dy2 = 0;
            // Degrees to radians, for the polar rotation after the switch. For example 90 becomes
            // π/2.
            double ang = angle * Math.PI / 180;
            float theta = 0;
            float dx1 = 0;
            float dy1 = 0;
            float dx3 = 0;
            int n;
            // These locals are declared before the switch so several case sections can share them.
            // Some cases also declare their own locals; because a C# switch block is one scope, a
            // local declared in one section can be assigned in a later one.
            float a1x, a1y, a2x, a2y, a3x, a3y;
            float r;
            int n1;
            int j;
            PointF center;
            int i;
            double radius;
            switch(type) {
                // Seven points, clockwise from the tail's top corner. The shaft spans the middle
                // half of the height (rh to hh2) and the head runs from hw to the tip at the right
                // edge's midpoint. For a 100 by 100 box: (0,25) (50,25) (50,0) (100,50) (50,100)
                // (50,75) (0,75).
                case ShapeType.ArrowRight:
                    p = new PointF[7];

                    p[0] = new PointF(x, y + rh);
                    p[1] = new PointF(x + hw, y + rh);
                    p[2] = new PointF(x + hw, y);
                    p[3] = new PointF(x + w, y + hh);
                    p[4] = new PointF(x + hw, y + h);
                    p[5] = new PointF(x + hw, y + hh2);
                    p[6] = new PointF(x, y + hh2);
                    break;
                // Mirror image of ArrowRight about the vertical centre line: the tail starts at
                // the right edge and the tip is the left edge's midpoint.
                case ShapeType.ArrowLeft:
                    p = new PointF[7];

                    p[0] = new PointF(x + w, y + rh);
                    p[1] = new PointF(x + hw, y + rh);
                    p[2] = new PointF(x + hw, y);
                    p[3] = new PointF(x, y + hh);
                    p[4] = new PointF(x + hw, y + h);
                    p[5] = new PointF(x + hw, y + hh2);
                    p[6] = new PointF(x + w, y + hh2);

                    break;
                // Vertical form: the shaft spans rw to hw2 across the width and runs up from the
                // bottom edge to hh; the head fills the upper half, with its tip at the top edge's
                // midpoint.
                case ShapeType.ArrowUp:
                    p = new PointF[7];

                    p[0] = new PointF(x + rw, y + h);
                    p[1] = new PointF(x + rw, y + hh);
                    p[2] = new PointF(x + 0, y + hh);
                    p[3] = new PointF(x + hw, y + 0);
                    p[4] = new PointF(x + w, y + hh);
                    p[5] = new PointF(x + hw2, y + hh);
                    p[6] = new PointF(x + hw2, y + h);

                    break;
                // ArrowUp turned upside down. It starts at the shaft's top right (hw2, 0) and ends
                // with the tip at the bottom edge's midpoint.
                case ShapeType.ArrowDown:
                    p = new PointF[7];

                    p[0] = new PointF(x + hw2, y);
                    p[1] = new PointF(x + hw2, y + hh);
                    p[2] = new PointF(x + w, y + hh);
                    p[3] = new PointF(x + hw, y + h);
                    p[4] = new PointF(x + 0, y + hh);
                    p[5] = new PointF(x + rw, y + hh);
                    p[6] = new PointF(x + rw, y);

                    break;
                // Ten points: a head a quarter of the width long at each end, tips at the left and
                // right edge midpoints, and a shaft spanning rh to hh2 between them.
                case ShapeType.ArrowRightLeft:
                    p = new PointF[10];

                    p[0] = new PointF(x + 0, y + hh);
                    p[1] = new PointF(x + rw, y + 0);
                    p[2] = new PointF(x + rw, y + rh);
                    p[3] = new PointF(x + hw2, y + rh);
                    p[4] = new PointF(x + hw2, y + 0);
                    p[5] = new PointF(x + w, y + hh);
                    p[6] = new PointF(x + hw2, y + h);
                    p[7] = new PointF(x + hw2, y + hh2);
                    p[8] = new PointF(x + rw, y + hh2);
                    p[9] = new PointF(x + rw, y + h);

                    break;
                // The vertical match of ArrowRightLeft: heads a quarter of the height long at top
                // and bottom, and a shaft spanning rw to hw2.
                case ShapeType.ArrowUpDown:
                    p = new PointF[10];

                    p[0] = new PointF(x + hw, y + 0);
                    p[1] = new PointF(x + w, y + rh);
                    p[2] = new PointF(x + hw2, y + rh);
                    p[3] = new PointF(x + hw2, y + hh2);
                    p[4] = new PointF(x + w, y + hh2);
                    p[5] = new PointF(x + hw, y + h);
                    p[6] = new PointF(x + 0, y + hh2);
                    p[7] = new PointF(x + rw, y + hh2);
                    p[8] = new PointF(x + rw, y + rh);
                    p[9] = new PointF(x + 0, y + rh);

                    break;
                case ShapeType.ArrowQuad:
                    // Fifths and tenths of the box. For w = 100 the qx values are 20, 30, 40, 60,
                    // 70 and 80. The shafts are 40..60 wide, each head's barbs reach 30..70 and
                    // start 20 in from its edge.
                    float qx1 = w / 5;
                    float qx2 = 3f*w / 10;
                    float qx3 = 2f*w / 5;
                    float qx4 = 3f*w / 5;
                    float qx5 = 7f*w / 10;
                    float qx6 = 4f*w / 5;
                    float qy1 = h / 5;
                    float qy2 = 3f*h / 10;
                    float qy3 = 2f*h / 5;
                    float qy4 = 3f*h / 5;
                    float qy5 = 7f*h / 10;
                    float qy6 = 4f*h / 5;
                    p = new PointF[24];

                    // Twenty-four points, clockwise and six per arm, starting at the top tip. Each
                    // arm goes tip, barb, shaft edge, then turns the inner corner onto the next
                    // arm's shaft.
                    p[0] = new PointF(x + hw, y + 0); // center top
                    p[1] = new PointF(x + qx5, y + qy1);
                    p[2] = new PointF(x + qx4, y + qy1);
                    p[3] = new PointF(x + qx4, y + qy3);
                    p[4] = new PointF(x + qx6, y + qy3);
                    p[5] = new PointF(x + qx6, y + qy2);
                    p[6] = new PointF(x + w, y + hh);
                    p[7] = new PointF(x + qx6, y + qy5);
                    p[8] = new PointF(x + qx6, y + qy4);
                    p[9] = new PointF(x + qx4, y + qy4);
                    p[10] = new PointF(x + qx4, y + qy6);
                    p[11] = new PointF(x + qx5, y + qy6);
                    p[12] = new PointF(x + hw, y + h);
                    p[13] = new PointF(x + qx2, y + qy6);
                    p[14] = new PointF(x + qx3, y + qy6);
                    p[15] = new PointF(x + qx3, y + qy4);
                    p[16] = new PointF(x + qx1, y + qy4);
                    p[17] = new PointF(x + qx1, y + qy5);
                    p[18] = new PointF(x + 0, y + hh);
                    p[19] = new PointF(x + qx1, y + qy2);
                    p[20] = new PointF(x + qx1, y + qy3);
                    p[21] = new PointF(x + qx3, y + qy3);
                    p[22] = new PointF(x + qx3, y + qy1);
                    p[23] = new PointF(x + qx2, y + qy1);

                    break;
                // ArrowRight with an eighth point, (rw, hh), which cuts a V notch a quarter of the
                // width deep into the tail.
                case ShapeType.ArrowNotched:
                    p = new PointF[8];

                    p[0] = new PointF(x, y + rh);
                    p[1] = new PointF(x + hw, y + rh);
                    p[2] = new PointF(x + hw, y + 0);
                    p[3] = new PointF(x + w, y + hh);
                    p[4] = new PointF(x + hw, y + h);
                    p[5] = new PointF(x + hw, y + hh2);
                    p[6] = new PointF(x + 0, y + hh2);
                    p[7] = new PointF(x + rw, y + hh);

                    break;
                // A rectangle out to three quarters of the width, closed by two slanted edges that
                // meet at the right edge's midpoint.
                case ShapeType.ArrowPentagon:
                    p = new PointF[5];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + hw2, y);
                    p[2] = new PointF(x + w, y + hh);
                    p[3] = new PointF(x + hw2, y + h);
                    p[4] = new PointF(x, y + h);

                    break;
                // ArrowPentagon plus a sixth point, (rw, hh), which notches the back edge so the
                // outline reads as a chevron.
                case ShapeType.ArrowChevron:
                    p = new PointF[6];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + hw2, y);
                    p[2] = new PointF(x + w, y + hh);
                    p[3] = new PointF(x + hw2, y + h);
                    p[4] = new PointF(x, y + h);
                    p[5] = new PointF(x + rw, y + hh);

                    break;
                // A rectangle with a V notch cut into both the left and right sides, each a
                // quarter of the width deep, meeting the side edges at the corners.
                case ShapeType.Banner1:
                    p = new PointF[6];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + w, y);
                    p[2] = new PointF(x + hw2, y + hh);
                    p[3] = new PointF(x + w, y + h);
                    p[4] = new PointF(x, y + h);
                    p[5] = new PointF(x + rw, y + hh);

                    break;
                // Same as Banner1 but with notches an eighth of the width deep (w/8 and 7w/8).
                case ShapeType.Banner2:
                    p = new PointF[6];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + w, y);
                    p[2] = new PointF(x + 7f*w / 8, y + hh);
                    p[3] = new PointF(x + w, y + h);
                    p[4] = new PointF(x, y + h);
                    p[5] = new PointF(x + w / 8, y + hh);

                    break;
                // Two points, from the bottom-left corner to the top-right corner. Every Bezier
                // case's point count matches the array GetTypes returns for the type.
                case ShapeType.Bezier1:
                    p = new PointF[2];

                    p[0] = new PointF(x, y + h);
                    p[1] = new PointF(x + w, y);

                    break;
                // An S from the bottom-left to the top-right corner, with both middle points on
                // the vertical centre line (one at the bottom, one at the top).
                case ShapeType.Bezier2:
                    p = new PointF[4];

                    p[0] = new PointF(x, y + h);
                    p[1] = new PointF(x + hw, y + h);
                    p[2] = new PointF(x + hw, y);
                    p[3] = new PointF(x + w, y);

                    break;
                // Like Bezier2, but the middle points are (x, y + hh) and (x + hw, y), which pulls
                // the bend toward the top-left.
                case ShapeType.Bezier3:
                    p = new PointF[4];

                    p[0] = new PointF(x, y + h);
                    p[1] = new PointF(x, y + hh);
                    p[2] = new PointF(x + hw, y);
                    p[3] = new PointF(x + w, y);

                    break;
                // Both ends on the bottom edge. The middle points are the two top corners, so the
                // points sketch an arch.
                case ShapeType.Bezier4:
                    p = new PointF[4];

                    p[0] = new PointF(x, y + h);
                    p[1] = new PointF(x, y);
                    p[2] = new PointF(x + w, y);
                    p[3] = new PointF(x + w, y + h);

                    break;
                // Bezier3's four points plus a fifth at the bottom-right corner, so the run ends
                // back on the bottom edge.
                case ShapeType.Bezier5:
                    p = new PointF[5];

                    p[0] = new PointF(x, y + h);
                    p[1] = new PointF(x, y + hh);
                    p[2] = new PointF(x + hw, y);
                    p[3] = new PointF(x + w, y);
                    p[4] = new PointF(x + w, y + h);

                    break;
                // Six points up the left edge, across the top and down the right edge. Both side
                // runs pass through the edge midpoints.
                case ShapeType.Bezier6:
                    p = new PointF[6];

                    p[0] = new PointF(x, y + h);
                    p[1] = new PointF(x, y + hh);
                    p[2] = new PointF(x, y);
                    p[3] = new PointF(x + w, y);
                    p[4] = new PointF(x + w, y + hh);
                    p[5] = new PointF(x + w, y + h);

                    break;
                // Seven points, symmetric about the vertical centre. Both ends are bottom corners,
                // p[3] is the top midpoint, and p[1] and p[5] sit at 3/8 and 5/8 of the width,
                // three quarters of the way down.
                case ShapeType.Bezier7:
                    p = new PointF[7];

                    p[0] = new PointF(x, y + h);
                    p[1] = new PointF(x + 3f*w / 8, y + 3f*h / 4);
                    p[2] = new PointF(x + rw, y + 0);
                    p[3] = new PointF(x + hw, y + 0);
                    p[4] = new PointF(x + w - rw, y + 0);
                    p[5] = new PointF(x + 5f*w / 8, y + 3f*h / 4);
                    p[6] = new PointF(x + w, y + h);

                    break;
                // Eight points that zigzag from the left edge to the right edge and back, placed
                // at eighths of the height: 1/4 (= 2/8), 0, 3/8, 1/8, 6/8, 1, 5/8 and 7/8.
                case ShapeType.Bezier8:
                    p = new PointF[8];

                    p[0] = new PointF(x, y + rh);
                    p[1] = new PointF(x + rw, y + 0);
                    p[2] = new PointF(x + w - rw, y + 3f*h / 8);
                    p[3] = new PointF(x + w, y + h / 8);
                    p[4] = new PointF(x + w, y + 6f*h / 8);
                    p[5] = new PointF(x + w - rw, y + h);
                    p[6] = new PointF(x + rw, y + 5f*h / 8);
                    p[7] = new PointF(x, y + 7*h / 8);

                    break;
                // Twelve points: the box with a V notch in the middle of each side. The top notch
                // dips to h/5 at the centre, the right one cuts in to w - rw, the bottom rises to
                // 4h/5, and the left cuts in to rw.
                case ShapeType.XFactor:
                    p = new PointF[12];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + (2f*w / 5), y);
                    p[2] = new PointF(x + hw, y + h / 5);
                    p[3] = new PointF(x + 3f*w / 5, y + 0);
                    p[4] = new PointF(x + w, y + 0);
                    p[5] = new PointF(x + w - rw, y + hh);
                    p[6] = new PointF(x + w, y + h);
                    p[7] = new PointF(x + 3f*w / 5, y + h);
                    p[8] = new PointF(x + hw, y + 4f*h / 5);
                    p[9] = new PointF(x + 2f*w / 5, y + h);
                    p[10] = new PointF(x, y + h);
                    p[11] = new PointF(x + rw, y + hh);

                    break;

                case ShapeType.BlockCross6_1:
                case ShapeType.BlockCross6_2:
                case ShapeType.BlockCross8_1:
                case ShapeType.BlockCross8_2:
                case ShapeType.BlockCross16_1:
                case ShapeType.BlockCross16_2:
                case ShapeType.BlockCross24_1:
                case ShapeType.BlockCross24_2:
                case ShapeType.BlockCross32_1:
                case ShapeType.BlockCross32_2:
                    // These two locals are declared in this section but are also used by the Star
                    // cases further down, since the whole switch block is one scope.
                    float cc1 = 5f*w / 12, cc2 = 5f*h / 12;
                    cc1 = w/4;
                    cc2 = h/4;
                    // Each BlockCross type fixes its arm count and inner radius (as a fraction of
                    // the box). The suffix _2 usually gives a smaller inner radius than _1;
                    // BlockCross16 is the exception, where _1 uses a third and _2 a quarter.
                    if(type == ShapeType.BlockCross6_1) {
                        count = 6;
                    }
                    else if(type == ShapeType.BlockCross6_2) {
                        count = 6;
                        cc1 = w / 5;
                        cc2 = h / 5;
                    }
                    else if(type == ShapeType.BlockCross8_1) {
                        count = 8;
                    }
                    else if(type == ShapeType.BlockCross8_2) {
                        count = 8;
                        cc1 = w / 5;
                        cc2 = h / 5;
                    }
                    else if(type == ShapeType.BlockCross16_1) {
                        count = 16;
                        cc1 = w / 3;
                        cc2 = h / 3;
                    }
                    else if(type == ShapeType.BlockCross16_2) {
                        count = 16;
                    }
                    else if(type == ShapeType.BlockCross24_1) {
                        count = 24;
                        cc1 = w / 4;
                        cc2 = h / 4;
                    }
                    else if(type == ShapeType.BlockCross24_2) {
                        count = 24;
                        cc1 = w / 8;
                        cc2 = h / 8;
                    }
                    else if(type == ShapeType.BlockCross32_1) {
                        count = 32;
                        cc1 = w / 4;
                        cc2 = h / 4;
                    }
                    else if(type == ShapeType.BlockCross32_2) {
                        count = 32;
                        cc1 = w / 8;
                        cc2 = h / 8;
                    }
                    else {
                        count = 8;
                    }
                    // Three points per arm: one inner point on a circle of radius radi, then two
                    // outer points at radius dist.
                    p = new PointF[count*3];
                    dx = w / 2;
                    dy = h / 2;
                    // angl is half the angular step between arms. val is the gap between the inner
                    // radius and the box's half-size, using the tighter axis; radi uses the
                    // smaller of the two radii. Because both take a minimum, the cross is round
                    // and centred even in a non-square box.
                    float angl = (float)Math.PI/count;
                    float val = Math.Min(dx-cc1, dy-cc2);
                    float radi = Math.Min(cc1, cc2);

                    // (crx, cry) is the inner-circle point halfway between two arms, at angle
                    // angl. Pushing it out by val along x gives a vector whose length is dist and
                    // whose angle is maxang. Example: 8 arms in a 100 by 100 box gives radi = 25,
                    // val = 25, angl ≈ 0.393, crx ≈ 23.10, cry ≈ 9.57, dist ≈ 49.04 and maxang ≈
                    // 0.196 rad.
                    float crx = radi*(float)Math.Cos(angl);
                    float cry = radi*(float)Math.Sin(angl);
                    float dist = (float)Math.Sqrt((crx+val)*(crx+val)+cry*cry);
                    float maxang = (float)Math.Acos((crx+val)/dist);
                    // Arm n's inner point sits at angle theta = 2πn/count. Its outer pair sits at
                    // theta + angl ∓ maxang, so each pair straddles the halfway direction. In the
                    // 8-arm example the outer points land at about 0.196 and 0.589 rad, just
                    // inside the 50 half-size.
                    for(n = 0; n < count; n++) {
                        theta = n*2*(float)Math.PI/count;
                        p[3*n] = new PointF(x+dx+radi*(float)Math.Cos(theta), y+dy+radi*(float)Math.Sin(theta));
                        p[3*n+1] = new PointF(x+dx+dist*(float)Math.Cos(theta+angl-maxang), y+dy+dist*(float)Math.Sin(theta+angl-maxang));
                        p[3*n+2] = new PointF(x+dx+dist*(float)Math.Cos(theta+angl+maxang), y+dy+dist*(float)Math.Sin(theta+angl+maxang));
                    }
                    break;
                // A plus sign built on thirds. Twelve points, clockwise from the top arm's left
                // corner; p[11] is the inner corner shared by the top and left arms. For a 90 by
                // 90 box every arm is 30 wide.
                case ShapeType.Cross1:
                    a1x = x + qw;
                    a2x = x + 2f * qw;
                    a3x = x + w;

                    a1y = y + qh;
                    a2y = y + 2f * qh;
                    a3y = y + h;

                    p = new PointF[12];

                    p[0] = new PointF(a1x, y);
                    p[1] = new PointF(a2x, y);
                    p[2] = new PointF(a2x, a1y);
                    p[3] = new PointF(a3x, a1y);
                    p[4] = new PointF(a3x, a2y);
                    p[5] = new PointF(a2x, a2y);
                    p[6] = new PointF(a2x, a3y);
                    p[7] = new PointF(a1x, a3y);
                    p[8] = new PointF(a1x, a2y);
                    p[9] = new PointF(x, a2y);
                    p[10] = new PointF(x, a1y);
                    p[11] = new PointF(a1x, a1y);

                    break;
                // A plus sign whose arms span 3/8 to 5/8 of the box (a quarter wide). Each arm
                // ends in a point at an edge midpoint, and its shoulders stop an eighth short of
                // the edge (dx, dy).
                case ShapeType.Cross2:
                    a1x = x + 3f * w / 8;
                    a2x = x + 5f * w / 8;
                    a3x = x + w;

                    a1y = y + 3f * h / 8;
                    a2y = y + 5f * h / 8;
                    a3y = y + h;
                    dx = w/8;
                    dy = h/8;
                    p = new PointF[16];

                    p[0] = new PointF(a1x, y + dy);
                    p[1] = new PointF(x + hw, y);
                    p[2] = new PointF(a2x, y + dy);
                    p[3] = new PointF(a2x, a1y);
                    p[4] = new PointF(a3x - dx, a1y);
                    p[5] = new PointF(a3x, y + hh);
                    p[6] = new PointF(a3x - dx, a2y);
                    p[7] = new PointF(a2x, a2y);
                    p[8] = new PointF(a2x, a3y - dy);
                    p[9] = new PointF(x + hw, a3y);
                    p[10] = new PointF(a1x, a3y - dy);
                    p[11] = new PointF(a1x, a2y);
                    p[12] = new PointF(x + dx, a2y);
                    p[13] = new PointF(x, y + hh);
                    p[14] = new PointF(x + dx, a1y);
                    p[15] = new PointF(a1x, a1y);

                    break;
                // An X of four slanted arms. The outline meets the top and bottom edges between a
                // quarter and three quarters of the width, and the side edges between a quarter
                // and three quarters of the height. In the middle it narrows to a small diamond
                // only w/16 and h/16 off the centre.
                case ShapeType.Cross3:
                    dx = w/16;
                    dy = h/16;
                    p = new PointF[12];

                    p[0] = new PointF(x + rw, y);
                    p[1] = new PointF(x + hw2, y);
                    p[2] = new PointF(x + hw + dx, y + hh - dy);
                    p[3] = new PointF(x + w, y + rh);
                    p[4] = new PointF(x + w, y + 3f*h / 4);
                    p[5] = new PointF(x + hw + dx, y + hh + dy);
                    p[6] = new PointF(x + hw2, y + h);
                    p[7] = new PointF(x + rw, y + h);
                    p[8] = new PointF(x + hw - dx, y + hh + dy);
                    p[9] = new PointF(x, y + 3f*h / 4);
                    p[10] = new PointF(x, y + rh);
                    p[11] = new PointF(x + hw - dx, y + hh - dy);

                    break;
                case ShapeType.Cross4:
                case ShapeType.Cross5:
                    // A grid of sevenths. For w = 70 the sx values are 10, 20, 30, 40, 50 and 60.
                    // Both variants end each arm with a bar three sevenths long and one seventh
                    // thick against the box edge.
                    float sx1 = w / 7;
                    float sx2 = 2f * w / 7;
                    float sx3 = 3f * w / 7;
                    float sx4 = 4f * w / 7;
                    float sx5 = 5f * w / 7;
                    float sx6 = 6f * w / 7;
                    float sy1 = h / 7;
                    float sy2 = 2f * h / 7;
                    float sy3 = 3f * h / 7;
                    float sy4 = 4f * h / 7;
                    float sy5 = 5f * h / 7;
                    float sy6 = 6f * h / 7;
                    // Cross4 has a centre block three sevenths square (sx2..sx5, sy2..sy5), joined
                    // to each end bar by a stem one seventh wide and one seventh long, giving 36
                    // points.
                    if(type == ShapeType.Cross4) {
                        p = new PointF[36];
                        p[0] = new PointF(x + sx2, y);
                        p[1] = new PointF(x + sx5, y);
                        p[2] = new PointF(x + sx5, y + sy1);
                        p[3] = new PointF(x + sx4, y + sy1);
                        p[4] = new PointF(x + sx4, y + sy2);
                        p[5] = new PointF(x + sx5, y + sy2);
                        p[6] = new PointF(x + sx5, y + sy3);
                        p[7] = new PointF(x + sx6, y + sy3);
                        p[8] = new PointF(x + sx6, y + sy2);
                        p[9] = new PointF(x + w, y + sy2);
                        p[10] = new PointF(x + w, y + sy5);
                        p[11] = new PointF(x + sx6, y + sy5);
                        p[12] = new PointF(x + sx6, y + sy4);
                        p[13] = new PointF(x + sx5, y + sy4);
                        p[14] = new PointF(x + sx5, y + sy5);
                        p[15] = new PointF(x + sx4, y + sy5);
                        p[16] = new PointF(x + sx4, y + sy6);
                        p[17] = new PointF(x + sx5, y + sy6);
                        p[18] = new PointF(x + sx5, y + h);
                        p[19] = new PointF(x + sx2, y + h);
                        p[20] = new PointF(x + sx2, y + sy6);
                        p[21] = new PointF(x + sx3, y + sy6);
                        p[22] = new PointF(x + sx3, y + sy5);
                        p[23] = new PointF(x + sx2, y + sy5);
                        p[24] = new PointF(x + sx2, y + sy4);
                        p[25] = new PointF(x + sx1, y + sy4);
                        p[26] = new PointF(x + sx1, y + sy5);
                        p[27] = new PointF(x, y + sy5);
                        p[28] = new PointF(x, y + sy2);
                        p[29] = new PointF(x + sx1, y + sy2);
                        p[30] = new PointF(x + sx1, y + sy3);
                        p[31] = new PointF(x + sx2, y + sy3);
                        p[32] = new PointF(x + sx2, y + sy2);
                        p[33] = new PointF(x + sx3, y + sy2);
                        p[34] = new PointF(x + sx3, y + sy1);
                        p[35] = new PointF(x + sx2, y + sy1);
                    }
                    else {
                        // Cross5 is a thin plus: its stems are one seventh wide and meet in a
                        // one-seventh centre square (sx3..sx4, sy3..sy4), and they end in the same
                        // bars as Cross4. It has 28 points because the centre block's corners are
                        // gone.
                        p = new PointF[28];

                        p[0] = new PointF(x + sx2, y);
                        p[1] = new PointF(x + sx5, y);
                        p[2] = new PointF(x + sx5, y + sy1);
                        p[3] = new PointF(x + sx4, y + sy1);
                        p[4] = new PointF(x + sx4, y + sy3);
                        p[5] = new PointF(x + sx6, y + sy3);
                        p[6] = new PointF(x + sx6, y + sy2);
                        p[7] = new PointF(x + w, y + sy2);
                        p[8] = new PointF(x + w, y + sy5);
                        p[9] = new PointF(x + sx6, y + sy5);
                        p[10] = new PointF(x + sx6, y + sy4);
                        p[11] = new PointF(x + sx4, y + sy4);
                        p[12] = new PointF(x + sx4, y + sy6);
                        p[13] = new PointF(x + sx5, y + sy6);
                        p[14] = new PointF(x + sx5, y + h);
                        p[15] = new PointF(x + sx2, y + h);
                        p[16] = new PointF(x + sx2, y + sy6);
                        p[17] = new PointF(x + sx3, y + sy6);
                        p[18] = new PointF(x + sx3, y + sy4);
                        p[19] = new PointF(x + sx1, y + sy4);
                        p[20] = new PointF(x + sx1, y + sy5);
                        p[21] = new PointF(x, y + sy5);
                        p[22] = new PointF(x, y + sy2);
                        p[23] = new PointF(x + sx1, y + sy2);
                        p[24] = new PointF(x + sx1, y + sy3);
                        p[25] = new PointF(x + sx3, y + sy3);
                        p[26] = new PointF(x + sx3, y + sy1);
                        p[27] = new PointF(x + sx2, y + sy1);
                    }
                    break;
                case ShapeType.Cross6:
                    // Consecutive points jump across the box (top edge to left edge, left to
                    // bottom, bottom to right), so the outline crosses itself.
                    p = new PointF[8];

                    p[0] = new PointF(x + rw, y);
                    p[1] = new PointF(x + hw2, y);
                    p[2] = new PointF(x, y + hh2);
                    p[3] = new PointF(x, y + rh);
                    p[4] = new PointF(x + hw2, y + h);
                    p[5] = new PointF(x + rw, y + h);
                    p[6] = new PointF(x + w, y + rh);
                    p[7] = new PointF(x + w, y + hh2);

                    break;
                case ShapeType.Cross7:
                    // p[2] is the box centre and is repeated at 5, 8 and 11. The outline is four
                    // triangles (centre, edge midpoint, corner) fanned round the centre like a
                    // pinwheel. PointF is a struct, so each repeat is its own copy and is rotated
                    // independently.
                    p = new PointF[12];

                    p[0] = new PointF(x + hw, y);
                    p[1] = new PointF(x + w, y);
                    p[2] = new PointF(x + hw, y + hh);
                    p[3] = new PointF(x + w, y + hh);
                    p[4] = new PointF(x + w, y + h);
                    p[5] = p[2];
                    p[6] = new PointF(x + hw, y + h);
                    p[7] = new PointF(x, y + h);
                    p[8] = p[2];
                    p[9] = new PointF(x, y + hh);
                    p[10] = new PointF(x, y);
                    p[11] = p[2];

                    break;
                case ShapeType.Cross8:
                    // Like Cross7 but with quadrilateral blades. The centre p[3] is repeated at 7,
                    // 11 and 15, and each blade runs from an edge midpoint along the edge for a
                    // quarter of the box and then a quarter inward.
                    p = new PointF[16];

                    p[0] = new PointF(x + hw, y);
                    p[1] = new PointF(x + hw2, y);
                    p[2] = new PointF(x + hw2, y + rh);
                    p[3] = new PointF(x + hw, y + hh);
                    p[4] = new PointF(x + w, y + hh);
                    p[5] = new PointF(x + w, y + 3f * h / 4);
                    p[6] = new PointF(x + hw2, y + 3f * h / 4);
                    p[7] = p[3];
                    p[8] = new PointF(x + hw, y + h);
                    p[9] = new PointF(x + rw, y + h);
                    p[10] = new PointF(x + rw, y + 3f * h / 4);
                    p[11] = p[3];
                    p[12] = new PointF(x, y + hh);
                    p[13] = new PointF(x, y + rh);
                    p[14] = new PointF(x + rw, y + rh);
                    p[15] = p[3];

                    break;
                // A flat base across the full bottom edge, sides up to a third of the height, and
                // three peaks: the middle one at h/8 and the valleys between at half height.
                case ShapeType.Crown1:
                    p = new PointF[7];

                    p[0] = new PointF(x, y + h);
                    p[1] = new PointF(x, y + qh);
                    p[2] = new PointF(x + rw, y + hh);
                    p[3] = new PointF(x + hw, y + h / 8);
                    p[4] = new PointF(x + hw2, y + hh);
                    p[5] = new PointF(x + w, y + qh);
                    p[6] = new PointF(x + w, y + h);

                    break;
                // Crown1 with the base narrowed to run from a quarter to three quarters of the
                // width, so the sides slope inward toward the bottom.
                case ShapeType.Crown2:
                    p = new PointF[7];

                    p[0] = new PointF(x + w / 4, y + h);
                    p[1] = new PointF(x, y + qh);
                    p[2] = new PointF(x + rw, y + hh);
                    p[3] = new PointF(x + hw, y + h / 8);
                    p[4] = new PointF(x + hw2, y + hh);
                    p[5] = new PointF(x + w, y + qh);
                    p[6] = new PointF(x + w - w / 4, y + h);

                    break;
                case ShapeType.Dart:
                    // Here dy holds an eighth of the width and is used only as a horizontal inset.
                    // The back corners sit at w/8, the tip at w - w/8, and the notch point at w/8
                    // + w/4 on the centre line.
                    dy = w / 8;
                    p = new PointF[4];

                    p[0] = new PointF(x + dy, y);
                    p[1] = new PointF(x + w - dy, y + hh);
                    p[2] = new PointF(x + dy, y + h);
                    p[3] = new PointF(x + dy + rw, y + hh);

                    break;
                case ShapeType.Ellipse:
                    // 360 points, one per degree, since theta = nπ/180. Each point is centre +
                    // (half-width·cos θ, half-height·sin θ). With y growing downward, n = 90 gives
                    // the bottom midpoint (x + dx, y + h). This case is exempt from the curve
                    // inset above.
                    i = 180;
                    p = new PointF[2 * i];
                    dx = w / 2;
                    dy = h / 2;
                    for(n = 0; n < 2 * i; n++) {
                        theta = (float)(n * Math.PI / i);
                        p[n] = new PointF(x + dx + dx * (float)Math.Cos(theta),
                        y + dy + dy * (float)Math.Sin(theta));
                    }
                    break;
                case ShapeType.Hexagon:
                    // dx = w / (2·cos 30°) = w/√3. hw2 is reused as the inset of the top and
                    // bottom edges from each side, so it no longer holds three quarters of the
                    // width. For w = 100: dx ≈ 57.74 and hw2 ≈ 21.13, so the top edge runs from
                    // about 21.13 to 78.87. The side vertices sit at half height whatever the
                    // box's aspect ratio.
                    dx = (float)(w / (2*Math.Cos(Math.PI/6)));
                    hw2 = (w - dx) / 2;
                    p = new PointF[6];
                    p[0] = new PointF(x + hw2, y);
                    p[1] = new PointF(x + w - hw2, y);
                    p[2] = new PointF(x + w, y + hh);
                    p[3] = new PointF(x + w - hw2, y + h);
                    p[4] = new PointF(x + hw2, y + h);
                    p[5] = new PointF(x, y + hh);
                    break;
                case ShapeType.Kite:
                    // The widest point is at a quarter of the height, with the long point at the
                    // bottom midpoint.
                    p = new PointF[4];

                    p[0] = new PointF(x + hw, y + 0);
                    p[1] = new PointF(x + w, y + rh);
                    p[2] = new PointF(x + hw, y + h);
                    p[3] = new PointF(x + 0, y + rh);
                    break;
                // The four corners, clockwise from top-left. Lasso and Text share this plain
                // rectangle.
                case ShapeType.Rectangle:
                case ShapeType.Lasso:
                case ShapeType.Text:
                    p = new PointF[4];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + w, y);
                    p[2] = new PointF(x + w, y + h);
                    p[3] = new PointF(x, y + h);

                    break;
                case ShapeType.Lightning:
                    // A zigzag bolt on fixed fractions: the top edge runs from 2/5 to 8/10 of the
                    // width, the kinks sit at 2/5 and 1/2 of the height, and the tip is at (w/5,
                    // h).
                    p = new PointF[7];

                    p[0] = new PointF(x + (2f*w / 5), y);
                    p[1] = new PointF(x + (8f*w / 10), y);
                    p[2] = new PointF(x + hw, y + (2f*h / 5));
                    p[3] = new PointF(x + (7f*w / 10), y + (2f*h / 5));
                    p[4] = new PointF(x + (w / 5), y + h);
                    p[5] = new PointF(x + (2f*w / 5), y + hh);
                    p[6] = new PointF(x + (w / 5), y + hh);

                    break;
                case ShapeType.Rhombus:
                    // The four edge midpoints, starting at the left.
                    p = new PointF[4];

                    p[0] = new PointF(x, y + hh);
                    p[1] = new PointF(x + hw, y);
                    p[2] = new PointF(x + w, y + hh);
                    p[3] = new PointF(x + hw, y + h);

                    break;
                case ShapeType.Pentagon:
                    // dx and dy are the circumradius of a regular pentagon whose width fits the
                    // box, R = w / (2·cos 18°). The side vertices sit R·sin 18° above that centre
                    // level and the lower vertices R·sin 36° either side of the middle. For a 100
                    // by 100 box: R ≈ 52.57, side vertices at y ≈ 36.32, lower vertices at x ≈
                    // 19.10 and 80.90. The lower edge is placed on the box's bottom edge.
                    dx = (float)(w / (2*Math.Cos(Math.PI/10)));
                    dy = (float)(h / (2*Math.Cos(Math.PI/10)));
                    dx2 = (float)(dx * Math.Sin(2*Math.PI/10));
                    dy2 = (float)(dy * Math.Sin(Math.PI/10));
                    p = new PointF[5];
                    p[0] = new PointF(x + hw, y);
                    p[1] = new PointF(x + w, y + dy - dy2);
                    p[2] = new PointF(x + hw + dx2, y + h);
                    p[3] = new PointF(x + hw - dx2, y + h);
                    p[4] = new PointF(x, y + dy - dy2);
                    break;
                case ShapeType.Octagon:
                    // dx = (w - w/(1 + √2)) / 2, the cut taken from each corner. For a 100 by 100
                    // box dx ≈ 29.29, so the top edge is 41.42 long and each diagonal is 29.29·√2
                    // ≈ 41.42: all eight edges are equal when the box is square.
                    dx = (float)((w - w/(1+Math.Sqrt(2))) / 2);
                    dy = (float)((h - h/(1+Math.Sqrt(2))) / 2);
                    p = new PointF[8];

                    p[0] = new PointF(x + dx, y + 0);
                    p[1] = new PointF(x + w - dx, y + 0);
                    p[2] = new PointF(x + w, y + dy);
                    p[3] = new PointF(x + w, y + h - dy);
                    p[4] = new PointF(x + w - dx, y + h);
                    p[5] = new PointF(x + dx, y + h);
                    p[6] = new PointF(x + 0, y + h - dy);
                    p[7] = new PointF(x + 0, y + dy);

                    break;
                case ShapeType.RightTriangleBottom:
                    // The right angle is at the bottom-left corner, and the hypotenuse runs from
                    // top-left to bottom-right.
                    p = new PointF[3];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + w, y + h);
                    p[2] = new PointF(x, y + h);

                    break;
                case ShapeType.RightTriangleLeft:
                    // The right angle is at the top-left corner.
                    p = new PointF[3];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + w, y);
                    p[2] = new PointF(x, y + h);

                    break;
                case ShapeType.RightTriangleRight:
                    // The right angle is at the bottom-right corner.
                    p = new PointF[3];

                    p[0] = new PointF(x + w, y);
                    p[1] = new PointF(x + w, y + h);
                    p[2] = new PointF(x, y + h);

                    break;
                case ShapeType.RightTriangleTop:
                    // The right angle is at the top-right corner.
                    p = new PointF[3];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + w, y);
                    p[2] = new PointF(x + w, y + h);

                    break;
                case ShapeType.RoundedRectangle1:
                case ShapeType.RoundedRectangle2:
                case ShapeType.RoundedRectangle3:
                    // The corner radius is a third, quarter or fifth of the shorter side for
                    // RoundedRectangle1, 2 and 3.
                    float dim = Math.Min(w, h);
                    int cswitch;
                    switch(type) {
                        case ShapeType.RoundedRectangle1:
                            cswitch = 3;
                            break;
                        case ShapeType.RoundedRectangle2:
                            cswitch = 4;
                            break;
                        default:
                            cswitch = 5;
                            break;
                    }
                    r = dim / cswitch;
                    a1x = x + r;
                    a2x = x + w - r;
                    a3x = x + w;
                    a1y = y + r;
                    a2y = y + h - r;
                    a3y = y + h;
                    // n is the number of steps per corner arc, about 1.5 times the radius in box
                    // units. For a 100 by 100 RoundedRectangle1: r ≈ 33.33 and n = 50.
                    n = (int)(3 * r / 2);

                    int arcn = 9 + 4 * n;
                    // 4n + 8 points: two per straight side plus n per corner. The 100 by 100
                    // example gives 208. If r is below 2/3, n is 0: the array holds just the 8
                    // side points, and the arc loops never run, so the division by 2n is never
                    // used.
                    p = new PointF[arcn - 1];

                    // The layout runs clockwise: top side at 0 and 1, top-right arc, right side at
                    // n+2 and n+3, bottom-right arc, bottom side at 2n+4 and 2n+5, bottom-left
                    // arc, left side at 3n+6 and 3n+7, then the top-left arc up to index 4n+7.
                    p[0] = new PointF(a1x, y);
                    p[1] = new PointF(a2x, y);

                    // Step angle π/(2n), so k = n reaches π/2. Each arc's last point therefore
                    // lands on the next side's first point, giving one repeated vertex per corner.
                    double ang1r = Math.PI / (2 * n);
                    int k = 0;
                    // Top-right corner, turning from straight up (sin 0, -cos 0) to straight right
                    // about the centre (a2x, a1y).
                    for(k = 1; k <= n; k++) {
                        p[1 + k] = new PointF(a2x + r * (float)Math.Sin(k * ang1r), a1y - r * (float)Math.Cos(k * ang1r));
                    }
                    p[n + 2] = new PointF(a3x, a1y);
                    p[n + 3] = new PointF(a3x, a2y);
                    // Bottom-right corner, from pointing right to pointing down about (a2x, a2y).
                    for(k = 1; k <= n; k++) {
                        p[n + 3 + k] = new PointF(a2x + r * (float)Math.Cos(k * ang1r), a2y + r * (float)Math.Sin(k * ang1r));
                    }

                    p[n + n + 4] = new PointF(a2x, a3y);
                    p[n + n + 5] = new PointF(a1x, a3y);
                    // Bottom-left corner, from pointing down to pointing left about (a1x, a2y).
                    for(k = 1; k <= n; k++) {
                        p[n + n + 5 + k] = new PointF(a1x - r * (float)Math.Sin(k * ang1r), a2y + r * (float)Math.Cos(k * ang1r));
                    }
                    p[n + n + n + 6] = new PointF(x, a2y);
                    p[n + n + n + 7] = new PointF(x, a1y);
                    // Top-left corner, from pointing left to pointing up about (a1x, a1y). Its
                    // last point, at k = n, equals p[0].
                    for(k = 1; k <= n; k++) {
                        p[n + n + n + 7 + k] = new PointF(a1x - r * (float)Math.Cos(k * ang1r), a1y - r * (float)Math.Sin(k * ang1r));
                    }

                    break;
                case ShapeType.SandGlass:
                    // The corners go in Z order (top-left, top-right, bottom-left, bottom-right).
                    // The two slanted edges cross at the centre, giving two triangles that meet
                    // tip to tip.
                    p = new PointF[4];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + w, y);
                    p[2] = new PointF(x, y + h);
                    p[3] = new PointF(x + w, y + h);

                    break;
                case ShapeType.Spiral1:
                    // Fifths of the box. For a 100 by 100 box the path starts inside at (40, 40),
                    // runs out and all the way round the border, then winds back in to (40, 60).
                    // This leaves a band about one fifth thick along the spiral.
                    dx = w / 5;
                    dx1 = 2f * w / 5;
                    dx3 = 4f * w / 5;
                    dy = h / 5;
                    dy1 = 2f * h / 5;
                    dy2 = 3f * h / 5;
                    float dy3 = 4f * h / 5;

                    p = new PointF[12];

                    p[0] = new PointF(x + dx1, y + dy1);
                    p[1] = new PointF(x + w, y + dy1);
                    p[2] = new PointF(x + w, y + h);
                    p[3] = new PointF(x, y + h);
                    p[4] = new PointF(x, y);
                    p[5] = new PointF(x + w, y);
                    p[6] = new PointF(x + w, y + dy);
                    p[7] = new PointF(x + dx, y + dy);
                    p[8] = new PointF(x + dx, y + dy3);
                    p[9] = new PointF(x + dx3, y + dy3);
                    p[10] = new PointF(x + dx3, y + dy2);
                    p[11] = new PointF(x + dx1, y + dy2);
                    break;
                case ShapeType.Spiral2:
                    // The same winding on sevenths, with one more turn: 16 points starting at
                    // (2/7, 2/7) and ending at (2/7, 3/7).
                    dx = w / 7;
                    dx1 = 2f * w / 7;
                    dx3 = 4f * w / 7;
                    float dx4 = 5f * w / 7;
                    float dx5 = 6f * w / 7;
                    dy = h / 7;
                    dy1 = 2f * h / 7;
                    dy2 = 3f * h / 7;
                    dy3 = 4f * h / 7;
                    float dy4 = 5f * h / 7;
                    float dy5 = 6f * h / 7;

                    p = new PointF[16];

                    p[0] = new PointF(x+dx1, y+dy1);
                    p[1] = new PointF(x+dx4, y+dy1);
                    p[2] = new PointF(x+dx4, y+dy4);
                    p[3] = new PointF(x+0, y+dy4);
                    p[4] = new PointF(x+0, y+0);
                    p[5] = new PointF(x+w, y+0);
                    p[6] = new PointF(x+w, y+h);
                    p[7] = new PointF(x+0, y+h);
                    p[8] = new PointF(x+0, y+dy5);
                    p[9] = new PointF(x+dx5, y+dy5);
                    p[10] = new PointF(x+dx5, y+dy);
                    p[11] = new PointF(x+dx, y+dy);
                    p[12] = new PointF(x+dx, y+dy3);
                    p[13] = new PointF(x+dx3, y+dy3);
                    p[14] = new PointF(x+dx3, y+dy2);
                    p[15] = new PointF(x+dx1, y+dy2);
                    break;
                case ShapeType.Spiral3:
                    // Ninths and 20 points. dx5 and dy5 were declared in the Spiral2 section and
                    // are reassigned here to 7/9. The path starts at (4/9, 4/9) and ends at (4/9,
                    // 5/9).
                    float dx6 = w / 9;
                    float dx7 = 2f * w / 9;
                    float dx8 = 3f * w / 9;
                    float dx9 = 4f * w / 9;
                    float dx11 = 6f * w / 9;
                    dx5 = 7f * w / 9;
                    float dx12 = 8f * w / 9;
                    float dy6 = h / 9;
                    float dy7 = 2f * h / 9;
                    float dy8 = 3f * h / 9;
                    float dy9 = 4f * h / 9;
                    float dy10 = 5f * h / 9;
                    float dy11 = 6f * h / 9;
                    dy5 = 7f * h / 9;
                    float dy12 = 8f * h / 9;

                    p = new PointF[20];

                    p[0] = new PointF(x + dx9, y + dy9);
                    p[1] = new PointF(x + dx5, y + dy9);
                    p[2] = new PointF(x + dx5, y + dy5);
                    p[3] = new PointF(x + dx7, y + dy5);
                    p[4] = new PointF(x + dx7, y + dy7);
                    p[5] = new PointF(x + w, y + dy7);
                    p[6] = new PointF(x + w, y + h);
                    p[7] = new PointF(x, y + h);
                    p[8] = new PointF(x, y + 0);
                    p[9] = new PointF(x + w, y + 0);
                    p[10] = new PointF(x + w, y + dy6);
                    p[11] = new PointF(x + dx6, y + dy6);
                    p[12] = new PointF(x + dx6, y + dy12);
                    p[13] = new PointF(x + dx12, y + dy12);
                    p[14] = new PointF(x + dx12, y + dy8);
                    p[15] = new PointF(x + dx8, y + dy8);
                    p[16] = new PointF(x + dx8, y + dy11);
                    p[17] = new PointF(x + dx11, y + dy11);
                    p[18] = new PointF(x + dx11, y + dy10);
                    p[19] = new PointF(x + dx9, y + dy10);
                    break;
                case ShapeType.Spiral4:
                    // Elevenths and 24 points. Locals declared in the Spiral3 and Spiral2 sections
                    // are reused with new fractions; for example dx5 now holds 7w/11 and dx11
                    // holds 6w/11. The path starts at (4/11, 4/11) and ends at (4/11, 5/11).
                    dx6 = w / 11;
                    dx7 = 2f * w / 11;
                    dx8 = 3f * w / 11;
                    float dx13 = 4f * w / 11;
                    dx11 = 6f * w / 11;
                    dx5 = 7f * w / 11;
                    dx12 = 8f * w / 11;
                    float dx14 = 9f * w / 11;
                    float dx15 = 10f * w / 11;
                    dy6 = h / 11;
                    dy7 = 2f * h / 11;
                    dy8 = 3f * h / 11;
                    float dy13 = 4f * h / 11;
                    dy10 = 5f * h / 11;
                    dy11 = 6f * h / 11;
                    dy5 = 7f * h / 11;
                    dy12 = 8f * h / 11;
                    float dy14 = 9f * h / 11;
                    float dy15 = 10f * h / 11;

                    p = new PointF[24];

                    p[0] = new PointF(x + dx13, y + dy13);
                    p[1] = new PointF(x + dx5, y + dy13);
                    p[2] = new PointF(x + dx5, y + dy5);
                    p[3] = new PointF(x + dx7, y + dy5);
                    p[4] = new PointF(x + dx7, y + dy7);
                    p[5] = new PointF(x + dx14, y + dy7);
                    p[6] = new PointF(x + dx14, y + dy14);
                    p[7] = new PointF(x + 0, y + dy14);
                    p[8] = new PointF(x + 0, y);
                    p[9] = new PointF(x + w, y);
                    p[10] = new PointF(x + w, y + h);
                    p[11] = new PointF(x + 0, y + h);
                    p[12] = new PointF(x + 0, y + dy15);
                    p[13] = new PointF(x + dx15, y + dy15);
                    p[14] = new PointF(x + dx15, y + dy6);
                    p[15] = new PointF(x + dx6, y + dy6);
                    p[16] = new PointF(x + dx6, y + dy12);
                    p[17] = new PointF(x + dx12, y + dy12);
                    p[18] = new PointF(x + dx12, y + dy8);
                    p[19] = new PointF(x + dx8, y + dy8);
                    p[20] = new PointF(x + dx8, y + dy11);
                    p[21] = new PointF(x + dx11, y + dy11);
                    p[22] = new PointF(x + dx11, y + dy10);
                    p[23] = new PointF(x + dx13, y + dy10);
                    break;
                case ShapeType.Star6_Alternating:
                case ShapeType.Star8_Alternating:
                case ShapeType.Star16_Alternating:
                case ShapeType.Star24_Alternating:
                case ShapeType.Star32_Alternating:
                    // cc1 and cc2 are the locals declared in the BlockCross section. Each type
                    // below sets its own count and inner radii, so these first values are always
                    // replaced.
                    cc1 = 5f*w / 12;
                    cc2 = 5f*h / 12;
                    if(type == ShapeType.Star6_Alternating) {
                        count = 6;
                        cc1 = w/6;
                        cc2 = h/6;
                    }
                    else if(type == ShapeType.Star8_Alternating) {
                        count = 8;
                        cc1 = w/4;
                        cc2 = h/4;
                    }
                    else if(type == ShapeType.Star16_Alternating) {
                        count = 16;
                        cc1 = w/8;
                        cc2 = h/8;
                    }
                    else if(type == ShapeType.Star24_Alternating) {
                        count = 24;
                        cc1 = w/8;
                        cc2 = h/8;
                    }
                    else if(type == ShapeType.Star32_Alternating) {
                        count = 32;
                        cc1 = w/8;
                        cc2 = h/8;
                    }
                    else {
                        count = 4;
                        cc1 = w/6;
                        cc2 = h/6;
                    }
                    // Two points per tip: an inner vertex on an ellipse with radii cc1 and cc2,
                    // then an outer vertex half a step further round.
                    p = new PointF[count*2];
                    dx = w / 2;
                    dy = h / 2;
                    for(n1 = 0; n1 < count; n1++) {
                        theta = n1 * 2 * (float)Math.PI / count;
                        p[2*n1] = new PointF(x + dx + cc1 * (float)Math.Cos(theta),
                            y + dy + cc2 * (float)Math.Sin(theta));
                        theta += (float)Math.PI/count;
                        // Outer vertices alternate in length. Even-numbered tips reach the box's
                        // half-size; odd ones stop halfway between the inner radius and the
                        // half-size. For Star8_Alternating in a 100 by 100 box: inner radius 25,
                        // long tips 50, short tips 37.5. Because x and y radii are kept apart, a
                        // non-square box gives an elliptical star.
                        p[2*n1+1] = new PointF(x + dx + (n1%2==0?dx:cc1+(dx-cc1)/2) * (float)Math.Cos(theta),
                            y + dy + (n1%2==0?dy:cc2+(dy-cc2)/2) * (float)Math.Sin(theta));
                    }

                    break;

                case ShapeType.Star3_1:
                case ShapeType.Star3_2:
                case ShapeType.Star4_1:
                case ShapeType.Star4_2:
                case ShapeType.Star8:
                case ShapeType.Star16_1:
                case ShapeType.Star16_2:
                case ShapeType.Star24_1:
                case ShapeType.Star24_2:
                case ShapeType.Star32_1:
                case ShapeType.Star32_2:
                case ShapeType.Star7_1:
                case ShapeType.Star7_2:
                case ShapeType.Star5_2:
                    // Each type below sets the number of tips and the inner radius as a fraction
                    // of the box. Star5_1 is not in this group; it has its own case further down.
                    cc1 = 5f*w / 12;
                    cc2 = 5f*h / 12;
                    if(type == ShapeType.Star3_1) {
                        count = 3;
                        cc1 = w/6;
                        cc2 = h/6;
                    }
                    else if(type == ShapeType.Star3_2) {
                        count = 3;
                        cc1 = w/8;
                        cc2 = h/8;
                    }
                    else if(type == ShapeType.Star4_1) {
                        count = 4;
                        cc1 = w/4;
                        cc2 = h/4;
                    }
                    else if(type == ShapeType.Star4_2) {
                        count = 4;
                        cc1 = w/6;
                        cc2 = h/6;
                    }
                    else if(type == ShapeType.Star5_2) {
                        count = 5;
                        cc1 = w/4;
                        cc2 = h/4;
                    }
                    
                    else if(type == ShapeType.Star7_1) {
                        count = 7;
                        cc1 = w/4;
                        cc2 = h/4;
                    }
                    else if(type == ShapeType.Star7_2) {
                        count = 7;
                        cc1 = w/5;
                        cc2 = h/5;
                    }
                    else if(type == ShapeType.Star8) {
                        count = 8;
                        cc1 = w/4;
                        cc2 = h/4;
                    }
                    else if(type == ShapeType.Star16_1) {
                        count = 16;
                        cc1 = w/3;
                        cc2 = h/3;
                    }
                    else if(type == ShapeType.Star16_2) {
                        count = 16;
                        cc1 = w/8;
                        cc2 = h/8;
                    }
                    else if(type == ShapeType.Star24_1) {
                        count = 24;
                        cc1 = 3f*w/8;
                        cc2 = 3f*h/8;
                    }
                    else if(type == ShapeType.Star24_2) {
                        count = 24;
                        cc1 = w/8;
                        cc2 = h/8;
                    }
                    else if(type == ShapeType.Star32_1) {
                        count = 32;
                        cc1 = 2f*w/5;
                        cc2 = 2f*h/5;
                    }
                    else if(type == ShapeType.Star32_2) {
                        count = 32;
                        cc1 = w/8;
                        cc2 = h/8;
                    }
                    else {
                        count = 3;
                        cc1 = w/6;
                        cc2 = h/6;
                    }
                    // Two points per tip: inner vertices on an ellipse with radii cc1 and cc2,
                    // outer vertices on the ellipse that touches the box edges.
                    p = new PointF[count*2];
                    dx = w / 2;
                    dy = h / 2;
                    // The first inner vertex points right (angle 0), and the first outer vertex is
                    // π/count further on. With y growing downward, increasing angles move
                    // clockwise on screen. For Star5_2 in a 100 by 100 box: inner vertex (75, 50),
                    // then outer vertex at 36° and radius 50.
                    for(j = 0; j < count; j++) {
                        theta = j * 2 * (float)Math.PI / count;
                        p[2*j] = new PointF(x + dx + cc1 * (float)Math.Cos(theta),
                            y + dy + cc2 * (float)Math.Sin(theta));
                        theta += (float)Math.PI/count;
                        p[2*j+1] = new PointF(x + dx + dx * (float)Math.Cos(theta),
                            y + dy + dy * (float)Math.Sin(theta));
                    }

                    break;
                case ShapeType.Star5_1:
                    // The outer vertices are the Pentagon case's five points. The inner ones are
                    // pulled toward the middle by r = φ + 1 ≈ 2.618, with φ = (1 + √5)/2. For a
                    // 100 by 100 box: p[1] ≈ (61.80, 36.32), p[3] ≈ (69.10, 58.78) and p[5] ≈ (50,
                    // 72.65).
                    dx = (float)(w / (2*Math.Cos(Math.PI/10)));
                    dy = (float)(h / (2*Math.Cos(Math.PI/10)));
                    dy2 = dy*(float)(Math.Sin(Math.PI/10));
                    dx2 = dx*(float)(Math.Sin(2*Math.PI/10));
                    r = (1+(float)Math.Sqrt(5))/2+1f;
                    p = new PointF[10];
                    p[0] = new PointF(x + hw, y);
                    p[1] = new PointF(x + hw + dx2/r, y + dy - dy2);
                    p[2] = new PointF(x + w, y + dy - dy2);
                    p[3] = new PointF(x + hw + hw/r, y + dy + dy2/r);
                    p[4] = new PointF(x + hw + dx2, y + h);
                    p[5] = new PointF(x + hw, y + dy + dy/r);
                    p[6] = new PointF(x + hw - dx2, y + h);
                    p[7] = new PointF(x + hw - hw/r, y + dy + dy2/r);
                    p[8] = new PointF(x, y + dy - dy2);
                    p[9] = new PointF(x + hw - dx2/r, y + dy - dy2);
                    break;
                case ShapeType.Star6:
                    // Twelve points in the shape of two overlaid triangles: tips at the top and
                    // bottom midpoints and at the four points on the side edges at a quarter and
                    // three quarters of the height; the inner corners sit at thirds of the width
                    // and at w/6 and 5w/6 on the centre line.
                    p = new PointF[12];

                    p[0] = new PointF(x + hw, y);
                    p[1] = new PointF(x + (2f * qw), y + rh);
                    p[2] = new PointF(x + w, y + rh);
                    p[3] = new PointF(x + (5f * w / 6), y + hh);
                    p[4] = new PointF(x + w, y + hh2);
                    p[5] = new PointF(x + (2f * qw), y + hh2);
                    p[6] = new PointF(x + hw, y + h);
                    p[7] = new PointF(x + qw, y + hh2);
                    p[8] = new PointF(x, y + hh2);
                    p[9] = new PointF(x + (w / 6), y + hh);
                    p[10] = new PointF(x, y + rh);
                    p[11] = new PointF(x + qw, y + rh);

                    break;
                case ShapeType.Squares3:
                    // The path runs down a left bar a quarter wide, across a bottom bar, up a
                    // right bar and across a top bar, each a quarter thick. The bars overlap at
                    // the corners, so the outline crosses itself there.
                    p = new PointF[12];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + rw, y);
                    p[2] = new PointF(x + rw, y + h);
                    p[3] = new PointF(x, y + h);
                    p[4] = new PointF(x, y + hh2);
                    p[5] = new PointF(x + w, y + hh2);
                    p[6] = new PointF(x + w, y + h);
                    p[7] = new PointF(x + hw2, y + h);
                    p[8] = new PointF(x + hw2, y);
                    p[9] = new PointF(x + w, y);
                    p[10] = new PointF(x + w, y + rh);
                    p[11] = new PointF(x, y + rh);

                    break;
                case ShapeType.TriangleBottom:
                    // The apex is at the top midpoint and the base lies along the bottom edge.
                    p = new PointF[3];

                    p[0] = new PointF(x, y + h);
                    p[1] = new PointF(x + hw, y);
                    p[2] = new PointF(x + w, y + h);

                    break;
                case ShapeType.TriangleLeft:
                    // The base is the left edge and the apex is at the right edge's midpoint.
                    p = new PointF[3];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + w, y + hh);
                    p[2] = new PointF(x, y + h);

                    break;
                case ShapeType.TriangleRight:
                    // The base is the right edge and the apex is at the left edge's midpoint.
                    p = new PointF[3];

                    p[0] = new PointF(x + w, y);
                    p[1] = new PointF(x + w, y + h);
                    p[2] = new PointF(x, y + hh);

                    break;
                case ShapeType.TriangleTop:
                    // The base is the top edge and the apex is at the bottom midpoint.
                    p = new PointF[3];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + w, y);
                    p[2] = new PointF(x + hw, y + h);

                    break;
                case ShapeType.Block1:
                    // The path passes through the centre twice, once going down and once going
                    // left, which leaves the top-left and bottom-right quarters of the box
                    // touching at the centre.
                    p = new PointF[6];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + hw, y);
                    p[2] = new PointF(x + hw, y + h);
                    p[3] = new PointF(x + w, y + h);
                    p[4] = new PointF(x + w, y + hh);
                    p[5] = new PointF(x, y + hh);

                    break;
                case ShapeType.Block2:
                    // An L: the full left half, on top of the full-width lower half.
                    p = new PointF[6];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + hw, y);
                    p[2] = new PointF(x + hw, y + hh);
                    p[3] = new PointF(x + w, y + hh);
                    p[4] = new PointF(x + w, y + h);
                    p[5] = new PointF(x, y + h);

                    break;
                case ShapeType.Block3:
                    // An L on thirds: the left third at full height plus the bottom third across
                    // the full width.
                    p = new PointF[6];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + qw, y);
                    p[2] = new PointF(x + qw, y + (2f * qh));
                    p[3] = new PointF(x + w, y + (2f * qh));
                    p[4] = new PointF(x + w, y + h);
                    p[5] = new PointF(x, y + h);

                    break;
                case ShapeType.Block4:
                    // An L on quarters: the left quarter plus the bottom quarter.
                    p = new PointF[6];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + rw, y);
                    p[2] = new PointF(x + rw, y + hh2);
                    p[3] = new PointF(x + w, y + hh2);
                    p[4] = new PointF(x + w, y + h);
                    p[5] = new PointF(x, y + h);

                    break;
                case ShapeType.Block5:
                    // A T: the top third across the full width plus the middle third cell below
                    // it.
                    p = new PointF[8];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + w, y);
                    p[2] = new PointF(x + w, y + qh);
                    p[3] = new PointF(x + (2f * qw), y + qh);
                    p[4] = new PointF(x + (2f * qw), y + (2f * qh));
                    p[5] = new PointF(x + qw, y + (2f * qh));
                    p[6] = new PointF(x + qw, y + qh);
                    p[7] = new PointF(x, y + qh);

                    break;
                case ShapeType.Block6:
                    // A T whose stem, the middle third column, runs down to the bottom edge.
                    p = new PointF[8];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + w, y);
                    p[2] = new PointF(x + w, y + qh);
                    p[3] = new PointF(x + (2f * qw), y + qh);
                    p[4] = new PointF(x + (2f * qw), y + h);
                    p[5] = new PointF(x + qw, y + h);
                    p[6] = new PointF(x + qw, y + qh);
                    p[7] = new PointF(x, y + qh);

                    break;
                case ShapeType.Block7:
                    // The left third at full height plus the bottom-middle cell of a three by
                    // three grid.
                    p = new PointF[6];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + qw, y);
                    p[2] = new PointF(x + qw, y + (2f * qh));
                    p[3] = new PointF(x + (2f * qw), y + (2f * qh));
                    p[4] = new PointF(x + (2f * qw), y + h);
                    p[5] = new PointF(x, y + h);

                    break;
                case ShapeType.Block8:
                    // A staircase on thirds: the left column covers the top two rows, the middle
                    // column the bottom two.
                    p = new PointF[8];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + qw, y);
                    p[2] = new PointF(x + qw, y + qh);
                    p[3] = new PointF(x + (2f * qw), y + qh);
                    p[4] = new PointF(x + (2f * qw), y + h);
                    p[5] = new PointF(x + qw, y + h);
                    p[6] = new PointF(x + qw, y + (2f * qh));
                    p[7] = new PointF(x, y + (2f * qh));

                    break;
                case ShapeType.Block9:
                    // The full box with the bottom-middle column cut away from a third of the
                    // height down, giving an arch.
                    p = new PointF[8];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + w, y);
                    p[2] = new PointF(x + w, y + h);
                    p[3] = new PointF(x + (2f * qw), y + h);
                    p[4] = new PointF(x + (2f * qw), y + qh);
                    p[5] = new PointF(x + qw, y + qh);
                    p[6] = new PointF(x + qw, y + h);
                    p[7] = new PointF(x, y + h);

                    break;
                case ShapeType.Block10:
                    // An H: both outer thirds at full height, joined by the middle cell only.
                    p = new PointF[12];

                    p[0] = new PointF(x, y);
                    p[1] = new PointF(x + qw, y);
                    p[2] = new PointF(x + qw, y + qh);
                    p[3] = new PointF(x + (2f * qw), y + qh);
                    p[4] = new PointF(x + (2f * qw), y);
                    p[5] = new PointF(x + w, y);
                    p[6] = new PointF(x + w, y + h);
                    p[7] = new PointF(x + (2f * qw), y + h);
                    p[8] = new PointF(x + (2f * qw), y + (2f * qh));
                    p[9] = new PointF(x + qw, y + (2f * qh));
                    p[10] = new PointF(x + qw, y + h);
                    p[11] = new PointF(x, y + h);

                    break;
                default:
                    break;
            }
            // Each point is turned into a radius and an angle about the (possibly inset) box
            // centre, ang is added, and the point is put back in place in the array. With y
            // growing downward, a positive angle turns clockwise on screen: at 90°, a point 50 to
            // the right of the centre moves to 50 below it.
            if(ShapeProvider.Rotate(type, angle)) {
                center = new PointF(x + hw, y + hh);
                for(i = 0; i < p.Length; i++) {
                    theta = (float)(ang + Math.Atan2(p[i].Y - center.Y, p[i].X - center.X));
                    radius = Math.Sqrt((p[i].X - center.X) * (p[i].X - center.X) + (p[i].Y - center.Y) * (p[i].Y - center.Y));
                    p[i].X = (float)(center.X + radius * Math.Cos(theta));
                    p[i].Y = (float)(center.Y + radius * Math.Sin(theta));
                }
            }
            return p;
        }

        /// <summary>
        /// Determines whether the ShapeType rotation is meaningful
        /// </summary>
        /// <param name="type">the ShapeType</param>
        /// <param name="angle">the rotation angle, not 0 or 360 degrees</param>
        /// <returns>False if the angle is 0 or 360 degrees, or if the shape type
        /// is a rectangle, cross 1, rhombus, octagon, star 4-1 or 4-2 and the
        /// angle is 180 degrees, otherwise True</returns>
        public static bool Rotate(ShapeType type, double angle) {
            // Exact comparison: only 0 and 360 skip rotation. Values such as 720 or -360 still
            // turn the points.
            if(angle == 0 || angle == 360)
                return false;
            // These six types have outlines that land on the same vertex positions after a half
            // turn, so 180 is skipped for them. The order of the array is not shifted.
            switch(type) {
                case ShapeType.Rectangle:
                case ShapeType.Cross1:
                case ShapeType.Rhombus:
                case ShapeType.Octagon:
                case ShapeType.Star4_1:
                case ShapeType.Star4_2:
                    if(angle == 180)
                        return false;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Gets the rectangle that minimially circumscribes the shape
        /// </summary>
        /// <param name="type">the shape type</param>
        /// <param name="angle">the rotation angle</param>
        /// <param name="p">the array of points that constitute the shape</param>
        /// <param name="rect">the rectangle that contains the shape</param>
        /// <returns>the circumscribing rectangle</returns>
        public static RectangleF GetRectangle(ShapeType type, float angle, PointF[] p, RectangleF rect) {
            // If rotation applied, the bounds are taken from the points, which must then contain
            // at least one point. If no rotation applies, the rectangle passed in is returned as
            // it came.
            if(ShapeProvider.Rotate(type, angle)) {
                float minx = p[0].X;
                float miny = p[0].Y;
                float maxx = p[0].X;
                float maxy = p[0].Y;
                for(int i = 1; i < p.Length; i++) {
                    if(p[i].X < minx) minx = p[i].X;
                    if(p[i].Y < miny) miny = p[i].Y;
                    if(p[i].X > maxx) maxx = p[i].X;
                    if(p[i].Y > maxy) maxy = p[i].Y;
                }
                // The rectangle is replaced only when the width or height differs exactly.
                // Otherwise the incoming rectangle, position included, comes back. RectangleF is a
                // struct, so these assignments change only the local copy.
                if(maxx - minx != rect.Width || maxy - miny != rect.Height) {
                    rect.X = minx;
                    rect.Y = miny;
                    rect.Width = maxx - minx;
                    rect.Height = maxy - miny;
                }
                return rect;
            }
            return rect;
        }

        /// <summary>
        /// Computes the rotation of the points of the shape
        /// </summary>
        /// <param name="rect">the circumscribing rectangle</param>
        /// <param name="p">the point array containing the shape</param>
        /// <param name="angle">the rotation angle</param>
        public static void RotatePoints(RectangleF rect, ref PointF[] p, double angle) {
            // The same polar rotation as the end of GetShape, but about this rectangle's centre
            // and with no Rotate check, so 0 and 360 are processed too. The array's elements are
            // changed in place.
            PointF center = new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            for(int j = 0; j < p.Length; j++) {
                double ang1 = angle * Math.PI / 180 + Math.Atan2(p[j].Y - center.Y, p[j].X - center.X);
                double r = Math.Sqrt((p[j].X - center.X) * (p[j].X - center.X) + (p[j].Y - center.Y) * (p[j].Y - center.Y));
                p[j].X = center.X + (float)(r * Math.Cos(ang1));
                p[j].Y = center.Y + (float)(r * Math.Sin(ang1));
            }
        }

        /// <summary>
        /// Gets the upper left hand corner of the shape, rotated
        /// </summary>
        /// <param name="rect">the bounding rectangle</param>
        /// <param name="angle">the angle by which the shape has been rotated</param>
        /// <returns>the upper left hand corner of the shape</returns>
        public static PointF GetUpperLeftCorner(RectangleF rect, double angle) {
            // Turns the rectangle's top-left corner about its centre. For (0, 0, 100, 50) at 90°:
            // the centre is (50, 25), the corner offset (-50, -25) becomes (25, -50), and the
            // result is (75, -25).
            PointF center = new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            double ang1 = angle * Math.PI / 180 + Math.Atan2(rect.Y - center.Y, rect.X - center.X);
            double r = Math.Sqrt((rect.X - center.X) * (rect.X - center.X) + (rect.Y - center.Y) * (rect.Y - center.Y));
            return new PointF(center.X + (float)(r * Math.Cos(ang1)), center.Y + (float)(r * Math.Sin(ang1)));
        }

        /// <summary>
        /// Gets the Graphics Path containing the shape
        /// </summary>
        /// <param name="type">the shape</param>
        /// <param name="rect">the rectangle that contains the shape</param>
        /// <param name="tension">the tension of curve</param>
        /// <param name="par1">the parameter associated with the specified shape type</param>
        /// <param name="angle">the angle by which the shape is rotated</param>
        /// <returns>the graphics path containing the shape</returns>
        public static GraphicsPath GetPath(ShapeType type, RectangleF rect, float tension, float par1, double angle) {
            // Unpacks the rectangle and forwards with its angle.
            return ShapeProvider.GetPath(type, rect.X, rect.Y, rect.Width, rect.Height, tension, par1, angle);
        }

        /// <summary>
        /// Gets the Graphics Path containing the shape
        /// </summary>
        /// <param name="type">the shape</param>
        /// <param name="p">the upper left hand corner of the shape</param>
        /// <param name="w">the width of the shape</param>
        /// <param name="h">the height of the shape</param>
        /// <param name="tension">the tension of curve</param>
        /// <param name="par1">the parameter associated with the specified shape type</param>
        /// <param name="angle">the angle by which the shape is rotated</param>
        /// <returns>the graphics path containing the shape</returns>
        public static GraphicsPath GetPath(ShapeType type, PointF p, float w, float h, float tension, float par1, double angle) {
            // Forwards the corner point's coordinates, the size and the angle.
            return ShapeProvider.GetPath(type, p.X, p.Y, w, h, tension, par1, angle);
        }

        /// <summary>
        /// Gets the Graphics Path containing the shape
        /// </summary>
        /// <param name="type">the shape</param>
        /// <param name="x">the x coordinate</param>
        /// <param name="y">the y coordinate</param>
        /// <param name="w">the width</param>
        /// <param name="h">the height</param>
        /// <param name="tension">the tension of curve</param>
        /// <param name="par1">the parameter associated with the specified shape type</param>
        /// <returns>the graphics path containing the shape</returns>
        public static GraphicsPath GetPath(ShapeType type, float x, float y, float w, float h, float tension, float par1) {
            // Passes angle 0, so the full overload skips its matrix transform.
            return ShapeProvider.GetPath(type, x, y, w, h, tension, par1, 0);
        }

        /// <summary>
        /// Gets the Graphics Path containing the shape
        /// </summary>
        /// <param name="type">the shape</param>
        /// <param name="x">the x coordinate</param>
        /// <param name="y">the y coordinate</param>
        /// <param name="angle">the rotation angle of the shape</param>
        /// <return>the array of points</returns>
        public static GraphicsPath GetPath(ShapeType type, float x, float y, float w, float h, float tension, float par1, double angle) {
            // A new path on every call. The caller receives it and owns its disposal.
            GraphicsPath gp = new GraphicsPath();
            float hw = w / 2;
            float qw = w / 4;
            float hh = h / 2;
            float qh = h / 4;
            PointF[] p;
            
            // par1 is read as a percentage of the height: thw lies that far down from the top and
            // thw2 that far up from the bottom. For y = 0, h = 200 and par1 = 25, thw is 50 and
            // thw2 is 150.
            float thw = y + par1 * h / 100;
            float thw2 = y + h - par1 * h / 100;
            // tension also arrives as a percentage and is scaled for AddCurve's cardinal spline,
            // so 50 becomes 0.5. A tension of 0 gives straight segments between the points.
            tension = tension / 100;
            float diam;
            switch(type) {
                case ShapeType.Curl1:
                    // Each curl is two curves. AddCurve copies the points into the path, so p can
                    // be overwritten for the second curve. The second curve starts where the first
                    // ended, except in Curl4 to Curl6 and Curl9.
                    p = new PointF[3];
                    p[0] = new PointF(x, y + h);
                    p[1] = new PointF(x + hw, y);
                    p[2] = new PointF(x + w, y + h);

                    // Upper arch from bottom-left through the top midpoint to bottom-right. The
                    // return curve comes back along the bottom, rising to thw2 at the middle.
                    gp.AddCurve(p, tension);

                    p[0] = new PointF(x + w, y + h);
                    p[1] = new PointF(x + hw, thw2);
                    p[2] = new PointF(x, y + h);
                    gp.AddCurve(p, tension);
                    break;
                case ShapeType.Curl2:
                    // Upper wave through a third and two thirds of the width, with the second peak
                    // held down to thw. The return curve runs from the top-right corner back to
                    // the bottom-left through the bottom and thw2.
                    p = new PointF[4];
                    p[0] = new PointF(x, y + h);
                    p[1] = new PointF(x + w/3, y);
                    p[2] = new PointF(x + 2f*w/3, thw);
                    p[3] = new PointF(x + w, y);
                    gp.AddCurve(p, tension);

                    p[0] = new PointF(x + w, y);
                    p[1] = new PointF(x + 2f*w/3, y + h);
                    p[2] = new PointF(x + w/3, thw2);
                    p[3] = new PointF(x, y + h);

                    gp.AddCurve(p, tension);
                    break;
                case ShapeType.Curl3:
                    // Five-point upper wave with two peaks and a middle dip to thw. The return
                    // curve along the bottom rises to thw2 below each peak.
                    p = new PointF[5];
                    p[0] = new PointF(x, y+h);
                    p[1] = new PointF(x + qw, y);
                    p[2] = new PointF(x + hw, thw);
                    p[3] = new PointF(x + 3*qw, y);
                    p[4] = new PointF(x + w, y + h);
                    gp.AddCurve(p, tension);

                    p[0] = new PointF(x + w, y + h);
                    p[1] = new PointF(x + 3*qw, thw2);
                    p[2] = new PointF(x +hw, y+h);
                    p[3] = new PointF(x + qw, thw2);
                    p[4] = new PointF(x, y+h);
                    gp.AddCurve(p, tension);

                    break;
                case ShapeType.Curl4:
                    // The upper arch ends at height thw on both sides, not at the corners. The
                    // lower curve then runs between the bottom corners, rising to thw2 at the
                    // middle.
                    p = new PointF[3];
                    p[0] = new PointF(x, thw);
                    p[1] = new PointF(x + hw, y);
                    p[2] = new PointF(x + w, thw);
                    gp.AddCurve(p, tension);

                    p[0] = new PointF(x + w, y + h);
                    p[1] = new PointF(x + hw, thw2);
                    p[2] = new PointF(x, y + h);
                    gp.AddCurve(p, tension);
                    break;
                case ShapeType.Curl5:
                    // Curl2 with the ends moved: the upper wave starts at thw and the lower wave
                    // starts at thw2 on the right.
                    p = new PointF[4];
                    p[0] = new PointF(x, thw);
                    p[1] = new PointF(x + w/3, y);
                    p[2] = new PointF(x + 2f*w/3, thw);
                    p[3] = new PointF(x + w, y);
                    gp.AddCurve(p, tension);

                    p[0] = new PointF(x + w, thw2);
                    p[1] = new PointF(x + 2f*w/3, y + h);
                    p[2] = new PointF(x + w/3, thw2);
                    p[3] = new PointF(x, y + h);

                    gp.AddCurve(p, tension);
                    break;
                case ShapeType.Curl6:
                    // Curl3 with the upper wave's three low points all at thw, including both
                    // ends.
                    p = new PointF[5];
                    p[0] = new PointF(x, thw);
                    p[1] = new PointF(x + qw, y);
                    p[2] = new PointF(x + hw, thw);
                    p[3] = new PointF(x + 3*qw, y);
                    p[4] = new PointF(x + w, thw);
                    gp.AddCurve(p, tension);

                    p[0] = new PointF(x + w, y + h);
                    p[1] = new PointF(x + 3*qw, thw2);
                    p[2] = new PointF(x +hw, y+h);
                    p[3] = new PointF(x + qw, thw2);
                    p[4] = new PointF(x, y+h);
                    gp.AddCurve(p, tension);

                    break;
                case ShapeType.Curl7:
                    // Curl2's wave with both ends at half height.
                    p = new PointF[4];
                    p[0] = new PointF(x, y + hh);
                    p[1] = new PointF(x + w/3, y);
                    p[2] = new PointF(x + 2f*w/3, thw);
                    p[3] = new PointF(x + w, y + hh);
                    gp.AddCurve(p, tension);

                    p[0] = new PointF(x + w, y + hh);
                    p[1] = new PointF(x + 2f*w/3, y + h);
                    p[2] = new PointF(x + w/3, thw2);
                    p[3] = new PointF(x, y + hh);

                    gp.AddCurve(p, tension);
                    break;
                case ShapeType.Curl8:
                    // Curl3's wave with both ends at half height.
                    p = new PointF[5];
                    p[0] = new PointF(x, y + hh);
                    p[1] = new PointF(x + qw, y);
                    p[2] = new PointF(x + hw, thw);
                    p[3] = new PointF(x + 3*qw, y);
                    p[4] = new PointF(x + w, y + hh);
                    gp.AddCurve(p, tension);

                    p[0] = new PointF(x + w, y + hh);
                    p[1] = new PointF(x + 3*qw, thw2);
                    p[2] = new PointF(x +hw, y+h);
                    p[3] = new PointF(x + qw, thw2);
                    p[4] = new PointF(x, y + hh);
                    gp.AddCurve(p, tension);

                    break;
                case ShapeType.Curl9:
                    // An arch up from the bottom corners and an arch down from the top corners.
                    // The two cross each other.
                    p = new PointF[3];
                    p[0] = new PointF(x, y+h);
                    p[1] = new PointF(x + hw, y);
                    p[2] = new PointF(x + w, y+h);
                    gp.AddCurve(p, tension);

                    p[0] = new PointF(x + w, y);
                    p[1] = new PointF(x + hw, y+h);
                    p[2] = new PointF(x, y);

                    gp.AddCurve(p, tension);
                    break;
                case ShapeType.Curl10:
                    // A lens: an upper arc through the top midpoint and a lower arc through the
                    // bottom midpoint, both between the side midpoints.
                    p = new PointF[3];
                    p[0] = new PointF(x, y + hh);
                    p[1] = new PointF(x + hw, y);
                    p[2] = new PointF(x + w, y + hh);
                    gp.AddCurve(p, tension);

                    p[0] = new PointF(x + w, y + hh);
                    p[1] = new PointF(x + hw, y + h);
                    p[2] = new PointF(x, y + hh);

                    gp.AddCurve(p, tension);
                    break;
                case ShapeType.Curl11:
                    // A wave down and up across the width, followed by its mirror image. The two
                    // curves cross at the centre, forming a figure eight.
                    p = new PointF[5];
                    p[0] = new PointF(x, y + hh);
                    p[1] = new PointF(x + qw, y);
                    p[2] = new PointF(x + hw, y + hh);
                    p[3] = new PointF(x + hw + qw, y + h);
                    p[4] = new PointF(x + w, y + hh);
                    gp.AddCurve(p, tension);

                    p[0] = new PointF(x + w, y + hh);
                    p[1] = new PointF(x + hw + qw, y);
                    p[2] = new PointF(x + hw, y + hh);
                    p[3] = new PointF(x + qw, y + h);
                    p[4] = new PointF(x, y + hh);
                    gp.AddCurve(p, tension);
                    break;
                case ShapeType.Curl12:
                    // Curl11 with two full periods at sixths of the width. The forward curve and
                    // its mirror cross at the centre and at the quarter points.
                    p = new PointF[7];
                    p[0] = new PointF(x, y + hh);
                    p[1] = new PointF(x + w/6, y);
                    p[2] = new PointF(x + w/3, y + hh);
                    p[3] = new PointF(x + hw, y + h);
                    p[4] = new PointF(x + 4f*w/6, y + hh);
                    p[5] = new PointF(x + 5f*w/6, y);
                    p[6] = new PointF(x + w, y + hh);
                    gp.AddCurve(p, tension);

                    p[0] = new PointF(x + w, y + hh);
                    p[1] = new PointF(x + 5f*w/6, y + h);
                    p[2] = new PointF(x + 4f*w/6, y + hh);
                    p[3] = new PointF(x + hw, y);
                    p[4] = new PointF(x + w/3, y + hh);
                    p[5] = new PointF(x + w/6, y + h);
                    p[6] = new PointF(x, y + hh);
                    gp.AddCurve(p, tension);
                    break;
                case ShapeType.Curl13:
                    // cy is the height of an equilateral triangle with side h, and cy1 centres it
                    // vertically. For h = 100: cy ≈ 86.60, thw ≈ 6.70 and thw2 ≈ 93.30. Both thw
                    // values are recomputed here, so par1 has no effect on this shape.
                    float cy = (float)(h*Math.Sqrt(3)/2);
                    float cy1 = (h - cy) / 2;
                    thw = y + cy1;
                    thw2 = y + h - cy1;
                    // diam, a tenth of the shorter side, pushes the two middle points of each side
                    // off the straight line, so each side of the triangle bows.
                    diam = Math.Min(w, h)/10;
                    p = new PointF[4];
                    p[0] = new PointF(x + hw, thw);
                    // The first side runs from the top apex to the bottom-right, the second along
                    // the base to the bottom-left, and the third back to the apex. Each curve
                    // starts where the previous one ended.
                    p[1] = new PointF(x + hw + w/8 + diam/2*(float)Math.Sqrt(3), thw + cy/4 - diam/2);
                    p[2] = new PointF(x + w - w/8 - diam/2*(float)Math.Sqrt(3), thw + 3*cy/4 + diam/2);
                    p[3] = new PointF(x + w, thw2);
                    gp.AddCurve(p, tension);
                    p[0] = new PointF(x + w, thw2);
                    p[1] = new PointF(x + w*3/4, thw2 + diam);
                    p[2] = new PointF(x + w/4, thw2 - diam);
                    p[3] = new PointF(x , thw2);
                    gp.AddCurve(p, tension);

                    p[0] = new PointF(x , thw2);
                    p[1] = new PointF(x + w/8 - diam/2*(float)Math.Sqrt(3), thw + 3*cy/4 - diam/2);
                    p[2] = new PointF(x + 3*w/8 + diam/2*(float)Math.Sqrt(3), thw + cy/4 + diam/2);
                    p[3] = new PointF(x + hw, thw);
                    gp.AddCurve(p, tension);
                    break;
                case ShapeType.Heart1:
                    // The left lobe runs from the bottom tip out to the left edge at 4h/10, over
                    // to (w/5, 0) and into the dip at (hw, h/5). The right lobe mirrors it back to
                    // the tip.
                    p = new PointF[4];
                    p[0] = new PointF(x + hw, y + h);
                    p[1] = new PointF(x, y + 4f*h/10);
                    p[2] = new PointF(x + w/5, y);
                    p[3] = new PointF(x + hw, y + h/5);
                    gp.AddCurve(p, tension);

                    p[0] = new PointF(x + hw, y + h/5);
                    p[1] = new PointF(x + 4*w/5, y);
                    p[2] = new PointF(x + w, y + 4f*h/10);
                    p[3] = new PointF(x + hw, y + h);
                    gp.AddCurve(p, tension);
                    break;
                case ShapeType.Heart2:
                    // Heart1 with a deeper dip at h/4 and the widest points moved down to half
                    // height.
                    p = new PointF[4];
                    p[0] = new PointF(x + hw, y + h);
                    p[1] = new PointF(x, y + hh);
                    p[2] = new PointF(x + w/5, y);
                    p[3] = new PointF(x + hw, y + h/4);
                    gp.AddCurve(p, tension);
                    p[0] = new PointF(x + hw, y + h/4);
                    p[1] = new PointF(x + 4*w/5, y);
                    p[2] = new PointF(x + w, y + hh);
                    p[3] = new PointF(x + hw, y + h);
                    gp.AddCurve(p, tension);
                    break;
                case ShapeType.Sphere1:
                    // The full outline plus a vertical ellipse half as wide, centred.
                    gp.AddEllipse(x, y, w, h);
                    gp.AddEllipse(x + qw, y, w - hw, h);
                    break;
                case ShapeType.Sphere2:
                    // The full outline plus a horizontal ellipse half as tall, centred.
                    gp.AddEllipse(x, y, w, h);
                    gp.AddEllipse(x, y + qh, w, h - hh);
                    break;
                case ShapeType.Sphere3:
                    // The vertical and horizontal half-size ellipses only, with no outer outline.
                    gp.AddEllipse(x + qw, y, w - hw, h);
                    gp.AddEllipse(x, y + qh, w, h - hh);
                    break;
                case ShapeType.Sphere4:
                    // Two vertical ellipses, 2/3 and 1/3 as wide, and two horizontal ones, 2/3 and
                    // 1/3 as tall, with no outer outline.
                    gp.AddEllipse(x + w / 6, y, w - w / 3, h);
                    gp.AddEllipse(x + w / 3, y, w - 2 * w / 3, h);
                    gp.AddEllipse(x, y + h / 6, w, h - h / 3);
                    gp.AddEllipse(x, y + h / 3, w, h - 2 * h / 3);
                    break;
                case ShapeType.Sphere5:
                    // The full outline plus the half-width and half-height ellipses.
                    gp.AddEllipse(x, y, w, h);
                    gp.AddEllipse(x + qw, y, w - hw, h);
                    gp.AddEllipse(x, y + qh, w, h - hh);
                    break;
                case ShapeType.Sphere6:
                    // The full outline plus Sphere4's four inner ellipses.
                    gp.AddEllipse(x, y, w, h);
                    gp.AddEllipse(x + w / 6, y, w - w / 3, h);
                    gp.AddEllipse(x + w / 3, y, w - 2 * w / 3, h);
                    gp.AddEllipse(x, y + h / 6, w, h - h / 3);
                    gp.AddEllipse(x, y + h / 3, w, h - 2 * h / 3);
                    break;
                case ShapeType.Pie:
                    // The sweep is par1 percent of a full turn, negated. GDI+ measures angles
                    // clockwise from 3 o'clock, so the negative sweep runs counter-clockwise: par1
                    // = 25 gives the quarter from 3 o'clock up to 12 o'clock.
                    gp.AddPie(x, y, w, h, 0, -par1 * 360 / 100);
                    break;
            }
            // Closes every open figure, so each curl, heart and triangle outline gets a closing
            // segment back to its start. A type with no case leaves the path empty.
            gp.CloseAllFigures();
            // Only 0 is skipped here, unlike GetShape's Rotate check, so 180 and 360 still apply a
            // transform. The appended order moves the centre to the origin, rotates by the angle
            // in degrees, and moves the centre back. With y growing downward, a positive angle
            // turns clockwise, as in GetShape.
            if(angle != 0) {
                Matrix m = new Matrix();
                m.Translate(-x - w / 2, -y - h / 2, MatrixOrder.Append);
                m.Rotate((float)angle, MatrixOrder.Append);
                m.Translate(x + w / 2, y + h / 2, MatrixOrder.Append);
                gp.Transform(m);
                // Transform has already applied the matrix to the path's points, so the matrix can
                // be disposed right away.
                m.Dispose();
            }
            return gp;
        }
    }
}
