namespace Velnefen
{
    /// <summary>
    /// Gaussian blur by the separable 5-tap binomial kernel 1 4 6 4 1.
    /// </summary>
    public sealed class GaussianBlur : Correlation2
    {
        public override string Name() { return "Gaussian Blur"; }

        public GaussianBlur()
            : base(new int[] { 1, 4, 6, 4, 1 }, new int[] { 1, 4, 6, 4, 1 })
        {
        }
    }
}
