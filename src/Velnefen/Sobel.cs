using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    /// <summary>
    /// Sobel.
    /// </summary>
    public sealed class Sobel : Filter
    {
        public override void Init()
        {
            //nothing to init
        }

        public override string Name()
        {
            return "Sobel";
        }

        /// <summary>
        /// Defaults to true, which gives strong edges drawn dark on a light background.
        /// </summary>
        private bool invert = true;

        public Sobel()
        {
        }

        public Sobel(bool invert)
        {
            this.invert = invert;
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            // get source image size
            int width = srcImg.Width;
            int height = srcImg.Height;

            // SobelX and SobelY always give 24bpp RGB, whatever the source format, so the
            // gradients and the result are all locked and stepped as 24bpp.
            PixelFormat fmt = PixelFormat.Format24bppRgb;

            // create destination image
            Bitmap dstImage = new Bitmap(width, height, fmt);

            // lock destination image
            BitmapData dstData = dstImage.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadWrite, fmt);

            //first compute the x - gradient
            SobelX sobelX = new SobelX();
            // Both gradient passes read srcImg, and their results are locked below with srcImg's
            // size.
            Bitmap Dx = sobelX.Apply(srcImg);
            sobelX = null;

            //and then the y - gradient
            SobelY sobelY = new SobelY();
            Bitmap Dy = sobelY.Apply(srcImg);
            sobelY = null;

            // lock x-gradient image
            BitmapData dxData = Dx.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, fmt);

            // lock y-gradient image
            BitmapData dyData = Dy.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, fmt);

            // get source pixel's skip value
            int offset = dxData.Stride - width * 3;

            byte* px, py, dest;
            px = (byte*)dxData.Scan0.ToPointer();
            py = (byte*)dyData.Scan0.ToPointer();
            dest = (byte*)dstData.Scan0.ToPointer();

            int x, y;
            for (y = 0; y < height; y++)
            {
                // Every pointer moves 3 bytes per pixel, one for each channel.
                for (x = 0; x < width; x++, px += 3, py += 3, dest += 3)
                {
                    if (invert)
                    {
                        // The magnitude is sqrt(gx² + gy²) clamped to 255. With gx 30 and gy 40 it
                        // is 50, written as 205 when inverted. At most it is about 360.6 before
                        // clamping.
                        dest[RGB.R] = (byte)(255 - Math.Max(0.0f, Math.Min(255.0f,
                            Math.Sqrt(px[RGB.R] * px[RGB.R] + py[RGB.R] * py[RGB.R]))));
                        dest[RGB.G] = (byte)(255 - Math.Max(0.0f, Math.Min(255.0f,
                            Math.Sqrt(px[RGB.G] * px[RGB.G] + py[RGB.G] * py[RGB.G]))));
                        dest[RGB.B] = (byte)(255 - Math.Max(0.0f, Math.Min(255.0f,
                            Math.Sqrt(px[RGB.B] * px[RGB.B] + py[RGB.B] * py[RGB.B]))));
                    }
                    else
                    {
                        dest[RGB.R] = (byte)(Math.Max(0.0f, Math.Min(255.0f,
                            Math.Sqrt(px[RGB.R] * px[RGB.R] + py[RGB.R] * py[RGB.R]))));
                        dest[RGB.G] = (byte)(Math.Max(0.0f, Math.Min(255.0f,
                            Math.Sqrt(px[RGB.G] * px[RGB.G] + py[RGB.G] * py[RGB.G]))));
                        dest[RGB.B] = (byte)(Math.Max(0.0f, Math.Min(255.0f,
                            Math.Sqrt(px[RGB.B] * px[RGB.B] + py[RGB.B] * py[RGB.B]))));
                    }
                }
                px += offset;
                py += offset;
                dest += offset;
            }

            // unlock destination and gradient images
            dstImage.UnlockBits(dstData);
            Dx.UnlockBits(dxData);
            Dy.UnlockBits(dyData);

            // Only dstImage is passed on, so both gradient bitmaps are released here before
            // brushing.
            Dx.Dispose();
            Dx = null;

            Dy.Dispose();
            Dy = null;

            //Apply the image as the brush.
            return ApplyBrush(srcImg, dstImage);
        }
    }
}
