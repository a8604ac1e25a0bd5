using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Velnefen
{
    public class Noise : Filter
    {
        private int amount;
        private bool uniform;
        
        public Noise()
        {
            this.Init();
        }

        public Noise(int amount, bool uniform)
        {
            this.Amount = amount;
            this.Uniform = uniform;
        }

        public int Amount
        {
            get
            {
                return this.amount;
            }
            set
            {
                if (value >= 0 && value <= 100)
                {
                    this.amount = value;
                }
            }
        }
        
        public bool Uniform
        {
            get
            {
                return uniform;
            }
            set
            {
                uniform = value;
            }
        }
		
		public override void Init() {
			Amount = 20;
			Uniform = false;
		}
		
        public override string Name()
        {
            return "Noise";
        }
		
		/// <summary>
		/// Writes a 24-bit copy with random offsets added per pixel and clamped to 0..255, then
		/// brushes it over the source.
		/// </summary>
		public override Bitmap Apply(Bitmap srcImg) {
			// get image dimension
			int width = srcImg.Width;
			int height = srcImg.Height;

			// lock source bitmap data
			BitmapData srcData = srcImg.LockBits(
				new Rectangle(0, 0, width, height),
			    ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

			// create new image
			Bitmap dstImg = new Bitmap(width, height, PixelFormat.Format24bppRgb);

			// lock destination bitmap data
			BitmapData dstData = dstImg.LockBits(
				new Rectangle( 0, 0, width, height ),
			    ImageLockMode.ReadWrite, dstImg.PixelFormat);

			// skip bytes
			int offset = srcData.Stride - width * 3;

			// create random generator
			Random rand = new Random();

			int k = 0;

			// do the job
			unsafe
			{
				byte * src = (byte*) srcData.Scan0.ToPointer( );
				byte * dst = (byte*) dstData.Scan0.ToPointer( );

				// for each line
				for ( int y = 0; y < height; y++ )
				{
					// for each pixel
					for ( int x = 0; x < width; x++, src += 3, dst += 3 )
					{
						if (uniform)
						{
							// rand.Next(amount) is 0..amount-1, so with amount 20 k ranges -10..9;
							// amount 0 gives k = 0. One k is shared by all three channels so only
							// brightness is jittered.
							k = rand.Next(amount) - amount / 2;

							dst[RGB.R] = (byte) Math.Min(255, Math.Max(0, src[RGB.R] + k));
							dst[RGB.G] = (byte) Math.Min(255, Math.Max(0, src[RGB.G] + k));
							dst[RGB.B] = (byte) Math.Min(255, Math.Max(0, src[RGB.B] + k));
						}
						else
						{
							// noise red
							dst[RGB.R] = (byte) Math.Min(255, Math.Max(0, src[RGB.R] + rand.Next(amount) - amount / 2));

							// noise green
							dst[RGB.G] = (byte) Math.Min(255, Math.Max(0, src[RGB.G] + rand.Next(amount) - amount / 2));

							// noise blue
							dst[RGB.B] = (byte) Math.Min(255, Math.Max(0, src[RGB.B] + rand.Next(amount) - amount / 2));
						}
					}
					// The source is locked as 24-bit like the destination, so one stride padding
					// serves both pointers.
					src += offset;
					dst += offset;
				}
			}

			// unlock bitmaps
			dstImg.UnlockBits( dstData );
			srcImg.UnlockBits( srcData );

			// Both bitmaps must be unlocked before the brush reads them.
			return this.ApplyBrush(srcImg, dstImg);
		}

		public override void Open(string file) {
			string[] tokens = FilterIO.Split(file);
			// Expects the amount first and a bool text second, as SaveInt1Bool1 writes them.
			this.Amount = int.Parse(tokens[0]);
			this.Uniform = bool.Parse(tokens[1]);
		}
		
		/// <summary>
		/// Save the settings of the filter
		/// </summary>
		public override string Save() {
			FilterIO FilterIO = new FilterIO();
			return FilterIO.SaveInt1Bool1(this.Amount, this.Uniform);
		}
		
		/// <summary>
		/// Get the number of possible parameters for the filter
		/// </summary>
		public override int GetParamCount() {
			return 20;
		}
		
		/// <summary>
		/// (The set of parameters is linear not multidimensional,
		/// so an index is the parameter to use for this filter,
		/// and the index of the next parameter.)
		/// </summary>
		/// <param name="index">Get the new parameters for this filter</param>
		public override void SetParam(int index) {
			// Index 0 to 19 gives amount 5 to 100 in steps of 5; index 20 and above exceed 100 and
			// are ignored.
			Amount = 5 + (5 * index);
		}
		
		/// <summary>
		/// Get the name of the parameter.
		/// </summary>
		public override string GetParamName(int index) {
			// Names the amount that SetParam would set for the index, and leaves Amount as it is.
			return "Amount = " + (5 + (5 * index)).ToString();
		}
    }
}
