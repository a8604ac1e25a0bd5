/*
 * Turns an image into a halftone of dots. Apply first sums the RGB of every square block of Size
 * pixels into Mean and divides each sum by that block's pixel count. It then draws one
 * anti-aliased ellipse per block, whose diameter grows as the block darkens. Monochrome, Overlay
 * and Pixelate draw on a copy of the source, filling dots with ForeColor or, for Pixelate, with
 * the source itself; any other Type draws magenta, yellow and cyan dot layers and merges them per
 * pixel. Both colors carry an alpha taken from Opacity, and Init, Open and the constructors set
 * the fields Apply reads.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    public sealed class Halftone : Filter
    {
        /// <summary>
        /// Scales dot diameter: a black block gives a dot 1.8 times the block size, so size 10
        /// gives 255 * 10 * 1.8 / 255 = 18 pixels, wider than the block, and neighbouring dark dots
        /// overlap.
        /// </summary>
        private const double f = 1.8;
        private int size;
        private int opacity;
        /// <summary>
        /// Holds, per block and channel (0 red, 1 green, 2 blue), first the pixel sums and then the
        /// means; Apply reallocates it on each call, and both drawing passes read it.
        /// </summary>
        private int[,,] Mean;
        private HalftoneType type;

        /// <summary>
        /// Opacity is set before the colors, so the color setters, which read GetAlpha, give them
        /// full alpha 255.
        /// </summary>
        public override void Init()
        {
            this.Type = HalftoneType.Pixelate;
            this.Size = 10;
            this.Opacity = 100;
            this.BackColor = Color.White;
            this.ForeColor = Color.Black;
        }

        public override string Name()
        {
            return "Halftone";
        }

        /// <summary>
        /// Expects at least five parts in the order Type, Size, Opacity, BackColor, ForeColor.
        /// int.Parse throws on a non-numeric part, and an out-of-range Size or Opacity is dropped
        /// by its setter, keeping the earlier value. The Type cast accepts any integer, and one
        /// matching none of Monochrome, Overlay or Pixelate takes the color-layer path in Apply.
        /// </summary>
        public override void Open(string file)
        {
            string[] s = FilterIO.Split(file);
            this.Type = (HalftoneType)int.Parse(s[0]);
            this.Size = int.Parse(s[1]);
            this.Opacity = int.Parse(s[2]);
            this.BackColor = FilterIO.StringToColor(s[3]);
            this.ForeColor = FilterIO.StringToColor(s[4]);
        }

        public override string Save()
        {
            FilterIO io = new FilterIO();
            return
                ((int)this.Type).ToString() + io.SEPERATOR +
                io.SaveInt2Color2(this.Size, Opacity, this.BackColor, this.ForeColor);
        }

        /// <summary>
        /// Counts the indices 0 to 3 that SetParam and GetParamName tell apart; index 3 falls to
        /// their default case, Pixelate.
        /// </summary>
        public override int GetParamCount()
        {
            return 4;
        }

        /// <summary>
        /// Any index other than 0, 1 or 2, negatives included, selects Pixelate.
        /// </summary>
        public override void SetParam(int index)
        {
            switch (index)
            {
                case 0:
                    this.Type = HalftoneType.Color;
                    break;
                case 1:
                    this.Type = HalftoneType.Monochrome;
                    break;
                case 2:
                    this.Type = HalftoneType.Overlay;
                    break;
                default:
                    this.Type = HalftoneType.Pixelate;
                    break;
            }
        }

        public override string GetParamName(int index)
        {
            // Names the type that SetParam would choose for the index, and leaves Type as it is.
            switch (index)
            {
                case 0:
                    return "Color";
                case 1:
                    return "Monochrome";
                case 2:
                    return "Overlay";
                default:
                    return "Pixelate";
            }
        }

        public Halftone()
        {
            this.Init();
        }

        public Halftone(HalftoneType type, int size, Color backColor, Color foreColor)
        {
            // A size outside 2..100 is ignored by the setter, so the default size stays.
            this.Init();
            this.Type = type;
            this.Size = size;
            this.Opacity = 100;
            this.BackColor = backColor;
            this.ForeColor = foreColor;
        }

        /// <summary>
        /// Block edge in pixels. Values outside 2..100 are dropped without error, so once Init has
        /// run the field never holds zero and the block divisions in Apply stay defined.
        /// </summary>
        public int Size
        {
            get
            {
                return this.size;
            }
            set
            {
                if (value >= 2 && value <= 100) this.size = value;
            }
        }

        /// <summary>
        /// Keeps only the red, green and blue of the value and takes alpha from the current
        /// Opacity, so with Opacity 50 any color is stored with alpha 127.
        /// </summary>
        public Color BackColor
        {
            get
            {
                return color1;
            }
            set
            {
                color1 = Color.FromArgb(this.GetAlpha(), value.R, value.G, value.B);
            }
        }

        public Color ForeColor
        {
            get
            {
                return color2;
            }
            set
            {
                color2 = Color.FromArgb(this.GetAlpha(), value.R, value.G, value.B);
            }
        }

        public HalftoneType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// A value outside 0..100 is ignored. An accepted one also rewrites the alpha of both
        /// stored colors, so they follow Opacity whichever was set first.
        /// </summary>
        public int Opacity
        {
            get
            {
                return this.opacity;
            }
            set
            {
                if (value >= 0 && value <= 100)
                {
                    this.opacity = value;
                    this.color1 = Color.FromArgb(this.GetAlpha(), this.color1.R, this.color1.G, this.color1.B);
                    this.color2 = Color.FromArgb(this.GetAlpha(), this.color2.R, this.color2.G, this.color2.B);
                }
            }
        }

        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            // Locking as 24 bits per pixel gives three bytes per pixel in blue, green, red order,
            // which is why channel 0 of Mean reads src[2].
            BitmapData srcData = srcImg.LockBits(
                new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly,
                PixelFormat.Format24bppRgb);
            // Padding bytes at the end of each row. Stride is rounded up to a multiple of four, so
            // width 25 has 75 pixel bytes, a stride of 76 and an offset of 1.
            int offset = srcData.Stride - width * 3;
            // One cell per block, rounded up so a remainder strip gets its own cell. Width 25 and
            // size 10 give 3 columns, the last covering 5 pixels; width 20 gives 2 full columns.
            this.Mean = new int[(width + this.size - 1) / this.size, (height + this.size - 1) / this.size, 3];
            int blockX = 0;
            int blockY = 0;
            byte* src = (byte*)srcData.Scan0.ToPointer();
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Every pixel adds into the block holding it; a block sum reaches at most 100
                    // * 100 * 255, well inside an int.
                    blockX = x / this.size;
                    blockY = y / this.size;
                    this.Mean[blockX, blockY, 0] += src[2]; //R
                    this.Mean[blockX, blockY, 1] += src[1]; //G
                    this.Mean[blockX, blockY, 2] += src[0]; //B
                    src += 3;
                }
                src += offset;
            }
            srcImg.UnlockBits(srcData);
            //calculate Mean
            int s = Math.Max(1, this.size * this.size);
            // Pixel count of a right-edge block that spans the full block height. Size 10 and
            // width 25 give 10 * 5 = 50; width 20 gives a full 10 * 10.
            int rightColumnCount = this.size * ((width - 1) % this.size + 1);
            // Pixel count of a bottom-row block that spans the full block width, found the same
            // way from the height.
            int bottomRowCount = this.size * ((height - 1) % this.size + 1);
            // Pixel count of the bottom-right corner block; size 10, width 25 and height 33 give 5
            // * 3 = 15.
            int blockCount = ((width - 1) % this.size + 1) * ((height - 1) % this.size + 1);
            int count = s;
            int monoValue = 0;
            for (blockX = 0; blockX < this.Mean.GetLength(0); blockX++)
            {
                for (blockY = 0; blockY < this.Mean.GetLength(1); blockY++)
                {
                    // Each block is divided by the pixels it really holds. With size 10, width 25
                    // and height 33, Mean is 3 by 4, so block (2, 1) uses 50, block (0, 3) uses
                    // 30, block (2, 3) uses 15 and the rest use 100; integer division drops the
                    // remainder.
                    if (blockX == this.Mean.GetLength(0) - 1)
                    {
                        if (blockY == this.Mean.GetLength(1) - 1)
                        {
                            count = blockCount;
                        }
                        else
                        {
                            count = rightColumnCount;
                        }
                    }
                    else if (blockY == this.Mean.GetLength(1) - 1)
                    {
                        count = bottomRowCount;
                    }
                    else
                    {
                        count = s;
                    }
                    this.Mean[blockX, blockY, 0] /= count;
                    this.Mean[blockX, blockY, 1] /= count;
                    this.Mean[blockX, blockY, 2] /= count;
                }
            }

            if (type == HalftoneType.Monochrome ||
                type == HalftoneType.Overlay ||
                type == HalftoneType.Pixelate)
            {
                // The copy keeps the source under the dots for Overlay; Monochrome and Pixelate
                // wipe it to BackColor next.
                Bitmap dstImg = (Bitmap)srcImg.Clone();
                Graphics g = Graphics.FromImage(dstImg);
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                SolidBrush foreBrush = null;
                TextureBrush backBrush = null;
                if (type == HalftoneType.Monochrome ||
                    type == HalftoneType.Pixelate)
                {
                    g.Clear(this.color1);
                }
                if (type == HalftoneType.Monochrome ||
                    type == HalftoneType.Overlay)
                {
                    foreBrush = new SolidBrush(this.color2);
                }
                else
                {
                    // Pixelate fills its dots with the source image, so each dot shows the pixels
                    // that lie beneath it.
                    backBrush = new TextureBrush(srcImg);
                }
                int x = 0;
                int y = 0;
                for (blockX = 0; blockX < this.Mean.GetLength(0); blockX++)
                {
                    for (blockY = 0; blockY < this.Mean.GetLength(1); blockY++)
                    {
                        try
                        {
                            x = blockX * this.size;
                            y = blockY * this.size;
                            // Takes the diameter from the inverted gray of the block mean: size 10
                            // and a gray of 128 give 127 * 10 * 1.8 / 255 = 8.96, truncated to 8,
                            // while a white block gives 0 and draws nothing.
                            monoValue = (int)((255 - GrayscaleBT709.GetGrayscaleBT709(
                                (byte)this.Mean[blockX, blockY, 0],
                                (byte)this.Mean[blockX, blockY, 1],
                                (byte)this.Mean[blockX, blockY, 2])) * this.size * f / 255.0);
                            // count now holds the inset that centres the dot in its block:
                            // diameter 8 gives 1, and diameter 18 gives -4, so the dot spills 4
                            // pixels past each block edge.
                            count = (this.size - monoValue) / 2;
                            if (type == HalftoneType.Monochrome ||
                                type == HalftoneType.Overlay)
                            {
                                g.FillEllipse(foreBrush, x + count, y + count, monoValue, monoValue);
                            }
                            else
                            {
                                g.FillEllipse(backBrush, x + count, y + count, monoValue, monoValue);
                            }
                        }
                        catch { }
                    }
                }
                if (foreBrush != null) foreBrush.Dispose();
                if (backBrush != null) backBrush.Dispose();
                g.Dispose();
                g = null;
                return this.ApplyBrush(srcImg, dstImg);
            }
            // Color path: three white layers, one per ink, are drawn separately and merged below.
            Bitmap bitmapM = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            Graphics gM = Graphics.FromImage(bitmapM);
            gM.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            gM.Clear(Color.White);
            Bitmap bitmapY = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            Graphics gY = Graphics.FromImage(bitmapY);
            gY.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            gY.Clear(Color.White);
            Bitmap bitmapC = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            Graphics gC = Graphics.FromImage(bitmapC);
            gC.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            gC.Clear(Color.White);
            // Layer shifts: yellow moves right by half a block, and cyan moves right by yOffset, a
            // quarter block, and down by xOffset, half a block; with size 10 these are 5 and 2.
            int xOffset = this.size / 2;
            int yOffset = size / 4;
            int r = 0;
            int green = 0;
            int b = 0;
            int rm = 0;
            int rn = 0;
            byte* cp;
            int k = 0;
            int rx = 0;
            int ry = 0;
            // Starting at -1 draws an extra column and row of dots one block left of and above the
            // image; their parts inside the image fill the top and left strips that the shifted
            // grids skip, and the clamped indices give them block 0's means.
            for (blockX = -1; blockX < this.Mean.GetLength(0); blockX++)
            {
                for (blockY = -1; blockY < this.Mean.GetLength(1); blockY++)
                {
                    try
                    {
                        rx = blockX * this.size;
                        ry = blockY * this.size;

                        //M
                        rm = Math.Max(0, blockX);
                        // rn and sn are the neighbours to the right and below, clamped to the last
                        // block, so on the far edge a block pairs with itself.
                        rn = Math.Min(this.Mean.GetLength(0) - 1, blockX + 1);
                        int sm = Math.Max(0, blockY);
                        int sn = Math.Min(this.Mean.GetLength(1) - 1, blockY + 1);
                        r = this.Mean[rm, sm, 0];
                        green = this.Mean[rm, sm, 1];
                        b = this.Mean[rm, sm, 2];

                        // The magenta dot grows as this block's green falls: green 0 with size 10
                        // gives an 18-pixel dot.
                        monoValue = (int)((255 - green) * this.size * f / 255.0);

                        k = (this.size - monoValue) / 2;
                        gM.FillEllipse(Brushes.Magenta, rx + k, ry + k, monoValue, monoValue);

                        //Y
                        r = (this.Mean[rm, sm, 0] + this.Mean[rn, sm, 0]) / 2;
                        green = (this.Mean[rm, sm, 1] + this.Mean[rn, sm, 1]) / 2;
                        b = (this.Mean[rm, sm, 2] + this.Mean[rn, sm, 2]) / 2;
                        // Yellow uses blue averaged with the block to the right, matching the
                        // half-block shift of its dots.
                        monoValue = (int)((255 - b) * this.size * f / 255.0);

                        k = (this.size - monoValue) / 2;
                        gY.FillEllipse(Brushes.Yellow, rx + xOffset + k, ry + k, monoValue, monoValue);

                        //C
                        r = (this.Mean[rm, sm, 0] + this.Mean[rm, sn, 0]) / 2;
                        green = (this.Mean[rm, sm, 1] + this.Mean[rm, sn, 1]) / 2;
                        b = (this.Mean[rm, sm, 2] + this.Mean[rm, sn, 2]) / 2;
                        // Cyan uses red averaged with the block below, matching its downward shift
                        // by xOffset.
                        monoValue = (int)((255 - r) * this.size * f / 255.0);

                        k = (this.size - monoValue) / 2;
                        gC.FillEllipse(Brushes.Cyan, rx + yOffset + k, ry + xOffset + k, monoValue, monoValue);
                    }
                    catch { }
                }
            }
            gM.Dispose();
            gM = null;
            gY.Dispose();
            gY = null;
            gC.Dispose();
            gC = null;

            Bitmap resultImg = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData bitmapDataM = bitmapM.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            BitmapData bitmapDataY = bitmapY.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            BitmapData bitmapDataC = bitmapC.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            BitmapData resultData = resultImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            // The layers and the result share width and format, so one padding value serves all
            // four pointers.
            offset = resultData.Stride - width * 3;
            count = 3;
            byte* cpm = (byte*)bitmapDataM.Scan0.ToPointer();
            byte* cpy = (byte*)bitmapDataY.Scan0.ToPointer();
            byte* cpc = (byte*)bitmapDataC.Scan0.ToPointer();
            cp = (byte*)resultData.Scan0.ToPointer();
            for (ry = 0; ry < height; ry++)
            {
                for (rx = 0; rx < width; rx++)
                {
                    // Each channel is the sum of the three layers less 510, floored at 0, so white
                    // in two layers passes the third through and inks darken where they overlap.
                    // Magenta (255, 0, 255) over yellow (255, 255, 0) over white gives red 255,
                    // green 0, blue 0, and the largest sum, 765, still fits a byte.
                    cp[2] = (byte)Math.Max(0, cpm[2] + cpy[2] + cpc[2] - 255 * 2);
                    cp[1] = (byte)Math.Max(0, cpm[1] + cpy[1] + cpc[1] - 255 * 2);
                    cp[0] = (byte)Math.Max(0, cpm[0] + cpy[0] + cpc[0] - 255 * 2);

                    cp += count;
                    cpm += count;
                    cpy += count;
                    cpc += count;
                }
                cpm += offset;
                cpy += offset;
                cpc += offset;
                cp += offset;
            }
            bitmapM.UnlockBits(bitmapDataM);
            bitmapY.UnlockBits(bitmapDataY);
            bitmapC.UnlockBits(bitmapDataC);
            resultImg.UnlockBits(resultData);
            bitmapM.Dispose();
            bitmapY.Dispose();
            bitmapC.Dispose();
            bitmapM = null;
            bitmapY = null;
            bitmapC = null;

            return this.ApplyBrush(srcImg, resultImg);
        }

        /// <summary>
        /// Maps Opacity 0..100 to alpha 0..255 with truncation: 100 gives 255 and 50 gives 127.
        /// </summary>
        private int GetAlpha()
        {
            return (int)(this.opacity * 255.0 / 100);
        }
    }
}
