using System.Drawing.Imaging;

namespace Velnefen
{
    //
    // Sierra dithering
    //
    // Filter Lab matrix
    //              X  5  3
    //      2   4   5  4  2
    //          2   3  2
    //

    public class SierraDithering : ErrorDiffusionDithering
    {
        /// <summary>
        /// Weights for the next row at column offsets -2 to +2; coef2 covers offsets -1 to +1 two
        /// rows down.
        /// </summary>
        private static int[] coef1 = new int[] { 2, 4, 5, 4, 2 };
        private static int[] coef2 = new int[] { 2, 3, 2 };

        public override void Init()
        {
        }

        // =======================
        // Diffuse
        // =======================
        protected override unsafe void Diffuse(int error, byte *ptr)
        {
            int tmp;
            int k;
            if (x < widthM1)
            {
                // Integer division truncates toward zero, e.g. error 100 adds 100*5/32 = 15, and
                // error -55 adds -275/32 = -8.
                tmp = ptr[1] + error * 5 / 32;
                tmp = tmp < 0 ? 0 : (tmp > 255 ? 255 : tmp);
                ptr[1] = (byte)tmp;
            }
            if (x < (widthM1 - 1))
            {
                tmp = ptr[2] + error * 3 / 32;
                tmp = tmp < 0 ? 0 : (tmp > 255 ? 255 : tmp);
                ptr[2] = (byte)tmp;
            }
            // next line
            if (y < heightM1)
            {
                // Moves ptr to the same column one row down; the second block adds stride again to
                // reach two rows down.
                ptr += stride;

                k = -2;
                for (int i = 0; i < 5; i++, k++)
                {
                    // Skips columns outside the image, e.g. at x = 0 the offsets -2 and -1.
                    if ((x + k >= 0) && ((x + k) < width))
                    {
                        tmp = ptr[k] + error * coef1[i] / 32;
                        tmp = tmp < 0 ? 0 : (tmp > 255 ? 255 : tmp);
                        ptr[k] = (byte)tmp;
                    }
                }
            }
            if (y < (heightM1 - 1))
            {
                ptr += stride;

                k = -1;
                for (int i = 0; i < 3; i++, k++)
                {
                    if ((x + k >= 0) && ((x + k) < width))
                    {
                        tmp = ptr[k] + error * coef2[i] / 32;
                        tmp = tmp < 0 ? 0 : (tmp > 255 ? 255 : tmp);
                        ptr[k] = (byte)tmp;
                    }
                }
            }
        }
    }
}
