/*
 * Holds up to four opaque RGB colors built from byte triples. Each constructor sets only as many
 * colors as it receives triples for.
 */
using System.Drawing;

namespace Velnefen
{
    public class MyColors
    {
        public Color color1;
        public Color color2;
        public Color color3;
        public Color color4;

        /// <summary>
        /// Fields that the chosen constructor leaves unset stay default(Color), which has every
        /// component at zero; here that applies to color3 and color4.
        /// </summary>
        public MyColors(byte R1, byte G1, byte B1,
                        byte R2, byte G2, byte B2)
        {
            this.color1 = Color.FromArgb(R1, G1, B1);
            this.color2 = Color.FromArgb(R2, G2, B2);
        }

        public MyColors(byte R1, byte G1, byte B1,
                        byte R2, byte G2, byte B2,
                        byte R3, byte G3, byte B3)
        {
            this.color1 = Color.FromArgb(R1, G1, B1);
            this.color2 = Color.FromArgb(R2, G2, B2);
            this.color3 = Color.FromArgb(R3, G3, B3);
        }

        public MyColors(byte R1, byte G1, byte B1,
                        byte R2, byte G2, byte B2,
                        byte R3, byte G3, byte B3,
                        byte R4, byte G4, byte B4)
        {
            this.color1 = Color.FromArgb(R1, G1, B1);
            this.color2 = Color.FromArgb(R2, G2, B2);
            this.color3 = Color.FromArgb(R3, G3, B3);
            this.color4 = Color.FromArgb(R4, G4, B4);
        }
    }
}
