namespace Velnefen
{
    /// <summary>
    /// An int range, the twin of <see cref="RangeD"/>: minimum and maximum in one value.
    /// </summary>
    public struct Range
    {
        private int min;
        private int max;

        public int Min
        {
            get { return min; }
            set { min = value; }
        }

        public int Max
        {
            get { return max; }
            set { max = value; }
        }

        public Range(int min, int max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
