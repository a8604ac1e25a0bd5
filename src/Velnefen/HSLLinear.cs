/*
 * Rescales the HSL saturation of every pixel of a 24bpp image into a new bitmap. Each pixel goes
 * from RGB to HSL, its saturation is clamped or mapped linearly, and the pixel goes back to RGB.
 * The two ranges are set through the properties before Apply, which reads them once to compute the
 * slope.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    /// <summary>
    /// Maps the saturation of every pixel linearly from InSaturation to OutSaturation; values
    /// below or above the In range go to the ends of the Out range.
    /// </summary>
    public class HSLLinear : Filter
    {
        /// <summary>
        /// Both ranges default to 0..1, which maps every saturation onto itself.
        /// </summary>
        private RangeD inSaturation = new RangeD(0, 1);
        private RangeD outSaturation = new RangeD(0, 1);

        public RangeD InSaturation
        {
            get { return inSaturation; }
            set { inSaturation = value; }
        }

        public RangeD OutSaturation
        {
            get { return outSaturation; }
            set { outSaturation = value; }
        }

        public override void Init()
        {
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;

            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            Bitmap dstImg = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

            // An In range of zero width has no slope: everything then lands on one end.
            double inWidth = inSaturation.Max - inSaturation.Min;
            // Example: In 0.2..0.6 and Out 0..1 give k = 1 / 0.4 = 2.5, so saturation 0.4 becomes
            // (0.4 - 0.2) * 2.5 + 0 = 0.5.
            double k = inWidth > 0 ? (outSaturation.Max - outSaturation.Min) / inWidth : 0;
            int offset = srcData.Stride - width * 3;
            byte* src = (byte*)srcData.Scan0.ToPointer();
            byte* dst = (byte*)dstData.Scan0.ToPointer();
            // One RGB and one HSL object are reused for every pixel; the converter fills them in
            // place.
            RGB rgb = new RGB();
            HSL hsl = new HSL();

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++, src += 3, dst += 3)
                {
                    rgb.Red = src[RGB.R];
                    rgb.Green = src[RGB.G];
                    rgb.Blue = src[RGB.B];
                    ColorConverter.RGB2HSL(rgb, hsl);

                    // The Max test comes first. So when Min equals Max, every value falls into one
                    // of the first two branches and k is never used. A value equal to both ends
                    // goes to Out.Max.
                    if (hsl.Saturation >= inSaturation.Max)
                        hsl.Saturation = (float)outSaturation.Max;
                    else if (hsl.Saturation <= inSaturation.Min)
                        hsl.Saturation = (float)outSaturation.Min;
                    else
                        hsl.Saturation = (float)((hsl.Saturation - inSaturation.Min) * k + outSaturation.Min);

                    ColorConverter.HSL2RGB(hsl, rgb);
                    dst[RGB.R] = rgb.Red;
                    dst[RGB.G] = rgb.Green;
                    dst[RGB.B] = rgb.Blue;
                }
                src += offset;
                dst += offset;
            }
            dstImg.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);

            return dstImg;
        }
    }
}
