/*
 * Keeps the program's settings as named values under one subkey of HKEY_CURRENT_USER, with the
 * KEY_ constants as value names and the matching constants as defaults. Each accessor opens the
 * subkey through CreateSettingsKey for that call alone and closes it on return. Booleans, integers
 * and colors are stored as strings and parsed on read, colors as "R,G,B" text and images as
 * Base64-encoded PNG. Getters without a default throw when the value is missing, while those with
 * one fall back to it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace Velnefen
{
    public sealed class Settings
    {
        public const string NAME = "Word Artist";
        public const string VERSION = "1.2";
        public const string NAME_VERSION = NAME + " " + VERSION;
        /// <summary>
        /// Built from NAME_VERSION, so a change to NAME or VERSION points every read and write at a
        /// different subkey, and earlier values are no longer found.
        /// </summary>
        private const string hkcuKey = "SOFTWARE\\Pribero\\" + NAME_VERSION;
        public const string KEY_REGISTRATIONNAME = "RegistrationName";
        public const string KEY_REGISTRATIONKEY = "RegistrationKey";
        public const string KEY_TEXT = "Text";
        public const string TEXT = "Your\r\n Text";
        public const string KEY_TEXT_FONT = "Font";
        public const string TEXT_FONT = "Showcard Gothic";
        public const string KEY_TEXT_SIZE = "TextSize";
        public const int TEXT_SIZE = 149;
        public const string KEY_TEXT_BOLD = "TextBold";
        public const bool TEXT_BOLD = true;
        public const string KEY_TEXT_ITALIC = "TextItalic";
        public const bool TEXT_ITALIC = false;
        public const string KEY_TEXT_UNDERLINE = "Underline";
        public const bool TEXT_UNDERLINE = false;
        public const string KEY_TEXT_STRIKEOUT = "StrikeOut";
        public const bool TEXT_STRIKEOUT = false;
        public const string KEY_TEXT_ROUNDEDGE = "Roundedge";
        public const bool TEXT_ROUNDEDGE = true;
        public const string KEY_TEXT_STYLE = "TextStyle";
        public const int TEXT_STYLE = 0x5d;
        public const string KEY_DROP_SHADOW = "DropShadow";
        public const string KEY_SHADOW_BLUR = "ShadowBlur";
        public const string KEY_SHADOW_STRENGTH = "ShadowStrength";
        public const string KEY_SHADOW_X = "ShadowX";
        public const string KEY_SHADOW_Y = "ShadowY";
        public const string KEY_SHADOW_COLOR = "ShadowColor";
        public const string KEY_SHADOW_OPACITY = "ShadowOpacity";
        public const bool DROP_SHADOW = true;
        public const int SHADOW_BLUR = 40;
        public const int SHADOW_STRENGTH = 25;
        public const int SHADOW_X = 3;
        public const int SHADOW_Y = 2;
        /// <summary>
        /// Color values cannot be const, so the color defaults are static fields.
        /// </summary>
        public static Color SHADOW_COLOR = Color.Black;
        public const int SHADOW_OPACITY = 20;
        public const string KEY_VIEW_RULERS = "Rulers";
        public const bool VIEW_RULERS = true;
        public const string KEY_RULERS_UNITS = "RulersUnits";
        public const int RULERS_UNITS = 0;
        public const string KEY_COLOR1 = "Color1";
        public static Color COLOR1 = Color.FromArgb(0xff, 0x80, 0);
        public const string KEY_COLOR2 = "Color2";
        public static Color COLOR2 = Color.White;
        public const string KEY_COLOR3 = "Color3";
        public static Color COLOR3 = Color.FromArgb(0, 0x80, 0xff);
        public const string KEY_COLOR4 = "Color4";
        public static Color COLOR4 = Color.FromArgb(0xff, 0xC0, 0x80);
        public const string KEY_COLOR5 = "Color5";
        public const string KEY_COLOR6 = "Color6";
        public const string KEY_BACKGROUND = "Background";
        public const bool BACKGROUND = true;
        public const string KEY_ALTERNATING1 = "Alternating1";
        public const string KEY_ALTERNATING2 = "Alternating2";
        public const bool ALTERNATING1 = false;
        public const bool ALTERNATING2 = false;
        public const string KEY_BEND_OUTSIDE = "BendOutside";
        public const string KEY_BEND_INSIDE = "BendInside";
        public const bool BEND_OUTSIDE = false;
        public const bool BEND_INSIDE = false;
        public const string KEY_SHAPE = "Shape";
        public const string KEY_GRADIENT = "Gradient";

        private Settings()
        {
        }

        /// <summary>
        /// Swallows opening errors, then creates a missing or unopenable key with CreateSubKey,
        /// which opens it writable; errors from that step reach the caller. Read calls therefore
        /// also create the subkey when it is absent.
        /// </summary>
        private static RegistryKey CreateSettingsKey(bool writable)
        {
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey key = null;
            try
            {
                key = currentUser.OpenSubKey(Settings.hkcuKey, writable);
            }
            catch (Exception)
            {
                key = null;
            }
            if (key == null)
            {
                try
                {
                    key = currentUser.CreateSubKey(Settings.hkcuKey);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            return key;
        }

        /// <summary>
        /// Deletes a setting from the registry.
        /// </summary>
        /// <param name="key">Name of the setting</param>
        public static void Delete(string key)
        {
            using (RegistryKey reg = Settings.CreateSettingsKey(true))
            {
                // Passing false makes a missing value a no-op instead of an exception.
                reg.DeleteValue(key, false);
            }
        }

        /// <summary>
        /// Deletes a list of settings from the registry.
        /// </summary>
        public static void Delete(string[] keys)
        {
            using (RegistryKey reg = Settings.CreateSettingsKey(true))
            {
                foreach (string key in keys)
                {
                    reg.DeleteValue(key, false);
                }
            }
        }

        public static object GetObject(string key)
        {
            using (RegistryKey reg = Settings.CreateSettingsKey(false))
            {
                return reg.GetValue(key);
            }
        }

        public static object GetObject(string key, object defaultValue)
        {
            using (RegistryKey reg = Settings.CreateSettingsKey(false))
            {
                // GetValue returns defaultValue only when the name is absent; a stored value of
                // any kind is returned as it is.
                return reg.GetValue(key, defaultValue);
            }
        }

        public static void SetObject(string key, object value)
        {
            using (RegistryKey reg = Settings.CreateSettingsKey(true))
            {
                // The registry value kind follows the object's type, such as a string or an int.
                reg.SetValue(key, value);
            }
        }

        public static string GetString(string key)
        {
            // A missing value yields null; a value stored as something other than a string makes
            // the cast throw.
            return (string)Settings.GetObject(key);
        }

        public static string GetString(string key, string defaultValue)
        {
            return (string)Settings.GetObject(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Settings.SetObject(key, value);
        }

        public static bool GetBoolean(string key)
        {
            // A missing value, or text other than True or False, makes bool.Parse throw.
            return bool.Parse(Settings.GetString(key));
        }

        public static bool GetBoolean(string key, bool defaultValue)
        {
            // The default is passed as its string form, so a missing value parses back to
            // defaultValue.
            return bool.Parse(Settings.GetString(key, defaultValue.ToString()));
        }

        public static void SetBoolean(string key, bool value)
        {
            Settings.SetString(key, value.ToString());
        }

        public static int GetInt32(string key)
        {
            // Throws when the value is missing or is not a whole number.
            return int.Parse(Settings.GetString(key));
        }

        public static int GetInt32(string key, int defaultValue)
        {
            return int.Parse(Settings.GetString(key, defaultValue.ToString()));
        }

        public static void SetInt32(string key, int value)
        {
            Settings.SetString(key, value.ToString());
        }

        public static Color GetColor(string key, Color defaultValue)
        {
            try
            {
                // The default goes in as "R,G,B" text, so when the value is missing the result is
                // an opaque color with the default's RGB rather than defaultValue itself. Stored
                // "255,128,0" gives opaque orange; fewer than three parts, non-numbers, or a part
                // above 255, which FromArgb rejects, return defaultValue unchanged.
                string value = Settings.GetString(key, defaultValue.R.ToString() + "," + defaultValue.G.ToString() + "," + defaultValue.B.ToString());
                string[] values = value.Split(new char[] { ',' });
                return Color.FromArgb(int.Parse(values[0]), int.Parse(values[1]), int.Parse(values[2]));
            }
            catch
            {
                return defaultValue;
            }
        }

        public static void SetColor(string key, Color value)
        {
            // Alpha is not stored, so any color read back is opaque.
            Settings.SetString(key, value.R.ToString() + "," + value.G.ToString() + "," + value.B.ToString());
        }

        public static Image GetImage(string key)
        {
            try
            {
                // A missing value, bad Base64 or data that is not an image lands in the catch and
                // yields null.
                string thumbnail = Settings.GetString(key);
                byte[] byteArray = Convert.FromBase64String(thumbnail);
                MemoryStream stream = new MemoryStream(byteArray);
                // The decoded image is copied, because an image read from a stream needs that
                // stream open for its whole life.
                Image image;
                using (Image loaded = Image.FromStream(stream))
                    image = new Bitmap(loaded);
                stream.Close();
                return image;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static void SetImage(string key, Image thumb)
        {
            // A null image is stored as an empty string, which GetImage cannot load, so reading it
            // back gives null.
            if (thumb == null)
            {
                Settings.SetString(key, string.Empty);
                return;
            }
            // Errors while encoding or writing are swallowed and leave the earlier stored value in
            // place.
            try
            {
                MemoryStream stream = new MemoryStream();
                thumb.Save(stream, ImageFormat.Png);
                byte[] byteArray = stream.GetBuffer();
                string encodedImage = Convert.ToBase64String(byteArray);
                Settings.SetString(key, encodedImage);
                stream.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
