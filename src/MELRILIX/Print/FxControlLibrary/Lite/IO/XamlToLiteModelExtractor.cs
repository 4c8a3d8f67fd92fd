/*
 * Turns the XAML in the stream into a Lite page model. Read loads the whole stream as an XDocument
 * and takes either the root FixedPage or every FixedPage below the root. ReadPage sets each page's
 * size, then ReadChildren walks its elements. ReadChildren goes into Canvas panels recursively,
 * passing the summed offsets down, and sends each element to its reader. Every number goes through
 * ParseLength and every colour through GetColor. The extractor owns the stream: Read needs it
 * open, and Dispose closes it.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;

namespace MELRILIX.Print.FxControlLibrary.Lite.IO
{
    /// <summary>
    /// Reads a form layout in WPF fixed-document XAML (a FixedDocument of PageContent/FixedPage, or
    /// a bare FixedPage) into a Lite FixedDocument, without WPF: pages with their size and name,
    /// text blocks with name, position, size, font and text, rectangles, lines (as thin
    /// rectangles) and images. Canvas panels are flattened: their offsets are added to their
    /// children's positions. Other elements are skipped.
    /// </summary>
    public class XamlToLiteModelExtractor : IElementReader, IDisposable
    {
        /// <summary>
        /// The x: namespace, used to find x:Name attributes before a plain Name.
        /// </summary>
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        /// <summary>
        /// A point is 1/72 inch and a DIP is 1/96 inch, so 9pt becomes 12 DIPs and 12pt becomes 16.
        /// </summary>
        private const double PointsToDips = 96.0 / 72.0;

        /// <summary>
        /// The stream is set by the constructor, read once by Read and disposed by Dispose.
        /// </summary>
        private Stream m_stream;

        public XamlToLiteModelExtractor(Stream stream)
        {
            m_stream = stream;
        }

        /// <summary>The layout as a FixedDocument whose children are its pages.</summary>
        public Element Read()
        {
            // XDocument.Load reads from the stream's current position and throws on malformed XML,
            // so a bad layout fails here before any page is built.
            XElement root = XDocument.Load(m_stream).Root;
            FixedDocument document = new FixedDocument();
            // Only the local name is compared, so the check holds whether the root is in the WPF
            // presentation namespace or has no namespace.
            if (root.Name.LocalName == "FixedPage")
            {
                document.Children.Add(ReadPage(root));
            }
            else
            {
                // Descendants searches at any depth, such as FixedPage inside PageContent, and
                // yields pages in document order, so page indexes follow the markup.
                foreach (XElement page in root.Descendants().Where(e => e.Name.LocalName == "FixedPage"))
                {
                    document.Children.Add(ReadPage(page));
                }
            }
            return document;
        }

        public void Dispose()
        {
            if (m_stream != null)
            {
                m_stream.Dispose();
                // Clearing the field makes a second Dispose do nothing.
                m_stream = null;
            }
        }

        private static FixedPage ReadPage(XElement xml)
        {
            FixedPage page = new FixedPage();
            // An unnamed page has an empty name, as a WPF page has.
            page.Name = GetName(xml) ?? string.Empty;
            // The defaults of 816 by 1056 DIPs are 8.5 by 11 inches at 96 per inch. They apply
            // when the attribute is absent, "Auto" or "NaN".
            page.Width = GetDouble(xml, "Width", 816);
            page.Height = GetDouble(xml, "Height", 1056);
            // Positions start at zero offset, so every element's Left and Top end up relative to
            // the page.
            ReadChildren(xml, page, 0, 0);
            return page;
        }

        private static void ReadChildren(XElement parent, FixedPage page, double offsetLeft, double offsetTop)
        {
            // Only direct children are visited. Content nested deeper is reached through the
            // Canvas case alone, so any other container falls to the default case and is skipped
            // along with everything inside it.
            foreach (XElement xml in parent.Elements())
            {
                string kind = xml.Name.LocalName;
                if (kind.Contains("."))
                {
                    // Property elements such as FixedPage.Resources hold no page content.
                    continue;
                }
                // The offset is added before the switch. For a Canvas this sum becomes its
                // children's offset: a child at Canvas.Left 20 inside a canvas at Canvas.Left 100
                // ends at Left 120.
                double left = offsetLeft + GetPosition(xml, "Left");
                double top = offsetTop + GetPosition(xml, "Top");
                switch (kind)
                {
                    case "Canvas":
                        ReadChildren(xml, page, left, top);
                        break;
                    case "TextBlock":
                        // The page is passed so the text block's font family can be recorded in
                        // page.Fonts.
                        page.Children.Add(ReadTextBlock(xml, page, left, top));
                        break;
                    case "Rectangle":
                        // Missing sizes become 0 and missing colours become Color.Empty, so a
                        // rectangle without Fill is drawn with no fill.
                        page.Children.Add(new Model.Rectangle
                        {
                            Name = GetName(xml),
                            Left = left,
                            Top = top,
                            Width = GetDouble(xml, "Width", 0),
                            Height = GetDouble(xml, "Height", 0),
                            FillColor = GetColor(xml, "Fill"),
                            StrokeColor = GetColor(xml, "Stroke"),
                            StrokeThickness = GetDouble(xml, "StrokeThickness", 0)
                        });
                        break;
                    case "Line":
                        // ReadLine returns null for a diagonal line, so diagonal lines are left
                        // out of the page.
                        Model.Rectangle line = ReadLine(xml, left, top);
                        if (line != null)
                        {
                            page.Children.Add(line);
                        }
                        break;
                    case "Image":
                        // An image without a Source is skipped. An image with one goes to
                        // page.Images rather than Children, so it is not among the page's other
                        // elements.
                        string source = (string)xml.Attribute("Source");
                        if (!string.IsNullOrEmpty(source))
                        {
                            page.Images.Add(new Model.Image
                            {
                                Name = GetName(xml),
                                ImageFileName = source,
                                ImageType = GetImageType(source),
                                Left = left,
                                Top = top,
                                Width = GetDouble(xml, "Width", 0),
                                Height = GetDouble(xml, "Height", 0)
                            });
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private static TextBlock ReadTextBlock(XElement xml, FixedPage page, double left, double top)
        {
            // A Text attribute takes precedence over inline content. Inline Run and LineBreak
            // content is read only when the attribute is absent.
            string text = (string)xml.Attribute("Text");
            TextBlock textBlock = new TextBlock
            {
                Name = GetName(xml),
                Left = left,
                Top = top,
                Width = GetDouble(xml, "Width", 0),
                Height = GetDouble(xml, "Height", 0),
                FontWeight = (string)xml.Attribute("FontWeight"),
                Foreground = GetColor(xml, "Foreground"),
                HorizontalAlignment = (string)xml.Attribute("TextAlignment") ?? (string)xml.Attribute("HorizontalAlignment"),
                // A markup extension, such as a field's "{Binding [TaxpayerName]}", is no text: a field's text comes from its binder.
                Text = text != null && text.StartsWith("{", StringComparison.Ordinal) ? string.Empty : text ?? GetInlineText(xml)
            };
            // ParseLength converts the size, so "10pt" is stored in DIPs. When there is no
            // FontSize, CustomFontSize keeps its default value.
            string fontSize = (string)xml.Attribute("FontSize");
            if (!string.IsNullOrEmpty(fontSize))
            {
                textBlock.CustomFontSize = ParseLength(fontSize);
            }
            string fontFamily = (string)xml.Attribute("FontFamily");
            if (!string.IsNullOrEmpty(fontFamily))
            {
                // "pack://.../Fonts/#Courier New" names the family after the '#'.
                int hash = fontFamily.LastIndexOf('#');
                // The family name is the part after the last '#'. The part before it is stored as
                // the font's location, and a family without '#' is stored with an empty location.
                textBlock.FontType = hash >= 0 ? fontFamily.Substring(hash + 1) : fontFamily;
                // The first location seen for a family is kept, and later blocks naming the same
                // family do not replace it.
                if (!page.Fonts.ContainsKey(textBlock.FontType))
                {
                    page.Fonts.Add(textBlock.FontType, hash >= 0 ? fontFamily.Substring(0, hash) : string.Empty);
                }
            }
            return textBlock;
        }

        /// <summary>A horizontal or vertical line as a rectangle filled with the stroke colour.</summary>
        private static Model.Rectangle ReadLine(XElement xml, double left, double top)
        {
            // The end points are relative to the line's own position, which left and top already
            // include.
            double x1 = GetDouble(xml, "X1", 0);
            double y1 = GetDouble(xml, "Y1", 0);
            double x2 = GetDouble(xml, "X2", 0);
            double y2 = GetDouble(xml, "Y2", 0);
            double thickness = GetDouble(xml, "StrokeThickness", 1);
            Model.Rectangle line = new Model.Rectangle { Name = GetName(xml), FillColor = GetColor(xml, "Stroke") };
            // A horizontal line becomes a band centred on y1. With offsets of 10, X1 300, X2 100,
            // Y1 and Y2 both 50, and thickness 2, the result is Left 110, Top 59, Width 200,
            // Height 2. A single point also lands here and gives a width of 0.
            if (y1 == y2)
            {
                line.Left = left + Math.Min(x1, x2);
                line.Top = top + y1 - thickness / 2;
                line.Width = Math.Abs(x2 - x1);
                line.Height = thickness;
            }
            else if (x1 == x2)
            {
                line.Left = left + x1 - thickness / 2;
                line.Top = top + Math.Min(y1, y2);
                line.Width = thickness;
                line.Height = Math.Abs(y2 - y1);
            }
            else
            {
                return null;
            }
            return line;
        }

        private static string GetInlineText(XElement xml)
        {
            StringBuilder text = new StringBuilder();
            // Nodes are taken in order. Text nodes are trimmed, so the whitespace around plain
            // text and the spaces between it and a Run are dropped.
            foreach (XNode node in xml.Nodes())
            {
                XText plain = node as XText;
                XElement inline = node as XElement;
                if (plain != null)
                {
                    text.Append(plain.Value.Trim());
                }
                else if (inline != null && inline.Name.LocalName == "LineBreak")
                {
                    text.Append('\n');
                }
                else if (inline != null && inline.Name.LocalName == "Run")
                {
                    // A Run contributes its Text attribute, or its content when the attribute is
                    // absent.
                    text.Append((string)inline.Attribute("Text") ?? inline.Value);
                }
            }
            return text.ToString();
        }

        private static string GetName(XElement xml)
        {
            // Returns null when neither attribute is present. ReadPage turns that null into an
            // empty name, but other elements keep it.
            return (string)xml.Attribute(XName.Get("Name", XamlNamespace)) ?? (string)xml.Attribute("Name");
        }

        /// <summary>Canvas.Left / Canvas.Top, or FixedPage.Left / FixedPage.Top.</summary>
        private static double GetPosition(XElement xml, string side)
        {
            // Canvas.Left or Canvas.Top is read first, then FixedPage.Left or FixedPage.Top. When
            // neither is present the position is 0.
            string value = (string)xml.Attribute("Canvas." + side) ?? (string)xml.Attribute("FixedPage." + side);
            return string.IsNullOrEmpty(value) ? 0 : ParseLength(value);
        }

        private static double GetDouble(XElement xml, string attribute, double defaultValue)
        {
            string value = (string)xml.Attribute(attribute);
            // "Auto" and "NaN" count as absent. Any other non-numeric value reaches double.Parse
            // and throws a FormatException.
            if (string.IsNullOrEmpty(value) || value == "Auto" || value == "NaN")
            {
                return defaultValue;
            }
            return ParseLength(value);
        }

        /// <summary>A XAML length: plain numbers and "px" are DIPs, "pt" points, "in" inches.</summary>
        private static double ParseLength(string value)
        {
            // Units are matched without regard to case. For example, "0.5in" gives 0.5 × 96 = 48,
            // and "16px" gives 16.
            value = value.Trim();
            double factor = 1;
            if (value.EndsWith("pt", StringComparison.OrdinalIgnoreCase))
            {
                factor = PointsToDips;
            }
            else if (value.EndsWith("in", StringComparison.OrdinalIgnoreCase))
            {
                factor = 96;
            }
            if (value.EndsWith("pt", StringComparison.OrdinalIgnoreCase) || value.EndsWith("px", StringComparison.OrdinalIgnoreCase) || value.EndsWith("in", StringComparison.OrdinalIgnoreCase))
            {
                // Each unit suffix is two characters long, so removing two characters leaves only
                // the number.
                value = value.Substring(0, value.Length - 2);
            }
            // The invariant culture makes '.' the decimal separator whatever the machine's locale.
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture) * factor;
        }

        /// <summary>A XAML colour: a name ("Black", "LightGray"), #RGB, #RRGGBB or #AARRGGBB.</summary>
        private static Color GetColor(XElement xml, string attribute)
        {
            string value = (string)xml.Attribute(attribute);
            if (string.IsNullOrEmpty(value))
            {
                return Color.Empty;
            }
            value = value.Trim();
            if (!value.StartsWith("#", StringComparison.Ordinal))
            {
                // Color.FromName does not fail on an unknown name. It returns a colour that is not
                // a known colour, so unknown names and markup such as resource references come
                // back as Color.Empty.
                Color named = Color.FromName(value);
                return named.IsKnownColor ? named : Color.Empty;
            }
            string hex = value.Substring(1);
            // Each short-form digit is doubled: "#F80" becomes "FF8800" and then "FFFF8800".
            if (hex.Length == 3)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            if (hex.Length == 6)
            {
                hex = "FF" + hex;
            }
            // The hex string is read as one packed ARGB integer. An opaque colour whose top bit is
            // set parses to a negative int, which FromArgb accepts.
            return Color.FromArgb(int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }

        private static ImageType GetImageType(string source)
        {
            // ToUpperInvariant makes the check case-insensitive. Any extension other than JPG,
            // JPEG or BMP, and a source with no extension, is treated as PNG.
            string extension = Path.GetExtension(source).ToUpperInvariant();
            if (extension == ".JPG" || extension == ".JPEG")
            {
                return ImageType.JPEG;
            }
            return extension == ".BMP" ? ImageType.BMP : ImageType.PNG;
        }
    }
}
