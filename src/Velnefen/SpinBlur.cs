/*
 * Blurs each pixel along the circle through it around the image centre, averaging source pixels at
 * the same distance over a span of angles set by Radius. Radius comes from Init, a constructor,
 * Open or the presets of SetParam. The blurred copy goes to ApplyBrush with the source.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen {
    public class SpinBlur : Filter {
        private int radius;

        public override void Init() {
            Radius = 10;
        }

        public override string Name() {
            return "Spin Blur";
        }

        public override void Open(string file) {
            // The text is read as one integer. Non-numeric text makes int.Parse throw, and a
            // number outside 0..100 is ignored by the setter.
            Radius = int.Parse(file);
        }

        public override string Save() {
            FilterIO io = new FilterIO();
            return io.SaveInt1(Radius);
        }

        public override int GetParamCount() {
            // Twenty presets, which SetParam maps to radii 2, 4, ... 40. GetParamName builds the
            // matching labels.
            return 20;
        }

        public override void SetParam(int index) {
            Radius = 2 + 2*index;
        }

        public override string GetParamName(int index) {
            return "Radius = " + (2 + 2*index).ToString();
        }

        public SpinBlur() {
            Init();
        }

        /// <summary>
        /// Skips Init, so a value the setter rejects leaves radius at its default 0, and Apply then
        /// returns a plain copy.
        /// </summary>
        public SpinBlur(int radius) {
            Radius = radius;
        }

        public int Radius{
            get{return radius;}
            set{
                // Out-of-range values are dropped silently and the previous radius is kept.
                if((value >= 0) && (value <= 100)){
                    if(value != radius){
                        radius = value;
                    }
                }
            }
        }

        unsafe public override Bitmap Apply(Bitmap srcImg){
            // With radius 0 the copy is returned without going through ApplyBrush.
            if(radius == 0){
                return (Bitmap)srcImg.Clone();
            }
            int w = srcImg.Width;
            int h = srcImg.Height;
            Bitmap dstImg = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            int stride = srcData.Stride;
            int offset = stride - w*3;
            int l, total, px, py, red, green, blue, count;
            Point center = new Point();
            center.X = w/2;
            center.Y = h/2;
            int rx, ry;
            double angle, radians, theta, distance;
            byte* src, sample, dst;
            src = (byte*)srcData.Scan0.ToPointer();
            dst = (byte*)dstData.Scan0.ToPointer();
            for (int yy = 0; yy < h; ++yy){
                for (int xx = 0; xx < w; ++xx) {
                // get relative offset
                    rx = xx-center.X;
                    ry = yy-center.Y;
                // get angle and radius
                    angle = Math.Atan2(ry,rx);
                    distance = Math.Sqrt(rx*rx + ry*ry);
                    // set up sampling window
                    total = radius;
                    count = 0;
                    red = 0;
                    green = 0;
                    blue = 0;
                    // theta is one degree in radians. Radius counts degrees each way, so radius 10
                    // takes 21 samples over -10..+10 degrees.
                    theta = (Math.PI/180);
                    for(l = -total; l < total+1; l++) { 
                        radians = angle + l*theta;
                        // px and py are offsets from the current pixel, because src already points
                        // at it. The bounds test uses the absolute position xx+px, yy+py.
                        px = center.X + (int)(distance*Math.Cos(radians)) - xx;
                        py = center.Y + (int)(distance*Math.Sin(radians)) - yy;
                        if( ( ((xx + px) >= 0) && ((xx + px) < w) && ((yy + py) >=0) && ((yy + py) < h) )){
                            sample = src + py*stride + px*3;
                            red += *(sample+RGB.R);
                            green += *(sample+RGB.G);
                            blue += *sample;
                            count++;
                        }
                    }
                    // Keeps the source pixel when no sample landed inside the image.
                    if(count == 0){
                        *(dst+RGB.R) = *(src+RGB.R);
                        *(dst+RGB.G) = *(src+RGB.G);
                        *(dst)   = *(src);
                    }
                    else{
                        *(dst+RGB.R) = (byte)(red/count);
                        *(dst+RGB.G) = (byte)(green/count);
                        *(dst)   = (byte)(blue/count);
                    }
                    src += 3;
                    dst += 3;
                }
                src += offset;
                dst += offset;
            }
            dstImg.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);
            return ApplyBrush(srcImg, dstImg);
        }
    }
}
