using System.Drawing;
using Xunit;

namespace Velnefen.Tests
{
    public class JitterTests
    {
        [Fact]
        public void CopyBeforeKeepsTheSourceWhereTheJitterFallsOffTheImage()
        {
            // The copy goes through Win32.memcpy, which the dll map points at the C library.
            Bitmap src = Images.Solid(Color.FromArgb(40, 120, 200), 16, 12);
            Jitter jitter = new Jitter(2) { CopyBefore = true };

            Bitmap dst = jitter.Apply(src);

            for (int y = 0; y < dst.Height; y++)
                for (int x = 0; x < dst.Width; x++)
                    Assert.Equal(0x2878C8, Images.Rgb(dst, x, y));
        }
    }
}
