using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Velnefen
{
    /// <summary>
    /// Resamples an image to exactly width x height with the chosen interpolation. The result is a
    /// new 24bpp bitmap; the source is left as it is.
    /// </summary>
    public sealed class Resize : Filter
    {
        private int width;
        private int height;
        private InterpolationMethod method;

        public override void Init()
        {
        }

        public Resize(int width, int height, InterpolationMethod method)
        {
            this.width = width;
            this.height = height;
            this.method = method;
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap dstImg = new Bitmap(this.width, this.height, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(dstImg);

            switch (this.method)
            {
                case InterpolationMethod.NearestNeighbor:
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    break;
                case InterpolationMethod.Bilinear:
                    g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                    break;
                default:
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    break;
            }
            // Pixel centres line up and the edges repeat the border pixels instead of fading.
            g.PixelOffsetMode = PixelOffsetMode.Half;
            ImageAttributes attributes = new ImageAttributes();
            attributes.SetWrapMode(WrapMode.TileFlipXY);
            g.DrawImage(srcImg, new Rectangle(0, 0, this.width, this.height), 0, 0, srcImg.Width, srcImg.Height, GraphicsUnit.Pixel, attributes);
            attributes.Dispose();
            g.Dispose();

            return dstImg;
        }
    }
}
