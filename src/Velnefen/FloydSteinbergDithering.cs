namespace Velnefen
{
    public sealed class FloydSteinbergDithering : ErrorDiffusionDithering
    {
        private static int[] coef = new int[3] { 3, 5, 1 };

        public override void Init()
        {
        }

        /// <summary>
        /// Spreads the quantisation error in 16ths: 7 to the next pixel on the row, and 3, 5, 1 to
        /// the three pixels below centred on x.
        /// </summary>
        protected override unsafe void Diffuse(int error, byte* ptr)
        {
            if (this.x < this.widthM1)
            {
                int num = (int) ptr[1] + error * 7 / 16;
                *(ptr + 1) = num < 0 ? (byte) 0 : (num > (int) byte.MaxValue ? byte.MaxValue : (byte) num);
            }
            if (this.y == this.heightM1)
                return;
            byte* numPtr = ptr + this.stride;
            for (int index1 = -1, index2 = 0; index1 <= 1; ++index1, ++index2)
            {
                if (this.x + index1 >= 0 && this.x + index1 < this.width)
                {
                    int num = (int) numPtr[index1] + error * FloydSteinbergDithering.coef[index2] / 16;
                    *(numPtr + index1) = num < 0 ? (byte) 0 : (num > (int) byte.MaxValue ? byte.MaxValue : (byte) num);
                }
            }
        }
    }
}
