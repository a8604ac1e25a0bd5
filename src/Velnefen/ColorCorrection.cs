using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    /// <summary>
    /// Base of the per-channel corrections: Apply maps every red, green and blue byte through the
    /// table that Correct gives, into a new 24bpp bitmap.
    /// </summary>
    public abstract class ColorCorrection : Filter
    {
        public override void Init()
        {
        }

        /// <summary>
        /// The corrected value of one channel byte; the result is clamped to 0..255.
        /// </summary>
        protected abstract double Correct(int value);

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            byte[] table = new byte[256];
            for (int i = 0; i < 256; i++)
                table[i] = (byte)Math.Max(0, Math.Min(255, Math.Round(Correct(i), MidpointRounding.AwayFromZero)));

            int width = srcImg.Width;
            int height = srcImg.Height;
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            Bitmap dstImg = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

            int offset = srcData.Stride - width * 3;
            byte* src = (byte*)srcData.Scan0.ToPointer();
            byte* dst = (byte*)dstData.Scan0.ToPointer();
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width * 3; x++)
                    *dst++ = table[*src++];
                src += offset;
                dst += offset;
            }
            dstImg.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);

            return dstImg;
        }
    }

    /// <summary>
    /// Adds AdjustValue (-1..1, a share of the full 255 range) to every channel.
    /// </summary>
    public class BrightnessCorrection : ColorCorrection
    {
        public double AdjustValue { get; set; }

        public BrightnessCorrection(double adjustValue)
        {
            AdjustValue = adjustValue;
        }

        protected override double Correct(int value)
        {
            return value + AdjustValue * 255;
        }
    }

    /// <summary>
    /// Stretches every channel away from the middle gray by Factor; 1 leaves it unchanged.
    /// </summary>
    public class ContrastCorrection : ColorCorrection
    {
        public double Factor { get; set; }

        public ContrastCorrection(double factor)
        {
            Factor = factor;
        }

        protected override double Correct(int value)
        {
            return (value - 128) * Factor + 128;
        }
    }

    /// <summary>
    /// Gamma correction: 255 * (value / 255) ^ (1 / gamma); 1.0 leaves it unchanged and a larger
    /// gamma brightens.
    /// </summary>
    public class GammaCorrection : ColorCorrection
    {
        private double gamma;

        public GammaCorrection(double gamma)
        {
            this.gamma = gamma;
        }

        protected override double Correct(int value)
        {
            return 255 * Math.Pow(value / 255.0, 1 / gamma);
        }
    }
}
