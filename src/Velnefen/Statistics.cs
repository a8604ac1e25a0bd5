/*
 * Treats an int array as a histogram, where the index is the value and the entry is its count.
 * From it the class derives mean, standard deviation, median, a central range and entropy.
 */
using System;

// class for basic statistical methodology
namespace Velnefen {
    public class Statistics {
        // mean
        public static double Mean(int[] values) {
            long tmp;
            long sum = 0, n = 0;

            for (int i = 0, l = values.Length; i < l; i++) {
                tmp = values[i];
                // Weights each index by its count. An empty or all-zero histogram divides 0 by 0,
                // which gives NaN.
                sum += i * tmp;
                n += tmp;
            }

            return (double)sum / n;
        }

        // standard deviation
        public static double StdDev(int[] values) {
            double mean = Mean(values);
            double sum = 0, v;
            int tmp;
            int n = 0;

            for (int i = 0, l = values.Length; i < l; i++) {
                tmp = values[i];
                v = i - mean;
                // Population deviation: squared distances from the mean are weighted by count and
                // divided by the total count, not the total minus one.
                sum += v * v * tmp;

                n += tmp;
            }

            return Math.Sqrt(sum / n);
        }

        // median
        public static int Median(int[] values) {
            int sum = 0;
            int l = values.Length;

            for (int i = 0; i < l; i++) {
                sum += values[i];
            }
            // The median is the first index where the running count reaches half the total,
            // rounded down. For {1, 2, 3, 4} the total is 10 and middle is 5, so running sums 1,
            // 3, 6 give index 2.
            int middle = sum / 2;

            int median = 0;
            sum = 0;
            for (; median < l; median++) {
                sum += values[median];

                if (sum >= middle)
                    break;
            }

            return median;
        }

        // range
        public static Range GetRange(int[] values, double percent) {
            int total = 0;
            int count = values.Length;

            for (int i = 0; i < count; i++) {
                total += values[i];
            }

            // lower bound
            int lower, upper;
            int sum;
            // Counts kept once one tail is removed. With percent 0.9 and total 1000 this is 950,
            // so each loop strips bins from its end until fewer than 950 counts remain, trimming
            // about 5 percent per side.
            int windowSize = (int)(total * (percent + (1 - percent) / 2));
            lower = 0;
            sum = total;
            for (; lower < count; lower++) {
                sum -= values[lower];
                if (sum < windowSize)
                    break;
            }

            // upper bound
            upper = count - 1;
            sum = total;
            for (; upper >= 0; upper--) {
                sum -= values[upper];
                if (sum < windowSize)
                    break;
            }
            return new Range(lower, upper);
        }

        // entropy
        public static double Entropy(int[] values) {
            int total = 0;
            for (int i = 0, l = values.Length; i < l; i++) {
                total += values[i];
            }
            return Entropy(values, total);
        }

        public static double Entropy(int[] values, int total) {
            int l = values.Length;
            double sum = 0, p;

            for (int i = 0; i < l; ++i) {
                p = (double)values[i] / total;
                // Empty bins are skipped because p log p tends to 0. The sum is Shannon entropy in
                // bits.
                if (p != 0) {
                    sum += -p * Math.Log(p, 2);
                }
            }

            return sum;
        }
    }
}
