/*
 * Twists the inner disc of an image around its center. Each pixel is rotated by an angle that
 * falls off with the cube of its distance from the center. Amount is kept in -100..100 by its
 * setter and is set by Init, a constructor, Open or the SetParam presets; Save writes it back as
 * one integer. Apply maps each pixel inside the disc back to source positions from five sub-pixel
 * samples and averages them. It copies pixels outside the disc unchanged and hands the source and
 * the result to ApplyBrush.
 */
namespace Velnefen
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Forms;

    /// <summary>
    /// A filter twisting the image around its center.
    /// </summary>
    public sealed class Twist : Filter
    {
        int amount;

        /// <summary>
        /// Sets the amount parameter.
        /// </summary>
        public override void Init()
        {
            Amount = 45;
        }

        /// <summary>
        /// Returns the filter's name.
        /// </summary>
        public override String Name() { return "Twist"; }

        public override void Open(String file)
        {
            String[] tokens = FilterIO.Split(file);

            // Only the first token is read. A value outside -100..100 is ignored by the setter, so
            // the previous amount stays.
            Amount = int.Parse(tokens[0]);
        }

        public override String Save()
        {
            FilterIO filterIO = new FilterIO();

            return filterIO.SaveInt1(Amount);
        }

        public override int GetParamCount()
        {
            return 20;
        }

        public override void SetParam(int index)
        {
            // Twenty presets from -50 to 45 in steps of 5: index 0 gives -50, index 10 gives 0 and
            // index 19 gives 45.
            Amount = -50 + 5 * index;
        }

        public override String GetParamName(int index)
        {
            // Names the preset that SetParam would apply, and leaves the filter's amount as it is.
            return "Amount = " + (-50 + 5 * index).ToString();
        }

        /// <summary>
        /// Initializes a new instance of <see cref="Twist"/> class.
        /// </summary>
        public Twist() { Init(); }

        /// <summary>
        /// Initializes a new instance of <see cref="Twist"/> class.
        /// </summary>
        /// <param name="amt">Twist amount.</param>
        public Twist(int amt)
        {
            // This constructor skips Init, so an out-of-range amt leaves the amount at its
            // starting value of 0.
            Amount = amt;
        }

        /// <summary>
        /// Gets or sets the value for twisting.
        /// </summary>
        /// <remarks>
        /// Minimum = -100, Maximum = 100
        /// </remarks>
        public int Amount
        {
            get { return amount; }
            set
            {
                // Out-of-range values are dropped silently rather than clamped.
                if (value >= -100 && value <= 100)
                    amount = value;
            }
        }


        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            float cx = width / 2f;
            float cy = height / 2f;
            float radius = Math.Min(cx, cy);
            // Squares the amount but keeps its sign, so small amounts twist gently: 45 gives 2025
            // and -50 gives -2500. Divided by 100 below, this is the angle in radians added at the
            // center.
            float rotation = amount * amount * Math.Sign(amount);
            int subSample = 2;
            int sampleCount = subSample * subSample + 1;
            PointF[] subSamples = new PointF[sampleCount];
            int i = 0;
            // Builds five sample offsets spread over one pixel from x*2/5 with its whole part
            // removed and x/5, giving (0,0), (0.4,0.2), (0.8,0.4), (0.2,0.6) and (0.6,0.8).
            for (int x = 0; x < sampleCount; x++) {
                PointF p = new PointF((float)(x * subSample) / sampleCount, (float)x / sampleCount);
                p.X -= (int)p.X;
                subSamples[x] = p;
            }
            
            Bitmap dstImg = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            // Row padding in bytes, used for both buffers because both are locked as 24bpp at the
            // same width.
            int offset = srcData.Stride - width * 3;
            byte* pixelBuffer=(byte*)srcData.Scan0.ToPointer();
            byte* resultBuffer=(byte*)dstData.Scan0.ToPointer();
            byte* origPixels=pixelBuffer;
            byte* dstPixels=resultBuffer;

            for (int y = 0; y < height; ++y) {
                float ty = y - cy;
                for (int x = 0; x < width; ++x, origPixels+=3, dstPixels+=3) {
                    float tx = x - cx;
                    float distance2 = tx * tx + ty * ty;
                    // Pixels more than one pixel past the radius lie outside the twist and are
                    // copied. The radius is half the shorter side.
                    if(distance2>(radius+1)*(radius+1)) {
                        dstPixels[RGB.R]=origPixels[RGB.R];
                        dstPixels[RGB.G]=origPixels[RGB.G];
                        dstPixels[RGB.B]=origPixels[RGB.B];
                    }
                    else
                    {
                        int rSum = 0, gSum = 0, bSum = 0;
                        int samples=0;
                        foreach (PointF p in subSamples)
                        {
                            float dx = tx + p.X;
                            float dy = ty + p.Y;
                            double distance = Math.Sqrt(dx * dx + dy * dy);
                            double angle = Math.Atan2(dy, dx);
                            // Cubic falloff is 1 at the center and 0 at the radius and beyond. At
                            // half the radius it is 0.125, so with amount 45 the angle there grows
                            // by 0.125*2025/100, about 2.5 radians.
                            double falloff = 1 - (distance / radius);
                            falloff = falloff<0 ? 0 : falloff * falloff * falloff;
                            angle = angle + falloff * rotation / 100;

                            // Rotates the sample around the center by the new angle at the same
                            // distance and truncates the result to a source pixel.
                            int sx = (int)(cx + distance * Math.Cos(angle));
                            int sy = (int)(cy + distance * Math.Sin(angle));

                            // Sample positions at or past the right or bottom edge are left out of
                            // the average.
                            if (sx < width && sy < height)
                            {
                                i = sy * srcData.Stride + sx * 3;
                                byte* pixel=pixelBuffer+i;
                                rSum += pixel[RGB.R];
                                gSum += pixel[RGB.G];
                                bSum += pixel[RGB.B];
                                samples++;
                            }
                         }
                         // When every sample was left out, the original pixel is kept.
                         if(samples==0) {
                            dstPixels[RGB.R]=origPixels[RGB.R];
                            dstPixels[RGB.G]=origPixels[RGB.G];
                            dstPixels[RGB.B]=origPixels[RGB.B];
                         }
                         else
                         {
                             dstPixels[RGB.R] = (byte)(rSum / samples);
                             dstPixels[RGB.G] = (byte)(gSum / samples);
                             dstPixels[RGB.B] = (byte)(bSum / samples);
                         }
                    }
                }
                // Skips the row padding so both pointers start the next row.
                origPixels+=offset;
                dstPixels+=offset;
            }

            dstImg.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);
            // Both bitmaps are unlocked before ApplyBrush receives the source and the twisted
            // result.
            return ApplyBrush(srcImg, dstImg);
        }
    }	
}
