/*
 * An element tree is turned into an XElement tree by walking it recursively, and FromXml rebuilds
 * the tree from the same shape. Only the type names listed in _elementTypes can be read back; any
 * other name throws. The attributes are the public, non-indexed, read-write properties whose type
 * is string, bool, int, uint, double, Color, an enum or List<int>, all written in the invariant
 * culture. Properties of any other type are neither written nor read. Clone is a round trip
 * through XML.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;

namespace MELRILIX.Print.FxControlLibrary.Lite.IO
{
    /// <summary>
    /// Writes Lite elements as XML and reads them back: the format of lite files in the print-lite
    /// cache and of deep clones. Each element is an XML element named after its type, with its
    /// value properties as attributes and its pages, elements, images, fonts and drawing images
    /// as child elements. A null child is written as &lt;Null/&gt;.
    /// </summary>
    public static class LiteModelSerializer
    {
        private const string NullTag = "Null";

        /// <summary>
        /// Keyed by short type name, so ToXml can write a subclass that FromXml then rejects.
        /// </summary>
        private static readonly Dictionary<string, Type> _elementTypes = new Dictionary<string, Type>
        {
            { typeof(Element).Name, typeof(Element) },
            { typeof(ShapeElement).Name, typeof(ShapeElement) },
            { typeof(TextBlockBase).Name, typeof(TextBlockBase) },
            { typeof(FixedDocument).Name, typeof(FixedDocument) },
            { typeof(FixedPage).Name, typeof(FixedPage) },
            { typeof(TextBlock).Name, typeof(TextBlock) },
            { typeof(Model.Rectangle).Name, typeof(Model.Rectangle) },
            { typeof(Model.Image).Name, typeof(Model.Image) },
        };

        public static void Serialize(Element element, Stream stream)
        {
            new XDocument(ToXml(element)).Save(stream);
        }

        public static Element Deserialize(Stream stream)
        {
            return FromXml(XDocument.Load(stream).Root);
        }

        public static XElement ToXml(Element element)
        {
            if (element == null)
            {
                return new XElement(NullTag);
            }

            // The runtime type is used, so a derived element is written with its own name and
            // properties.
            Type type = element.GetType();
            XElement xml = new XElement(type.Name);
            foreach (PropertyInfo property in ValueProperties(type))
            {
                // A null result leaves the attribute out. On reading, that property then keeps
                // whatever the constructor set.
                string text = FormatValue(property.GetValue(element, null));
                if (text != null)
                {
                    xml.SetAttributeValue(property.Name, text);
                }
            }

            AddList(xml, "Children", element.Children);
            FixedPage page = element as FixedPage;
            if (page != null)
            {
                AddList(xml, "ProcessedElements", page.ProcessedElements);
                AddList(xml, "Images", page.Images);
                if (page.Fonts != null && page.Fonts.Count > 0)
                {
                    // A null font source is written as an empty string, so it reads back as "" and
                    // not as null.
                    xml.Add(new XElement("Fonts", page.Fonts.Select(f => new XElement("Font", new XAttribute("Name", f.Key), new XAttribute("Source", f.Value ?? string.Empty)))));
                }
                if (page.DrawingImages != null && page.DrawingImages.Count > 0)
                {
                    // The stream's whole content is stored as base64; ReadAll rewinds seekable
                    // streams before and after reading.
                    xml.Add(new XElement("DrawingImages", page.DrawingImages.Select(d => new XElement("DrawingImage", new XAttribute("Key", d.Key), Convert.ToBase64String(ReadAll(d.Value))))));
                }
            }
            return xml;
        }

        public static Element FromXml(XElement xml)
        {
            if (xml.Name.LocalName == NullTag)
            {
                return null;
            }

            Type type;
            if (!_elementTypes.TryGetValue(xml.Name.LocalName, out type))
            {
                throw new InvalidDataException("Unknown Lite element: " + xml.Name.LocalName);
            }

            // Needs a public parameterless constructor on the type.
            Element element = (Element)Activator.CreateInstance(type);
            foreach (PropertyInfo property in ValueProperties(type))
            {
                XAttribute attribute = xml.Attribute(property.Name);
                if (attribute != null)
                {
                    property.SetValue(element, ParseValue(property.PropertyType, attribute.Value), null);
                }
            }

            // A missing Children list comes back as an empty list, and so do missing Images.
            // ProcessedElements stays null when missing, so only that list keeps its null through
            // a round trip.
            element.Children = ReadList<Element>(xml, "Children") ?? new List<Element>();
            FixedPage page = element as FixedPage;
            if (page != null)
            {
                page.ProcessedElements = ReadList<Element>(xml, "ProcessedElements");
                page.Images = ReadList<Model.Image>(xml, "Images") ?? new List<Model.Image>();
                XElement fonts = xml.Element("Fonts");
                if (fonts != null)
                {
                    foreach (XElement font in fonts.Elements("Font"))
                    {
                        // Writes into the collections the new page already holds; a repeated name
                        // or key overwrites the earlier entry.
                        page.Fonts[(string)font.Attribute("Name")] = (string)font.Attribute("Source");
                    }
                }
                XElement drawingImages = xml.Element("DrawingImages");
                if (drawingImages != null)
                {
                    foreach (XElement image in drawingImages.Elements("DrawingImage"))
                    {
                        // Each drawing image comes back as its own MemoryStream at position 0.
                        page.DrawingImages[(string)image.Attribute("Key")] = new MemoryStream(Convert.FromBase64String(image.Value));
                    }
                }
            }
            return element;
        }

        /// <summary>A copy of the element and everything under it, sharing nothing with it.</summary>
        public static T Clone<T>(T element) where T : Element
        {
            // A null element gives the Null tag, which reads back as null.
            return (T)FromXml(ToXml(element));
        }

        /// <summary>
        /// A seekable stream is rewound before and after copying, so it can be read again. A
        /// non-seekable stream is read from where it stands and is used up.
        /// </summary>
        internal static byte[] ReadAll(Stream stream)
        {
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }
                return copy.ToArray();
            }
        }

        private static IEnumerable<PropertyInfo> ValueProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && IsValueType(p.PropertyType));
        }

        private static bool IsValueType(Type type)
        {
            return type == typeof(string) || type == typeof(bool) || type == typeof(int) || type == typeof(uint)
                || type == typeof(double) || type == typeof(Color) || type.IsEnum || type == typeof(List<int>);
        }

        private static string FormatValue(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Color)
            {
                Color color = (Color)value;
                if (color.IsEmpty)
                {
                    return null;
                }
                // Named colors are written by name; others as #AARRGGBB, so A=255, R=16, G=32,
                // B=48 becomes "#FF102030". An empty color is left out.
                return color.IsNamedColor ? color.Name : "#" + color.ToArgb().ToString("X8", CultureInfo.InvariantCulture);
            }
            if (value is List<int>)
            {
                // An empty list gives an empty attribute. RemoveEmptyEntries in ParseValue turns
                // that back into an empty list.
                return string.Join(",", ((List<int>)value).Select(i => i.ToString(CultureInfo.InvariantCulture)));
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object ParseValue(Type type, string text)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                // Reads the enum name that Convert.ToString wrote.
                return Enum.Parse(type, text);
            }
            if (type == typeof(Color))
            {
                // HexNumber parses "FF102030" into a negative int, which FromArgb(int) turns back
                // into the same ARGB bytes.
                return text.StartsWith("#", StringComparison.Ordinal)
                    ? Color.FromArgb(int.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture))
                    : Color.FromName(text);
            }
            if (type == typeof(List<int>))
            {
                return text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToList();
            }
            // Covers the remaining bool, int, uint and double, in the same invariant culture they
            // were written in.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static void AddList<T>(XElement xml, string name, List<T> list) where T : Element
        {
            if (list != null)
            {
                // Null entries are written as the Null tag, so every item keeps its position.
                xml.Add(new XElement(name, list.Select(e => ToXml(e))));
            }
        }

        private static List<T> ReadList<T>(XElement xml, string name) where T : Element
        {
            XElement list = xml.Element(name);
            if (list == null)
            {
                return null;
            }
            // The cast throws when a stored element isn't a T.
            return list.Elements().Select(e => (T)FromXml(e)).ToList();
        }
    }
}
