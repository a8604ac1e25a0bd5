/*
 * Adjusts an image's brightness and then its contrast by wrapping a BrightnessCorrection and a
 * ContrastCorrection, whose settings are exposed as AdjustValue and Factor. Apply runs the two
 * corrections in sequence, discards the intermediate bitmap and hands the result to ApplyBrush
 * together with the untouched source. Save writes both settings as one separated string, and Open
 * reads them back in the same order.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Velnefen
{
    public class BrightnessContrast : Filter
    {
        private BrightnessCorrection brightnessCorrection = new BrightnessCorrection(0.0);
        
        private ContrastCorrection contrastCorrection = new ContrastCorrection(1.0);

        public BrightnessContrast()
        {
            this.Init();
        }

        /// <summary>
        /// Resets both wrapped corrections to the values their field initializers give them, 0 and
        /// 1.
        /// </summary>
        public override void Init()
        {
            this.brightnessCorrection.AdjustValue = 0;
            this.contrastCorrection.Factor = 1;
        }

        public double AdjustValue
        {
            get
            {
                return this.brightnessCorrection.AdjustValue;
            }
            set
            {
                this.brightnessCorrection.AdjustValue = value;
            }
        }

        public double Factor
        {
            get
            {
                return this.contrastCorrection.Factor;
            }
            set
            {
                this.contrastCorrection.Factor = value;
            }
        }

        public override string Name()
        {
            return "Brightness and Contrast";
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // The contrast step works on this brightened copy, not on srcImg.
            Bitmap brightened = brightnessCorrection.Apply(srcImg);
            Bitmap contrasted = contrastCorrection.Apply(brightened);
            brightened.Dispose();
            brightened = null;
            return ApplyBrush(srcImg, contrasted);
        }

        public override void Open(string file)
        {
           string[] parts = FilterIO.Split(file);
           // parts[0] must hold the brightness value and parts[1] the factor, matching the order
           // Save writes them.
           this.AdjustValue = double.Parse(parts[0]);
           this.Factor = double.Parse(parts[1]);
        }

        public override string Save()
        {
           FilterIO filterIO = new FilterIO();
           return this.AdjustValue.ToString() + filterIO.SEPERATOR + this.Factor.ToString();
        }
    }
}
