/*
 * Stucki error diffusion: Diffuse adds shares of the error at the base class's x and y to
 * neighbours right and below, clamping each to 0..255 and skipping any that would leave the image.
 */
namespace Velnefen
{
    public sealed class StuckiDithering : ErrorDiffusionDithering
    {
        private static int[] coef1 = new int[5] { 2, 4, 8, 4, 2 };
        private static int[] coef2 = new int[5] { 1, 2, 4, 2, 1 };

        public override void Init()
        {
        }

        /// <summary>
        /// Spreads the quantisation error in 42nds: 8 and 4 to the next two pixels on the row,
        /// 2, 4, 8, 4, 2 to the five pixels below and 1, 2, 4, 2, 1 to the five two rows down.
        /// </summary>
        protected override unsafe void Diffuse(int error, byte* ptr)
        {
            if (this.x < this.widthM1)
            {
                int value = ptr[1] + error * 8 / 42;
                *(ptr + 1) = value < 0 ? (byte) 0 : (value > byte.MaxValue ? byte.MaxValue : (byte) value);
            }
            // At x = widthM1 - 1 only the 8/42 share to the right is written.
            if (this.x < this.widthM1 - 1)
            {
                int value = ptr[2] + error * 4 / 42;
                *(ptr + 2) = value < 0 ? (byte) 0 : (value > byte.MaxValue ? byte.MaxValue : (byte) value);
            }
            byte* below = ptr;
            // On the next-to-last row only one row below is reached, on the last none.
            for (int row = 1; row <= 2 && this.y + row <= this.heightM1; ++row)
            {
                below += this.stride;
                int[] coef = row == 1 ? StuckiDithering.coef1 : StuckiDithering.coef2;
                for (int k = -2, i = 0; k <= 2; ++k, ++i)
                {
                    if (this.x + k >= 0 && this.x + k < this.width)
                    {
                        // Each share truncates toward zero: error 10 gives 10*8/42 = 1 but 10*4/42
                        // = 0, so small errors partly vanish.
                        int value = below[k] + error * coef[i] / 42;
                        *(below + k) = value < 0 ? (byte) 0 : (value > byte.MaxValue ? byte.MaxValue : (byte) value);
                    }
                }
            }
        }
    }
}
