/*
 * Builds WPF fixed documents from Lite pages, either handed back for preview or collected and
 * printed. WritePage adds each Lite page to a shared m_document and counts it. Commit prints only
 * when pages were counted and print settings exist, and SendToPrinter then clears the document.
 * The next WritePage therefore starts a fresh document, so a print job holds only the pages
 * written since the last commit. Every page is built the same way: mask elements first, then the
 * page's own images, rectangles and text, each placed at absolute canvas coordinates.
 */
using System;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using WpfCanvas = System.Windows.Controls.Canvas;
using WpfFixedDocument = System.Windows.Documents.FixedDocument;
using WpfFixedPage = System.Windows.Documents.FixedPage;
using WpfImage = System.Windows.Controls.Image;
using WpfPageContent = System.Windows.Documents.PageContent;
using WpfRectangle = System.Windows.Shapes.Rectangle;
using WpfTextBlock = System.Windows.Controls.TextBlock;

namespace MELRILIX.Print.FxControlLibrary.Lite.IO
{
    /// <summary>
    /// Writes Lite documents as a WPF fixed document: for screen preview (GetDocumentForPreview)
    /// or, when initialised with print settings, sent on Commit to the printer named by the print
    /// device (the default printer when none is named) with the device's saved print ticket (else
    /// the queue's default). Outside PDFs are added as pictures of their pages. Uses WPF and
    /// System.Printing, so it runs on Windows only.
    /// </summary>
    public class LiteModelPrinterWriter : LiteModelWriterBase, ILiteModelWriterPreview
    {
        /// <summary>
        /// Font family used when a text block has no font type.
        /// </summary>
        private const string DefaultFont = "Segoe UI";

        /// <summary>
        /// Created on the first WritePage and set back to null after sending, so it holds only the
        /// pages not yet printed.
        /// </summary>
        private WpfFixedDocument m_document;
        /// <summary>
        /// Pages added since the last successful commit; at zero, Commit does nothing.
        /// </summary>
        private int m_pagesWritten;

        /// <summary>The document with its laser mask as a WPF fixed document, one page per Lite page.</summary>
        public WpfFixedDocument GetDocumentForPreview(Element document, Element laserMask)
        {
            WpfFixedDocument preview = new WpfFixedDocument();
            // Any element that is not a Lite FixedDocument yields an empty preview with no pages.
            FixedDocument fixedDocument = document as FixedDocument;
            if (fixedDocument == null)
            {
                return preview;
            }
            for (int i = 0; i < fixedDocument.Children.Count; i++)
            {
                FixedPage page = fixedDocument.Children[i] as FixedPage;
                if (page != null)
                {
                    // Mask pages pair with pages by index. For example, a 3-page document with a
                    // 1-page mask puts the mask under page 0 only, and pages 1 and 2 get none.
                    FixedPage maskPage = laserMask != null && i < laserMask.Children.Count ? laserMask.Children[i] as FixedPage : null;
                    AddPage(preview, page, maskPage);
                }
            }
            return preview;
        }

        protected override void WritePage(FixedDocument document, FixedPage page, FixedPage maskPage)
        {
            if (m_document == null)
            {
                m_document = new WpfFixedDocument();
            }
            AddPage(m_document, page, maskPage);
            m_pagesWritten++;
        }

        protected override int WriteOutsidePdf(FixedDocument document)
        {
            return WriteOutsidePdfAsPictures(document);
        }

        /// <summary>Prints the pages written, when the writer was initialised for a printer.</summary>
        public override void Commit()
        {
            // The WPF work is in its own method, so a writer that wrote nothing commits anywhere.
            if (m_pagesWritten == 0 || PrintSettings == null)
            {
                return;
            }
            SendToPrinter();
            // Reached only when SendToPrinter returns. If it throws, both the count and m_document
            // keep the pages.
            m_pagesWritten = 0;
        }

        private void SendToPrinter()
        {
            using (LocalPrintServer server = new LocalPrintServer())
            {
                // An empty device name prints to the local default queue; any other name is looked
                // up on the local print server.
                PrintQueue queue = string.IsNullOrEmpty(PrintDevice) ? LocalPrintServer.GetDefaultPrintQueue() : server.GetPrintQueue(PrintDevice);
                // The ticket saved for this device under the Print setup type wins. Otherwise a
                // clone of the queue's default is used, so setting CopyCount below leaves the
                // queue's own default ticket unchanged.
                PrintTicket ticket = PrinterSetupSerializationHelper.LoadPrintTicket(PrintDevice, PrinterSetupType.Print) ?? queue.DefaultPrintTicket.Clone();
                // A copy count of zero or less keeps the ticket's own copy count.
                if (PrintSettings.NumberOfCopies > 0)
                {
                    ticket.CopyCount = PrintSettings.NumberOfCopies;
                }
                if (!string.IsNullOrEmpty(JobName))
                {
                    queue.CurrentJobSettings.Description = JobName;
                }
                XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(queue);
                // The whole accumulated document goes out as a single job with this ticket.
                writer.Write(m_document, ticket);
            }
            // Cleared so the next WritePage builds a new document instead of resending these
            // pages.
            m_document = null;
        }

        /// <summary>A Lite page, over its laser-mask page when one is given, as a WPF fixed page.</summary>
        public WpfFixedPage GetPageForPreview(FixedPage page, FixedPage maskPage)
        {
            // A width or height of zero or less falls back to these fixed sizes.
            WpfFixedPage wpfPage = new WpfFixedPage { Width = page.Width > 0 ? page.Width : 816, Height = page.Height > 0 ? page.Height : 1056 };
            // Mask elements are added first because later children of a FixedPage draw on top, so
            // the data stays above the mask.
            if (maskPage != null)
            {
                AddElements(wpfPage, maskPage);
            }
            AddElements(wpfPage, page);
            return wpfPage;
        }

        private void AddPage(WpfFixedDocument target, FixedPage page, FixedPage maskPage)
        {
            WpfPageContent content = new WpfPageContent();
            ((IAddChild)content).AddChild(GetPageForPreview(page, maskPage));
            target.Pages.Add(content);
        }

        private void AddElements(WpfFixedPage wpfPage, FixedPage page)
        {
            // Images in the page's Images collection are drawn before all other elements; a null
            // collection counts as empty.
            foreach (Model.Image image in page.Images ?? Enumerable.Empty<Model.Image>())
            {
                AddImage(wpfPage, page, image);
            }
            foreach (Element element in GetPageElements(page))
            {
                Model.Rectangle rectangle = element as Model.Rectangle;
                TextBlockBase text = element as TextBlockBase;
                Model.Image image = element as Model.Image;
                if (rectangle != null)
                {
                    // A rectangle gets a fill only when its fill colour is set. It gets a stroke
                    // only when its stroke colour is set and its thickness is positive.
                    WpfRectangle shape = new WpfRectangle { Width = rectangle.Width, Height = rectangle.Height };
                    if (!rectangle.FillColor.IsEmpty)
                    {
                        shape.Fill = ToBrush(rectangle.FillColor);
                    }
                    if (!rectangle.StrokeColor.IsEmpty && rectangle.StrokeThickness > 0)
                    {
                        shape.Stroke = ToBrush(rectangle.StrokeColor);
                        shape.StrokeThickness = rectangle.StrokeThickness;
                    }
                    Place(wpfPage, shape, rectangle.Left, rectangle.Top);
                }
                else if (text != null && !string.IsNullOrEmpty(text.Text))
                {
                    // Text blocks with null or empty text are skipped. A missing font type falls
                    // back to DefaultFont, and an empty foreground colour falls back to black.
                    WpfTextBlock block = new WpfTextBlock
                    {
                        Text = text.Text,
                        FontFamily = new System.Windows.Media.FontFamily(string.IsNullOrEmpty(text.FontType) ? DefaultFont : text.FontType),
                        FontSize = GetFontSize(text),
                        FontWeight = IsBold(text) ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal,
                        Foreground = text.Foreground.IsEmpty ? System.Windows.Media.Brushes.Black : ToBrush(text.Foreground)
                    };
                    // A width of zero or less leaves the block to size itself to its text.
                    if (text.Width > 0)
                    {
                        block.Width = text.Width;
                    }
                    // Only a TextBlock carries alignment. "Center" and "Right" match without
                    // regard to case, and anything else, including null, aligns left.
                    string alignment = text is TextBlock ? ((TextBlock)text).HorizontalAlignment : null;
                    block.TextAlignment = string.Equals(alignment, "Center", StringComparison.OrdinalIgnoreCase) ? System.Windows.TextAlignment.Center
                        : string.Equals(alignment, "Right", StringComparison.OrdinalIgnoreCase) ? System.Windows.TextAlignment.Right : System.Windows.TextAlignment.Left;
                    Place(wpfPage, block, text.Left, text.Top);
                }
                else if (image != null)
                {
                    AddImage(wpfPage, page, image);
                }
            }
        }

        private void AddImage(WpfFixedPage wpfPage, FixedPage page, Model.Image image)
        {
            byte[] data = GetImageBytes(page, image);
            // An image whose bytes come back null is skipped with no error.
            if (data == null)
            {
                return;
            }
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad decodes the whole stream at EndInit, so the bitmap does not depend on the
            // stream afterwards.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = new MemoryStream(data);
            bitmap.EndInit();
            // Fill stretches the picture to any width and height given. A size of zero or less is
            // left unset, and the bitmap's natural size applies.
            WpfImage picture = new WpfImage { Source = bitmap, Stretch = System.Windows.Media.Stretch.Fill };
            if (image.Width > 0)
            {
                picture.Width = image.Width;
            }
            if (image.Height > 0)
            {
                picture.Height = image.Height;
            }
            Place(wpfPage, picture, image.Left, image.Top);
        }

        private static void Place(WpfFixedPage wpfPage, System.Windows.UIElement element, double left, double top)
        {
            // FixedPage positions children through the Canvas attached properties, so these give
            // absolute placement on the page.
            WpfCanvas.SetLeft(element, left);
            WpfCanvas.SetTop(element, top);
            wpfPage.Children.Add(element);
        }

        private static System.Windows.Media.SolidColorBrush ToBrush(System.Drawing.Color color)
        {
            // Copies the alpha, red, green and blue channels unchanged from the System.Drawing
            // colour.
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
        }
    }
}
