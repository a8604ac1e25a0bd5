/*
 * Checks Deform.OffsetFilter with every pixel offset one column to the right. Each output pixel
 * copies its right-hand neighbour in the source. The last column, whose source lies off the image,
 * comes out black.
 */
using System.Drawing;
using Xunit;

namespace Velnefen.Tests
{
    public class DeformTests
    {
        [Fact]
        public void OffsetFilterCopiesDisplacedPixelsAndLeavesOffImageOnesBlack()
        {
            Bitmap src = Images.Gradient();
            Point[,] offset = new Point[src.Width, src.Height];
            for (int y = 0; y < src.Height; y++)
                for (int x = 0; x < src.Width; x++)
                    offset[x, y] = new Point(1, 0);

            Bitmap dst = Deform.OffsetFilter(src, offset);

            Assert.Equal(Images.Rgb(src, 4, 3), Images.Rgb(dst, 3, 3));
            Assert.Equal(0, Images.Rgb(dst, src.Width - 1, 3));
        }
    }
}
