/*
 * Paints a Mondrian-style grid of black lines and red, yellow, blue and black blocks on a white
 * canvas the size of the source, with the layout driven by a Random seeded from the constructor.
 * One draw chooses between a fixed layout at preset percentages and a random one. The random
 * layout is drawn on a canvas enlarged by the pen width. Its lines are stretched by the
 * Intersection pair until each end meets another line or the edge, and the result is cropped back
 * to the source size. The finished image goes to ApplyBrush with the source.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Velnefen {
    public sealed class Mondriaan : Filter {
        /// <summary>
        /// Seeds the Random in Apply. The same seed and image size reproduce the same picture only
        /// while the order of the r.Next calls stays unchanged.
        /// </summary>
        private int seed;

        public override void Init(){}

        public override string Name(){
            return "Mondriaan";
        }

        public Mondriaan(int s) {
            seed = s;
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg){
            int w = srcImg.Width;
            int h = srcImg.Height;
            Brush blackBrush = Brushes.Black;
            Brush redBrush = Brushes.Red;
            Brush yellowBrush = Brushes.Yellow;
            Brush blueBrush = Brushes.Blue;

            // compute pen widths
            int penwidth;
            // Line thickness is a fortieth of the shorter side, so 800x600 gives 15. An image
            // under 40 pixels on its short side gets width 0 here.
            penwidth = Math.Min(w, h) / 40;

            Bitmap dstImg;
            Graphics g;
            Pen pen;

            // compute positional parameters
            Random r = new Random(seed);
            // r.Next(101) returns 0..100, so the fixed layout is taken for the 11 values divisible
            // by 10.
            if((r.Next(101) % 10) == 0){ // simple 10%
                // The clone only supplies size and pixel format, because Clear then paints all of
                // it white.
                dstImg = (Bitmap)srcImg.Clone();
                g = Graphics.FromImage(dstImg);
                g.SmoothingMode = SmoothingMode.None;
                g.Clear(Color.White);

                pen = new Pen(blackBrush, penwidth);

                // Fixed columns sit at 10, 35, 60 and 95 percent of the width, so w = 400 gives
                // 40, 140, 240 and 380.
                int c1 = w / 10;
                int c2 = w*35/100;
                int c3 = w*6/10;
                int c4 = w*95/100;

                // Fixed rows sit at 10, 35, 60, 75, 85 and 95 percent of the height.
                int r1 = h / 10;
                int r2 = h*35/100;
                int r3 = h*6/10;
                int r4 = h*3/4;
                int r5 = h*85/100;
                int r6 = h*95/100;

                L l0 = new L(c1, r1, c1, h);
                L l1 = new L(w/5, 0, w/5, r1);
                L l2 = new L(c2, r3, c2, h);
                L l3 = new L(c4, 0, c4, h);
                L l4 = new L(w*155/200, r2, w*155/200, r3);

                L l5 = new L(0, r1, c4, r1);
                L l6 = new L(0, r2, c1, r2);
                L l7 = new L(c3, r2, c4, r2);
                L l8 = new L(0, r4, w, r4);
                L l9 = new L(c2, r6, c4, r6);
                L l10 = new L(c1, r5, c3, r5);
                L l11 = new L(c3, 0, c3, r6);
                L l12 = new L(c1, r3, c4, r3);

                // Blocks are filled before the lines so the black strokes lie over the colour
                // edges.
                g.FillRectangle(redBrush, c1, r1, c3-c1, r3-r1);
                g.FillRectangle(yellowBrush, c3, 0, c4-c3, r2);
                g.FillRectangle(yellowBrush, 0, r4, c1, h-r4);
                g.FillRectangle(blueBrush, c3, r4, c4-c3, r6-r4);
                g.FillRectangle(redBrush, c4, r4, w-c4, h-r4);
                g.FillRectangle(blackBrush, c1, r3, c2-c1, r5-r3);
                g.FillRectangle(blackBrush, c2, r5, c3-c2, r6-r5);

                g.DrawLine(pen, l0.p1, l0.p2);
                g.DrawLine(pen, l1.p1, l1.p2);
                g.DrawLine(pen, l2.p1, l2.p2);
                g.DrawLine(pen, l3.p1, l3.p2);
                g.DrawLine(pen, l4.p1, l4.p2);
                g.DrawLine(pen, l5.p1, l5.p2);
                g.DrawLine(pen, l6.p1, l6.p2);
                g.DrawLine(pen, l7.p1, l7.p2);
                g.DrawLine(pen, l8.p1, l8.p2);
                g.DrawLine(pen, l9.p1, l9.p2);
                g.DrawLine(pen, l10.p1, l10.p2);
                g.DrawLine(pen, l11.p1, l11.p2);
                g.DrawLine(pen, l12.p1, l12.p2);
            }
            else{
                // The canvas grows by the pen width in each direction. w and h are rebound to the
                // larger size, so lines snapped to the far edge land in the strip the final crop
                // removes.
                Bitmap tmpImg = new Bitmap(w+penwidth, h+penwidth, srcImg.PixelFormat);
                w = tmpImg.Width;
                h = tmpImg.Height;

                g = Graphics.FromImage(tmpImg);
                g.SmoothingMode = SmoothingMode.None;
                g.Clear(Color.White);

                // Recomputed from the enlarged size, so it can come out slightly thicker than the
                // first value.
                penwidth = Math.Min(w, h) / 40;
                pen = new Pen(blackBrush, penwidth);

                // Each a is a column position in percent. An even draw from r.Next(100) picks the
                // preset (10, 35, 60), and an odd draw picks r.Next(18)*5, which is 0..85, so with
                // the added 5 every position lies in 5..90. a4 takes its preset 90 only when the
                // draw is divisible by 5.
                int a1 = 5 + ((r.Next(100) % 2 == 0) ? 5 : (r.Next(18) * 5));
                int a2 = 5 + ((r.Next(100) % 2 == 0) ? 30 : (r.Next(18) * 5));
                int a3 = 5 + ((r.Next(100) % 2 == 0) ? 55 : (r.Next(18) * 5));
                int a4 = 5 + ((r.Next(100) % 5 == 0) ? 85 : (r.Next(18) * 5));

                // Row positions use the same scheme with presets 10, 35, 60, 75, 85 and 90, and b6
                // likewise needs a draw divisible by 5.
                int b1 = 5 + ((r.Next(100) % 2 == 0) ? 5 : (r.Next(18) * 5));
                int b2 = 5 + ((r.Next(100) % 2 == 0) ? 30 : (r.Next(18) * 5));
                int b3 = 5 + ((r.Next(100) % 2 == 0) ? 55 : (r.Next(18) * 5));
                int b4 = 5 + ((r.Next(100) % 2 == 0) ? 70 : (r.Next(18) * 5));
                int b5 = 5 + ((r.Next(100) % 2 == 0) ? 80 : (r.Next(18) * 5));
                int b6 = 5 + ((r.Next(100) % 5 == 0) ? 85 : (r.Next(18) * 5));

                // Converts percent to pixels with integer division, so 35 percent of a 615-pixel
                // canvas is 215.
                a1 = a1 * w / 100;
                a2 = a2 * w / 100;
                a3 = a3 * w / 100;
                a4 = a4 * w / 100;
                b1 = b1 * h / 100;
                b2 = b2 * h / 100;
                b3 = b3 * h / 100;
                b4 = b4 * h / 100;
                b5 = b5 * h / 100;
                b6 = b6 * h / 100;

                // These lines connect the same positions as the fixed layout. Random values,
                // however, can leave an endpoint in empty space or put columns and rows in reverse
                // order.
                L l1, l2, l3, l4, l5, l6, l7, l8, l9, l10, l11, l12;
                l1 = new L(a1, b1, a1, h);
                l2 = new L(w/5, 0, w/5, b1);
                l3 = new L(a2, b3, a2, h);
                l4 = new L(a4, 0, a4, b3);
                l5 = new L(0, b1, a4, b1);
                l6 = new L(0, b2, a1, b2);
                l7 = new L(a3, b2, a4, b2);
                l8 = new L(0, b4, w, b4);
                l9 = new L(a2, b6, a4, b6);
                l10 = new L(a1, b5, a3, b5);
                l11 = new L(a3, 0, a3, b6);
                l12 = new L(a1, b3, a4, b3);

                // having to check the top is really ugly
                Intersection(ref l1, w, h, l2, l3, l4, l5, l6, l7, l8, l9, l10, l11, l12);
                // Each call updates one line through ref and checks it against the other eleven.
                // Since l1 has already been updated, this and the later calls test against lines
                // extended earlier in the sequence, so reordering the calls can change the
                // picture.
                Intersection(ref l2, w, h, l1, l3, l4, l5, l6, l7, l8, l9, l10, l11, l12);
                Intersection(ref l3, w, h, l2, l1, l4, l5, l6, l7, l8, l9, l10, l11, l12);
                Intersection(ref l4, w, h, l2, l3, l1, l5, l6, l7, l8, l9, l10, l11, l12);
                Intersection(ref l5, w, h, l2, l3, l4, l1, l6, l7, l8, l9, l10, l11, l12);
                Intersection(ref l6, w, h, l2, l3, l4, l5, l1, l7, l8, l9, l10, l11, l12);
                Intersection(ref l7, w, h, l2, l3, l4, l5, l6, l1, l8, l9, l10, l11, l12);
                Intersection(ref l8, w, h, l2, l3, l4, l5, l6, l7, l1, l9, l10, l11, l12);
                Intersection(ref l9, w, h, l2, l3, l4, l5, l6, l7, l8, l1, l10, l11, l12);
                Intersection(ref l10, w, h, l2, l3, l4, l5, l6, l7, l8, l9, l1, l11, l12);
                Intersection(ref l11, w, h, l2, l3, l4, l5, l6, l7, l8, l9, l10, l1, l12);
                Intersection(ref l12, w, h, l2, l3, l4, l5, l6, l7, l8, l9, l10, l11, l1);

                // The red block spans columns a1 to a3 and rows b1 to b3. Min and Abs keep the
                // rectangle valid when the random positions come out in reverse order.
                int rx, ry, rw, rh;
                rx = Math.Min(a1, a3);
                ry = Math.Min(b1, b3);
                rw = Math.Abs(a3-a1);
                rh = Math.Abs(b3-b1);

                g.FillRectangle(redBrush, rx, ry, rw, rh);
                g.DrawRectangle(pen, rx, ry, rw, rh);

                rx = Math.Min(a3, a4);
                // b2 is never negative, so ry is 0. The outline starts at -penwidth, so its top
                // stroke falls off the canvas.
                ry = Math.Min(0, b2);
                rw = Math.Abs(a4-a3);
                rh = Math.Abs(b2);
                g.FillRectangle(yellowBrush, rx, ry, rw, rh);
                g.DrawRectangle(pen, rx, -penwidth, rw, rh+penwidth);

                // Drawn for the 26 of 101 values divisible by 4. The outline starts left of the
                // canvas, so its left stroke is not visible.
                if((r.Next(101) % 4) == 0){ // 25%
                    rx = 0;
                    ry = b4;
                    rw = Math.Abs(a1);
                    rh = Math.Abs(h-b4);
                    g.FillRectangle(yellowBrush, rx, ry, rw, rh);
                    g.DrawRectangle(pen, -penwidth, ry, rw+penwidth, rh);
                }

                // Drawn for the 51 even values out of 101. It runs to the enlarged canvas edge,
                // whose strip the crop later removes.
                if((r.Next(101) % 2) == 0){ // 50%
                    rx = a4;
                    ry = b4;
                    rw = Math.Abs(w-a4);
                    rh = Math.Abs(h-b4);

                    g.FillRectangle(redBrush, rx, ry, rw, rh);
                    g.DrawRectangle(pen, rx, ry, rw, rh);
                }

                // Blue and black blocks are capped at half the canvas width and height, so widely
                // spread positions cannot make them cover most of the picture.
                g.FillRectangle(blueBrush, Math.Min(a3, a4), Math.Min(b4, b6), Math.Min(w/2, Math.Abs(a4-a3)), Math.Min(h/2, Math.Abs(b6-b4)));
                g.DrawRectangle(pen, Math.Min(a3, a4), Math.Min(b4, b6), Math.Min(w/2, Math.Abs(a4-a3)), Math.Min(h/2, Math.Abs(b6-b4)));
                g.FillRectangle(blackBrush, Math.Min(a1, a2), Math.Min(b3, b5), Math.Min(w/2, Math.Abs(a2-a1)), Math.Min(h/2, Math.Abs(b5-b3)));
                g.DrawRectangle(pen, Math.Min(a1, a2), Math.Min(b3, b5), Math.Min(w/2, Math.Abs(a2-a1)), Math.Min(h/2, Math.Abs(b5-b3)));

                // Lines go last so they sit over every fill and outline.
                g.DrawLine(pen, l1.p1, l1.p2);
                g.DrawLine(pen, l2.p1, l2.p2);
                g.DrawLine(pen, l3.p1, l3.p2);
                g.DrawLine(pen, l4.p1, l4.p2);
                g.DrawLine(pen, l5.p1, l5.p2);
                g.DrawLine(pen, l6.p1, l6.p2);
                g.DrawLine(pen, l7.p1, l7.p2);
                g.DrawLine(pen, l8.p1, l8.p2);
                g.DrawLine(pen, l9.p1, l9.p2);
                g.DrawLine(pen, l10.p1, l10.p2);
                g.DrawLine(pen, l11.p1, l11.p2);
                g.DrawLine(pen, l12.p1, l12.p2);

                // Keeps the top-left source-sized region. The extra strip at the right and bottom,
                // including anything drawn at x = w or y = h, is discarded.
                dstImg = tmpImg.Clone(new Rectangle(0, 0, srcImg.Width, srcImg.Height), srcImg.PixelFormat);
                tmpImg.Dispose();
                tmpImg = null;
            }
            // Shared cleanup, since both branches create g and pen.
            g.Dispose();
            g = null;
            pen.Dispose();
            pen = null;
            // The result goes to ApplyBrush together with the untouched source.
            return ApplyBrush(srcImg, dstImg);
        }

        /// <summary>
        /// Stretches aLine in place. Each endpoint that is neither on the canvas border nor on one
        /// of the eleven other lines moves to the canvas edge, away from the other endpoint. A
        /// horizontal line changes x (to 0 or w) and any other line changes y (to 0 or h). For
        /// example, a horizontal line from (200,150) to (400,150) with a free left end becomes
        /// (0,150)-(400,150). The p2 test runs after p1 may already have moved.
        /// </summary>
        private void Intersection(ref L aLine, int w, int h, L line1, L line2, L line3, L line4, L line5, L line6, L line7, L line8, L line9, L line10, L line11){
            if(!Intersection(aLine.p1, aLine, line1, w, h)
                && !Intersection(aLine.p1, aLine, line2, w, h)
                && !Intersection(aLine.p1, aLine, line3, w, h)
                && !Intersection(aLine.p1, aLine, line4, w, h)
                && !Intersection(aLine.p1, aLine, line5, w, h)
                && !Intersection(aLine.p1, aLine, line6, w, h)
                && !Intersection(aLine.p1, aLine, line7, w, h)
                && !Intersection(aLine.p1, aLine, line8, w, h)
                && !Intersection(aLine.p1, aLine, line9, w, h)
                && !Intersection(aLine.p1, aLine, line10, w, h)
                && !Intersection(aLine.p1, aLine, line11, w, h)){

                if(aLine.p1.Y == aLine.p2.Y){
                    if(aLine.p1.X <= aLine.p2.X){
                        aLine.p1.X = 0;
                    }
                    else{
                        aLine.p1.X = w;
                    }
                }
                else{
                    if(aLine.p1.Y <= aLine.p2.Y){
                        aLine.p1.Y = 0;
                    }
                    else{
                        aLine.p1.Y = h;
                    }
                }
            }

            if(!Intersection(aLine.p2, aLine, line1, w, h)
                && !Intersection(aLine.p2, aLine, line2, w, h)
                && !Intersection(aLine.p2, aLine, line3, w, h)
                && !Intersection(aLine.p2, aLine, line4, w, h)
                && !Intersection(aLine.p2, aLine, line5, w, h)
                && !Intersection(aLine.p2, aLine, line6, w, h)
                && !Intersection(aLine.p2, aLine, line7, w, h)
                && !Intersection(aLine.p2, aLine, line8, w, h)
                && !Intersection(aLine.p2, aLine, line9, w, h)
                && !Intersection(aLine.p2, aLine, line10, w, h)
                && !Intersection(aLine.p2, aLine, line11, w, h)){
                if(aLine.p1.Y == aLine.p2.Y){
                    if(aLine.p1.X <= aLine.p2.X){
                        aLine.p2.X = w;
                    }
                    else{
                        aLine.p2.X = 0;
                    }
                }
                else{
                    if(aLine.p1.Y <= aLine.p2.Y){
                        aLine.p2.Y = h;
                    }
                    else{
                        aLine.p2.Y = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether p is anchored. Any point on the canvas border is anchored. Otherwise p
        /// is anchored only when one line is horizontal, the other vertical, and p lies on line2
        /// strictly between its endpoints, so touching another line exactly at its end does not
        /// count. Two horizontal or two vertical lines never anchor each other.
        /// </summary>
        private bool Intersection(Point p, L line1, L line2, int w, int h){
            if((p.X == 0)
                || (p.X == w)
                || (p.Y == 0)
                || (p.Y == h)){
                return true;
            }
            if(line1.p1.Y == line1.p2.Y){ // line1 is horizontal
                // check this point only against another horizontal
                if(line2.p1.Y == line2.p2.Y){ // line2 is also horizontal
                    return false; // they don't intersect
                }
                // check that the point lies on the other line
                if(((p.X == line2.p1.X) && (p.Y > line2.p1.Y) && (p.Y < line2.p2.Y))
                    || ((p.X == line2.p1.X) && (p.Y > line2.p2.Y) && (p.Y < line2.p1.Y))){
                    return true;
                }
            }
            if(line1.p1.X == line1.p2.X){ // line1 is vertical
                // check that this point only against another vertical
                if(line2.p1.X == line2.p2.X){ // line2 is vertical
                    return false;
                }
                // check that p falls on the other line
                if(((p.Y == line2.p1.Y) && (p.X > line2.p1.X) && (p.X < line2.p2.X))
                    || ((p.Y == line2.p1.Y) && (p.X > line2.p2.X) && (p.X < line2.p1.X))){
                    return true;
                }
            }
            return false;
        }
    }
}
