/*
 * Turns an image into pure black and white pixels by thresholding each grayscale value at 128 and
 * pushing the rounding error onto nearby pixels through the abstract Diffuse, which subclasses
 * supply. Apply stores the current x and y, the stride and the last column and row indexes in
 * fields before calling Diffuse, so Diffuse reads its position and image bounds from that shared
 * state instead of from parameters. Diffuse writes into the grayscale copy ahead of the scan, so
 * later pixels are thresholded with the error already added. The result is then drawn to a 24bpp
 * bitmap and passed to ApplyBrush together with the untouched original.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    // Error Diffusion Dithering base class
    public abstract class ErrorDiffusionDithering : Filter
    {
        /// <summary>
        /// Pixel currently being thresholded; Diffuse reads these to decide which neighbours exist.
        /// </summary>
        protected int x, y;

        protected int width, height;
        /// <summary>
        /// Last valid column and row index, used by Diffuse for its edge checks.
        /// </summary>
        protected int widthM1, heightM1;

        /// <summary>
        /// Bytes per row of the locked destination; Apply also steps the source with it, and
        /// Diffuse adds it to reach the next row.
        /// </summary>
        protected int stride;

        // =======================
        // Diffuse
        // =======================
        protected abstract unsafe void Diffuse(int error, byte *ptr);

        // Apply filter
        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            // get image dimension
            width = srcImg.Width;
            height = srcImg.Height;

            Bitmap gsImage;

            // An 8bpp indexed input is cloned so the error writes never touch srcImg; anything
            // else goes through GrayscaleRMY first.
            if (srcImg.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                gsImage = Image.Clone(srcImg);
            }
            else
            {
                IFilter grayscaleRMY = new GrayscaleRMY();
                gsImage = grayscaleRMY.Apply(srcImg);
            }

            // lock source bitmap data
            BitmapData srcData = gsImage.LockBits(
                new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);

            Bitmap dstImg = Image.CreateGrayscaleImage(width, height);
            BitmapData dstData = dstImg.LockBits(
                new Rectangle(0, 0, width, height),
                ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);


            stride = dstData.Stride;
            widthM1 = width - 1;
            heightM1 = height - 1;
            // Padding bytes at the end of each row, e.g. width 10 with stride 12 gives 2 bytes to
            // skip after each row.
            int offset = stride - width;


            // do the job
            byte *src, dst;
            int error, pix;

            src = (byte *)srcData.Scan0.ToPointer();
            dst = (byte *)dstData.Scan0.ToPointer();
            // for each line
            for (y = 0; y < height; y++)
            {
                // for each pixel
                for (x = 0; x < width; x++)
                {
                    pix = *src;

                    // Example: 100 becomes black with error 100, while 200 becomes white with
                    // error 200 - 255 = -55.
                    if (pix < 128)
                    {
                        *dst = 0;
                        error = pix;
                    }
                    else
                    {
                        *dst = 255;
                        error = pix - 255;
                    }

                    // diffuse
                    Diffuse(error, src);

                    src++;
                    dst++;
                }
                src += offset;
                dst += offset;
            }

            // unlock destination image
            dstImg.UnlockBits(dstData);
            // unlock source images
            gsImage.UnlockBits(srcData);
            gsImage.Dispose();

            // This hands the dithered result on as a 24bpp RGB copy, drawn rather than cloned
            // because libgdiplus keeps an indexed format through Clone.
            gsImage = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(gsImage);
            g.DrawImage(dstImg, 0, 0, width, height);
            g.Dispose();
            dstImg.Dispose();

            return ApplyBrush(srcImg, gsImage);
        }
    }
}
