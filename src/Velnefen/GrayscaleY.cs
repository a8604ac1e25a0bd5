/*
 * Grayscale filter passing weights 0.299, 0.587 and 0.114 to its base.
 */
namespace Velnefen
{
    public sealed class GrayscaleY : Grayscale
    {
        public GrayscaleY()
            : base(0.299f, 0.587f, 0.114f)
        {
        }
    }
}
