/*
 * Each Lite page is drawn into a PDF page held in memory, and the whole document is saved once, at
 * Commit. OnInit creates a fresh PdfDocument and clears the page list, so Init must run before any
 * WritePage or WriteOutsidePdf. m_pages keeps every added page, drawn or imported, in PDF order,
 * so outline entries can find their page by index. DrawPage paints a page's image list first and
 * then its elements by type; WritePage calls it for the mask and then for the data page. Dispose
 * releases the document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace MELRILIX.Print.FxControlLibrary.Lite.IO
{
    /// <summary>
    /// Writes Lite documents as one PDF file (PDFsharp): a PDF page per Lite page, of the page's
    /// size, with images, rectangles and text at their positions (96 DIPs per inch become 72
    /// points per inch), the laser mask beneath; outside PDFs (letters, attachments) are added
    /// page for page. Commit saves the file, with bookmarks when asked for and protected by the
    /// password given to Init.
    /// </summary>
    public class LiteModelPdfWriter : LiteModelWriterBase
    {
        /// <summary>
        /// 72 / 96 = 0.75, so a width of 816 DIPs becomes 612 points, which is 8.5 inches.
        /// </summary>
        private const double PointsPerDip = 72.0 / 96.0;
        private const string DefaultFont = "Arial";

        private PdfDocument m_document;
        private readonly List<PdfPage> m_pages = new List<PdfPage>();
        private bool m_committed;

        /// <summary>
        /// Runs once, before the class is first used, so the font resolver is in place before
        /// DrawText creates any XFont.
        /// </summary>
        static LiteModelPdfWriter()
        {
            LiteFontResolver.EnsureRegistered();
        }

        public LiteModelPdfWriter()
        {
            PrintType = PrintType.PDF;
        }

        /// <summary>
        /// Resetting m_committed lets Commit save again after a new Init. A user password is set
        /// only when one was given.
        /// </summary>
        protected override void OnInit()
        {
            m_document = new PdfDocument();
            m_pages.Clear();
            m_committed = false;
            if (!string.IsNullOrEmpty(Password))
            {
                m_document.SecuritySettings.UserPassword = Password;
            }
        }

        protected override void WritePage(FixedDocument document, FixedPage page, FixedPage maskPage)
        {
            PdfPage pdfPage = m_document.AddPage();
            // A zero or negative size falls back to 816 × 1056 DIPs, which is 612 × 792 points
            // (8.5 × 11 inches).
            pdfPage.Width = XUnit.FromPoint((page.Width > 0 ? page.Width : 816) * PointsPerDip);
            pdfPage.Height = XUnit.FromPoint((page.Height > 0 ? page.Height : 1056) * PointsPerDip);
            // The page is listed before drawing, so its index in m_pages matches its place in the
            // PDF.
            m_pages.Add(pdfPage);
            using (XGraphics graphics = XGraphics.FromPdfPage(pdfPage))
            {
                // The mask is drawn first, so the data is painted over it.
                if (maskPage != null)
                {
                    DrawPage(graphics, maskPage);
                }
                DrawPage(graphics, page);
            }
        }

        /// <summary>
        /// Returns how many pages were added, or 0 when no data is found for
        /// document.OutputPDFFile. PDFsharp copies pages only from documents opened in Import mode.
        /// </summary>
        protected override int WriteOutsidePdf(FixedDocument document)
        {
            byte[] data = GetCachedOrFileData(document.OutputPDFFile);
            if (data == null)
            {
                return 0;
            }
            using (PdfDocument outside = PdfReader.Open(new MemoryStream(data), PdfDocumentOpenMode.Import))
            {
                foreach (PdfPage page in outside.Pages)
                {
                    m_pages.Add(m_document.AddPage(page));
                }
                return outside.PageCount;
            }
        }

        public override void Commit()
        {
            // Does nothing when already saved, never initialized, empty or without an output file.
            // After a successful save, a further Commit does nothing until OnInit runs again.
            if (m_committed || m_document == null || m_document.PageCount == 0 || string.IsNullOrEmpty(OutputFile))
            {
                return;
            }
            if (CreateBookMarks)
            {
                AddOutlines();
            }
            // GetFullPath matters: for a bare file name, GetDirectoryName would return an empty
            // string, and CreateDirectory would throw on it.
            string folder = Path.GetDirectoryName(Path.GetFullPath(OutputFile));
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            m_document.Save(OutputFile);
            m_committed = true;
        }

        public override void Dispose()
        {
            // Setting m_document to null makes a later Commit return early.
            base.Dispose();
            if (m_document != null)
            {
                m_document.Dispose();
                m_document = null;
            }
        }

        /// <summary>Bookmarks nested by outline level ("1" at the top).</summary>
        private void AddOutlines()
        {
            // The stack holds the open ancestors as (level, bookmark). With levels 1, 2, 2, 1: the
            // first 2 goes under the first 1; the second 2 pops the first 2 and also goes under
            // the 1; the last 1 pops both and goes to the top. A level 3 right after a 1 goes
            // straight under that 1.
            Stack<KeyValuePair<int, PdfOutline>> parents = new Stack<KeyValuePair<int, PdfOutline>>();
            // Entries pointing past the last added page are skipped.
            foreach (OutlineEntry entry in GetOutline().Where(e => e.PageIndex < m_pages.Count))
            {
                int level;
                // A level that isn't a number counts as 1, the top.
                if (!int.TryParse(entry.Level, out level))
                {
                    level = 1;
                }
                while (parents.Count > 0 && parents.Peek().Key >= level)
                {
                    parents.Pop();
                }
                PdfOutlineCollection outlines = parents.Count == 0 ? m_document.Outlines : parents.Peek().Value.Outlines;
                PdfOutline outline = outlines.Add(entry.Title ?? string.Empty, m_pages[entry.PageIndex], true);
                parents.Push(new KeyValuePair<int, PdfOutline>(level, outline));
            }
        }

        private void DrawPage(XGraphics graphics, FixedPage page)
        {
            // A null image list counts as empty. Listed images lie beneath all of the page's
            // elements.
            foreach (Model.Image image in page.Images ?? new List<Model.Image>())
            {
                DrawImage(graphics, page, image);
            }
            foreach (Element element in GetPageElements(page))
            {
                // An element that is none of the three types is not drawn.
                Model.Rectangle rectangle = element as Model.Rectangle;
                TextBlockBase text = element as TextBlockBase;
                Model.Image image = element as Model.Image;
                if (rectangle != null)
                {
                    DrawRectangle(graphics, rectangle);
                }
                else if (text != null)
                {
                    DrawText(graphics, text);
                }
                else if (image != null)
                {
                    DrawImage(graphics, page, image);
                }
            }
        }

        private static void DrawRectangle(XGraphics graphics, Model.Rectangle rectangle)
        {
            double left = rectangle.Left * PointsPerDip;
            double top = rectangle.Top * PointsPerDip;
            double width = rectangle.Width * PointsPerDip;
            double height = rectangle.Height * PointsPerDip;
            if (!rectangle.FillColor.IsEmpty && rectangle.FillColor.A > 0)
            {
                graphics.DrawRectangle(new XSolidBrush(ToXColor(rectangle.FillColor)), left, top, width, height);
            }
            if (!rectangle.StrokeColor.IsEmpty && rectangle.StrokeColor.A > 0 && rectangle.StrokeThickness > 0)
            {
                graphics.DrawRectangle(new XPen(ToXColor(rectangle.StrokeColor), rectangle.StrokeThickness * PointsPerDip), left, top, width, height);
            }
        }

        private static void DrawText(XGraphics graphics, TextBlockBase textBlock)
        {
            if (string.IsNullOrEmpty(textBlock.Text))
            {
                return;
            }
            // GetFontSize gives DIPs, so the size is converted to points. Only bold or regular is
            // chosen, never italic.
            double size = GetFontSize(textBlock) * PointsPerDip;
            XFont font = new XFont(string.IsNullOrEmpty(textBlock.FontType) ? DefaultFont : textBlock.FontType, size, IsBold(textBlock) ? XFontStyleEx.Bold : XFontStyleEx.Regular);
            XBrush brush = textBlock.Foreground.IsEmpty ? XBrushes.Black : new XSolidBrush(ToXColor(textBlock.Foreground));
            // Only a TextBlock carries an alignment; other text blocks are always left aligned.
            string alignment = textBlock is TextBlock ? ((TextBlock)textBlock).HorizontalAlignment : null;
            XStringFormat format = string.Equals(alignment, "Center", StringComparison.OrdinalIgnoreCase) ? XStringFormats.TopCenter
                : string.Equals(alignment, "Right", StringComparison.OrdinalIgnoreCase) ? XStringFormats.TopRight : XStringFormats.TopLeft;

            // Lines are spaced at 1.15 × the font size: 12-point text moves down 13.8 points per
            // line.
            double lineHeight = size * 1.15;
            double top = textBlock.Top * PointsPerDip;
            // CRLF is folded to LF first, so splitting on LF leaves no stray CR in a line.
            foreach (string line in textBlock.Text.Replace("\r\n", "\n").Split('\n'))
            {
                // With no width, the box is exactly as wide as the line, so center and right
                // alignment place the text where left alignment would.
                double width = textBlock.Width > 0 ? textBlock.Width * PointsPerDip : graphics.MeasureString(line, font).Width;
                graphics.DrawString(line, font, brush, new XRect(textBlock.Left * PointsPerDip, top, width, lineHeight), format);
                top += lineHeight;
            }
        }

        private void DrawImage(XGraphics graphics, FixedPage page, Model.Image image)
        {
            // An image without bytes is skipped.
            byte[] data = GetImageBytes(page, image);
            if (data == null)
            {
                return;
            }
            using (XImage picture = XImage.FromStream(new MemoryStream(data)))
            {
                // A zero or negative size falls back to the picture's own size in points.
                double width = image.Width > 0 ? image.Width * PointsPerDip : picture.PointWidth;
                double height = image.Height > 0 ? image.Height * PointsPerDip : picture.PointHeight;
                graphics.DrawImage(picture, image.Left * PointsPerDip, image.Top * PointsPerDip, width, height);
            }
        }

        /// <summary>
        /// Keeps the alpha channel, so a translucent color stays translucent.
        /// </summary>
        private static XColor ToXColor(Color color)
        {
            return XColor.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
