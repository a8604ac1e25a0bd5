/*
 * Checks the brush stage with Invert as the effect, because an inverted pixel and its original
 * always average to mid-gray. Every brush index 1..18 must blend half and half at the same size. A
 * frame adds a Color1 margin around the image, and with no brush the plain inversion comes back.
 */
using System.Drawing;
using Xunit;

namespace Velnefen.Tests
{
    public class BrushTests
    {
        // Invert's effect and the original always average to mid-gray, so a half and half blend
        // leaves every channel at 127 or 128.
        static void AssertMidGray(Bitmap bitmap, int x, int y)
        {
            Color c = bitmap.GetPixel(x, y);
            foreach (int channel in new int[] { c.R, c.G, c.B })
                Assert.InRange(channel, 127, 128);
        }

        [Fact]
        public void EachBrushBlendsTheEffectHalfAndHalfWithTheOriginal()
        {
            Bitmap src = Images.Gradient();
            for (int index = 1; index <= 18; index++)
            {
                Invert filter = new Invert();
                filter.SetBrushIndex(index);

                Bitmap dst = filter.Apply(src);

                Assert.Equal(src.Size, dst.Size);
                AssertMidGray(dst, 0, 0);
                AssertMidGray(dst, 15, 0);
                AssertMidGray(dst, 9, 11);
            }
        }

        [Fact]
        public void FrameAddsAMarginInColor1AroundTheBlendedImage()
        {
            Invert filter = new Invert();
            filter.SetBrushIndex(1);
            filter.SetWidth(2);
            filter.SetHeight(3);
            filter.SetColor1(Color.FromArgb(200, 10, 20));

            Bitmap dst = filter.Apply(Images.Gradient(16, 12));

            // 16 x 12 plus 2 columns each side and 3 rows top and bottom gives 20 x 18. The image
            // covers columns 2..17 and rows 3..14, so (10, 15) lies in the bottom margin.
            Assert.Equal(new Size(20, 18), dst.Size);
            Assert.Equal(0xC80A14, Images.Rgb(dst, 0, 0));
            Assert.Equal(0xC80A14, Images.Rgb(dst, 1, 9));
            Assert.Equal(0xC80A14, Images.Rgb(dst, 19, 17));
            Assert.Equal(0xC80A14, Images.Rgb(dst, 10, 15));
            AssertMidGray(dst, 2, 3);
            AssertMidGray(dst, 17, 14);
        }

        [Fact]
        public void WithoutABrushTheEffectIsReturnedUnblendedAndUnframed()
        {
            Bitmap src = Images.Gradient();
            Invert filter = new Invert();
            filter.SetWidth(2);
            filter.SetHeight(3);

            Bitmap dst = filter.Apply(src);

            Assert.Equal(src.Size, dst.Size);
            // Subtracting from 0xFFFFFF inverts each channel without borrowing, since no channel
            // exceeds 255.
            Assert.Equal(0xFFFFFF - Images.Rgb(src, 15, 0), Images.Rgb(dst, 15, 0));
        }
    }
}
