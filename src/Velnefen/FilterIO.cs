/*
 * Turns filter settings into one line of text and reads parts of it back. Numbers, booleans,
 * colours, points and rectangles each become a field, and the field separator joins them. Inside a
 * field, colour channels and point coordinates are joined by commas. Each longer SaveX method
 * calls a shorter one and appends one separator and one field, so fields appear in parameter
 * order. The static Split and StringTo methods parse the pieces. Split always splits on the static
 * '|', whatever separator an instance writes with.
 */
using System;
using System.Drawing;

namespace Velnefen
{
    public class FilterIO
    {
        /// <summary>
        /// Shared by every caller of the static Split and never changed by the char constructor.
        /// </summary>
        public static char[] sep = { '|' };
        /// <summary>
        /// Written between R, G and B by SaveColor1. StringToColor splits on COLOR_SEP, so the two
        /// must hold the same character for a colour to read back.
        /// </summary>
        public static string COLOR_SEPERATOR = ",";
        public static char[] COLOR_SEP = { ',' };
        /// <summary>
        /// Written between coordinates by SavePointF and SaveRectangleF. StringToPointF and
        /// StringToRectangleF split on POINT_SEP, so the two must match.
        /// </summary>
        public static string POINT_SEPERATOR = ",";
        public static char[] POINT_SEP = { ',' };

        /// <summary>
        /// Per-instance field separator written by every SaveX method that joins fields. The char
        /// constructor rebuilds it from SEP.
        /// </summary>
        public string SEPERATOR = "|";
        public char[] SEP = { '|' };

        public FilterIO()
        {
        }

        /// <summary>
        /// Overwrites this instance's SEP array, which the field initializer created, then rebuilds
        /// SEPERATOR from it so the two agree. The static sep used by Split is not affected.
        /// </summary>
        public FilterIO(char seperator)
        {
            SEP[0] = seperator;
            SEPERATOR = new string(SEP);
        }

        /// <summary>
        /// Keeps empty entries, e.g. "5|40" gives {"5", "40"} and "5||40" gives {"5", "", "40"}.
        /// </summary>
        public static string[] Split(string file)
        {
            return file.Split(sep);
        }

        public string SaveInt1(int int1)
        {
            return int1.ToString();
        }

        public string SaveInt2(int int1, int int2)
        {
            // Concatenating an int with a string calls its ToString, e.g. SaveInt2(5, 40) gives
            // "5|40".
            return int1 + SEPERATOR + int2;
        }

        public string SaveInt3(int int1, int int2, int int3)
        {
            // Each longer variant reuses the shorter one, e.g. SaveInt3(1, 2, 3) is "1|2" + "|" +
            // 3 = "1|2|3".
            return SaveInt2(int1, int2) + SEPERATOR + int3;
        }

        public string SaveInt4(int int1, int int2, int int3, int int4)
        {
            return SaveInt3(int1, int2, int3) + SEPERATOR + int4;
        }

        public string SaveInt5(int int1, int int2, int int3, int int4, int int5)
        {
            return SaveInt4(int1, int2, int3, int4) + SEPERATOR + int5;
        }

        public string SaveInt6(int int1, int int2, int int3, int int4, int int5, int int6)
        {
            return SaveInt5(int1, int2, int3, int4, int5) + SEPERATOR + int6;
        }

        public string SaveInt7(int int1, int int2, int int3, int int4, int int5, int int6, int int7)
        {
            return SaveInt6(int1, int2, int3, int4, int5, int6) + SEPERATOR + int7;
        }

        public string SaveInt8(int int1, int int2, int int3, int int4, int int5, int int6, int int7, int int8)
        {
            return SaveInt7(int1, int2, int3, int4, int5, int6, int7) + SEPERATOR + int8;
        }

        public string SaveFloat1(float float1) {
            // Invariant culture keeps '.' as the decimal point on any locale, e.g. 1.5f gives
            // "1.5".
            return float1.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        public string SavePointF(PointF pointF)
        {
            // Casting to int truncates toward zero, e.g. (2.7, -1.9) gives "2,-1", so fractions
            // are lost on a round trip.
            return ((int)pointF.X) + POINT_SEPERATOR + ((int)pointF.Y);
        }

        public static PointF StringToPointF(string pointF)
        {
            // A count of 2 keeps any further commas in the second part, which float.Parse then
            // rejects. A string with no comma yields one element, and reading args[1] throws.
            string[] args = pointF.Split(POINT_SEP, 2);
            return new PointF(float.Parse(args[0], System.Globalization.NumberFormatInfo.InvariantInfo),
                float.Parse(args[1], System.Globalization.NumberFormatInfo.InvariantInfo));
        }

        public string SaveRectangleF(RectangleF rectangleF)
        {
            // Written in the order X, Y, Width, Height, each truncated, e.g. (1.5, 2, 10.9, 4)
            // gives "1,2,10,4".
            return ((int)rectangleF.X) + POINT_SEPERATOR + ((int)rectangleF.Y) + POINT_SEPERATOR +
                ((int)rectangleF.Width) + POINT_SEPERATOR + ((int)rectangleF.Height);
        }

        public static RectangleF StringToRectangleF(string rectangleF)
        {
            // Reads the same order SaveRectangleF writes. Fewer than four parts makes an index
            // throw.
            string[] args = rectangleF.Split(POINT_SEP, 4);
            return new RectangleF(float.Parse(args[0], System.Globalization.NumberFormatInfo.InvariantInfo),
                float.Parse(args[1], System.Globalization.NumberFormatInfo.InvariantInfo),
                float.Parse(args[2], System.Globalization.NumberFormatInfo.InvariantInfo),
                float.Parse(args[3], System.Globalization.NumberFormatInfo.InvariantInfo));
        }

        public string SaveBool1(bool bool1)
        {
            // bool.ToString gives "True" or "False".
            return bool1.ToString();
        }

        public string SaveBool2(bool bool1, bool bool2)
        {
            // e.g. SaveBool2(true, false) gives "True|False".
            return bool1 + SEPERATOR + bool2;
        }

        public string SaveBool3(bool bool1, bool bool2, bool bool3)
        {
            return SaveBool2(bool1, bool2) + SEPERATOR + bool3;
        }

        public string SaveBool4(bool bool1, bool bool2, bool bool3, bool bool4)
        {
            return SaveBool3(bool1, bool2, bool3) + SEPERATOR + bool4;
        }

        public string SaveBool5(bool bool1, bool bool2, bool bool3, bool bool4, bool bool5)
        {
            return SaveBool4(bool1, bool2, bool3, bool4) + SEPERATOR + bool5;
        }

        public string SaveInt1Bool1(int int1, bool bool1)
        {
            return int1 + SEPERATOR + bool1;
        }

        public string SaveInt2Bool1(int int1, int int2, bool bool1)
        {
            // Same layout as SaveInt2 followed by one boolean field, e.g. (1, 2, true) gives
            // "1|2|True".
            return int1 + SEPERATOR + int2 + SEPERATOR + bool1;
        }

        public string SaveInt3Bool1(int int1, int int2, int int3, bool bool1)
        {
            return SaveInt3(int1, int2, int3) + SEPERATOR + bool1;
        }

        public string SaveInt4Bool1(int int1, int int2, int int3, int int4, bool bool1)
        {
            return SaveInt4(int1, int2, int3, int4) + SEPERATOR + bool1;
        }

        public string SaveInt2Bool2(int int1, int int2, bool bool1, bool bool2)
        {
            // e.g. (1, 2, true, false) gives "1|2|True|False".
            return SaveInt2(int1, int2) + SEPERATOR + SaveBool2(bool1, bool2);
        }

        public string SaveInt3Bool2(int int1, int int2, int int3, bool bool1, bool bool2)
        {
            return SaveInt3(int1, int2, int3) + SEPERATOR + SaveBool2(bool1, bool2);
        }

        public string SaveInt1Bool2(int int1, bool bool1, bool bool2)
        {
            return int1 + SEPERATOR + bool1 + SEPERATOR + bool2;
        }

        public string SaveInt1Bool3(int int1, bool bool1, bool bool2, bool bool3)
        {
            return int1 + SEPERATOR + bool1 + SEPERATOR + bool2 + SEPERATOR + bool3;
        }

        public string SaveInt1Color1(int int1, Color color1)
        {
            // A colour fills one field with its own commas, e.g. (3, red) gives "3|255,0,0".
            return int1 + SEPERATOR + SaveColor1(color1);
        }

        public string SaveInt2Color1(int int1, int int2, Color color1)
        {
            return SaveInt2(int1, int2) + SEPERATOR + SaveColor1(color1);
        }

        public string SaveInt3Color1(int int1, int int2, int int3, Color color1)
        {
            return SaveInt3(int1, int2, int3) + SEPERATOR + SaveColor1(color1);
        }

        public string SaveInt4Color1(int int1, int int2, int int3, int int4, Color color1)
        {
            return SaveInt4(int1, int2, int3, int4) + SEPERATOR + SaveColor1(color1);
        }

        public string SaveInt1Color2(int int1, Color color1, Color color2)
        {
            // Fields come in parameter order: the int, then each colour.
            return SaveInt1Color1(int1, color1) + SEPERATOR + SaveColor1(color2);
        }

        public string SaveInt1Color3(int int1, Color color1, Color color2, Color color3)
        {
            return SaveInt1Color2(int1, color1, color2) + SEPERATOR + SaveColor1(color3);
        }

        public string SaveInt2Color2(int int1, int int2, Color color1, Color color2)
        {
            return SaveInt2Color1(int1, int2, color1) + SEPERATOR + SaveColor1(color2);
        }

        public string SaveInt3Color2(int int1, int int2, int int3, Color color1, Color color2)
        {
            return SaveInt3Color1(int1, int2, int3, color1) + SEPERATOR + SaveColor1(color2);
        }

        public string SaveInt4Color2(int int1, int int2, int int3, int int4, Color color1, Color color2)
        {
            return SaveInt4Color1(int1, int2, int3, int4, color1) + SEPERATOR + SaveColor1(color2);
        }

        public string SaveInt1Bool1Color1(int int1, bool bool1, Color color1)
        {
            // e.g. (4, false, blue) gives "4|False|0,0,255".
            return SaveInt1Bool1(int1, bool1) + SEPERATOR + SaveColor1(color1);
        }

        public string SaveInt2Bool1Color1(int int1, int int2, bool bool1, Color color1)
        {
            return SaveInt2Bool1(int1, int2, bool1) + SEPERATOR + SaveColor1(color1);
        }

        public string SaveInt3Bool1Color1(int int1, int int2, int int3, bool bool1, Color color1)
        {
            return SaveInt3Bool1(int1, int2, int3, bool1) + SEPERATOR + SaveColor1(color1);
        }

        public string SaveInt1Bool1Color2(int int1, bool bool1, Color color1, Color color2)
        {
            return SaveInt1Bool1Color1(int1, bool1, color1) + SEPERATOR + SaveColor1(color2);
        }

        public string SaveInt2Bool1Color2(int int1, int int2, bool bool1, Color color1, Color color2)
        {
            return SaveInt2Bool1Color1(int1, int2, bool1, color1) + SEPERATOR + SaveColor1(color2);
        }

        public string SaveInt3Bool1Color2(int int1, int int2, int int3, bool bool1, Color color1, Color color2)
        {
            return SaveInt3Bool1Color1(int1, int2, int3, bool1, color1) + SEPERATOR + SaveColor1(color2);
        }

        public string SaveColor1(Color color1)
        {
            // Only R, G and B are written, so alpha is dropped, e.g. Color.FromArgb(10, 20, 30)
            // gives "10,20,30".
            return color1.R + COLOR_SEPERATOR + color1.G + COLOR_SEPERATOR + color1.B;
        }

        public string SaveColor2(Color color1, Color color2)
        {
            // Each colour is its own field, e.g. black and white give "0,0,0|255,255,255".
            return SaveColor1(color1) + SEPERATOR + SaveColor1(color2);
        }

        public string SaveColor3(Color color1, Color color2, Color color3)
        {
            return SaveColor2(color1, color2) + SEPERATOR + SaveColor1(color3);
        }

        public string SaveColor4(Color color1, Color color2, Color color3, Color color4)
        {
            return SaveColor3(color1, color2, color3) + SEPERATOR + SaveColor1(color4);
        }

        public string SaveColor5(Color color1, Color color2, Color color3, Color color4, Color color5)
        {
            return SaveColor4(color1, color2, color3, color4) + SEPERATOR + SaveColor1(color5);
        }

        public string SaveColor6(Color color1, Color color2, Color color3, Color color4, Color color5, Color color6)
        {
            return SaveColor5(color1, color2, color3, color4, color5) + SEPERATOR + SaveColor1(color6);
        }

        public string SaveColor7(Color color1, Color color2, Color color3, Color color4, Color color5, Color color6, Color color7)
        {
            return SaveColor6(color1, color2, color3, color4, color5, color6) + SEPERATOR + SaveColor1(color7);
        }

        public static Color StringToColor(string color)
        {
            
            // A count of 3 means a fourth comma-part stays in args[2] and int.Parse rejects it.
            string[] args = color.Split(COLOR_SEP, 3);
            // The three-argument FromArgb makes the colour fully opaque. Each value must lie in 0
            // to 255, otherwise it throws ArgumentException.
            return Color.FromArgb(int.Parse(args[0]), int.Parse(args[1]), int.Parse(args[2]));
        }
    }
}
