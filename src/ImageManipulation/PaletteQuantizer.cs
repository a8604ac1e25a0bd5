using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImageManipulation
{
	internal class PaletteQuantizer : Quantizer
	{
		private Hashtable _colorMap;
		private Color[] _colors;

		/// <summary>
		/// The palette is copied into an array, so later changes to the ArrayList do not affect
		/// matching.
		/// </summary>
		public PaletteQuantizer(ArrayList palette) : base(true)
		{
			_colorMap = new Hashtable();
			_colors = new Color[palette.Count];
			palette.CopyTo(_colors);
		}

		protected override unsafe byte QuantizePixel(Quantizer.Color32* pixel)
		{   
			byte colorIndex = 0;
			// The whole ARGB value is the cache key, so colours that differ only in alpha are
			// matched and cached separately.
			int colorHash = pixel->ARGB;

			// Check if the color is in the lookup table
			if (_colorMap.ContainsKey(colorHash))
				colorIndex = (byte)_colorMap[colorHash];
			else
			{
				// Not found, i.e. has to be matched

				if (pixel->Alpha == 0)
				{
					// Transparent. Lookup the first color with an alpha value of 0
					for (int i = 0; i < _colors.Length; i++)
					{
						// If no palette entry has alpha 0, the index stays at its initial 0.
						if (_colors[i].A == 0)
						{
							colorIndex = (byte)i;
							break;
						}
					}
				}
				else
				{
					// Not transparent...
					int leastDistance = int.MaxValue;
					int red = pixel->Red;
					int green = pixel->Green;
					int blue = pixel->Blue;

					// Loop through the entire palette, looking for the closest color match
					for (int i = 0; i < _colors.Length; i++)
					{
						Color paletteColor = _colors[i];

						int redDistance = paletteColor.R - red;
						int greenDistance = paletteColor.G - green;
						int blueDistance = paletteColor.B - blue;

						// Squared RGB distance with alpha ignored. For example, (10,20,30) against
						// (13,24,30) gives 9+16+0 = 25. The strict comparison below makes ties
						// keep the earliest palette entry.
						int distance = (redDistance * redDistance) + (greenDistance * greenDistance) + (blueDistance * blueDistance);

						if (distance < leastDistance)
						{
							colorIndex = (byte)i;
							leastDistance = distance;

							// And if it's an exact match, exit the loop
							if (distance == 0)
								break;

						}
					}
				}

				// Now I have the color, pop it into the hashtable for next time
				_colorMap.Add(colorHash, colorIndex);

			}

			return colorIndex;
		}

		protected override ColorPalette GetPalette(ColorPalette palette)
		{
			// The palette passed in must have at least as many entries as _colors.
			for (int i = 0; i < _colors.Length; i++)
				palette.Entries[i] = _colors[i];

			return palette;

		}
	}
}
