/*
 * Static helpers for drawing settings. Paired methods convert between small integer indices and
 * the Drawing2D enums DashStyle, LineCap, DashCap and LineJoin in both directions, so a setting
 * can be stored as an int and rebuilt later. An unknown index, or an enum value that is not
 * listed, falls back to index 0 and its matching enum value. Other helpers scale a 0–100 opacity
 * to an alpha byte, parse a hatch style name, test whether a point lies in a rectangle, and read
 * the executable path of the registered HTTP handler from the registry.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Microsoft.Win32;

namespace Velnefen
{
    public class Util
    {
        #region Common
        public Util()
        {

        }
        /// <summary>
        /// Scales 0–100 to 0–255 and truncates, so 50 gives 127 (from 127.5) and 100 gives 255.
        /// </summary>
        public static int GetAlpha(int opacity)
        {
            return (int)(opacity * 255.0 / 100.0);
        }

        public static HatchStyle GetHatchStyle(string hatchStyle)
        {
            // Enum.Parse ignores case here; if the name is null or unknown it throws, and the
            // empty catch sends that case to the fallback.
            try
            {
                if (hatchStyle != "Solid")
                {
                    return (HatchStyle)Enum.Parse(typeof(HatchStyle), hatchStyle, true);
                }
            }
            catch
            {

            }
            // Reached for "Solid" and for any name that fails to parse.
            return HatchStyle.BackwardDiagonal;
        }

        public static DashStyle GetDashStyle(int index)
        {
            DashStyle dash;

           // Indices 0–4 match the values returned by the int-returning overload below, so a round
           // trip keeps the style; any other index gives Solid.
           switch (index)
           {
               case 0: dash = DashStyle.Solid; break;
               case 1: dash = DashStyle.Dash; break;
               case 2: dash = DashStyle.DashDot; break;
               case 3: dash = DashStyle.DashDotDot; break;
               case 4: dash = DashStyle.Dot; break;
               default: dash = DashStyle.Solid; break;
           }
            return dash;
        }

        /// <summary>
        /// Styles outside the five listed, such as Custom, map to 0, which reads back as Solid.
        /// </summary>
        public static int GetDashStyle(DashStyle dashStyle)
        {
            if (dashStyle == DashStyle.Solid)
            {
                return 0;
            }
            else if (dashStyle == DashStyle.Dash)
            {
                return 1;
            }
            else if (dashStyle == DashStyle.DashDot)
            {
                return 2;
            }
            else if (dashStyle == DashStyle.DashDotDot)
            {
                return 3;
            }
            else if (dashStyle == DashStyle.Dot)
            {
                return 4;
            }
            else
            {
                return 0;
            }
        }

        public static LineCap GetLineCap(int index)
        {
            LineCap lineCap;
            // Indices 0–6 follow the same order as GetLineCap(LineCap) below; any other index
            // gives Flat.
            switch (index)
            {
                case 0: lineCap = LineCap.Flat; break;
                case 1: lineCap = LineCap.Round; break;
                case 2: lineCap = LineCap.Triangle; break;
                case 3: lineCap = LineCap.ArrowAnchor; break;
                case 4: lineCap = LineCap.SquareAnchor; break;
                case 5: lineCap = LineCap.RoundAnchor; break;
                case 6: lineCap = LineCap.DiamondAnchor; break;
                default: lineCap = LineCap.Flat; break;
            }
            return lineCap;
        }

        /// <summary>
        /// Caps not in the seven listed map to 0, which reads back as Flat.
        /// </summary>
        public static int GetLineCap(LineCap lineCap)
        {
            if (lineCap == LineCap.Flat)
            {
                return 0;
            }
            else if (lineCap == LineCap.Round)
            {
                return 1;
            }
            else if (lineCap == LineCap.Triangle)
            {
                return 2;
            }
            else if (lineCap == LineCap.ArrowAnchor)
            {
                return 3;
            }
            else if (lineCap == LineCap.SquareAnchor)
            {
                return 4;
            }
            else if (lineCap == LineCap.RoundAnchor)
            {
                return 5;
            }
            else if (lineCap == LineCap.DiamondAnchor)
            {
                return 6;
            }
            else
            {
                return 0;
            }
        }


        public static DashCap GetDashCap(int index)
        {
            DashCap dashCap;
            // Only three dash caps are indexed; any other index gives Flat.
            switch (index)
            {
                case 0: dashCap =   DashCap.Flat; break;
                case 1: dashCap = DashCap.Round; break;
                case 2: dashCap = DashCap.Triangle; break;
                default: dashCap = DashCap.Flat; break;
            }
            return dashCap;
        }

        public static int GetDashCap(DashCap dashCap)
        {
            if (dashCap == DashCap.Flat)
            {
                return 0;
            }
            else if (dashCap == DashCap.Round)
            {
                return 1;
            }
            else if (dashCap == DashCap.Triangle)
            {
                return 2;
            }
            else
            {
                return 0;
            }
        }

        public static LineJoin GetLineJoin(int index)
        {
            LineJoin lineJoin;
            // Indices 0–3 mirror GetLineJoin(LineJoin); any other index gives Miter.
            switch (index)
            {
                case 0: lineJoin = LineJoin.Miter; break;
                case 1: lineJoin = LineJoin.Round; break;
                case 2: lineJoin = LineJoin.Bevel; break;
                case 3: lineJoin = LineJoin.MiterClipped; break;
                default: lineJoin = LineJoin.Miter; break;
            }
            return lineJoin;
        }

        public static int GetLineJoin(LineJoin lineJoin)
        {
            if (lineJoin == LineJoin.Miter)
            {
                return 0;
            }
            else if (lineJoin == LineJoin.Round)
            {
                return 1;
            }
            else if (lineJoin == LineJoin.Bevel)
            {
                return 2;
            }
            else if (lineJoin == LineJoin.MiterClipped)
            {
                return 3;
            }
            else
            {
                return 0;
            }
        }

        public static bool InRectangle(Point p1, Rectangle rect)
        {
            // The test is half-open: the left and top edges count as inside, but the right and
            // bottom edges do not, so for rect (0,0,10,10) the point (9,5) is inside and (10,5) is
            // not.
            if (p1.X >= rect.X && p1.X < rect.X + rect.Width && p1.Y >= rect.Y && p1.Y < rect.Y + rect.Height)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region Common
        public static string GetDefaultBrowser()
        {
            string strRet = string.Empty;
            RegistryKey commandKey = null;
            try
            {
                // Opens the key read-only; any exception from here on reaches the caller, and the
                // finally block closes the key either way.
                commandKey = Registry.ClassesRoot.OpenSubKey("HTTP\\shell\\open\\command", false);
                // Lowercases the default value and strips its quotes, for example "C:\App\b.exe"
                // "%1" becomes c:\app\b.exe %1.
                strRet = commandKey.GetValue(null).ToString().ToLower().Replace("\"", "");
                if (!strRet.EndsWith("exe"))
                {
                    // Cuts off the trailing arguments by keeping everything up to and including
                    // the last ".exe", so c:\app\b.exe %1 becomes c:\app\b.exe.
                    strRet = strRet.Substring(0, strRet.LastIndexOf(".exe") + 4);
                }
            }
            finally
            {
                if (commandKey != null)
                    commandKey.Close();
            }
            return strRet;
        }

        #endregion
    }
}
