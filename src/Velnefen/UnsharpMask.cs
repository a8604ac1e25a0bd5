/*
 * Sharpens an image by pushing each channel away from a blurred copy; in glow and neon glow modes
 * it instead adds the blurred copy on top. The properties keep their values in range and keep glow
 * and neon glow exclusive, and Name, Save and Open follow the mode flags. Apply may first swap the
 * source for a neon-tinted inverse, then reuses or rebuilds a cached blur and combines source and
 * blur per channel. It can restore the source's hue and saturation and passes the result through
 * ApplyBrush. The newRadius flag is set by Radius, Init, Open and each Apply, and cleared by the
 * other setters; it decides whether the cached blur is reused.
 */
namespace Velnefen
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;

    /// <summary>
    /// This filter sharpens an image followed by slight blur.
    /// </summary>
    public sealed class UnsharpMask : Filter
    {
        private int amount;
        private int radius;
        private int threshold;
        private bool luminance;

        /// <summary>
        /// Mode flags. Glow and NeonGlow keep them exclusive, but Open assigns both straight from
        /// the file, and Name then prefers glow.
        /// </summary>
        bool glow;
        bool neonglow;

        public override void Init()
        {
            Amount = 20;
            Radius = 140;
            Threshold = 0;
            // Glow modes default to radius 140 and plain sharpening to 60. The constructors set
            // the mode before Init so this choice sees it. Repeating 140 after the line above is a
            // no-op in the Radius setter because the value is unchanged.
            if (glow || neonglow)
                Radius = 140;
            else
                Radius = 60;
            Luminance = false;
            neoncolor = Color.BlueViolet;
            // Set last because the Amount, Threshold and Luminance setters above cleared it, so
            // the next Apply rebuilds the blur.
            newRadius = true;
            newColor = true;
        }

        /// <summary>
        /// Tint for the neon pass. Changing it through NeonColor sets newColor.
        /// </summary>
        private Color neoncolor = Color.BlueViolet;
        /// <summary>
        /// newRadius asks Apply to rebuild the cached blur, and newColor gates the neon pass in
        /// Apply.
        /// </summary>
        public bool newRadius = true;
        public bool newColor = true;

        public override void Open(String file)
        {
            String[] tokens = FilterIO.Split(file);
            int index = 0;
            // Reads tokens in the order Save writes them: three integers, then the glow, neon glow
            // and luminance flags, then the color. glow and neonglow bypass their setters, so both
            // may end up true.
            Amount = int.Parse(tokens[index++]);
            Radius = int.Parse(tokens[index++]);
            Threshold = int.Parse(tokens[index++]);
            glow = bool.Parse(tokens[index++]);
            neonglow = bool.Parse(tokens[index++]);
            Luminance = bool.Parse(tokens[index++]);
            neoncolor = FilterIO.StringToColor(tokens[index++]);
            newRadius = true;
            newColor = true;
        }

        public override String Save()
        {
            FilterIO filterIO = new FilterIO();

            // Three groups joined by SEPERATOR, in the same order Open reads them back.
            return filterIO.SaveInt3(Amount, Radius, Threshold) + filterIO.SEPERATOR +
                   filterIO.SaveBool3(glow, neonglow, Luminance) + filterIO.SEPERATOR + 
                   filterIO.SaveColor1 (neoncolor);
        }

		/// <summary>
		/// Returns the filter's name.
		/// </summary>
		public override string Name()
		{
            if (glow)
                return "Glow";
            else if (neonglow)
                return "Neonglow";
            else
                return "Unsharp Mask";
		}

        public override int GetParamCount()
        {
            return 20;
        }

        public override void SetParam(int index)
        {
            // Presets 5 to 100 in steps of 5: index 0 gives 5 and index 19 gives 100, all inside
            // Amount's range.
            Amount = 5  + 5  * index;
        }

        public override String GetParamName(int index)
        {
            return "Amount = " + (5  + 5  * index).ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnsharpMask"/> class.
        /// </summary>
        public UnsharpMask() { Init(); }

        /// <summary>
        /// Setting the mode before Init lets Init choose the 140 radius for glow.
        /// </summary>
        public UnsharpMask(bool glow) { Glow = glow; Init(); }

        /// <summary>
        /// The int argument only tells this overload apart from the glow one.
        /// </summary>
        public UnsharpMask(bool neonglow, int dummy) { NeonGlow = neonglow; Init(); }

        /// <summary>
        /// Gets or sets the unsharp amount.
        /// </summary>
        /// <remarks>Minimum = 0, Maximum = 100</remarks>
        public int Amount
        {
            get { return amount; }
            set
            {
                if (value >= 0 && value <= 100)
                    amount = value;
                // Every setter except Radius and NeonColor clears newRadius, so changing amount or
                // threshold lets Apply reuse the cached blur of the same image and radius.
                newRadius = false;
            }
        }

        /// <summary>
        /// Gets or sets the blur radius.
        /// </summary>
        /// <remarks>Minimum = 4, Maximum = 200</remarks>
        public int Radius
        {
            get { return radius; }
            set
            {
                // Only an in-range value that differs from the current radius marks the blur
                // stale. Setting the same radius keeps the cache usable.
                if (value >= 4 && value <= 200 && value != radius)
                {
                    radius = value;
                    newRadius = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the threshold.
        /// </summary>
        /// <remarks>Minimum = 0, Maximum = 100</remarks>
        public int Threshold
        {
            get { return threshold; }
            set
            {
                if (value >= 0 && value <= 100)
                    threshold = value;
                newRadius = false;
            }
        }

        /// <summary>
        /// Gets or sets the whether to preserve luminance value while applying bluring filter.
        /// </summary>
        public bool Luminance
        {
            get { return luminance; }
            set
            {
                luminance = value;
                newRadius = false;
            }
        }

        /// <summary>
        /// Gets or sets the whether to do a glowing effect. It's otherwise known as the Gradient Glow effect.
        /// </summary>
        public bool Glow
        {
            get { return glow; }
            set
            {
                glow = value;
                // Turning glow on switches neon glow off; turning it off leaves neon glow as it
                // was.
                if (glow)
                    neonglow = false;
                newRadius = false;
            }
        }

        /// <summary>
        /// Gets or sets the whether to do a glowing effect apply tine, colorized edges.
        /// </summary>
        public bool NeonGlow
        {
            get { return neonglow; }
            set
            {
                neonglow = value;
                if (neonglow)
                    glow = false;
                newRadius = false;
            }
        }

				/// <summary>
        /// Gets or sets the neon background color.
        /// </summary>
        public Color NeonColor
        {
            get { return neoncolor; }
            set 
			{ 
				neoncolor = value;
                // Marks only the neon pass as due and leaves the blur flag alone, though Apply
                // rebuilds the blur whenever neon glow is on.
                newColor = true;
            }
        }

        /// <summary>
        /// Builds a neon-tinted inverse of the source: each channel is the neon channel times 255
        /// minus the source channel, over 255. A neon red of 200 on a source red of 55 gives
        /// 200*200/255 = 156, and white source pixels become black. Bytes sit in blue, green, red
        /// order, so offset 2 is red.
        /// </summary>
        private unsafe Bitmap FilterNeonGlow(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            Bitmap dstImg = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            int offset = srcData.Stride - width * 3;
            byte* pixelBuffer = (byte*)srcData.Scan0.ToPointer();
            byte* resultBuffer = (byte*)dstData.Scan0.ToPointer();

            for (int y = 0; y < height;y++) {
                for(int x=0;x<width;x++) {
                    *(resultBuffer+2) = (byte)(((neoncolor.R * (255 - *(pixelBuffer+2))) / 255));
                    *(resultBuffer+1) = (byte)(((neoncolor.G * (255 - *(pixelBuffer+1))) / 255));
                    *(resultBuffer+0) = (byte)(((neoncolor.B * (255 - *(pixelBuffer+0))) / 255));
                    pixelBuffer += 3;
                    resultBuffer += 3;
                }
                // Skips the row padding on both buffers before the next row.
                pixelBuffer  += offset;
                resultBuffer += offset;
            }
            dstImg.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);
            
            return ApplyBrush(srcImg, dstImg);
        }

        /// <summary>
        /// Cached blur of bmgSource at bmgRadius. It is owned by this filter and disposed when
        /// replaced.
        /// </summary>
        private Bitmap bmg = null;
        // The image and radius bmg was blurred from; a different one rebuilds bmg.
        private Bitmap bmgSource = null;
        private int bmgRadius;

        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            int width  = srcImg.Width;
            int height = srcImg.Height;
            Bitmap dstImg = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            Bitmap neonImg = null;
            // The neon image stands in for the source for the rest of Apply, including the blur,
            // the locks and ApplyBrush.
            if(neonglow && newColor)
                srcImg = neonImg = FilterNeonGlow(srcImg);

            // The cached blur bmg is rebuilt when the radius or the source image changed or neon
            // is active, because the neon source differs each time. Otherwise an earlier blur of
            // the same image is reused.
            if(newRadius || neonglow || null == bmg || bmgSource != srcImg || bmgRadius != radius)
            {
                if(null != bmg)
                {
                    // Disposes the previous cached blur before replacing it.
                    bmg.Dispose();
                    bmg=null;
                }
                Blur blur = new Blur(radius);
                bmg=blur.Apply(srcImg);
                bmgSource = srcImg;
                bmgRadius = radius;
            }
            // Marks the cache stale after every run, so the next Apply rebuilds it unless a setter
            // such as Amount clears the flag in between.
            newRadius=true;
            BitmapData bmgData=bmg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            // Row padding, used for all three buffers because each is locked as 24bpp at the same
            // width.
            int offset = srcData.Stride - width * 3;
            byte r,g,b;
            byte* blurBuffer=(byte*)bmgData.Scan0.ToPointer();
            byte* pixelBuffer=(byte*)srcData.Scan0.ToPointer();
            byte* resultBuffer=(byte*)dstData.Scan0.ToPointer();

            for (int y = 0; y < height;y++) { 
                for(int x=0;x<width;x++) {
                    if (glow || neonglow)
                    {
                        // Glow adds a share of the blur on top of a boosted source. With amount
                        // 20, source 100 and blur 150 this gives (120*100 + 20*150)/100 = 150,
                        // clamped to 0..255.
                        r = (byte)(Math.Max(0, Math.Min(255, (((amount + 100) * (*(pixelBuffer+2)) + (amount * (*(blurBuffer+2)))) / 100))));
                        g = (byte)(Math.Max(0, Math.Min(255, (((amount + 100) * (*(pixelBuffer+1)) + (amount * (*(blurBuffer+1)))) / 100))));
                        b = (byte)(Math.Max(0, Math.Min(255, (((amount + 100) * (*(pixelBuffer+0)) + (amount * (*(blurBuffer+0)))) / 100))));
                    }
                    else
                    {
                        //unsharp effect, red
                        if (Math.Abs(*(pixelBuffer + 2) -  *(blurBuffer + 2)) >= threshold)
                        {
                            // Equals source + amount*(source - blur)/10, which pushes the channel
                            // away from its blur: amount 20, source 100 and blur 90 give (3000 -
                            // 1800)/10 = 120. Channels whose difference from the blur is under
                            // threshold keep the source value, and threshold 0 sharpens every
                            // channel.
                            r = (byte)(Math.Max(0, Math.Min(255, ((amount + 10) * (*(pixelBuffer+2)) - (amount * (*(blurBuffer+2)))) / 10)));
                        }
                        else
                        {
                            r = *(pixelBuffer + 2);
                        }

                        //unsharp effect, green
                        if (Math.Abs(*(pixelBuffer + 1) - *(blurBuffer + 1)) >= threshold)
                        {
                            g = (byte)(Math.Max(0, Math.Min(255, ((amount + 10) * (*(pixelBuffer+1)) - (amount * (*(blurBuffer+1)))) / 10)));
                        }
                        else
                        {
                            g = *(pixelBuffer + 1);
                        }

                        //unsharp effect, blue
                        if (Math.Abs(*(pixelBuffer + 0) - *(blurBuffer + 0)) >= threshold)
                        {
                            b = (byte)(Math.Max(0, Math.Min(255, ((amount + 10) * (*(pixelBuffer + 0)) - (amount * (*(blurBuffer + 0)))) / 10)));
                        }
                        else
                        {
                            b = *(pixelBuffer + 0);
                        }
                    }

                    if (luminance)
                    {
                        // preserve hue and saturation from original image
                        Color hsb=Color.FromArgb(*(pixelBuffer + 2),*(pixelBuffer + 1),*(pixelBuffer + 0));
                        
                        RGB rgb = new RGB();
                        // Keeps the source pixel's hue, truncated to whole degrees, and its
                        // saturation. Only the brightness of the computed color is taken before
                        // converting back into rgb.
                        HSL hsl = new HSL((int)hsb.GetHue(),hsb.GetSaturation(),Color.FromArgb(r,g,b).GetBrightness());
                        Velnefen.ColorConverter.HSL2RGB(hsl,rgb);
                        *(resultBuffer + 2) = rgb.Red;
                        *(resultBuffer + 1) = rgb.Green;
                        *(resultBuffer + 0) = rgb.Blue;
                    }
                    else
                    {
                        *(resultBuffer + 2) = r;
                        *(resultBuffer + 1) = g;
                        *(resultBuffer + 0) = b;
                    }
                    blurBuffer+=3;
                    pixelBuffer  += 3;
                    resultBuffer += 3;
                }
                blurBuffer+=offset;
                pixelBuffer  += offset;
                resultBuffer += offset;
            }

            bmg.UnlockBits(bmgData);
            dstImg.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);
            
            // ApplyBrush gets the source in use, which may be the neon image, so that image is
            // disposed only after this call.
            dstImg = ApplyBrush(srcImg, dstImg);
            if (neonImg != null)
                neonImg.Dispose();
            return dstImg;
        }
    }	
}
