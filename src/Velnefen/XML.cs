/*
 * Writes named values as child elements of an XML node and reads them back. Each Set method takes
 * a save flag: when true it appends the variable as text under xmlNode, and when false it first
 * sets the variable to the default and then tries to overwrite it from the matching child. Floats
 * and doubles use the invariant culture. Color, PointF and RectangleF become an element holding
 * one child per component. Every exception is swallowed, so a missing or malformed entry simply
 * leaves the default in place.
 */
using System.Xml;
using System.Globalization;
using System.Drawing;

namespace Velnefen
{
    /// <summary>
    /// All helpers are static, and the constructor does nothing.
    /// </summary>
    public class XML
    {
        public XML()
        {
        }

        /// <summary>
        /// To avoid a bug of XmlDocument class when
        /// adding a element that has a NULL value
        /// this function is the solution and works fine
        /// </summary>
        public static XmlElement CreateElement(XmlDocument xmlDoc, string name, string text)
        {
            // Without a document no element can be made, so callers get null.
            if (xmlDoc == null)
                return null;

            XmlElement xmlElement = null;

            try
            {
                // An empty prefix and namespace URI make an element in no namespace.
                xmlElement = xmlDoc.CreateElement("", name, "");

                XmlText xmlText = xmlDoc.CreateTextNode(text);
                xmlElement.AppendChild(xmlText);
            }
            catch { }

            return xmlElement;
        }

        public static void AppendChild(XmlDocument xmlDoc, XmlElement parent, string name, string text)
        {
            // Nothing is written when the document or parent is missing.
            if (xmlDoc == null || parent == null)
                return;

            try
            {
                XmlElement xmlNode = CreateElement(xmlDoc, name, text);
                parent.AppendChild(xmlNode);
            }
            catch { }
        }

        public static void SetString(bool save, XmlDocument xmlDoc, XmlNode xmlNode, string name, ref string variable, string defaultValue)
        {
            // Save writes the variable; load assigns it through the ref parameter.
            if (save)
            {
                // Only saving needs the document; loading works from xmlNode alone.
                if (xmlDoc == null || xmlNode == null)
                    return;

                try
                {
                    XmlElement childNode = CreateElement(xmlDoc, name, variable);
                    xmlNode.AppendChild(childNode);
                }
                catch { }
            }
            else
            {
                try
                {
                    // The default is set before the lookup, so any exception below leaves it in
                    // place.
                    variable = defaultValue;
                    if (xmlNode != null)
                    {
                        // name is evaluated as an XPath relative to xmlNode; if no match is found,
                        // reading InnerText on null throws and the default stays.
                        XmlElement childNode = (XmlElement)xmlNode.SelectSingleNode(name);
                        variable = childNode.InnerText;
                    }
                }
                catch { }
            }
        }

        public static void SetInt(bool save, XmlDocument xmlDoc, XmlNode xmlNode, string name, ref int variable, int defaultValue)
        {
            if (save)
            {
                if (xmlDoc == null || xmlNode == null)
                    return;

                try
                {
                    // Unlike SetFloat and SetDouble, ints and bools are written and parsed without
                    // naming a culture.
                    XmlElement childNode = CreateElement(xmlDoc, name, variable.ToString());
                    xmlNode.AppendChild(childNode);
                }
                catch { }
            }
            else
            {
                try
                {
                    variable = defaultValue;
                    if (xmlNode != null)
                    {
                        XmlElement childNode = (XmlElement)xmlNode.SelectSingleNode(name);
                        // Text that is not a number, or is outside the int range, throws
                        // FormatException or OverflowException, which the catch absorbs, keeping
                        // the default.
                        variable = int.Parse(childNode.InnerText);
                    }
                }
                catch { }
            }
        }

        public static void SetFloat(bool save, XmlDocument xmlDoc, XmlNode xmlNode, string name, ref float variable, float defaultValue)
        {
            if (save)
            {
                if (xmlDoc == null || xmlNode == null)
                    return;

                try
                {
                    // The invariant culture always writes a '.' separator, e.g. 1.5 as "1.5" on
                    // any system locale, matching the parse on load.
                    XmlElement childNode = CreateElement(xmlDoc, name, variable.ToString(NumberFormatInfo.InvariantInfo));
                    xmlNode.AppendChild(childNode);
                }
                catch { }
            }
            else
            {
                try
                {
                    variable = defaultValue;
                    if (xmlNode != null)
                    {
                        XmlElement childNode = (XmlElement)xmlNode.SelectSingleNode(name);
                        variable = float.Parse(childNode.InnerText, NumberFormatInfo.InvariantInfo);
                    }
                }
                catch { }
            }
        }

        public static void SetDouble(bool save, XmlDocument xmlDoc, XmlNode xmlNode, string name, ref double variable, double defaultValue)
        {
            if (save)
            {
                if (xmlDoc == null || xmlNode == null)
                    return;

                try
                {
                    XmlElement childNode = CreateElement(xmlDoc, name, variable.ToString(NumberFormatInfo.InvariantInfo));
                    xmlNode.AppendChild(childNode);
                }
                catch { }
            }
            else
            {
                try
                {
                    variable = defaultValue;
                    if (xmlNode != null)
                    {
                        XmlElement childNode = (XmlElement)xmlNode.SelectSingleNode(name);
                        // Read with the same invariant culture used when writing above.
                        variable = double.Parse(childNode.InnerText, NumberFormatInfo.InvariantInfo);
                    }
                }
                catch { }
            }
        }

        public static void SetBool(bool save, XmlDocument xmlDoc, XmlNode xmlNode, string name, ref bool variable, bool defaultValue)
        {
            if (save)
            {
                if (xmlDoc == null || xmlNode == null)
                    return;

                try
                {
                    // bool.ToString writes "True" or "False", which bool.Parse accepts without
                    // regard to case.
                    XmlElement childNode = CreateElement(xmlDoc, name, variable.ToString());
                    xmlNode.AppendChild(childNode);
                }
                catch { }
            }
            else
            {
                try
                {
                    variable = defaultValue;
                    if (xmlNode != null)
                    {
                        XmlElement childNode = (XmlElement)xmlNode.SelectSingleNode(name);
                        variable = bool.Parse(childNode.InnerText);
                    }
                }
                catch { }
            }
        }

        public static void SetColor(bool save, XmlDocument xmlDoc, XmlNode xmlNode, string name, ref Color variable, Color defaultValue)
        {
            XmlElement colorNode;

            if (save)
            {
                if (xmlDoc == null || xmlNode == null)
                    return;

                try
                {
                    // Stored as a name element with R, G and B children; alpha is not written, and
                    // the load builds the color with FromArgb from the three channels only.
                    colorNode = xmlDoc.CreateElement("", name, "");
                    AppendChild(xmlDoc, colorNode, "R", variable.R.ToString());
                    AppendChild(xmlDoc, colorNode, "G", variable.G.ToString());
                    AppendChild(xmlDoc, colorNode, "B", variable.B.ToString());

                    xmlNode.AppendChild(colorNode);
                }
                catch { }
            }
            else
            {
                try
                {
                    variable = defaultValue;
                    if (xmlNode != null)
                    {
                        // Each channel is looked up by the path name/R, name/G and name/B beneath
                        // xmlNode.
                        XmlElement rNode = (XmlElement)xmlNode.SelectSingleNode(name + "/R");
                        XmlElement gNode = (XmlElement)xmlNode.SelectSingleNode(name + "/G");
                        XmlElement bNode = (XmlElement)xmlNode.SelectSingleNode(name + "/B");

                        // The variable is assigned only after all three channels parse, so one
                        // missing channel keeps the whole default; a channel outside 0..255 makes
                        // FromArgb throw, which is also caught.
                        variable = Color.FromArgb(int.Parse(rNode.InnerText), int.Parse(gNode.InnerText), int.Parse(bNode.InnerText));
                    }
                }
                catch { }
            }
        }

        public static void SetPointF(bool save, XmlDocument xmlDoc, XmlNode xmlNode, string name, ref PointF variable, PointF defaultValue)
        {
            XmlElement pointFNode;

            if (save)
            {
                if (xmlDoc == null || xmlNode == null)
                    return;

                try
                {
                    // Same nested layout as SetColor, with X and Y children written in the
                    // invariant culture.
                    pointFNode = xmlDoc.CreateElement("", name, "");
                    AppendChild(xmlDoc, pointFNode, "X", variable.X.ToString(NumberFormatInfo.InvariantInfo));
                    AppendChild(xmlDoc, pointFNode, "Y", variable.Y.ToString(NumberFormatInfo.InvariantInfo));

                    xmlNode.AppendChild(pointFNode);
                }
                catch { }
            }
            else
            {
                try
                {
                    variable = defaultValue;
                    if (xmlNode != null)
                    {
                        XmlElement xNode = (XmlElement)xmlNode.SelectSingleNode(name + "/X");
                        XmlElement yNode = (XmlElement)xmlNode.SelectSingleNode(name + "/Y");

                        // Both coordinates are parsed before the assignment, so a missing or
                        // invalid one leaves the default whole.
                        variable = new PointF(
                            float.Parse(xNode.InnerText, NumberFormatInfo.InvariantInfo),
                            float.Parse(yNode.InnerText, NumberFormatInfo.InvariantInfo));
                    }
                }
                catch { }
            }
        }

        public static void SetRectangleF(bool save, XmlDocument xmlDoc, XmlNode xmlNode, string name, 
            ref RectangleF variable, RectangleF defaultValue)
        {
            XmlElement rectangleFNode;

            if (save)
            {
                if (xmlDoc == null || xmlNode == null)
                    return;

                try
                {
                    // Four children X, Y, Width and Height, each a float in the invariant culture.
                    rectangleFNode = xmlDoc.CreateElement("", name, "");
                    AppendChild(xmlDoc, rectangleFNode, "X", variable.X.ToString(NumberFormatInfo.InvariantInfo));
                    AppendChild(xmlDoc, rectangleFNode, "Y", variable.Y.ToString(NumberFormatInfo.InvariantInfo));
                    AppendChild(xmlDoc, rectangleFNode, "Width", variable.Width.ToString(NumberFormatInfo.InvariantInfo));
                    AppendChild(xmlDoc, rectangleFNode, "Height", variable.Height.ToString(NumberFormatInfo.InvariantInfo));

                    xmlNode.AppendChild(rectangleFNode);
                }
                catch { }
            }
            else
            {
                try
                {
                    variable = defaultValue;
                    if (xmlNode != null)
                    {
                        XmlElement xNode = (XmlElement)xmlNode.SelectSingleNode(name + "/X");
                        XmlElement yNode = (XmlElement)xmlNode.SelectSingleNode(name + "/Y");
                        XmlElement widthNode = (XmlElement)xmlNode.SelectSingleNode(name + "/Width");
                        XmlElement heightNode = (XmlElement)xmlNode.SelectSingleNode(name + "/Height");

                        // All four values must parse before the variable changes; any failure
                        // keeps the default.
                        variable = new RectangleF(
                            float.Parse(xNode.InnerText, NumberFormatInfo.InvariantInfo),
                            float.Parse(yNode.InnerText, NumberFormatInfo.InvariantInfo),
                            float.Parse(widthNode.InnerText, NumberFormatInfo.InvariantInfo),
                            float.Parse(heightNode.InnerText, NumberFormatInfo.InvariantInfo));
                    }
                }
                catch { }
            }
        }
    }
}
