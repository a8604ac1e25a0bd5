/*
 * Shifts an image's hue and then corrects its saturation by wrapping a HueModifier and a
 * SaturationCorrection, whose settings are exposed as Hue and AdjustValue. Apply chains the two,
 * disposes the intermediate bitmap, and passes the source plus the final result to ApplyBrush.
 * Save and Open exchange both settings as one separated string, hue first.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Velnefen
{
    public class HueSaturation : Filter
    {
        private HueModifier hueModifier = new HueModifier(0);

        private SaturationCorrection saturationCorrection = new SaturationCorrection(0.0);

        public HueSaturation()
        {
            this.Init();
        }

        public override void Init()
        {
            this.hueModifier.Hue = 0;
            this.saturationCorrection.AdjustValue = 0;
        }

        public int Hue
        {
            set
            {
                this.hueModifier.Hue = value;
            }
            get
            {
                return this.hueModifier.Hue;
            }
        }

        public double AdjustValue
        {
            set
            {
                this.saturationCorrection.AdjustValue = value;
            }
            get
            {
                return this.saturationCorrection.AdjustValue;
            }
        }

        public override string Name()
        {
            return "Hue and Saturation";
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap hueImg = hueModifier.Apply(srcImg);
            Bitmap dstImg = saturationCorrection.Apply(hueImg);
            // Only the intermediate is released; srcImg stays alive because ApplyBrush still
            // receives it.
            hueImg.Dispose();
            hueImg = null;
            return ApplyBrush(srcImg, dstImg);
        }

        public override void Open(string file)
        {
           string[] parts = FilterIO.Split(file);
           // Hue is read as an integer and the saturation value as a double, in the same order
           // Save writes them.
           this.Hue = int.Parse(parts[0]);
           this.AdjustValue = double.Parse(parts[1]);
        }

        public override string Save()
        {
           FilterIO fio = new FilterIO();
           return fio.SaveInt1(this.Hue) + fio.SEPERATOR + this.AdjustValue.ToString();
        }
    }
}
