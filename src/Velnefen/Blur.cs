using System;

namespace Velnefen
{
    /// <summary>
    /// Plain blur on the separable passes of Correlation2. The kernel is built the way
    /// ThresholdBlur builds its own: radius/2 + 1 taps, made odd, so radius 4 gives 3 taps and
    /// radius 200 gives 101, the most Correlation2 takes; the weights follow a Gaussian scaled so
    /// that the outermost tap is 1.
    /// </summary>
    public sealed class Blur : Correlation2
    {
        public override string Name() { return "Blur"; }

        public Blur(int radius)
            : base(Kernel(radius), Kernel(radius))
        {
        }

        private static int[] Kernel(int radius)
        {
            int size = (50 * radius + 100) / 100;
            if (size % 2 == 0)
                size--;
            int half = size / 2;
            int er2 = 2 * radius * radius;
            double quad = Math.Exp(half * half * 100.0 / er2);
            int[] factors = new int[size];
            for (int i = -half; i <= half; i++)
                factors[half + i] = (int)(quad * Math.Exp(-i * i * 100.0 / er2));
            return factors;
        }
    }
}
