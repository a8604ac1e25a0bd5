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
                int value = ptr[1] + error * 7 / 16;
                *(ptr + 1) = value < 0 ? (byte) 0 : (value > byte.MaxValue ? byte.MaxValue : (byte) value);
            }
            if (this.y == this.heightM1)
                return;
            byte* below = ptr + this.stride;
            for (int k = -1, i = 0; k <= 1; ++k, ++i)
            {
                if (this.x + k >= 0 && this.x + k < this.width)
                {
                    int value = below[k] + error * FloydSteinbergDithering.coef[i] / 16;
                    *(below + k) = value < 0 ? (byte) 0 : (value > byte.MaxValue ? byte.MaxValue : (byte) value);
                }
            }
        }
    }
}
