/*
 * Holds a file name and a thumbnail image, both set once by the constructor and afterwards only
 * readable through the two properties.
 */
using System.Drawing;

namespace Velnefen
{
    public class MostRecentFile
    {
        private string fileName;
        private Image thumb;

        public string FileName
        {
            get { return fileName; }
        }

        public Image Thumb
        {
            get { return thumb; }
        }

        public MostRecentFile(string fileName, Image thumb)
        {
            this.fileName = fileName;
            this.thumb = thumb;
        }
    }
}
