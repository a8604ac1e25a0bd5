namespace Velnefen
{
    /// <summary>
    /// One colour in RGB. R, G and B are the byte offsets of the channels inside a 24bpp pixel,
    /// which GDI+ stores as blue, green, red.
    /// </summary>
    public class RGB
    {
        public const int R = 2;
        public const int G = 1;
        public const int B = 0;

        public byte Red;
        public byte Green;
        public byte Blue;

        public RGB()
        {
        }

        public RGB(byte red, byte green, byte blue)
        {
            this.Red = red;
            this.Green = green;
            this.Blue = blue;
        }
    }

    /// <summary>
    /// One colour in HSL: Hue in degrees 0..359, Saturation and Luminance in 0..1.
    /// </summary>
    public class HSL
    {
        public int Hue;
        public float Saturation;
        public float Luminance;

        public HSL()
        {
        }

        public HSL(int hue, float saturation, float luminance)
        {
            this.Hue = hue;
            this.Saturation = saturation;
            this.Luminance = luminance;
        }
    }

    /// <summary>
    /// The byte offsets of the channels inside one 24bpp pixel.
    /// </summary>
    public enum companent
    {
        B = 0,
        G = 1,
        R = 2,
    }

    /// <summary>
    /// Conversions between RGB and HSL; each fills its second argument.
    /// </summary>
    public static class ColorConverter
    {
        public static void RGB2HSL(RGB rgb, HSL hsl)
        {
            float r = rgb.Red / 255.0f;
            float g = rgb.Green / 255.0f;
            float b = rgb.Blue / 255.0f;
            float max = System.Math.Max(r, System.Math.Max(g, b));
            float min = System.Math.Min(r, System.Math.Min(g, b));
            float delta = max - min;

            hsl.Luminance = (max + min) / 2;
            if (delta == 0)
            {
                // gray
                hsl.Hue = 0;
                hsl.Saturation = 0.0f;
                return;
            }
            hsl.Saturation = (hsl.Luminance < 0.5f) ? delta / (max + min) : delta / (2 - max - min);

            float hue;
            if (r == max)
                hue = (g - b) / delta;
            else if (g == max)
                hue = 2 + (b - r) / delta;
            else
                hue = 4 + (r - g) / delta;
            hue *= 60;
            if (hue < 0)
                hue += 360;
            hsl.Hue = (int)(hue + 0.5f) % 360;
        }

        public static void HSL2RGB(HSL hsl, RGB rgb)
        {
            if (hsl.Saturation == 0)
            {
                // gray
                rgb.Red = rgb.Green = rgb.Blue = (byte)(hsl.Luminance * 255 + 0.5f);
                return;
            }
            float h = ((hsl.Hue % 360 + 360) % 360) / 360.0f;
            float v2 = (hsl.Luminance < 0.5f) ? hsl.Luminance * (1 + hsl.Saturation) : (hsl.Luminance + hsl.Saturation) - (hsl.Luminance * hsl.Saturation);
            float v1 = 2 * hsl.Luminance - v2;

            rgb.Red = (byte)(255 * Hue2RGB(v1, v2, h + 1.0f / 3) + 0.5f);
            rgb.Green = (byte)(255 * Hue2RGB(v1, v2, h) + 0.5f);
            rgb.Blue = (byte)(255 * Hue2RGB(v1, v2, h - 1.0f / 3) + 0.5f);
        }

        private static float Hue2RGB(float v1, float v2, float vH)
        {
            if (vH < 0)
                vH += 1;
            if (vH > 1)
                vH -= 1;
            if (6 * vH < 1)
                return v1 + (v2 - v1) * 6 * vH;
            if (2 * vH < 1)
                return v2;
            if (3 * vH < 2)
                return v1 + (v2 - v1) * (2.0f / 3 - vH) * 6;
            return v1;
        }
    }
}
