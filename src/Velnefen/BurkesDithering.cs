/*
 * Spreads a quantisation error to seven neighbours using weights counted in thirty-seconds. The
 * next two bytes on the same row get 8 and 4, and the five bytes centred beneath get 2, 4, 8, 4,
 * 2, which adds up to 32. Every result is clamped to 0..255, and Init has nothing to reset.
 */
namespace Velnefen
{
    public sealed class BurkesDithering : ErrorDiffusionDithering
    {
        private static int[] coef = new int[5] { 2, 4, 8, 4, 2 };

        public override void Init()
        {
        }

        protected override unsafe void Diffuse(int error, byte* ptr)
        {
            if (this.x < this.widthM1)
            {
                // Example: an error of 64 adds 16 here, 8 two bytes on, and 4, 8, 16, 8, 4 below.
                // Division truncates toward zero, so an error of -5 adds -1 here and 0 two bytes
                // on.
                int value = ptr[1] + error * 8 / 32;
                *(ptr + 1) = value < 0 ? (byte) 0 : (value > byte.MaxValue ? byte.MaxValue : (byte) value);
            }
            if (this.x < this.widthM1 - 1)
            {
                int value = ptr[2] + error * 4 / 32;
                *(ptr + 2) = value < 0 ? (byte) 0 : (value > byte.MaxValue ? byte.MaxValue : (byte) value);
            }
            if (this.y == this.heightM1)
                return;
            // ptr[k] steps one byte per pixel, so ptr is taken to point into an 8-bit image.
            byte* below = ptr + this.stride;
            int k = -2;
            int i = 0;
            while (k <= 2)
            {
                if (this.x + k >= 0 && this.x + k < this.width)
                {
                    int value = below[k] + error * BurkesDithering.coef[i] / 32;
                    *(below + k) = value < 0 ? (byte) 0 : (value > byte.MaxValue ? byte.MaxValue : (byte) value);
                }
                ++k;
                ++i;
            }
        }
    }
}
