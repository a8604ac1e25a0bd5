/*
 * Checks the ways settings are stored and read back. Filter settings are saved and opened in a new
 * filter; the tests check FilterIO field splitting and colour text and the XML value helpers
 * through a temp file. The registry-backed Settings values are read, deleted and given their
 * defaults, and Util maps hatch and pen style names and indices in both directions. Each test
 * removes the files and registry values that it created.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace Velnefen.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsOpenedInANewFilterGiveTheSameImage()
        {
            // A 60% red-on-blue cross hatch, and a red-channel threshold between 60 and 140 in
            // green and yellow: each differs from its default, so every field must come through.
            Bitmap white = Images.Solid(Color.White, 16, 16), src = Images.Gradient(32, 8);
            // 60 is an argument of this constructor; the comment above calls it a 60% hatch.
            SolidColor hatch = new SolidColor(Color.Red, Color.Blue, HatchStyle.Cross, 60, false);
            Threshold threshold = new Threshold(60, 140, Color.Green, Color.Yellow);
            threshold.Method = 1;

            SolidColor hatch2 = new SolidColor();
            // Each new filter starts at its defaults and takes every field from the saved text.
            hatch2.Open(hatch.Save());
            Threshold threshold2 = new Threshold();
            threshold2.Open(threshold.Save());

            Assert.True(Images.Same(hatch.Apply(white), hatch2.Apply(white)));
            // Comparing with a default filter shows that the saved settings really change the
            // output, so the equal result above is not the default one by chance.
            Assert.False(Images.Same(hatch.Apply(white), new SolidColor().Apply(white)));
            Assert.True(Images.Same(threshold.Apply(src), threshold2.Apply(src)));
            Assert.False(Images.Same(threshold.Apply(src), new Threshold().Apply(src)));
        }

        [Fact]
        public void SplitKeepsEmptyFieldsAndAColourInOneFieldThatStringToColorReadsOpaque()
        {
            // An empty field between two separators is kept as an empty string, not dropped.
            Assert.Equal(new[] { "5", "40", "", "7" }, FilterIO.Split("5|40||7"));

            string[] fields = FilterIO.Split(new FilterIO().SaveInt1Color1(3, Color.FromArgb(128, 10, 20, 30)));

            // The colour is written as R,G,B in a single field; its alpha of 128 is not written.
            Assert.Equal(new[] { "3", "10,20,30" }, fields);
            Assert.Equal(Color.FromArgb(255, 10, 20, 30), FilterIO.StringToColor(fields[1]));
        }

        [Fact]
        public void XmlHelpersSaveValuesToAFileAndLoadThemBack()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Filter");
            doc.AppendChild(root);
            int radius = 7;
            float angle = 2.5f;
            Color color = Color.FromArgb(10, 20, 30);
            // A true first argument writes the value under the named element. A false one reads it
            // into the ref variable, or sets the given default when the element is missing.
            XML.SetInt(true, doc, root, "Radius", ref radius, 0);
            XML.SetFloat(true, doc, root, "Angle", ref angle, 0);
            XML.SetColor(true, doc, root, "Color", ref color, Color.Empty);
            string file = Path.GetTempFileName();
            try
            {
                doc.Save(file);
                XmlDocument loaded = new XmlDocument();
                loaded.Load(file);
                XmlNode node = loaded.SelectSingleNode("Filter");
                int radius2 = 0, missing = 0;
                float angle2 = 0;
                Color color2 = Color.Empty;

                XML.SetInt(false, null, node, "Radius", ref radius2, 1);
                XML.SetFloat(false, null, node, "Angle", ref angle2, 1);
                XML.SetColor(false, null, node, "Color", ref color2, Color.White);
                // There is no Amount element in the file, so missing takes the default 42.
                XML.SetInt(false, null, node, "Amount", ref missing, 42);

                Assert.Equal(7, radius2);
                Assert.Equal(2.5f, angle2);
                Assert.Equal(Color.FromArgb(10, 20, 30), color2);
                Assert.Equal(42, missing);
            }
            finally
            {
                // The temp file is deleted even when an assertion fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void RegistrySettingReadsBackAndAMissingOneGivesTheDefault()
        {
            // Under Mono the registry is files under ~/.mono/registry. The Pribero key is removed
            // afterwards if this test was the one that created it.
            bool existed = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Pribero") != null;
            // The GUID suffix gives names that cannot clash with real settings or with another
            // run.
            string number = "VelnefenTest" + Guid.NewGuid().ToString("N"), colour = number + "Colour";
            try
            {
                Settings.SetInt32(number, 149);
                Settings.SetColor(colour, Color.FromArgb(255, 128, 0));

                Assert.Equal(149, Settings.GetInt32(number, 0));
                Assert.Equal(Color.FromArgb(255, 128, 0), Settings.GetColor(colour, Color.Black));

                Settings.Delete(new[] { number, colour });

                // After Delete, each getter returns the default it was given.
                Assert.Equal(40, Settings.GetInt32(number, 40));
                Assert.Equal(Color.Black.ToArgb(), Settings.GetColor(colour, Color.Black).ToArgb());
            }
            finally
            {
                Settings.Delete(new[] { number, colour });
                // The parent key is removed only when it did not exist before the test.
                if (!existed)
                    Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\Pribero", false);
            }
        }

        [Fact]
        public void HatchNamesAndPenStyleIndicesMapBothWays()
        {
            // Names match without case; "Solid" and unknown names fall back to BackwardDiagonal.
            Assert.Equal(HatchStyle.DiagonalCross, Util.GetHatchStyle("diagonalcross"));
            Assert.Equal(HatchStyle.BackwardDiagonal, Util.GetHatchStyle("Solid"));
            Assert.Equal(HatchStyle.BackwardDiagonal, Util.GetHatchStyle("Plaid!"));

            Assert.Equal(DashStyle.DashDotDot, Util.GetDashStyle(3));
            Assert.Equal(4, Util.GetDashStyle(DashStyle.Dot));
            Assert.Equal(LineCap.ArrowAnchor, Util.GetLineCap(3));
            Assert.Equal(6, Util.GetLineCap(LineCap.DiamondAnchor));
            Assert.Equal(DashCap.Triangle, Util.GetDashCap(2));
            Assert.Equal(1, Util.GetDashCap(DashCap.Round));
            Assert.Equal(LineJoin.MiterClipped, Util.GetLineJoin(3));
            Assert.Equal(2, Util.GetLineJoin(LineJoin.Bevel));

            // Indices outside the list give the first style, and unlisted styles give index 0.
            Assert.Equal(DashStyle.Solid, Util.GetDashStyle(9));
            // Custom is not in the list, so the reverse lookup gives 0.
            Assert.Equal(0, Util.GetDashStyle(DashStyle.Custom));
            Assert.Equal(LineCap.Flat, Util.GetLineCap(-1));
            Assert.Equal(0, Util.GetLineCap(LineCap.Square));
        }
    }
}
