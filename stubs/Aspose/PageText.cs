// Stands in for the paid Aspose renderer's document model: the pages of text the Aspose.Words and Aspose.Pdf stand-ins read and write (a .docx's paragraphs, XPS pages, PDF pages through PDFsharp). Shared with the print-service stand-ins, which hand documents in these formats to Aspose.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using MELRILIX.Print.FxControlLibrary.Lite.Utils;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose
{
    /// <summary>A line of text placed on a page: left edge and baseline in 1/96 inch, font size in 1/96 inch.</summary>
    internal sealed class TextRun
    {
        public double X;
        public double Y;
        public double Size;
        public string Text;
    }

    /// <summary>A page of placed text lines, sized in 1/96 inch (XPS units).</summary>
    internal sealed class TextPage
    {
        public double Width = 816;
        public double Height = 1056;
        public readonly List<TextRun> Runs = new List<TextRun>();
    }

    /// <summary>
    /// Reads and writes the plain formats: a .docx's paragraphs (word/document.xml), XPS fixed
    /// pages (Glyphs text), and PDF (PDFsharp). No layout engine: paragraphs are set in one
    /// fixed-pitch font, word-wrapped, on Letter pages with one-inch margins.
    /// </summary>
    internal static class PageText
    {
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private static readonly XNamespace Xps = "http://schemas.microsoft.com/xps/2005/06";
        private const string FontFamily = "Courier New";
        private const string FontPart = "Resources/Font.ttf";
        private const double Margin = 96;
        private const double FontSize = 16;
        private const double LineHeight = 20;

        /// <summary>The paragraphs of a .docx, each the text of its runs; a line break starts a new paragraph.</summary>
        public static List<string> ReadDocx(Stream stream)
        {
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
            {
                ZipArchiveEntry body = zip.GetEntry("word/document.xml");
                if (body == null)
                {
                    throw new InvalidDataException("The document has no word/document.xml part.");
                }
                var paragraphs = new List<string>();
                foreach (XElement paragraph in Load(body).Descendants(W + "p"))
                {
                    var text = new StringBuilder();
                    foreach (XElement item in paragraph.Descendants().Where(e => e.Name == W + "t" || e.Name == W + "tab" || e.Name == W + "br"))
                    {
                        if (item.Name == W + "br")
                        {
                            paragraphs.Add(text.ToString());
                            text.Clear();
                        }
                        else
                        {
                            text.Append(item.Name == W + "tab" ? "    " : item.Value);
                        }
                    }
                    paragraphs.Add(text.ToString());
                }
                return paragraphs;
            }
        }

        /// <summary>A minimal .docx holding one paragraph per entry.</summary>
        public static byte[] WriteDocx(IEnumerable<string> paragraphs)
        {
            var body = new XElement(W + "body", paragraphs.Select(p => new XElement(W + "p", new XElement(W + "r", new XElement(W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), p)))));
            return Zip(new Dictionary<string, object>
            {
                { "[Content_Types].xml", ContentTypes(new XElement(Ct + "Override", new XAttribute("PartName", "/word/document.xml"), new XAttribute("ContentType", "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml"))) },
                { "_rels/.rels", Relationship("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument", "word/document.xml") },
                { "word/document.xml", new XElement(W + "document", new XAttribute(XNamespace.Xmlns + "w", W), body) }
            });
        }

        /// <summary>Sets paragraphs on Letter pages: one line per 20/96 inch, wrapped at the margin.</summary>
        public static List<TextPage> Layout(IEnumerable<string> paragraphs)
        {
            int columns = (int)((816 - 2 * Margin) / (FontSize * 0.6));
            int rows = (int)((1056 - 2 * Margin) / LineHeight);
            var pages = new List<TextPage>();
            TextPage page = null;
            foreach (string line in paragraphs.SelectMany(p => Wrap(p, columns)))
            {
                if (page == null || page.Runs.Count == rows)
                {
                    page = new TextPage();
                    pages.Add(page);
                }
                page.Runs.Add(new TextRun { X = Margin, Y = Margin + (page.Runs.Count + 1) * LineHeight, Size = FontSize, Text = line });
            }
            return pages;
        }

        private static IEnumerable<string> Wrap(string paragraph, int columns)
        {
            var line = new StringBuilder();
            foreach (string word in paragraph.Split(' '))
            {
                if (line.Length > 0 && line.Length + 1 + word.Length > columns)
                {
                    yield return line.ToString();
                    line.Clear();
                }
                line.Append(line.Length > 0 ? " " : string.Empty).Append(word);
            }
            yield return line.ToString();
        }

        /// <summary>One PDF page per page, each run drawn at its baseline (96 units per inch become 72 points).</summary>
        public static void WritePdf(IEnumerable<TextPage> pages, Stream output)
        {
            LiteFontResolver.EnsureRegistered();
            using (var document = new PdfDocument())
            {
                foreach (TextPage page in pages)
                {
                    PdfPage pdfPage = document.AddPage();
                    pdfPage.Width = XUnit.FromPoint(page.Width * 0.75);
                    pdfPage.Height = XUnit.FromPoint(page.Height * 0.75);
                    using (XGraphics graphics = XGraphics.FromPdfPage(pdfPage))
                    {
                        foreach (TextRun run in page.Runs.Where(r => !string.IsNullOrEmpty(r.Text)))
                        {
                            graphics.DrawString(run.Text, new XFont(FontFamily, run.Size * 0.75), XBrushes.Black, run.X * 0.75, run.Y * 0.75, XStringFormats.BaseLineLeft);
                        }
                    }
                }
                document.Save(output, false);
            }
        }

        /// <summary>The pages of an XPS package, in the order its fixed documents list them; text comes from the Glyphs elements.</summary>
        public static List<TextPage> ReadXps(Stream stream)
        {
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
            {
                var pages = new List<TextPage>();
                foreach (ZipArchiveEntry fixedDocument in zip.Entries.Where(e => e.FullName.EndsWith(".fdoc", StringComparison.OrdinalIgnoreCase)))
                {
                    string folder = Path.GetDirectoryName(fixedDocument.FullName).Replace('\\', '/');
                    foreach (XElement content in Load(fixedDocument).Elements(Xps + "PageContent"))
                    {
                        string source = (string)content.Attribute("Source");
                        ZipArchiveEntry pageEntry = zip.GetEntry(source.StartsWith("/", StringComparison.Ordinal) ? source.Substring(1) : (folder.Length > 0 ? folder + "/" : string.Empty) + source);
                        if (pageEntry == null)
                        {
                            throw new InvalidDataException("The XPS package has no page " + source + ".");
                        }
                        pages.Add(ReadFixedPage(Load(pageEntry)));
                    }
                }
                return pages;
            }
        }

        /// <summary>An XPS fixed page's size and the text of its Glyphs elements.</summary>
        public static TextPage ReadFixedPage(XElement fixedPage)
        {
            var page = new TextPage { Width = Number(fixedPage, "Width", 816), Height = Number(fixedPage, "Height", 1056) };
            page.Runs.AddRange(fixedPage.Descendants(Xps + "Glyphs").Select(g => new TextRun
            {
                X = Number(g, "OriginX", 0),
                Y = Number(g, "OriginY", 0),
                Size = Number(g, "FontRenderingEmSize", FontSize),
                Text = (string)g.Attribute("UnicodeString") ?? string.Empty
            }));
            return page;
        }

        /// <summary>An XPS package of the pages: one fixed document, each run a Glyphs element in the embedded fixed-pitch font.</summary>
        public static void WriteXps(IList<TextPage> pages, Stream output)
        {
            bool bold = false;
            var parts = new Dictionary<string, object>
            {
                { "[Content_Types].xml", ContentTypes(null) },
                { "_rels/.rels", Relationship("http://schemas.microsoft.com/xps/2005/06/fixedrepresentation", "/FixedDocumentSequence.fdseq") },
                { "FixedDocumentSequence.fdseq", new XElement(Xps + "FixedDocumentSequence", new XElement(Xps + "DocumentReference", new XAttribute("Source", "/Documents/1/FixedDocument.fdoc"))) },
                { FontPart, File.ReadAllBytes(FontFileLocator.Find(FontFamily, ref bold)) }
            };
            var fixedDocument = new XElement(Xps + "FixedDocument");
            for (int i = 0; i < pages.Count; i++)
            {
                string name = "Documents/1/Pages/" + (i + 1).ToString(CultureInfo.InvariantCulture) + ".fpage";
                fixedDocument.Add(new XElement(Xps + "PageContent", new XAttribute("Source", "/" + name)));
                parts[name] = new XElement(Xps + "FixedPage", new XAttribute("Width", pages[i].Width), new XAttribute("Height", pages[i].Height), new XAttribute(XNamespace.Xml + "lang", "en-US"),
                    pages[i].Runs.Where(r => !string.IsNullOrEmpty(r.Text)).Select(r => new XElement(Xps + "Glyphs",
                        new XAttribute("OriginX", r.X), new XAttribute("OriginY", r.Y), new XAttribute("FontRenderingEmSize", r.Size),
                        new XAttribute("FontUri", "/" + FontPart), new XAttribute("Fill", "#FF000000"), new XAttribute("UnicodeString", r.Text))));
            }
            parts["Documents/1/FixedDocument.fdoc"] = fixedDocument;
            byte[] package = Zip(parts);
            output.Write(package, 0, package.Length);
        }

        private static readonly XNamespace Ct = "http://schemas.openxmlformats.org/package/2006/content-types";

        private static XElement ContentTypes(XElement overrides)
        {
            var types = new XElement(Ct + "Types",
                new XElement(Ct + "Default", new XAttribute("Extension", "rels"), new XAttribute("ContentType", "application/vnd.openxmlformats-package.relationships+xml")),
                new XElement(Ct + "Default", new XAttribute("Extension", "fdseq"), new XAttribute("ContentType", "application/vnd.ms-package.xps-fixeddocumentsequence+xml")),
                new XElement(Ct + "Default", new XAttribute("Extension", "fdoc"), new XAttribute("ContentType", "application/vnd.ms-package.xps-fixeddocument+xml")),
                new XElement(Ct + "Default", new XAttribute("Extension", "fpage"), new XAttribute("ContentType", "application/vnd.ms-package.xps-fixedpage+xml")),
                new XElement(Ct + "Default", new XAttribute("Extension", "ttf"), new XAttribute("ContentType", "application/vnd.ms-opentype")),
                new XElement(Ct + "Default", new XAttribute("Extension", "xml"), new XAttribute("ContentType", "application/xml")));
            types.Add(overrides);
            return types;
        }

        private static XElement Relationship(string type, string target)
        {
            XNamespace r = "http://schemas.openxmlformats.org/package/2006/relationships";
            return new XElement(r + "Relationships", new XElement(r + "Relationship", new XAttribute("Type", type), new XAttribute("Target", target), new XAttribute("Id", "R1")));
        }

        /// <summary>A ZIP package of the parts: XML elements are written as UTF-8 documents, byte arrays as they are.</summary>
        private static byte[] Zip(Dictionary<string, object> parts)
        {
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    foreach (KeyValuePair<string, object> part in parts)
                    {
                        using (Stream entry = zip.CreateEntry(part.Key).Open())
                        {
                            byte[] bytes = part.Value as byte[] ?? Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + ((XElement)part.Value).ToString(SaveOptions.DisableFormatting));
                            entry.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                return memory.ToArray();
            }
        }

        private static XElement Load(ZipArchiveEntry entry)
        {
            using (Stream stream = entry.Open())
            {
                return XDocument.Load(stream).Root;
            }
        }

        private static double Number(XElement element, string name, double fallback)
        {
            string value = (string)element.Attribute(name);
            return value == null ? fallback : double.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
