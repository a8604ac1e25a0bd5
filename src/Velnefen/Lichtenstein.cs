using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Velnefen {
	// Lichtensteinfilter
	/// <summary>
    /// Performs Lichtenstein filtering.
    /// </summary>
	public sealed class Lichtenstein : Filter {
		/// <summary>
		/// Initializes the Lichtenstein filter method and the default values.
		/// </summary>
		public override void Init() {
			// Only skin starts with dots; the other five regions are solid. Yellow has no style or
			// size and is always solid.
			SkinStyle = LichStyle.Dots;
			BlueStyle = RedStyle = GreenStyle = DarkblueStyle = BlackStyle = LichStyle.Solid;
			SkinSize = BlueSize = RedSize = GreenSize = DarkblueSize = BlackSize = 10;
			SkinColor = Color.FromArgb(255, 128, 128);
			blueColor = Color.FromArgb(60, 70, 200);
			RedColor = Color.FromArgb(208, 16, 16);
			GreenColor = Color.FromArgb(0, 96, 0);
			darkblueColor = Color.FromArgb(0, 0, 96);
			YellowColor = Color.FromArgb(255, 240, 30);
			BlackColor = Color.Black;
			// 100 means no gamma change; Apply divides by 100, so 150 gives 1.5.
			Gamma = 100;
			Skin = 40;
			Lightblue = 50;
			Red = 130;
			Green = 180;
			Blue = 180;
			Yellow = 150;
			Black = 140;
			// Min goes through its setter, which ignores values outside 0..255.
			Min = 180;
			BlackLines = true;
		} // Init()

		/// <summary>
		/// Gets the name as string.
		/// </summary>
		public override string Name() {
			return "Lichtenstein";
		} // Name()

		/// <summary>
		/// Loads the filter from file.
		/// </summary>
		public override void Open(string file) {
			string[] words = FilterIO.Split(file);
			int pointer = 0;
			// The first 21 words are required and their order must match Save. A short text throws
			// IndexOutOfRangeException here.
			SkinStyle = (LichStyle)int.Parse(words[pointer++]);
			BlueStyle = (LichStyle) int.Parse(words[pointer++]);
			SkinSize = int.Parse(words[pointer++]);
			BlueSize = int.Parse(words[pointer++]);
			SkinColor = FilterIO.StringToColor(words[pointer++]);
			blueColor = FilterIO.StringToColor(words[pointer++]);
			RedColor = FilterIO.StringToColor(words[pointer++]);
			GreenColor = FilterIO.StringToColor(words[pointer++]);
			darkblueColor = FilterIO.StringToColor(words[pointer++]);
			YellowColor = FilterIO.StringToColor(words[pointer++]);
			BlackColor = FilterIO.StringToColor(words[pointer++]);
			Gamma = int.Parse(words[pointer++]);
			Skin = int.Parse(words[pointer++]);
			Lightblue = int.Parse(words[pointer++]);
			Red = int.Parse(words[pointer++]);
			Green = int.Parse(words[pointer++]);
			Blue = int.Parse(words[pointer++]);
			Yellow = int.Parse(words[pointer++]);
			Black = int.Parse(words[pointer++]);
			Min = int.Parse(words[pointer++]);
			BlackLines = bool.Parse(words[pointer++]);
			// The last eight words, four styles and four sizes, are optional. Missing ones keep
			// their current values, and a parse error ends reading silently, keeping whatever was
			// read before it.
			try {
				if (pointer < words.Length)
					RedStyle = (LichStyle)int.Parse(words[pointer++]);
				if (pointer < words.Length)
					GreenStyle = (LichStyle)int.Parse(words[pointer++]);
				if (pointer < words.Length)
					DarkblueStyle = (LichStyle)int.Parse(words[pointer++]);
				if (pointer < words.Length)
					BlackStyle = (LichStyle)int.Parse(words[pointer++]);
				if (pointer < words.Length)
					RedSize = int.Parse(words[pointer++]);
				if (pointer < words.Length)
					GreenSize = int.Parse(words[pointer++]);
				if (pointer < words.Length)
					DarkblueSize = int.Parse(words[pointer++]);
				if (pointer < words.Length)
					BlackSize = int.Parse(words[pointer++]);
			}
			catch { }
		}

		/// <summary>
		/// Saves the filter in a string.
		/// </summary>
		public override string Save() {
			FilterIO filterIO = new FilterIO();
			// The order must stay in step with Open: two styles, two sizes, seven colours, eight
			// thresholds, Min and BlackLines, then the optional four styles and four sizes.
			return ((int)SkinStyle) + filterIO.SEPERATOR +
					 ((int)BlueStyle) + filterIO.SEPERATOR +
					 filterIO.SaveInt2(SkinSize, BlueSize) + filterIO.SEPERATOR +
					 filterIO.SaveColor2(SkinColor, blueColor) + filterIO.SEPERATOR +
					 filterIO.SaveColor5(RedColor, GreenColor, darkblueColor, YellowColor, BlackColor) + filterIO.SEPERATOR +
					 filterIO.SaveInt8(Gamma, Skin, Lightblue, Red, Green, Blue, Yellow, Black) + filterIO.SEPERATOR +
					 filterIO.SaveInt1Bool1(Min, BlackLines) + filterIO.SEPERATOR +
					 ((int)RedStyle) + filterIO.SEPERATOR +
					 ((int)GreenStyle) + filterIO.SEPERATOR +
					 ((int)DarkblueStyle) + filterIO.SEPERATOR +
					 ((int)BlackStyle) + filterIO.SEPERATOR +
					 filterIO.SaveInt4(RedSize, GreenSize, DarkblueSize, BlackSize);
		} // Save()



		/// <summary>
		/// Gets or sets the color of the Skin.
		/// </summary>
		public Color SkinColor {
			get {
				return skinColor;
			}
			set {
				skinColor = value;
			}
		} // SkinColor
		/// <summary>
		/// Gets or sets the color of the Blue.
		/// </summary>
		public Color BlueColor {
			get {
				return blueColor;
			}
			set {
				blueColor = value;
			}
		} // BlueColor
		/// <summary>
		/// Gets or sets the color of the Red.
		/// </summary>
		public Color RedColor {
			get {
				return redColor;
			}
			set {
				redColor = value;
			}
		} // RedColor
		/// <summary>
		/// Gets or sets the color of the Green.
		/// </summary>
		public Color GreenColor {
			get {
				return greenColor;
			}
			set {
				greenColor = value;
			}
		} // GreenColor
		/// <summary>
		/// Gets or sets the color of the Darkblue.
		/// </summary>
		public Color DarkblueColor {
			get {
				return darkblueColor;
			}
			set {
				darkblueColor = value;
			}
		} // DarkblueColor
		/// <summary>
		/// Gets or sets the color of the Black.
		/// </summary>
		public Color BlackColor {
			get {
				return blackColor;
			}
			set {
				blackColor = value;
			}
		} // BlackColor
		/// <summary>
		/// Gets or sets the color of the Yellow.
		/// </summary>
		public Color YellowColor {
			get {
				return yellowColor;
			}
			set {
				yellowColor = value;
			}
		} // YellowColor
		/// <summary>
		/// Gets or sets the gamma correction value.
		/// </summary>
		public int Gamma {
			get {
				return gamma;
			}
			set {
				gamma = value;
			}
		}
		/// <summary>
		/// Gets or sets the skin threshold.
		/// </summary>
		public int Skin {
			get {
				return skin;
			}
			set {
				skin = value;
			}
		} // Skin
		/// <summary>
		/// Gets or sets the lightblue threshold.
		/// </summary>
		public int Lightblue {
			get {
				return lightblue;
			}
			set {
				lightblue = value;
			}
		} // Lightblue
		/// <summary>
		/// Gets or sets the red threshold.
		/// </summary>
		public int Red {
			get {
				return red;
			}
			set {
				red = value;
			}
		} // Red
		/// <summary>
		/// Gets or sets the green threshold.
		/// </summary>
		public int Green {
			get {
				return green;
			}
			set {
				green = value;
			}
		} // Green
		/// <summary>
		/// Gets or sets the blue threshold.
		/// </summary>
		public int Blue {
			get {
				return blue;
			}
			set {
				blue = value;
			}
		} // Blue
		/// <summary>
		/// Gets or sets the yellow threshold.
		/// </summary>
		public int Yellow {
			get {
				return yellow;
			}
			set {
				yellow = value;
			}
		} // Yellow
		/// <summary>
		/// Gets or sets the black threshold.
		/// </summary>
		public int Black {
			get {
				return black;
			}
			set {
				black = value;
			}
		} // Black
		/// <summary>
		/// Gets or sets the threshold for edgedetection.
		/// </summary>
		public int Min {
			get {
				return min;
			}
			set {
				// Out-of-range values are dropped without error, and the previous threshold is
				// kept.
				if (value >= 0 && value <= 255) {
					min = value;
				} // if
			} // set
		} // Min
		/// <summary>
		/// Gets or sets a value indicating whether draws image outlines.
		/// </summary>
		public bool BlackLines {
			get {
				return blackLines;
			}
			set {
				blackLines = value;
			}
		} // BlackLines
		/// <summary>
		/// Gets or sets the style of the Skin.
		/// </summary>
		public LichStyle SkinStyle {
			get {
				return skinStyle;
			}
			set {
				skinStyle = value;
			}
		} // SkinStyle
		/// <summary>
		/// Gets or sets the style of the Blue.
		/// </summary>
		public LichStyle BlueStyle {
			get {
				return blueStyle;
			}
			set {
				blueStyle = value;
			}
		} // BlueStyle
		/// <summary>
		/// Gets or sets the style of the red.
		/// </summary>
		public LichStyle RedStyle {
			get {
				return redStyle;
			}
			set {
				redStyle = value;
			}
		} // RedStyle
		/// <summary>
		/// Gets or sets the style of the green.
		/// </summary>
		public LichStyle GreenStyle {
			get {
				return greenStyle;
			}
			set {
				greenStyle = value;
			}
		} // GreenStyle
		/// <summary>
		/// Gets or sets the style of the darkblue.
		/// </summary>
		public LichStyle DarkblueStyle {
			get {
				return darkblueStyle;
			}
			set {
				darkblueStyle = value;
			}
		} // DarkblueStyle
		/// <summary>
		/// Gets or sets the style of the black.
		/// </summary>
		public LichStyle BlackStyle {
			get {
				return blackStyle;
			}
			set {
				blackStyle = value;
			}
		} // BlackStyle
		/// <summary>
		/// Gets or sets the size of the Skin.
		/// </summary>
		public int SkinSize {
			get {
				return skinSize;
			}
			set {
				skinSize = value;
			}
		} // SkinSize
		/// <summary>
		/// Gets or sets the size of the Blue.
		/// </summary>
		public int BlueSize {
			get {
				return blueSize;
			}
			set {
				blueSize = value;
			}
		} // BlueSize
		/// <summary>
		/// Gets or sets the size of the red.
		/// </summary>
		public int RedSize {
			get {
				return redSize;
			}
			set {
				redSize = value;
			}
		} // RedSize
		/// <summary>
		/// Gets or sets the size of the green.
		/// </summary>
		public int GreenSize {
			get {
				return greenSize;
			}
			set {
				greenSize = value;
			}
		} // GreenSize
		/// <summary>
		/// Gets or sets the size of the darkblue.
		/// </summary>
		public int DarkblueSize {
			get {
				return darkblueSize;
			}
			set {
				darkblueSize = value;
			}
		} // DarkblueSize
		/// <summary>
		/// Gets or sets the size of the black.
		/// </summary>
		public int BlackSize {
			get {
				return blackSize;
			}
			set {
				blackSize = value;
			}
		} // BlackSize

		/// <summary>
		/// Initializes a new instance of the Lichtenstein class.
		/// </summary>
	    public Lichtenstein() {
			Init();
		} // Ctor()


		/// <summary>
		/// Initializes a new instance of the Lichtenstein class.
		/// </summary>
		/// <param name="lichtenstein">Copy from object.</param>
		public Lichtenstein(Lichtenstein lichtenstein) {
			SkinStyle = lichtenstein.SkinStyle;
			BlueStyle = lichtenstein.BlueStyle;
			RedStyle = lichtenstein.RedStyle;
			GreenStyle = lichtenstein.GreenStyle;
			DarkblueStyle = lichtenstein.DarkblueStyle;
			BlackStyle = lichtenstein.BlackStyle;
			SkinSize = lichtenstein.SkinSize;
			BlueSize = lichtenstein.BlueSize;
			RedSize = lichtenstein.RedSize;
			GreenSize = lichtenstein.GreenSize;
			DarkblueSize = lichtenstein.DarkblueSize;
			BlackSize = lichtenstein.BlackSize;
			SkinColor = lichtenstein.SkinColor;
			blueColor = lichtenstein.blueColor;
			RedColor = lichtenstein.RedColor;
			GreenColor = lichtenstein.GreenColor;
			darkblueColor = lichtenstein.darkblueColor;
			YellowColor = lichtenstein.YellowColor;
			BlackColor = lichtenstein.BlackColor;
			Gamma = lichtenstein.Gamma;
			Skin = lichtenstein.Skin;
			Lightblue = lichtenstein.Lightblue;
			Red = lichtenstein.Red;
			Green = lichtenstein.Green;
			Blue = lichtenstein.Blue;
			Yellow = lichtenstein.Yellow;
			Black = lichtenstein.Black;
			Min = lichtenstein.Min;
			BlackLines = lichtenstein.BlackLines;
			// The cached edge image is not shared, so the copy builds its own on first use.
			thresholdChanged = true;
		} // Ctor()

		/// <summary>
		/// Gets or sets the color of the Skin.
		/// </summary>
		private Color skinColor;
		/// <summary>
		/// Gets or sets the color of the Blue.
		/// </summary>
		private Color blueColor;
		/// <summary>
		/// Gets or sets the color of the red.
		/// </summary>
		private Color redColor;
		/// <summary>
		/// Gets or sets the color of the green.
		/// </summary>
		private Color greenColor;
		/// <summary>
		/// Gets or sets the color of the darkblue.
		/// </summary>
		private Color darkblueColor;
		/// <summary>
		/// Gets or sets the color of the black.
		/// </summary>
		private Color blackColor;
		/// <summary>
		/// Gets or sets the color of the yellow.
		/// </summary>
		private Color yellowColor;
		/// <summary>
		/// Gets or sets the size of the Skin.
		/// </summary>
		private int skinSize;
		/// <summary>
		/// Gets or sets the size of the Blue.
		/// </summary>
		private int blueSize;
		/// <summary>
		/// Gets or sets the size of the red.
		/// </summary>
		private int redSize;
		/// <summary>
		/// Gets or sets the size of the green.
		/// </summary>
		private int greenSize;
		/// <summary>
		/// Gets or sets the size of the darkblue.
		/// </summary>
		private int darkblueSize;
		/// <summary>
		/// Gets or sets the size of the black.
		/// </summary>
		private int blackSize;
		/// <summary>
		/// Gets or sets the style of the Skin.
		/// </summary>
		private LichStyle skinStyle;
		/// <summary>
		/// Gets or sets the style of the Blue.
		/// </summary>
		private LichStyle blueStyle;
		/// <summary>
		/// Gets or sets the style of the red.
		/// </summary>
		private LichStyle redStyle;
		/// <summary>
		/// Gets or sets the style of the green.
		/// </summary>
		private LichStyle greenStyle;
		/// <summary>
		/// Gets or sets the style of the darkblue.
		/// </summary>
		private LichStyle darkblueStyle;
		/// <summary>
		/// Gets or sets the style of the black.
		/// </summary>
		private LichStyle blackStyle;
		/// <summary>
		/// Gets or sets the gamma correction value.
		/// </summary>
		private int gamma;
		/// <summary>
		/// Gets or sets the skin threshold.
		/// </summary>
		private int skin;
		/// <summary>
		/// Gets or sets the lightblue threshold.
		/// </summary>
		private int lightblue;
		/// <summary>
		/// Gets or sets the red threshold.
		/// </summary>
		private int red;
		/// <summary>
		/// Gets or sets the green threshold.
		/// </summary>
		private int green;
		/// <summary>
		/// Gets or sets the blue threshold.
		/// </summary>
		private int blue;
		/// <summary>
		/// Gets or sets the yellow threshold.
		/// </summary>
		private int yellow;
		/// <summary>
		/// Gets or sets the black threshold.
		/// </summary>
		private int black;
		/// <summary>
		/// Gets or sets the threshold for edgedetection.
		/// </summary>
		private int min;
		/// <summary>
		/// Gets or sets a value indicating whether draws image outlines.
		/// </summary>
		private bool blackLines;
		/// <summary>
		/// Gets or sets the black image.
		/// </summary>
		private Bitmap thresholdImg;
		/// <summary>
		/// Gets or sets a value indicating whether the Treshold has changed.
		/// </summary>
		public bool thresholdChanged = true;
        #region Private Methods

		/// <summary>
		/// Gets image with stripes.
		/// </summary>
		/// <param name="srcImg">Source image.</param>
		/// <param name="lichStyle">Style of lichtenstein filter.</param>
		/// <param name="color">Color of dots.</param>
		/// <param name="size">Size of dots.</param>
		public Bitmap GetStripes(Bitmap srcImg, LichStyle lichStyle, Color color, int size) {
			Shape stripes = new Shape(0);
			stripes.Type = ShapeType.Stripes1;
			// Stripes1 slants at 60 degrees; any other stripe style slants at 120.
			stripes.Angle = lichStyle == LichStyle.Stripes1 ? 60 : 120;
			stripes.Background = true;
			stripes.Color1 = color;
			stripes.Color2 = Color.White;
			// The count scales with image width over size, e.g. width 800 and size 10 give 160.
			// Size 0 throws DivideByZeroException.
			stripes.Count = 2 * srcImg.Width / size;
		    Bitmap result = stripes.Apply(srcImg);
		    // The Shape is disposed once its bitmap exists; the returned bitmap belongs to the
		    // caller.
		    stripes.Dispose();
		    return result;
		}
		/// <summary>
		/// Gets image with dots.
		/// </summary>
		/// <param name="srcImg">Source image.</param>
		/// <param name="color">Color of dots.</param>
		/// <param name="size">Size of dots.</param>
		public Bitmap GetDots(Bitmap srcImg, Color color, int size) {
			Shape dots = new Shape(0);
			dots.Type = ShapeType.Ellipse;
			dots.Angle = 0;
			dots.Background = true;
			dots.Border = false;
			dots.Color1 = color;
			dots.Color2 = color;
			dots.Color3 = Color.White;
			// Half the stripe count for the same size, e.g. width 800 and size 10 give 80. Size 0
			// throws DivideByZeroException.
			dots.Count = srcImg.Width / size;
			dots.Width = dots.Height = 80;
			dots.Shift = true;
		    Bitmap result = dots.Apply(srcImg);
		    dots.Dispose();
		    return result;
		}

        #endregion Private Methods

        #region Conversion Methods

		/// <summary>
		/// Applies filter.
		/// </summary>
		/// <param name="srcImg">Original image.</param>
		/// <returns>Image with applied filtering.</returns>
		public override Bitmap Apply(Bitmap srcImg) {
            #region Beginning of Lichtenstein
			int width = srcImg.Width;
			int height = srcImg.Height;
			Bitmap gammaImg = null;
			// Gamma 100 is the identity, so the image is only copied.
			if (gamma != 100) {
				GammaCorrection gammaCorrection = new GammaCorrection(gamma / 100.0);
				gammaImg = gammaCorrection.Apply(srcImg);
				gammaCorrection.Dispose();
				gammaCorrection = null;
			}
			else {
				// A copy is taken so it can be locked and disposed without touching the caller's
				// bitmap.
				gammaImg = (Bitmap) srcImg.Clone();
			} // if
			// create new image, with alpha, because MakeTransparent in libgdiplus keys out a colour
			// only in a bitmap that has an alpha channel
			Bitmap result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			// lock destination bitmap data
			BitmapData dstData = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			// lock source bitmap data
			BitmapData srcData = gammaImg.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			// Row padding in bytes at the end of each source row.
			int rowPadding = srcData.Stride - width * 3;

			// processing start
			#endregion Ending of Lichtenstein
			unsafe {
				// pointer to source image
				byte* src = (byte*) srcData.Scan0.ToPointer();
				// pointer to destination image
				byte* dst = (byte*) dstData.Scan0.ToPointer();
				// Bytes are in B, G, R order. The tests run in order and the first match wins:
				// skin, dark blue, light blue, red, green, yellow, black, otherwise white. Dark
				// blue uses the Blue threshold; with 180 that means red and green at most 128 and
				// blue at least 75.
				for (int y = 0; y < height; y++) {
					for (int x = 0; x < width; x++) {
						// Skin test with the default skin of 40: blue above 80, red between blue +
						// 35 and blue + 165, green between blue and blue + 70. R 230, G 150, B 120
						// passes.
						if (*(src) > 120 - skin && *(src + 2) > *(src) + 75 - skin && *(src + 2) < *(src) + 125 + skin && *(src + 1) > *(src) && *(src + 1) < *(src) + 30 + skin) {
							*(dst + 2) = skinColor.R;
							*(dst + 1) = skinColor.G;
							*(dst) = skinColor.B;
						}
						else if (*(src + 2) <= 128 && *(src + 1) <= 128 && 255 - blue <= *(src) && *(src) <= 255) {
							*(dst + 2) = darkblueColor.R;
							*(dst + 1) = darkblueColor.G;
							*(dst) = darkblueColor.B;
						}
						else if (*(src + 2) <= 140 + lightblue && *(src + 1) <= 140 + lightblue && *(src) >= 150 - lightblue) {
							*(dst + 2) = blueColor.R;
							*(dst + 1) = blueColor.G;
							*(dst) = blueColor.B;
						}
						else if (255 - red <= *(src + 2) && *(src + 2) <= 255 && *(src + 1) <= 128 && *(src) <= 128) {
							*(dst + 2) = redColor.R;
							*(dst + 1) = redColor.G;
							*(dst) = redColor.B;
						}
						else if (*(src + 1) + green - 200 > *(src + 2) && *(src + 1) > *(src)) {
							*(dst + 2) = greenColor.R;
							*(dst + 1) = greenColor.G;
							*(dst) = greenColor.B;
						}
						else if (255 - yellow <= *(src + 2) && *(src + 2) <= 255 && 255 - yellow <= *(src + 1) && *(src + 1) <= 255 && 0 <= *(src) && *(src) <= 128) {
							*(dst + 2) = yellowColor.R;
							*(dst + 1) = yellowColor.G;
							*(dst) = yellowColor.B;
						}
						else if (*(src + 2) <= black && *(src + 1) <= black && *(src) <= black) {
							*(dst + 2) = blackColor.R;
							*(dst + 1) = blackColor.G;
							*(dst) = blackColor.B;
						}
						else {
							*(dst + 2) = *(dst + 1) = *(dst) = 255;
						} // if
						src += 3;
						dst += 3;
					} // for
                    src += rowPadding;
					dst += rowPadding;
				} // for
			} // unsafe
			result.UnlockBits(dstData);
			// Unlock before Dispose; the gamma copy is not needed after classification.
			gammaImg.UnlockBits(srcData);
			gammaImg.Dispose();
			gammaImg = null;
			// Each call replaces the region of that colour with a dot or stripe pattern, and Solid
			// regions stay flat. Yellow has no overlay call.
			GetDots(ref result, skinStyle, skinColor, skinSize);
            GetDots(ref result, blueStyle, blueColor, blueSize);
            GetDots(ref result, redStyle, redColor, redSize);
            GetDots(ref result, greenStyle, greenColor, greenSize);
            GetDots(ref result, darkblueStyle, darkblueColor, darkblueSize);
            GetDots(ref result, blackStyle, blackColor, blackSize);
			if (blackLines) {
				// The edge image is rebuilt when it is missing or thresholdChanged is set;
				// otherwise the cached one is reused.
				if (thresholdImg == null || thresholdChanged) {
					if (thresholdImg != null) {
						thresholdImg.Dispose();
						thresholdImg = null;
					}
					Sobel sobelFilter = new Sobel();
					// Edges come from the original srcImg, not the gamma-corrected copy, so Gamma
					// does not move the outlines.
					Bitmap edgeDetectionImg = sobelFilter.Apply(srcImg);
					Threshold treshold = new Threshold(min, 255, Color.Black, Color.White);
					thresholdImg = new Bitmap(treshold.Apply(edgeDetectionImg));
					// White is made transparent (in the 32bpp ARGB copy just made, for the same
					// reason as result above), so drawing this image over the result adds only
					// its non-white pixels.
					thresholdImg.MakeTransparent(Color.White);
					edgeDetectionImg.Dispose();
					edgeDetectionImg = null;
					sobelFilter.Dispose();
					sobelFilter = null;
					treshold.Dispose();
					treshold = null;
				}
				// The outlines are drawn last so they lie on top of every dot and stripe pattern.
				Graphics graphics = Graphics.FromImage(result);
				graphics.DrawImage(thresholdImg, new Rectangle(0, 0, result.Width, result.Height), 1, 0, thresholdImg.Width - 1, thresholdImg.Height - 1, GraphicsUnit.Pixel);
				graphics.Dispose();
			}
			thresholdChanged = true;
			// processing end

			return result;
		} // Apply()
		/// <summary>
		/// Applies filter.
		/// </summary>
		/// <param name="dstImg">Destination image.</param>
		/// <param name="lichStyle">Style of lichtenstein filter.</param>
		/// <param name="color">Color of dots.</param>
		/// <param name="size">Size of dots.</param>
		private void GetDots(ref Bitmap dstImg, LichStyle lichStyle, Color color, int size) {
			// Errors are swallowed, so a failed overlay such as size 0 skips that region and the
			// remaining overlays still run.
			try {
				// Solid keeps the flat colour, and no pattern image is made.
				if (lichStyle == LichStyle.Solid) {
					return;
				}
				Bitmap patternImg = null;
				if (lichStyle == LichStyle.Dots) {
					patternImg = GetDots(dstImg, color, size);
				} else {
					patternImg = GetStripes(dstImg, lichStyle, color, size);
				} // if
				if (patternImg != null) {
					Graphics graphics = Graphics.FromImage(patternImg);
					if (dstImg != null) {
						// Pixels of exactly this colour become transparent, so the pattern shows
						// through only where this region was painted and every other pixel covers
						// it.
						dstImg.MakeTransparent(color);
						graphics.DrawImage(dstImg, new Rectangle(0, 0, dstImg.Width, dstImg.Height));
					} // if
					graphics.Dispose();
					// The old bitmap is disposed and the caller's reference moves to the new one,
					// which is why dstImg is passed by ref.
					dstImg.Dispose();
					dstImg = patternImg;
				} // if
			}
			catch { }
		}
		#endregion Conversion Methods
		#region IDisposable Member
		/// <summary>
		/// Performs application defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public override void Dispose() {
			if (thresholdImg != null) {
				thresholdImg.Dispose();
				thresholdImg = null;
			}
		}
		#endregion IDisposable Member
	} // Lichtenstein
} // namespace Velnefen
