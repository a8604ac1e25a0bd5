using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Velnefen {
	/// <summary>
	/// Performs a filtering by image correlation.
	/// </summary>
	public class Correlation : Filter {
		/// <summary>
		/// Initializes the Correlation filter method.
		/// <note>
		/// This methos do not reset the filter attributes to the default value.
		/// </note>
		/// </summary>
		public override void Init() {
			Grayscale = false;
			R = true;
			G = true;
			B = true;
		}

		/// <summary>
		/// Gets the name as string.
		/// </summary>
		public override string Name() {
			return "User Defined";
		} // Name()

		/// <summary>
		/// Loads the filter from file.
		/// </summary>
		public override void Open(string file) {
			string[] words = FilterIO.Split(file);
			// The last four words are the Grayscale, R, G and B flags and the rest form a square
			// kernel, so 29 words give a 5 x 5 kernel. The square root is truncated toward zero.
			int size = (int)Math.Sqrt(words.Length - 4);
			// An even size, or one below 3 or above 25, throws before anything is assigned, so the
			// current kernel and flags stay in place.
			if (size < 3 || size > 25 || size % 2 == 0) {
				throw new ArgumentException();
			} // if
			if (kernel != null) {
				kernel = null;
			} // if
			kernel = new int[size, size];
			// size must change together with the kernel, since Apply loops over size and not over
			// the array bounds.
			this.size = size;
			int pointer = 0;
			// Same order as Save, with the first index in the outer loop. Apply treats the first
			// index as the row, so the text lists the kernel row by row.
			for (int x = 0; x < size; x++) {
				for (int y = 0; y < size; y++) {
					kernel[x, y] = int.Parse(words[pointer++]);
				} // for
			} // for
			Grayscale = bool.Parse(words[pointer++]);
			R = bool.Parse(words[pointer++]);
			G = bool.Parse(words[pointer++]);
			B = bool.Parse(words[pointer++]);
		} // Open(file)

		/// <summary>
		/// Saves the filter in a string.
		/// </summary>
		public override string Save() {
			FilterIO filterIO = new FilterIO();
			string s = "";
			// Without a kernel only the four flags are written, and Open rejects that text because
			// its size check needs at least 3 x 3 values.
			if (kernel != null) {
				for (int x = 0; x < kernel.GetLength(0); x++) {
					for (int y = 0; y < kernel.GetLength(1); y++) {
						s += filterIO.SaveInt1(kernel[x, y]) + filterIO.SEPERATOR;
					} // for
				} // for
			} // if
			s += filterIO.SaveBool4(Grayscale, R, G, B);
			return s;
		} // Save()

		/// <summary>
		/// Initializes a new instance of the Correlation class.
		/// </summary>
		public Correlation() {}

		/// <summary>
		/// Initializes a new instance of the Correlation class.
		/// </summary>
		/// <param name="kernel">Standard kernel.</param>
		public Correlation(int[,] kernel) {
			Kernel = kernel;
			// Init turns on all three channels. The other constructors leave the flags as passed,
			// or at false.
			Init();
		} // Ctor()

		/// <summary>
		/// Initializes a new instance of the Correlation class.
		/// </summary>
		/// <param name="grayscale">Needed grayscale conversion before filtering?</param>
		/// <param name="r">Filter red?</param>
		/// <param name="g">Filter green?</param>
		/// <param name="b">Filter blue?</param>
		public Correlation(bool grayscale, bool r, bool g, bool b) {
			Grayscale = grayscale;
			R = r;
			G = g;
			B = b;
		} // Ctor()

		/// <summary>
		/// Initializes a new instance of the Correlation class.
		/// </summary>
		/// <param name="kernel">Standard kernel.</param>
		/// <param name="grayscale">Needed grayscale conversion before filtering?</param>
		/// <param name="r">Filter red?</param>
		/// <param name="g">Filter green?</param>
		/// <param name="b">Filter blue?</param>
		public Correlation(int[,] kernel, bool grayscale, bool r, bool g, bool b) {
			Kernel = kernel;
			Grayscale = grayscale;
			R = r;
			G = g;
			B = b;
		} // Ctor()
		#region Properties

		private bool mgrayscale;
		private bool mr, mg, mb;
		/// <summary>
		/// Gets or sets value indicating whether needed 'Mean Grayscale Conversion' before apply.
		/// </summary>
		public bool Grayscale {
			get {
				return mgrayscale;
			}
			set {
				mgrayscale = value;
			}
		} // Grayscale

		/// <summary>
		/// Gets or sets redfilter.
		/// </summary>
		public bool R {
			get {
				return mr;
			}
			set {
				mr = value;
			}
		} // R
		/// <summary>
		/// Gets or sets greenfilter.
		/// </summary>
		public bool G {
			get {
				return mg;
			}
			set {
				mg = value;
			}
		} // G
		/// <summary>
		/// Gets or sets bluefilter.
		/// </summary>
		public bool B {
			get {
				return mb;
			}
			set {
				mb = value;
			}
		} // B

		/// <summary>
		/// Gets or sets Kernel.
		/// </summary>
		public int[,] Kernel {
			set {
				// The kernel must be square with an odd side from 3 to 25 so that it has a centre
				// cell. A null value throws NullReferenceException here.
				int s = value.GetLength(0);
				if (s != value.GetLength(1) || s < 3 || s > 25 || s % 2 == 0) {
					throw new ArgumentException();
				} // if

				if (kernel != null) {
					kernel = null;
				} // if

				// The array is kept by reference, so later changes by the caller alter the filter.
				kernel = value;
				size = s;
			} // set
		} // Kernel - muss immer quadratisch (Länge=Breite) sein und die Länge muß mindestens 3 und maximal 25 sein. Auch müßen Längen ungerade sein
		#endregion Properties
		#region Methods
		/// <summary>
		/// Applies filter.
		/// It performs a filtering by image correlation.
		/// In a matrix view, the result of the convolution of A and B is
		/// <pre>
		///	  C =
		///	   g8 g7 g6
		///	   g5 g4 g3
		///	   g2 g1 g0
		///	   (.) (.) (.) (.) (.) (.) (.)
		///	        f8 f7 f6 f5 f4 f3 f2 f1 f0
		/// </pre>
		/// in this case the elements of C will be as follows:
		/// <pre>
		///	c4 = f3g0 + f4g1 + f5g2 + f6g3 + f7g4 + f8g5 + 0g6 + 0g7 + 0g8.
		/// </pre>
		/// The double subscripts denote the range (index) and domain (value) values,
		/// while the paren- thetic arguments denote the coordinate position of the arrays relative to each other.
		/// The parenthetic arguments compensate for the reversed index axis and the displacement of the F4 in location four.
		/// </summary>
		/// <param name="srcImg">Original image.</param>
		/// <returns>Image with applied filtering.</returns>
		public override Bitmap Apply(Bitmap srcImg) {
			// With no channel and no grayscale nothing would change, so a copy is returned without
			// running the kernel.
			if (!mgrayscale && !mr && !mg && !mb) { // sinnvoll
				return Image.Clone(srcImg);
			} // if
			#region Beginning of Corellations

			// srcImg is replaced by its grayscale version, and later steps read that version; the
			// brush still blends with the original. With Grayscale on, all three channels are
			// filtered whatever R, G and B say.
			Bitmap orgImg = srcImg;
			if(mgrayscale) {
				Grayscale24bppRgb gray = new Grayscale24bppRgb();
				srcImg = gray.Apply(srcImg);
			} // if
			#endregion Ending of Corellations
			#region Beginning of Filtering
			int width = srcImg.Width;
			int height = srcImg.Height;
			// lock source bitmap data
			BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			// create new image
			Bitmap result = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			// lock destination bitmap data
			BitmapData dstData = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			// Padding bytes at the end of each row. 24bpp rows are padded to a multiple of 4
			// bytes, e.g. width 5 gives 15 bytes, stride 16, add 1.
			int srcAdd = srcData.Stride - width * 3;
			int kernelSize = size;

			int dstAdd = dstData.Stride - width * 3;
			int x, y, k, l;
			int r, g, b;
			int weight;
			// Distance from the centre to the kernel edge, e.g. 2 for a 5 x 5 kernel.
			int offset = kernelSize >> 1;
			int weightSum;
			unsafe {
				byte* src = (byte*) srcData.Scan0.ToPointer();
				byte* dst = (byte*) dstData.Scan0.ToPointer();
				byte* p;
				for (y = 0; y < height; y++) {
					for (x = 0; x < width; x++) {
						// Untersuche für jede Farbe
						weightSum = 0;
						b = 0;
						g = 0;
						r = 0;
						for (k = 0; k < kernelSize; k++) {
							int dy = k - offset;
							int cy = y + dy;
							// In der Kernallänge ist er damit oben aus dem Bild draußen?
							if (cy < 0) {
								continue;
							} // if

							// cy only grows with k, so once a row lies below the image the
							// remaining rows do too.
							if (cy > height - 1) {
								break; // Da unten drausen, kann auch gleich abreißen
							} // if
							for (l = 0; l < kernelSize; l++) {
								// also in der Kernalbreite
								int dx = l - offset;
								int cx = x + dx;
								// Und er im Bild?
								if (cx < 0 || cx >= width) {
									continue;
								} // if

								// Weights apply unflipped, so kernel[0, 0] weighs the upper left
								// neighbour. Cells outside the image are skipped rather than
								// padded.
								weight = kernel[k, l];
								// The address is relative to src, which must point at the current
								// pixel; rows step by the source stride.
								p = src + dy * srcData.Stride + dx * 3; // Pixel auslesen
								// Only the weights of in-image cells are summed, so the divisor
								// shrinks at borders. A 3 x 3 box of ones divides by 9 inside the
								// image but by 4 at a corner.
								weightSum += weight;
								r += weight * (*(p + 2));  // Beispiel Kernel K3:
								g += weight * (*(p + 1));  //  g8 g7 g6
								b += weight * (*(p));      //  g5 g4 g3
								// Das B g0 wird zu (dem rechts unten) f0 usw. auf gleiche Kernelmitte gelegt
								// Hierbei ist g4 jenes B, welches wir ändern wollen und folglich f4 = g4
							} // for olive
						} // for dunkelblau
						// The sign of the weighted sums is kept and only the divisor is made
						// positive, e.g. a weight sum of -4 divides by 4.
						if (weightSum < 0) {
							weightSum = -weightSum;
						}

						// Weight sums of 0 or 1 leave the sums undivided. A sharpening kernel with
						// 9 in the centre and -1 around sums to 1 inside the image, but to 6 in a
						// corner, where it is divided.
						if (weightSum > 1) {
							b /= weightSum;
							g /= weightSum;
							r /= weightSum;
						}

						*(dst + 2) = (!mr && !mgrayscale) ? *(src + 2)
																   : (r > 255) ? (byte) 255
																			   : (r < 0) ? (byte) 0
																						 : (byte) r;
						*(dst + 1) = (!mg && !mgrayscale) ? *(src + 1) : (g > 255) ? (byte) 255 : (g < 0) ? (byte) 0 : (byte) g;
						*(dst) = (!mb && !mgrayscale) ? *(src) : (b > 255) ? (byte) 255 : (b < 0) ? (byte) 0 : (byte) b;

						// Each channel above was clamped to 0..255, and a channel that is switched
						// off copies the source byte unchanged.
						dst += 3;
						src += 3;
					} // for hellblau

                    // Skip row padding so src and dst start the next row at its first pixel.
                    src += srcAdd;
					dst += dstAdd;
				} // for blau
			} // unsafe
			result.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);
			if (srcImg != orgImg) {
				srcImg.Dispose();
			} // if
			#endregion Ending of Filtering
			return ApplyBrush(orgImg, result);
		} // Apply()
        #endregion Methods
		#region variables
		/// <summary>
		/// Kernel of filter.
		/// </summary>
		public int[,] kernel = null;
		/// <summary>
		/// Size of kernel.
		/// </summary>
		protected int size = 0;
		#endregion variables
	} // class Correlation
	/// <summary>
	/// Performs a filtering by image convolution
	/// </summary>
	/// <remarks>
	/// The convolution filter is the dual of the correlation filter
	///  and differs from correlation only in that the mask F is
	/// shifted by one instead of compared to itself. As a consequence,
	/// the output images of the convolution is a 180 reversed image of
	/// correlation. we know that convoluting A and B is the same as
	/// correlating A with B flipped about both axes. Again, we could
	/// implement convolution by reversing both the x and y dimensions
	/// of the mask first and then using correlation techniques, but we
	/// get the added convenience of a symmetrical mask in this case.
	/// For example, using th previous A * B example,
	/// <pre>
	///	  C =
	///	   g8 g7 g6
	///	   g5 g4 g3
	///	   g2 g1 g0
	///	   (0) (0) (0) (0) (0) (0) f8 f7 f6
	///	        0  0  0  0  0 f8 f7 f6 f5
	///	        0  0  0  0 f8 f7 f6 f5 f4
	///	        0  0  0  f8 f7 f6 f5 f4 f3
	///	        0  0  f8 f7 f6 f5 f4 f3 f2
	///	        0  f8 f7 f6 f5 f4 f3 f2 f1
	///	        f8 f7 f6 f5 f4 f3 f2 f1 f0
	/// </pre>
	/// </remarks>
	public class Convolution : Correlation {
    	/// <summary>
    	/// Initializes a new instance of the Convolution class.
    	/// </summary>
    	/// <param name="kernel">Standard kernel.</param>
		public Convolution(int[,] kernel) : base() {
			// Init is not called, so Grayscale, R, G and B stay false and Apply returns an
			// unchanged copy until a flag is set. The field is written directly, bypassing the
			// Kernel setter, so the size rules are checked again here.
			int s = kernel.GetLength(0);
			if(s!=kernel.GetLength(1) || s<3 || s>25 || s%2==0) {
				throw new ArgumentException();
			} // if
			// A new array is filled, so the caller's kernel stays as given.
			this.kernel = new int[s,s];
			size = s;
			// the kernel is flipped about both axes
			for (int y = 0; y < s; y++) {
				for (int x = 0; x < s; x++) {
					// Flip about both axes. For s = 3, cell [0, 0] takes [2, 2] and [0, 1] takes
					// [2, 1]. Correlation with the flipped kernel is convolution with the given
					// one.
					this.kernel[y, x] = kernel[s - y - 1, s - x - 1];
				} // for
			} // for
		} // Ctor()
	} // class Convolution
} // namespace Velnefen
