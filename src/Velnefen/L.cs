using System.Drawing;

namespace Velnefen {
    /// <summary>
    /// A line from p1 to p2 for Mondriaan. The points are public fields so that an end can be
    /// moved in place, e.g. aLine.p1.X = 0; Mondriaan passes a line by ref when it moves it.
    /// </summary>
    public struct L {
        public Point p1;
        public Point p2;

        public L(int x1, int y1, int x2, int y2) {
            p1 = new Point(x1, y1);
            p2 = new Point(x2, y2);
        }
    }
}
