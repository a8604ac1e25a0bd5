/*
 * Base class for image effects that also carries the frame and brush settings every effect shares:
 * colors, frame offsets, frame shape and a brush mask index. Subclasses override Draw, Apply, Open
 * and the parameter methods, and the base versions do nothing or return neutral values. Rendering
 * goes through DrawOrgImage, which places the source image inside the chosen shape at the frame
 * offset. It then goes through ApplyBrush, which mixes a source and a destination bitmap through a
 * per-channel mask image loaded from embedded resources and can add a border. The static Filter*
 * helpers each run one filter pass and take over their input bitmap, disposing it once the result
 * exists.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Velnefen
{
    /// <summary>
    /// Implements IFilter with overridable defaults, so a subclass overrides only what it needs;
    /// Init is the one member every subclass must supply.
    /// </summary>
    public abstract class Filter : IFilter
    {
        /// <summary>
        /// frame
        /// </summary>
        protected Color color1;
        /// <summary>
        /// color1 is also the border fill in ApplyBrush; color3 and color4 have no accessors in
        /// this class.
        /// </summary>
        protected Color color2;
        protected Color color3;
        protected Color color4;
        /// <summary>
        /// frameWidth and frameHeight are the x and y offset of the image in DrawOrgImage and the
        /// border thickness on each side in ApplyBrush.
        /// </summary>
        protected int frameWidth;
        protected int frameHeight;
        /// <summary>
        /// Rectangle draws the image directly; Ellipse and the other shapes clip it through a
        /// texture brush.
        /// </summary>
        protected ShapeType frameShapeType;
        /// <summary>
        /// Zero means no brush; a value n selects brushCache slot n - 1.
        /// </summary>
        protected int brushIndex;
        /// <summary>
        /// When true, ApplyBrush swaps which image the bright parts of the mask keep.
        /// </summary>
        protected bool brushInvert;
        /// <summary>
        /// The virtual members below do nothing or return neutral values (an empty string, zero,
        /// the input bitmap) until a subclass overrides them.
        /// </summary>
        public virtual void Dispose()
        {
        }
        public virtual void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
        {
        }
        public virtual void Apply(Bitmap srcImg, int dummy)
        {
        }
        /// <summary>
        /// Returns the same instance, not a copy, so disposing the input after this call also
        /// disposes the result.
        /// </summary>
        public virtual Bitmap Apply(Bitmap srcImg)
        {
            return srcImg;
        }
        public virtual void Open(string file)
        {
        }
        public virtual void Open(int index)
        {
        }
        public virtual string Save()
        {
            return "";
        }
        public virtual void ScaleFilter(float aScale, int par1)
        {
        }
        public virtual void ScaleBack()
        {
        }
        public virtual string Name()
        {
            return "effect";
        }
        public virtual int PresetCount()
        {
            return 0;
        }
        public virtual int GetParamCount()
        {
            return 0;
        }
        public virtual string GetParamName(int index)
        {
            return "";
        }
        public virtual void SetParam(int index)
        {
        }
        /// <summary>
        /// Plain accessors over the frame and brush fields. None checks its argument, and
        /// ApplyBrush indexes brushCache with brushIndex - 1, so a brush index must stay within 0
        /// to 18.
        /// </summary>
        public virtual Color GetColor1()
        {
            return this.color1;
        }
        public virtual void SetColor1(Color color)
        {
            this.color1 = color;
        }
        public virtual Color GetColor2()
        {
            return this.color2;
        }
        public virtual void SetColor2(Color color)
        {
            this.color2 = color;
        }
        public virtual int GetWidth()
        {
            return this.frameWidth;
        }
        public virtual void SetWidth(int width)
        {
            this.frameWidth = width;
        }
        public virtual int GetHeight()
        {
            return this.frameHeight;
        }
        public virtual void SetHeight(int height)
        {
            this.frameHeight = height;
        }
        public virtual ShapeType GetShapeType()
        {
            return this.frameShapeType;
        }
        public virtual void SetShapeType(ShapeType shapeType)
        {
            this.frameShapeType = shapeType;
        }
        public virtual int GetBrushIndex()
        {
            return this.brushIndex;
        }
        public virtual void SetBrushIndex(int index)
        {
            this.brushIndex = index;
        }
        public virtual bool GetBrushInvert()
        {
            return this.brushInvert;
        }
        public virtual void SetBrushInvert(bool invert)
        {
            this.brushInvert = invert;
        }
        /// <summary>
        /// Renders the subclass's Draw output onto a white 24bpp canvas the size of rect. With the
        /// base Draw the result stays plain white. The caller owns the returned bitmap.
        /// </summary>
        public Bitmap Apply(Rectangle rect)
        {
            Bitmap dstImg = new Bitmap(rect.Width, rect.Height, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(dstImg);

            g.Clear(Color.White);
            this.Draw(g, rect, null, 0.0f);
            g.Dispose();

            return dstImg;
        }

        /// <summary>
        /// Returns a 24bpp bitmap filled with color; the caller owns and must dispose it.
        /// </summary>
        public static Bitmap NewImage(int width, int height, Color color)
        {
            Bitmap targetImg = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(targetImg);
            g.Clear(color);
            g.Dispose();
            g = null;

            return targetImg;
        }

        /// <summary>
        /// Each Filter* helper runs one filter and disposes srcImg before returning. The caller
        /// hands over srcImg and must use only the returned bitmap.
        /// </summary>
        public static Bitmap FilterBlur(Bitmap srcImg)
        {
            GaussianBlur filter = new GaussianBlur();
            Bitmap targetImg = filter.Apply(srcImg);

            srcImg.Dispose();
            srcImg = null;
            filter.Dispose();
            filter = null;

            return targetImg;
        }

        public static Bitmap FilterThreshold(Bitmap srcImg, byte min, byte max)
        {
            Threshold filter = new Threshold(min, max);
            Bitmap targetImg = filter.Apply(srcImg);

            srcImg.Dispose();
            srcImg = null;
            filter.Dispose();
            filter = null;

            return targetImg;
        }

        public static Bitmap FilterOrderedDithering(Bitmap srcImg)
        {
            OrderedDithering filter = new OrderedDithering();
            Bitmap targetImg = filter.Apply(srcImg);

            srcImg.Dispose();
            srcImg = null;
            filter.Dispose();
            filter = null;

            return targetImg;
        }

        public static Bitmap FilterFloydSteinbergDithering(Bitmap srcImg)
        {
            FloydSteinbergDithering filter = new FloydSteinbergDithering();
            Bitmap targetImg = filter.Apply(srcImg);

            srcImg.Dispose();
            srcImg = null;
            filter.Dispose();
            filter = null;

            return targetImg;
        }

        public static Bitmap FilterBurkesDithering(Bitmap srcImg)
        {
            BurkesDithering filter = new BurkesDithering();
            Bitmap targetImg = filter.Apply(srcImg);

            srcImg.Dispose();
            srcImg = null;
            filter.Dispose();
            filter = null;

            return targetImg;
        }

        public static Bitmap FilterStuckiDithering(Bitmap srcImg)
        {
            StuckiDithering filter = new StuckiDithering();
            Bitmap targetImg = filter.Apply(srcImg);

            srcImg.Dispose();
            srcImg = null;
            filter.Dispose();
            filter = null;

            return targetImg;
        }

        public static Bitmap FilterGray(Bitmap srcImg)
        {
            Grayscale24bppRgb filter = new Grayscale24bppRgb();
            Bitmap targetImg = filter.Apply(srcImg);

            srcImg.Dispose();
            srcImg = null;
            filter.Dispose();
            filter = null;

            return targetImg;
        }

        public static Bitmap FilterReplaceColor(Bitmap srcImg,
                                                byte oldR, byte oldG, byte oldB,
                                                byte newR, byte newG, byte newB)
        {
            // Color.FromArgb with three bytes yields opaque colors, so both colors carry alpha
            // 255.
            ReplaceColor filter = new ReplaceColor(Color.FromArgb(oldR, oldG, oldB), Color.FromArgb(newR, newG, newB), 0);
            Bitmap targetImg = filter.Apply(srcImg);

            srcImg.Dispose();
            srcImg = null;
            filter.Dispose();
            filter = null;

            return targetImg;
        }

        /// <summary>
        /// The Color overloads pass on only R, G and B, so any alpha in oldColor or newColor is
        /// dropped.
        /// </summary>
        public static Bitmap FilterReplaceColor(Bitmap srcImg, Color oldColor, Color newColor)
        {
            return FilterReplaceColor(srcImg,
                                      oldColor.R, oldColor.G, oldColor.B,
                                      newColor.R, newColor.G, newColor.B);
        }

        public static Bitmap FilterReplaceColor(Bitmap srcImg, Color oldColor,
                                                byte newR, byte newG, byte newB)
        {
            return FilterReplaceColor(srcImg,
                                      oldColor.R, oldColor.G, oldColor.B,
                                      newR, newG, newB);
        }

        public static Bitmap FilterReplaceColor(Bitmap srcImg,
                                                byte oldR, byte oldG, byte oldB,
                                                Color newColor)
        {
            return FilterReplaceColor(srcImg,
                                      oldR, oldG, oldB,
                                      newColor.R, newColor.G, newColor.B);
        }

        /// <summary>
        /// Draws srcImg onto g at its own size at (frameWidth, frameHeight), cut to frameShapeType.
        /// dstImg is read only for non-rectangle shapes with a nonzero offset, where it serves as
        /// the backdrop for the texture.
        /// </summary>
        protected void DrawOrgImage(Graphics g, Bitmap srcImg, Bitmap dstImg)
        {
            Pen linePen = new Pen(Color.Orange, (float)(Math.Min(srcImg.Width, srcImg.Height) / 50));

            // A rectangle needs no clipping, so the image is drawn directly at the offset.
            if (this.frameShapeType == ShapeType.Rectangle)
                g.DrawImage(srcImg, this.frameWidth, this.frameHeight, srcImg.Width, srcImg.Height);
            else
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;

                TextureBrush textureBrush;
                Bitmap bitmap = null;
                // A TextureBrush tiles its image from the graphics origin. With no offset, srcImg
                // already lines up with a shape drawn at (0, 0).
                if (this.frameWidth == 0 && this.frameHeight == 0)
                    textureBrush = new TextureBrush(srcImg);
                else
                {
                    // With an offset, srcImg is painted at the offset onto a copy of dstImg, so
                    // the texture's pixels line up with a shape drawn at (frameWidth,
                    // frameHeight).
                    bitmap = (Bitmap)dstImg.Clone();
                    Graphics gdst = Graphics.FromImage(bitmap);
                    gdst.DrawImage(srcImg, this.frameWidth, this.frameHeight, srcImg.Width, srcImg.Height);
                    textureBrush = new TextureBrush(bitmap);
                    gdst.Dispose();
                    gdst = null;
                    bitmap.Dispose();
                    bitmap = null;
                }

                if (this.frameShapeType == ShapeType.Ellipse)
                    g.FillEllipse(textureBrush, this.frameWidth, this.frameHeight, srcImg.Width, srcImg.Height);
                else
                {
                    // Other shapes come from ShapeProvider as a point list in the same bounds.
                    // Winding also fills regions where a self-crossing outline overlaps itself.
                    PointF[] points = ShapeProvider.GetShape(this.frameShapeType,
                                                            (float)this.frameWidth, (float)this.frameHeight, (float)srcImg.Width, (float)srcImg.Height,
                                                            0, false);
                    g.FillPolygon(textureBrush, points, FillMode.Winding);
                }
                textureBrush.Dispose();
                textureBrush = null;
            }

            linePen.Dispose();
        }

        /// <summary>
        /// Mixes srcImg into dstImg in place, pixel by pixel, weighted per channel by a brush mask
        /// stretched to their size. If a frame offset is set, it then returns a new bitmap with a
        /// color1 border. Both bitmaps must be the same size and are read as 24bpp RGB.
        /// </summary>
        public unsafe Bitmap ApplyBrush(Bitmap srcImg, Bitmap dstImg)
        {
            // With no brush selected or with mismatched sizes, dstImg comes back untouched and
            // without a border.
            if (this.brushIndex == 0 || srcImg.Width != dstImg.Width || srcImg.Height != dstImg.Height)
                return dstImg;

            int index = this.brushIndex - 1;
            Assembly assembly;
            // Each brush is loaded once per Filter instance from an embedded JPEG named after its
            // slot, then kept. A load failure is swallowed and leaves the slot null.
            if (brushCache[index] == null)
            {
                try
                {
                    assembly = Assembly.GetExecutingAssembly();
                    brushCache[index] = new Bitmap(assembly.GetManifestResourceStream("Wordartist.Resources.Frames.Brush.Image" + index.ToString() + ".jpg"));
                }
                catch { }
            }
            // If the resource could not be read, both the mixing and the border step are skipped.
            if (brushCache[index] == null)
                return dstImg;

            int iWidth = srcImg.Width;
            int iHeight = srcImg.Height;
            // The mask is stretched bilinearly to the source size so every pixel has a mask value.
            // The stretched copy is disposed after use, and the cached original is kept.
            Resize resize = new Resize(iWidth, iHeight, InterpolationMethod.Bilinear);
            Bitmap brushBitmap = resize.Apply(brushCache[index]);
            resize.Dispose();

            // lock image
            BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, iWidth, iHeight), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, iWidth, iHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            BitmapData brushData = brushBitmap.LockBits(new Rectangle(0, 0, iWidth, iHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            // Bytes of row padding after the last pixel. All three locks use the same width and
            // 24bpp format, so one offset serves them all. For a width of 5, a row takes 15 bytes,
            // the stride is 16 and the offset is 1.
            int iOffset = srcData.Stride - iWidth * 3;

            byte* src = (byte*)srcData.Scan0.ToPointer();
            byte* dst = (byte*)dstData.Scan0.ToPointer();
            byte* brush = (byte*)brushData.Scan0.ToPointer();

            for (int iY = 0; iY < iHeight; iY++)
            {
                for (int iX = 0; iX < iWidth; iX++)
                {
                    // Each channel becomes ((255 - m) * a + m * b) / 255, where m is the brush
                    // byte. Without invert, a is src and b is dst, so m = 255 keeps dst and m = 0
                    // takes src; with invert the roles swap. For m = 51, src = 200, dst = 100
                    // without invert: (204 * 200 + 51 * 100) / 255 = 180. Each companent member,
                    // cast to int, is that channel's byte offset within the pixel.
                    if (this.brushInvert)
                    {
                        *(dst + (int)(companent.R)) = (byte)(((255 - *(brush + (int)(companent.R))) * (*(dst + (int)(companent.R))) + *(brush + (int)(companent.R)) * (*(src + (int)(companent.R)))) / (255));
                        *(dst + (int)(companent.G)) = (byte)(((255 - *(brush + (int)(companent.G))) * (*(dst + (int)(companent.G))) + *(brush + (int)(companent.G)) * (*(src + (int)(companent.G)))) / (255));
                        *(dst + (int)(companent.B)) = (byte)(((255 - *(brush + (int)(companent.B))) * (*(dst + (int)(companent.B))) + *(brush + (int)(companent.B)) * (*(src + (int)(companent.B)))) / (255));
                    }
                    else
                    {
                        *(dst + (int)(companent.R)) = (byte)(((255 - *(brush + (int)(companent.R))) * (*(src + (int)(companent.R))) + *(brush + (int)(companent.R)) * (*(dst + (int)(companent.R)))) / (255));
                        *(dst + (int)(companent.G)) = (byte)(((255 - *(brush + (int)(companent.G))) * (*(src + (int)(companent.G))) + *(brush + (int)(companent.G)) * (*(dst + (int)(companent.G)))) / (255));
                        *(dst + (int)(companent.B)) = (byte)(((255 - *(brush + (int)(companent.B))) * (*(src + (int)(companent.B))) + *(brush + (int)(companent.B)) * (*(dst + (int)(companent.B)))) / (255));
                    }
                    // Advance one 3-byte pixel in all three images.
                    src += 3;
                    dst += 3;
                    brush += 3;
                }
                // Skip the row padding so each pointer starts at the next row.
                src += iOffset;
                dst += iOffset;
                brush += iOffset;
            }
            dstImg.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);
            brushBitmap.UnlockBits(brushData);
            brushBitmap.Dispose();

            // A nonzero frame grows the result by frameWidth on the left and right and by
            // frameHeight on top and bottom, filled with color1. For example, a 100 x 80 image
            // with offsets 10 and 5 becomes 120 x 90. dstImg is disposed here, so callers must use
            // only the returned bitmap.
            if (this.frameWidth != 0 || this.frameHeight != 0)
            {
                Bitmap bitmap = new Bitmap(srcImg.Width + 2 * this.frameWidth, srcImg.Height + 2 * this.frameHeight, srcImg.PixelFormat);
                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.Clear(color1);
                graphics.DrawImage(dstImg, this.frameWidth, this.frameHeight, dstImg.Width, dstImg.Height);
                graphics.Dispose();
                graphics = null;
                dstImg.Dispose();

                dstImg = bitmap;
            }

            return dstImg;
        }

        /// <summary>
        /// One slot per brush, filled lazily by ApplyBrush and indexed by brushIndex - 1.
        /// </summary>
        private Bitmap[] brushCache = new Bitmap[18];
        protected Filter()
        {
        }

        /// <summary>
        /// Bitmap helpers for the filters. Nested here so that System.Drawing.Image stays visible
        /// under its own name in the rest of the namespace.
        /// </summary>
        protected static class Image
        {
            /// <summary>
            /// A copy of srcImg with the same pixel format and, for indexed formats, the same palette.
            /// </summary>
            public static Bitmap Clone(Bitmap srcImg)
            {
                Bitmap clone = srcImg.Clone(new Rectangle(0, 0, srcImg.Width, srcImg.Height), srcImg.PixelFormat);
                // Indexed is a flag bit, so this test matches every indexed pixel format.
                if ((srcImg.PixelFormat & PixelFormat.Indexed) != 0)
                    clone.Palette = srcImg.Palette;
                return clone;
            }

            /// <summary>
            /// A new 8bpp indexed bitmap whose palette holds the 256 gray levels.
            /// </summary>
            public static Bitmap CreateGrayscaleImage(int width, int height)
            {
                Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
                // Bitmap.Palette returns a copy, so the entries are set on that copy and then
                // assigned back. Without the assignment, the bitmap would keep its default
                // palette.
                ColorPalette palette = bitmap.Palette;
                for (int i = 0; i < 256; i++)
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                bitmap.Palette = palette;
                return bitmap;
            }
        }

        /// <summary>
        /// Required of every subclass; nothing in this class calls it.
        /// </summary>
        public abstract void Init();
    }
}
