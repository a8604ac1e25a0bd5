using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen {
    /// <summary>
    /// Performs ordered dithering filtering through a threshold matrix.
    /// </summary>
	public class OrderedDithering : Filter {

		/// <summary>
		/// Initializes the Ordered Dithering filter method.
		/// <note>
		/// This methos do not reset the filter attributes to the default value.
		/// </note>
		/// </summary>
		public override void Init() {
		} // Init()
		/// <summary>
		/// The threshold matrix is tiled over the image; rows and cols must match its dimensions.
		/// </summary>
		private int rows = 4;
		private int cols = 4;
		private byte[,] matrix = {
									 {  15, 143,  47, 175 },
									 { 207,  79, 239, 111 },
									 {  63, 191,  31, 159 },
									 { 255, 127, 223,  95 }
								 };

		/// <summary>
		/// Initializes a new instance of the OrderedDithering class.
		/// </summary>
		public OrderedDithering() {
		} // Ctor()


		/// <summary>
		/// Initializes a new instance of the OrderedDithering class.
		/// </summary>
		/// <param name="matrix">Matrix filter used by processing.</param>
		public OrderedDithering(byte[,] matrix) {
			// The array is kept by reference. A dimension of 0 makes the modulo in Apply throw
			// DivideByZeroException.
			rows = matrix.GetLength(0);
			cols = matrix.GetLength(1);
			this.matrix = matrix;
		} // Ctor()


		/// <summary>
		/// Divides an image using Ordered Dithering.
		/// </summary>
		/// <param name="srcImg">The source image.</param>
		public override Bitmap Apply(Bitmap srcImg) {
			#region Beginning of Image
			int width = srcImg.Width;
			int height = srcImg.Height;
			// create new image
			Bitmap result = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			// lock destination bitmap data
			BitmapData dstData = result.LockBits(
				new Rectangle(0, 0, width, height),
				ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			// lock source bitmap data
			BitmapData srcData = srcImg.LockBits(
				new Rectangle(0, 0, width, height) ,
				ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb );
			// Row padding in bytes at the end of each source row.
			int	srcAdd = srcData.Stride - width * 3;

			// processing start
			#endregion Beginning of Image
			#region Beginning of Dithering
			unsafe {
				// pointer to source image
				byte * src = (byte *) srcData.Scan0.ToPointer();
				// pointer to destination image
				byte * dst = (byte *) dstData.Scan0.ToPointer();
				byte threshold, gray;
				for (int y = 0; y < height; y++) {
					for (int x = 0; x < width; x++) {
						// Grayscale berechnen
						gray = (byte) (0.2125f * *(src + RGB.R) + 0.7154f * *(src + RGB.G) + 0.0721f * *(src + RGB.B));

						// Gray uses weights summing to 1, so it stays within 0..255. The matrix
						// cell repeats every rows by cols pixels, and gray equal to the threshold
						// becomes black: gray 100 against 79 turns white, against 143 black.
						threshold = matrix[y % rows, x % cols];
						gray = (byte) ((gray <= threshold) ? 0 : 255);
						*(dst + RGB.R) = *(dst + RGB.G) = *(dst + RGB.B) = gray;
						src += 3;
						dst += 3;
					} // for
                    src += srcAdd;
					dst += srcAdd;
				} // for
			} // unsafe
			result.UnlockBits(dstData);
			srcImg.UnlockBits(srcData);
			#endregion Ending of Dithering
			return ApplyBrush(srcImg, result);
		} // Apply()
	} // class OrderedDithering
	/// <summary>
	/// Performs bayer dithering filtering.
	/// </summary>
	public sealed class BayerDithering : OrderedDithering {
     	/// <summary>
    	/// Initializes a new instance of the BayerDithering class.
    	/// </summary>
		public BayerDithering() : base(new byte[,] {
													   {   0, 192,  48, 240 },
													   { 128,  64, 176, 112 },
													   {  32, 224,  16, 208 },
													   { 160,  96, 144,  80 }
												   } )
												   {
		} // Ctor()
	} // class BayerDithering
} // namespace Velnefen
