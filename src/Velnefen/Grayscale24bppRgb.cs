/*
 * Turns a 24bpp image gray by writing one BT.709 level into all three channels of each pixel of a
 * new bitmap of the same size. Source and result then both go to ApplyBrush, and its bitmap is
 * returned.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    /// <summary>
    /// Grayscale with BT.709 weights whose result stays 24bpp RGB (R = G = B) at the same size.
    /// </summary>
    public sealed class Grayscale24bppRgb : Filter
    {
        public override void Init()
        {
        }

        public override string Name()
        {
            return "Grayscale";
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;

            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            Bitmap dstImg = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

            // This is the padding at each row's end. Both bitmaps are locked as 24bpp at the same
            // width, so one value skips it in both.
            int offset = srcData.Stride - width * 3;
            byte* src = (byte*)srcData.Scan0.ToPointer();
            byte* dst = (byte*)dstData.Scan0.ToPointer();

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // The level comes from the source's R, G and B bytes, found through the RGB
                    // index constants rather than fixed offsets.
                    byte gray = (byte)GrayscaleBT709.GetGrayscaleBT709(src[RGB.R], src[RGB.G], src[RGB.B]);
                    dst[RGB.R] = dst[RGB.G] = dst[RGB.B] = gray;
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
