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
                int num = (int) ptr[1] + error * 8 / 42;
                *(ptr + 1) = num < 0 ? (byte) 0 : (num > (int) byte.MaxValue ? byte.MaxValue : (byte) num);
            }
            if (this.x < this.widthM1 - 1)
            {
                int num = (int) ptr[2] + error * 4 / 42;
                *(ptr + 2) = num < 0 ? (byte) 0 : (num > (int) byte.MaxValue ? byte.MaxValue : (byte) num);
            }
            byte* numPtr = ptr;
            for (int row = 1; row <= 2 && this.y + row <= this.heightM1; ++row)
            {
                numPtr += this.stride;
                int[] coef = row == 1 ? StuckiDithering.coef1 : StuckiDithering.coef2;
                for (int index1 = -2, index2 = 0; index1 <= 2; ++index1, ++index2)
                {
                    if (this.x + index1 >= 0 && this.x + index1 < this.width)
                    {
                        int num = (int) numPtr[index1] + error * coef[index2] / 42;
                        *(numPtr + index1) = num < 0 ? (byte) 0 : (num > (int) byte.MaxValue ? byte.MaxValue : (byte) num);
                    }
                }
            }
        }
    }
}
