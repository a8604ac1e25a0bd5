/*
 * Checks Histogram2 statistics built from per-level counts. The occupied levels give the mean,
 * median, minimum and maximum, and a count large enough to overflow an int sum still gives the
 * right mean and a zero deviation. It also checks that Statistics.GetRange trims both tails.
 */
using Xunit;

namespace Velnefen.Tests
{
    public class StatisticsTests
    {
        [Fact]
        public void Histogram2GivesMeanMedianAndOccupiedLevels()
        {
            // Levels 1, 1, 2, 4, 4, 4, 4, 4.
            Histogram2 histogram = new Histogram2(new int[] { 0, 2, 1, 0, 5 });

            // The sum is 1×2 + 2×1 + 4×5 = 24 over 8 pixels, so the mean is 3. The fourth and
            // fifth sorted values are both 4, which gives the median.
            Assert.Equal(3.0, histogram.Mean);
            Assert.Equal(4, histogram.Median);
            // Min and Max ignore levels whose count is 0, so Min is 1, not 0.
            Assert.Equal(1, histogram.Min);
            Assert.Equal(4, histogram.Max);
        }

        [Fact]
        public void Histogram2OfManyBrightPixelsKeepsItsMean()
        {
            // Nine million pixels at level 255 sum past int.MaxValue.
            int[] values = new int[256];
            // 9,000,000 × 255 is 2,295,000,000, which is above int.MaxValue (2,147,483,647).
            values[255] = 9000000;
            Histogram2 histogram = new Histogram2(values);

            Assert.Equal(255.0, histogram.Mean);
            Assert.Equal(0.0, histogram.StdDev);
        }

        [Fact]
        public void GetRangeTrimsBothTailsByPercent()
        {
            int[] values = new int[10];
            for (int i = 0; i < values.Length; i++)
                values[i] = 10;

            // Percent 0.5 keeps a window of 75 of the 100 counts from each end.
            Range range = Statistics.GetRange(values, 0.5);

            // Ten bins of 10 each hold 100 counts. Min 2 and Max 7 mean two bins are trimmed from
            // each end.
            Assert.Equal(2, range.Min);
            Assert.Equal(7, range.Max);
        }
    }
}
