/*
 * Checks Noise in two ways. With amount zero it returns the same pixels as a 32bpp ARGB input.
 * Reading a preset name leaves Amount unchanged.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace Velnefen.Tests
{
    public class NoiseTests
    {
        [Fact]
        public void NoiseOfAmountZeroKeepsA32bppImage()
        {
            // One row, so a wrong row step cannot write past the result.
            Bitmap src = new Bitmap(16, 1, PixelFormat.Format32bppArgb);
            // Draws the top row of a 16x2 gradient, so the single row is not flat.
            using (Graphics g = Graphics.FromImage(src))
                g.DrawImage(Images.Gradient(16, 2), 0, 0);

            Assert.True(Images.Same(src, new Noise(0, false).Apply(src)));
        }

        [Fact]
        public void ParamNamesLeaveTheChosenAmountAlone()
        {
            Noise noise = new Noise(20, false);

            // Preset 19 is named for amount 100, but Amount keeps its constructed value 20.
            Assert.Equal("Amount = 100", noise.GetParamName(19));
            Assert.Equal(20, noise.Amount);
        }
    }
}
