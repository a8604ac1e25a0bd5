/*
 * Shifts the red, green and blue channels of an image independently by a percentage from -100 to
 * 100. A negative setting moves each byte toward 0 and a positive one moves it toward 255. The
 * three settings sit in fields behind range-checked properties, and are set by Init, the
 * constructors, Open or one of SetParam's 24 presets, then written back by Save. Apply reads those
 * fields for every pixel of a 24-bit copy and passes the source and the result to ApplyBrush,
 * which gives the returned bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen
{
    // RedGreenBlue
    public sealed class Redgreenblue : Filter
    {
		#region Fields
		/// <summary>
		/// Percentages in -100..100, kept in range by the property setters; Apply reads these
		/// fields directly.
		/// </summary>
		private int red;
		private int green;
		private int blue;
		#endregion
		
        #region Override
        public override void Init()
        {
            Red = 0;
            Green = 0;
            Blue = 0;
        }
        public override string Name()
        {
            return "Red Green Blue";
        }
        public override void Open(string file)
        {
            // Expects the three values in red, green, blue order, the same order Save writes;
            // int.Parse throws on non-numeric text, and an out-of-range number is ignored by the
            // setter, so that channel keeps its previous value.
            string[] paras = FilterIO.Split(file);
            Red = int.Parse(paras[0]);
            Green = int.Parse(paras[1]);
            Blue = int.Parse(paras[2]);
        }
        public override string Save()
        {
            FilterIO fio = new FilterIO();
            return fio.SaveInt3(Red, Green, Blue);
        }
        /// <summary>
        /// Eight presets per channel, in red, green, blue order.
        /// </summary>
        public override int GetParamCount()
        {
            return 24;
        }
        public override void SetParam(int index)
        {
            // Each band steps through -70, -50, -30, -10, 10, 30, 50, 70; for example index 10
            // gives Green = -70 + 20*2 = -30 and zeroes the other two channels.
            if (index < 8)
            {
                Red = -70 +20*index;
                Green = 0;
                Blue = 0;
            }
            else if (index < 16)
            {
                Red = 0;
                Green = -70 + 20 * (index - 8);
                Blue = 0;
            }
            else
            {
                Red = 0;
                Green = 0;
                Blue = -70 + 20 * (index-16);
            }
        }
        /// <summary>
        /// Names the preset that SetParam would apply, and leaves the current Red, Green and Blue
        /// as they are.
        /// </summary>
        public override string GetParamName(int index)
        {
            // index % 8 gives the step within a band, so the text matches what SetParam(index)
            // sets for indices 0 to 23.
            int value = -70 + 20 * (index % 8);
            return "Red = " + (index < 8 ? value : 0).ToString() + ", Green = " + (index >= 8 && index < 16 ? value : 0).ToString() + ", Blue = " + (index >= 16 ? value : 0).ToString();
        }
        #endregion
		#region Constructor
		public Redgreenblue()
        {
            Init();
        }
        /// <summary>
        /// Does not call Init; an argument outside -100..100 is dropped by its setter, leaving that
        /// field at its default of 0.
        /// </summary>
        public Redgreenblue(int red, int green,int blue)
		{
            Red = red;
			Green = green;
            Blue = blue;
		}
		#endregion
        #region Properties
        public int Red
        {
            get
            {
                return red;
            }
            set
            {
                // Keeping the range at -100..100 keeps Apply's results within a byte: -100 gives v
                // - v = 0, and 100 gives v + (255 - v) = 255.
                if (value >= -100 && value <= 100)
                {
                    red = value;
                }
            }
        }
        public int Green
        {
            get
            {
                return green;
            }
            set
            {
                if (value >= -100 && value <= 100)
                {
                    green = value;
                }
            }
        }
        public int Blue
        {
            get
            {
                return blue;
            }
            set
            {
                if (value >= -100 && value <= 100)
                {
                    blue = value;
                }
            }
        }
		#endregion
		
		#region Apply
		public override unsafe Bitmap Apply (Bitmap srcImg)
        {            
            int width = srcImg.Width;
			int height = srcImg.Height;
            // The output is always 24bpp, and the source is locked in the same format, so both
            // buffers use 3 bytes per pixel.
            Bitmap dstImg = new Bitmap(width,height,PixelFormat.Format24bppRgb);
			BitmapData dstData = dstImg.LockBits(new Rectangle(0, 0, width, height),ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height),ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			// Stride padding at the end of each row, skipped after every row; it is taken from the
			// source and used for both buffers.
			int offset = srcData.Stride-width*3;
			
			byte* src,dst;
			int i,j;
			src = (byte *)(srcData.Scan0.ToPointer());
			dst = (byte *)(dstData.Scan0.ToPointer());
			
			for (i=0; i<height; i++)
			{
				for (j=0; j<width; j++)
				{
					// Worked example: a byte of 200 with red -50 gives 200 + 200*-50/100 = 100; a
					// byte of 100 with red 50 gives 100 + 155*50/100 = 177, since integer division
					// truncates 77.5.
					if (red == 0)
					{
						*(dst+RGB.R) = *(src+RGB.R);
					}
					else if (red < 0)
					{
						*(dst+RGB.R) = (byte)(*(src+RGB.R) + *(src+RGB.R) * red / 100);
					}
					else
					{
						*(dst+RGB.R) = (byte)(*(src+RGB.R) + (255 - *(src+RGB.R)) * red / 100);
					}
					if (green == 0)
					{
						*(dst+RGB.G) = *(src+RGB.G);
					}
					else if (green < 0)
					{
						*(dst+RGB.G) = (byte)(*(src+RGB.G) + *(src+RGB.G) * green / 100);				
					}
					else
					{
						*(dst+RGB.G) = (byte)(*(src+RGB.G) + (255 - *(src+RGB.G)) * green / 100);				
					}
					// Blue is read and written at the pixel pointer itself, with no RGB offset.
					if (blue == 0)
					{
						*dst = *src;
					}
					else if (blue < 0)
					{
						*dst = (byte)(*src + *src * blue / 100);
					}
					else
					{
						*dst = (byte)(*src + (255 - *src) * blue / 100);
					}

					// Advance one 3-byte pixel in both buffers.
					src += 3;
					dst += 3;
				}
				src += offset;
				dst += offset;
			}
            // Both bitmaps are unlocked before ApplyBrush receives them.
            dstImg.UnlockBits(dstData);
            srcImg.UnlockBits(srcData);
			return ApplyBrush(srcImg,dstImg);
		}
		#endregion
	}
}
