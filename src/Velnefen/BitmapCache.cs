/*
 * Caches bitmaps in five parallel arrays, keyed by a text together with a colour, a font family
 * name and a size. Add appends to the next free slot unless an equal key is already stored. Both
 * Get overloads scan the slots in insertion order and return the first match. Clear disposes each
 * stored bitmap and resets the count so the slots are reused.
 */
using System.Drawing;

namespace Velnefen
{
    internal class BitmapCache
    {
        private const int MAX = 100;
        private int count;
        private Bitmap[] bmp = new Bitmap[MAX];
        private string[] txt = new string[MAX];
        private string[] fam = new string[MAX];
        private int[] siz = new int[MAX];
        private Color[] col = new Color[MAX];

        public void Clear()
        {
            for (int index = 0; index < this.count; ++index)
            {
                if (this.bmp[index] != null)
                    this.bmp[index].Dispose();
            }
            this.count = 0;
        }

        public void Add(string text, Bitmap bitmap) => this.Add(text, Color.Black, "", 0, bitmap);

        public void Add(string text, Color color, string familyName, int size, Bitmap bitmap)
        {
            // Stops accepting new entries once 99 are stored, and drops a null bitmap without
            // error.
            if (this.count == 99 || bitmap == null)
                return;
            bool duplicate = false;
            for (int index = 0; index < this.count; ++index)
            {
                // Colours match on R, G and B only, so two colours that differ only in alpha count
                // as one key.
                if (this.txt[index] == text && this.col[index].R == color.R && this.col[index].G == color.G && this.col[index].B == color.B && this.fam[index] == familyName && this.siz[index] == size)
                {
                    duplicate = true;
                    break;
                }
            }
            // The rejected bitmap is neither stored nor disposed.
            if (duplicate)
                return;
            this.bmp[this.count] = bitmap;
            this.txt[this.count] = text;
            this.col[this.count] = color;
            this.fam[this.count] = familyName;
            this.siz[this.count] = size;
            ++this.count;
        }

        /// <summary>
        /// Matches on text alone and returns the first entry added with that text, whatever colour,
        /// family or size it was stored with.
        /// </summary>
        public Bitmap Get(string text)
        {
            for (int index = 0; index < this.count; ++index)
            {
                if (this.txt[index] == text && this.bmp[index] != null)
                    return this.bmp[index];
            }
            return null;
        }

        public Bitmap Get(string text, Color color, string familyName, int size)
        {
            for (int index = 0; index < this.count; ++index)
            {
                if (this.txt[index] == text && this.col[index].R == color.R && this.col[index].G == color.G && this.col[index].B == color.B && this.fam[index] == familyName && this.siz[index] == size && this.bmp[index] != null)
                    return this.bmp[index];
            }
            return null;
        }
    }
}
