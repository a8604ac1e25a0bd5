namespace Velnefen
{
    public sealed class BurkesDithering : ErrorDiffusionDithering
    {
        private static int[] coef = new int[5] { 2, 4, 8, 4, 2 };

        public override void Init()
        {
        }

        /// <summary>
        /// Spreads the quantisation error in 32nds: 8 and 4 to the next two pixels on the row, and
        /// 2, 4, 8, 4, 2 to the five pixels below centred on x.
        /// </summary>
        protected override unsafe void Diffuse(int error, byte* ptr)
        {
            if (this.x < this.widthM1)
            {
                // Results are clamped to 0 to 255 so large errors cannot wrap the byte.
                int num = (int) ptr[1] + error * 8 / 32;
                *(ptr + 1) = num < 0 ? (byte) 0 : (num > (int) byte.MaxValue ? byte.MaxValue : (byte) num);
            }
            if (this.x < this.widthM1 - 1)
            {
                int num = (int) ptr[2] + error * 4 / 32;
                *(ptr + 2) = num < 0 ? (byte) 0 : (num > (int) byte.MaxValue ? byte.MaxValue : (byte) num);
            }
            if (this.y == this.heightM1)
                return;
            // ptr[index1] steps one byte per pixel, so ptr is taken to point into an 8-bit image.
            byte* numPtr = ptr + this.stride;
            int index1 = -2;
            int index2 = 0;
            while (index1 <= 2)
            {
                if (this.x + index1 >= 0 && this.x + index1 < this.width)
                {
                    int num = (int) numPtr[index1] + error * BurkesDithering.coef[index2] / 32;
                    *(numPtr + index1) = num < 0 ? (byte) 0 : (num > (int) byte.MaxValue ? byte.MaxValue : (byte) num);
                }
                ++index1;
                ++index2;
            }
        }
    }
}
