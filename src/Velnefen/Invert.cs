/*
 * Builds a colour-inverted copy of a bitmap. Source and a new destination are both locked as 24bpp
 * RGB, each channel byte becomes 255 minus the source byte, and the new image goes to ApplyBrush
 * together with the source.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen {
    public sealed class Invert : Filter {
        public override void Init(){}
        public override string Name() { return "Invert"; }
        unsafe public override Bitmap Apply(Bitmap srcImg){
            int w = srcImg.Width;
            int h = srcImg.Height;
            Bitmap dstImg = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData srcData = srcImg.LockBits( new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            // Bytes of row padding after the last pixel. The destination pointer reuses the same
            // skip because both locks have the same width and pixel format.
            int offset = srcData.Stride - w*3;
            byte* src, dst;
            src = (byte*)srcData.Scan0.ToPointer();
            dst = (byte*)dstData.Scan0.ToPointer();
            for(int i = 0; i < h; i++){
                for(int j = 0; j < w; ++j, src += 3, dst += 3){
                    *(dst+RGB.R) = (byte)(255-*(src+RGB.R));
                    *(dst+RGB.G) = (byte)(255-*(src+RGB.G));
                    *(dst+RGB.B) = (byte)(255-*(src+RGB.B));
                }
                src += offset;
                dst += offset;
            }
            // Both locks are released before ApplyBrush, which receives both bitmaps.
            dstImg.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);
            return ApplyBrush(srcImg, dstImg);
        }
    }
}
