using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.LFO;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Print.PrintPrepare;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Entities.FormDef;
using MELRILIX.Tax.UI.ViewBinder.Interview;
using PDFtoImage;
using SkiaSharp;

namespace MELRILIX.Print.FxControlLibrary.Lite.IO
{
    /// <summary>
    /// What every Lite writer shares: processing and binding, the print canvas, outline entries.
    /// A writer adds how a page is drawn (WritePage), how an outside PDF is added, and Commit.
    /// </summary>
    public abstract class LiteModelWriterBase : ILiteModelWriterBase
    {
        /// <summary>Name prefix of the elements the print canvas adds; they are replaced when it is applied again.</summary>
        public const string CanvasElementPrefix = "canvasPrint_";

        /// <summary>Width of a character column and height of a line of organizer forms (10 characters and 6 lines per inch).</summary>
        private const double ColumnWidth = 9.6;
        private const double LineHeight = 16;
        private const double CanvasMargin = 24;
        private const string CanvasFont = "Courier New";
        private const double CanvasFontSize = 13;
        private const double WaterMarkFontSize = 72;
        private const string TickMarkText = "\u221A";
        private const int OutsidePdfDpi = 200;
        private const string OutsidePdfPicture = "outsidePdfPage";

        private readonly List<OutlineEntry> m_outlineEntries = new List<OutlineEntry>();
        private readonly List<OutlineEntry> m_groupEntries = new List<OutlineEntry>();
        private InterviewBinder m_viewBinder;
        private int m_totalForms;

        protected LiteModelWriterBase()
        {
            OutlineLevel = "1";
        }

        protected IReturn ReturnObject { get; private set; }

        protected string OutputFile { get; private set; }

        protected string Password { get; private set; }

        protected PrintObjectSettings PrintSettings { get; private set; }

        protected string PrintDevice { get; private set; }

        protected string JobName { get; private set; }

        public IPrintForm PrintForm { get; set; }

        public CopyTypeOptions CopyType { get; set; }

        public PrintType PrintType { get; set; }

        public string PrintLiteCachePath { get; set; }

        public Dictionary<string, List<LaserPage>> LaserPages { get; set; }

        public bool IsMasked { get; set; }

        public bool QCPrint { get; set; }

        public bool OrganizerReturn { get; set; }

        public bool SeparateStaticAndDynamicControls { get; set; }

        public bool SuppressStatementRef { get; set; }

        public bool CreateBookMarks { get; set; }

        public bool SeparateBookMarks { get; set; }

        public bool IsMultiLevelOutline { get; set; }

        public string OutlineLevel { get; set; }

        public List<OutlineEntry> OutlineEntries
        {
            get { return m_outlineEntries; }
        }

        public int TotalForms
        {
            get { return m_totalForms; }
        }

        public bool IsCancelled { get; protected set; }

        #region Init

        public void Init(IReturn returnObject)
        {
            Init(returnObject, null, null, null, null, null);
        }

        public void Init(IReturn returnObject, string outputFile)
        {
            Init(returnObject, null, null, null, outputFile, null);
        }

        public void Init(IReturn returnObject, string outputFile, string password)
        {
            Init(returnObject, null, null, null, outputFile, password);
        }

        public void Init(IReturn returnObject, PrintObjectSettings printSettings, string printDevice, string jobName)
        {
            Init(returnObject, printSettings, printDevice, jobName, null, null);
        }

        private void Init(IReturn returnObject, PrintObjectSettings printSettings, string printDevice, string jobName, string outputFile, string password)
        {
            ReturnObject = returnObject;
            PrintSettings = printSettings;
            PrintDevice = printDevice;
            JobName = jobName;
            OutputFile = outputFile;
            Password = password;
            OnInit();
        }

        /// <summary>Called after Init has stored its arguments.</summary>
        protected virtual void OnInit()
        {
        }

        #endregion

        #region View binders

        public InterviewBinder CreateViewBinder(PrintForm printForm)
        {
            InterviewBinder binder = NewViewBinder(printForm.Name);
            binder.SetCurrentEntity(printForm.CurrentEntity);
            binder.SetCurrentSheet(printForm.CurrentSheet);
            return binder;
        }

        public InterviewBinder CreateViewBinder(OrganizerPrintForm printForm)
        {
            return NewViewBinder(printForm.Name);
        }

        /// <summary>
        /// A binder of the form on this writer's return. It becomes the writer's current binder,
        /// used by CreateOutputFileForPreview; the previous one is released.
        /// </summary>
        private InterviewBinder NewViewBinder(string formName)
        {
            InterviewBinder binder = new InterviewBinder(ReturnObject.GetTaxSystem(), ReturnObject, formName);
            if (m_viewBinder != null)
            {
                m_viewBinder.Dispose();
            }
            m_viewBinder = binder;
            return binder;
        }

        #endregion

        #region Processing

        public Element ProcessFixedDocument(Element element, InterviewBinder binder)
        {
            Element laserMask = null;
            return ProcessFixedDocument(element, binder, false, ref laserMask);
        }

        /// <summary>
        /// Turns each page's layout (Children) into the elements to draw (ProcessedElements).
        /// Text blocks named after a field of the binder (its FieldName) are fields: their text
        /// becomes the field's formatted value (left empty when the document does not bind data).
        /// Everything else is static. For a laser form the static part goes to a separate laser
        /// mask document, page for page, returned in laserMask; otherwise it stays on the page.
        /// Pages the binder's form marks as not printed are dropped (set to null).
        /// </summary>
        public Element ProcessFixedDocument(Element element, InterviewBinder binder, bool isLaserForm, ref Element laserMask)
        {
            FixedDocument document = element as FixedDocument;
            if (document == null)
            {
                return element;
            }

            if (binder != null)
            {
                binder.EnabledFormattedDataSet();
                if (binder.FormInfo != null && binder.FormInfo.NoPrintPages != null)
                {
                    foreach (byte pageIndex in binder.FormInfo.NoPrintPages)
                    {
                        if (pageIndex < document.Children.Count)
                        {
                            document.Children[pageIndex] = null;
                        }
                    }
                }
            }
            NamePagesFromLaserPages(document);

            FixedDocument mask = null;
            if (isLaserForm)
            {
                mask = new FixedDocument { Name = document.Name, FormType = document.FormType, FormUnit = document.FormUnit };
            }
            InterviewBinder valueBinder = document.BindData ? binder : null;

            foreach (Element child in document.Children)
            {
                FixedPage page = child as FixedPage;
                FixedPage maskPage = null;
                if (page != null && isLaserForm)
                {
                    maskPage = new FixedPage { Name = page.Name, LongMenuName = page.LongMenuName, Width = page.Width, Height = page.Height, Fonts = new Dictionary<string, string>(page.Fonts), Images = page.Images, DrawingImages = page.DrawingImages, ProcessedElements = new List<Element>() };
                    page.Images = new List<Model.Image>();
                }
                if (mask != null)
                {
                    mask.Children.Add(maskPage);
                }
                if (page == null)
                {
                    continue;
                }

                List<Element> processed = page.ProcessedElements ?? new List<Element>();
                List<Element> staticElements = maskPage != null ? maskPage.ProcessedElements : processed;
                foreach (Element source in page.Children)
                {
                    TextBlock textBlock = source as TextBlock;
                    if (textBlock != null && FindField(binder, textBlock.Name) != null)
                    {
                        // A blank form (BindData false) leaves its fields empty.
                        if (valueBinder != null)
                        {
                            ProcessTextBlock(valueBinder, textBlock, processed);
                        }
                    }
                    else if (textBlock != null)
                    {
                        ProcessTextBlock(null, textBlock, staticElements);
                    }
                    else if (source != null && !(SeparateStaticAndDynamicControls && binder != null && maskPage == null))
                    {
                        // With static and dynamic controls kept apart, the static part of a
                        // bound form comes from its laser mask instead.
                        staticElements.Add(source);
                    }
                }
                page.Children.Clear();
                page.ProcessedElements = processed;
            }

            if (isLaserForm)
            {
                laserMask = mask;
            }
            return document;
        }

        /// <summary>
        /// Adds the text block as it is to be drawn: a field's value when a binder is given and
        /// the block names a field, the masked text on masked output when the block has one.
        /// Blocks left without text are not added.
        /// </summary>
        public void ProcessTextBlock(InterviewBinder binder, TextBlock textBlock, List<Element> processedElements)
        {
            string text = textBlock.Text;
            FieldProperties field = FindField(binder, textBlock.Name);
            if (field != null)
            {
                text = field.Value;
            }
            if (IsMasked && !string.IsNullOrEmpty(textBlock.MaskedText))
            {
                text = textBlock.MaskedText;
            }
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            processedElements.Add(new TextBlock
            {
                Name = textBlock.Name,
                Text = text,
                Left = textBlock.Left,
                Top = textBlock.Top,
                Width = textBlock.Width,
                Height = textBlock.Height,
                FontType = textBlock.FontType,
                CustomFontSize = textBlock.CustomFontSize,
                FontWeight = textBlock.FontWeight,
                Foreground = textBlock.Foreground,
                HorizontalAlignment = textBlock.HorizontalAlignment,
                TickMark = field != null && field.TickMark
            });
        }

        /// <summary>The binder's field a text block is named after, or null.</summary>
        private static FieldProperties FindField(InterviewBinder binder, string name)
        {
            if (binder == null || binder.FieldProperties == null || string.IsNullOrEmpty(name))
            {
                return null;
            }
            return binder.FieldProperties.FirstOrDefault(f => string.Equals(f.FieldName, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Unnamed pages of a form listed in LaserPages take the names of its laser pages, in order.</summary>
        private void NamePagesFromLaserPages(FixedDocument document)
        {
            List<LaserPage> laserPages;
            if (LaserPages == null || document.Name == null || !LaserPages.TryGetValue(document.Name, out laserPages))
            {
                return;
            }
            for (int i = 0; i < document.Children.Count && i < laserPages.Count; i++)
            {
                FixedPage page = document.Children[i] as FixedPage;
                if (page != null && string.IsNullOrEmpty(page.Name))
                {
                    page.Name = laserPages[i].Name;
                }
            }
        }

        #endregion

        #region Print canvas

        public void ApplyPrintCanvas(FixedDocument fixedDocument)
        {
            ApplyCanvas(fixedDocument, null);
        }

        public void ApplyPrintCanvas(OrganizerPrintForm organizerPrintForm, FixedDocument fixedDocument)
        {
            ApplyCanvas(fixedDocument, organizerPrintForm);
        }

        /// <summary>
        /// Adds to every page what is printed over the form: the watermark across the middle, the
        /// header control line at the top, the footer control line at the bottom, the page number
        /// (bottom right, or at an organizer form's page number column and row), the statement
        /// reference on the first page, a tick mark right of each field that carries one when the
        /// document applies tick marks, and a border when asked for.
        /// </summary>
        private void ApplyCanvas(FixedDocument document, OrganizerPrintForm organizerForm)
        {
            if (document == null)
            {
                return;
            }
            int pageIndex = 0;
            foreach (Element child in document.Children)
            {
                FixedPage page = child as FixedPage;
                if (page == null)
                {
                    continue;
                }
                if (page.ProcessedElements == null)
                {
                    page.ProcessedElements = page.Children.Where(c => c != null).ToList();
                }
                List<Element> elements = page.ProcessedElements;
                elements.RemoveAll(e => e != null && e.Name != null && e.Name.StartsWith(CanvasElementPrefix, StringComparison.Ordinal));

                if (!string.IsNullOrEmpty(document.WaterMark))
                {
                    TextBlock waterMark = CanvasText("WaterMark", document.WaterMark, 0, (page.Height - WaterMarkFontSize) / 2, page.Width, "Center");
                    waterMark.CustomFontSize = WaterMarkFontSize;
                    waterMark.Foreground = Color.LightGray;
                    elements.Insert(0, waterMark);
                }
                if (!string.IsNullOrEmpty(document.HeaderControlLine))
                {
                    elements.Add(CanvasText("Header", document.HeaderControlLine, CanvasMargin * 2, CanvasMargin, page.Width - CanvasMargin * 4, "Left"));
                }
                if (!string.IsNullOrEmpty(document.FooterControlLine))
                {
                    elements.Add(CanvasText("Footer", document.FooterControlLine, CanvasMargin * 2, page.Height - CanvasMargin * 2, page.Width - CanvasMargin * 4, "Left"));
                }
                string pageNumber = "Page " + (document.PageNumber + pageIndex).ToString(CultureInfo.InvariantCulture);
                if (organizerForm != null && document.ApplyPageNumber)
                {
                    elements.Add(CanvasText("PageNumber", pageNumber, (organizerForm.PageNumberCol - 1) * ColumnWidth, (organizerForm.PageNumberRow - 1) * LineHeight, ColumnWidth * 10, "Left"));
                }
                else if (organizerForm == null && document.PageNumber > 0)
                {
                    elements.Add(CanvasText("PageNumber", pageNumber, page.Width - CanvasMargin * 2 - 120, page.Height - CanvasMargin * 2, 120, "Right"));
                }
                if (pageIndex == 0 && !SuppressStatementRef && document.StatementNumberList != null && document.StatementNumberList.Count > 0)
                {
                    string reference = "See Statement " + string.Join(", ", document.StatementNumberList.Select(n => n.ToString(CultureInfo.InvariantCulture)));
                    elements.Add(CanvasText("StatementRef", reference, page.Width / 2, CanvasMargin * 2, page.Width / 2 - CanvasMargin * 2, "Right"));
                }
                if (document.ApplyTickMarks)
                {
                    elements.AddRange(elements.OfType<TextBlock>().Where(t => t.TickMark).Select(t => CanvasText("TickMark", TickMarkText, t.Left + t.Width, t.Top, CanvasFontSize, "Left")).ToList());
                }
                if (document.PrintBorder)
                {
                    elements.Add(new Model.Rectangle { Name = CanvasElementPrefix + "Border", Left = CanvasMargin, Top = CanvasMargin, Width = page.Width - CanvasMargin * 2, Height = page.Height - CanvasMargin * 2, StrokeColor = Color.Black, StrokeThickness = 1 });
                }
                pageIndex++;
            }
        }

        private static TextBlock CanvasText(string name, string text, double left, double top, double width, string alignment)
        {
            return new TextBlock
            {
                Name = CanvasElementPrefix + name,
                Text = text,
                Left = left,
                Top = top,
                Width = width,
                Height = CanvasFontSize * 1.5,
                FontType = CanvasFont,
                CustomFontSize = CanvasFontSize,
                HorizontalAlignment = alignment
            };
        }

        /// <summary>QC output names each page after its document and the page's own name.</summary>
        public void AssignNameToFixedPageForQC(FixedPage fixedPage, FixedDocument fixedDocument)
        {
            string documentName = GetDisplayName(fixedDocument);
            fixedPage.LongMenuName = string.IsNullOrEmpty(fixedPage.Name) ? documentName : documentName + " - " + fixedPage.Name;
        }

        #endregion

        #region Writing

        /// <summary>
        /// Writes the document's pages, each over the laser mask page of the same index, adding
        /// one outline entry per page. A document without pages that names an outside PDF gets
        /// that PDF's pages, where the writer can add them.
        /// </summary>
        public void WriteFixedDocument(Element document, Element laserMask, CopyTypeOptions copyType)
        {
            FixedDocument fixedDocument = document as FixedDocument;
            if (fixedDocument == null)
            {
                return;
            }
            int written = 0;
            for (int i = 0; i < fixedDocument.Children.Count; i++)
            {
                FixedPage page = fixedDocument.Children[i] as FixedPage;
                if (page == null)
                {
                    continue;
                }
                FixedPage maskPage = null;
                if (laserMask != null && laserMask.Children != null && i < laserMask.Children.Count)
                {
                    maskPage = laserMask.Children[i] as FixedPage;
                }
                WritePage(fixedDocument, page, maskPage);
                string title = !string.IsNullOrEmpty(page.LongMenuName) ? page.LongMenuName : (written == 0 ? GetDisplayName(fixedDocument) : null);
                AddPageEntry(title, copyType);
                written++;
            }
            if (written == 0 && !string.IsNullOrEmpty(fixedDocument.OutputPDFFile))
            {
                written = WriteOutsidePdf(fixedDocument);
                fixedDocument.OutputPDFPagesCount = written;
                for (int i = 0; i < written; i++)
                {
                    AddPageEntry(i == 0 ? GetDisplayName(fixedDocument) : null, copyType);
                }
            }
            if (written > 0)
            {
                m_totalForms++;
            }
        }

        /// <summary>Processes a document with the current binder, applies the canvas and writes it.</summary>
        public void CreateOutputFileForPreview(Element element)
        {
            Element laserMask = null;
            FixedDocument document = ProcessFixedDocument(element, m_viewBinder, false, ref laserMask) as FixedDocument;
            if (document == null)
            {
                return;
            }
            ApplyPrintCanvas(document);
            WriteFixedDocument(document, null, CopyType);
        }

        /// <summary>
        /// Adds a heading (copy type, partner) to the outline at the given level, pointing at the
        /// page with the given index in OutlineEntries.
        /// </summary>
        public void AddDocumentStructureOutlineEntry(string outlineLevel, string title, int pageIndex, CopyTypeOptions copyType, bool isGroup)
        {
            m_groupEntries.Add(new OutlineEntry { Level = outlineLevel, Title = title, PageIndex = Math.Max(0, pageIndex), IsGroup = isGroup });
        }

        /// <summary>
        /// The outline to write: headings and titled page entries by page, a heading before the
        /// page entries of its page.
        /// </summary>
        protected List<OutlineEntry> GetOutline()
        {
            return m_groupEntries.Select((e, i) => new { Entry = e, Order = i })
                .Concat(m_outlineEntries.Where(e => !string.IsNullOrEmpty(e.Title)).Select((e, i) => new { Entry = e, Order = m_groupEntries.Count + i }))
                .OrderBy(x => x.Entry.PageIndex)
                .ThenBy(x => x.Entry.IsGroup ? 0 : 1)
                .ThenBy(x => x.Order)
                .Select(x => x.Entry)
                .ToList();
        }

        private void AddPageEntry(string title, CopyTypeOptions copyType)
        {
            m_outlineEntries.Add(new OutlineEntry { Title = title, Level = OutlineLevel, PageIndex = m_outlineEntries.Count });
        }

        protected static string GetDisplayName(FixedDocument document)
        {
            if (!string.IsNullOrEmpty(document.LongMenuName))
            {
                return document.LongMenuName;
            }
            if (!string.IsNullOrEmpty(document.MenuName))
            {
                return document.MenuName;
            }
            return !string.IsNullOrEmpty(document.LaserDocumentName) ? document.LaserDocumentName : document.Name;
        }

        /// <summary>Draws one page: the laser mask page (may be null) beneath, then the page.</summary>
        protected abstract void WritePage(FixedDocument document, FixedPage page, FixedPage maskPage);

        /// <summary>Adds the pages of the document's outside PDF; returns how many. None by default.</summary>
        protected virtual int WriteOutsidePdf(FixedDocument document)
        {
            return 0;
        }

        /// <summary>
        /// Writes each page of the document's outside PDF as a page of its size that holds its
        /// picture, rendered by PDFium (PDFtoImage) at OutsidePdfDpi; returns how many.
        /// </summary>
        protected int WriteOutsidePdfAsPictures(FixedDocument document)
        {
            byte[] data = GetCachedOrFileData(document.OutputPDFFile);
            if (data == null)
            {
                return 0;
            }
            int count = 0;
            foreach (SKBitmap picture in Conversion.ToImages(data, options: new RenderOptions(Dpi: OutsidePdfDpi)))
            {
                using (picture)
                using (SKData png = picture.Encode(SKEncodedImageFormat.Png, 100))
                {
                    FixedPage page = new FixedPage { Width = picture.Width * 96.0 / OutsidePdfDpi, Height = picture.Height * 96.0 / OutsidePdfDpi };
                    page.DrawingImages[OutsidePdfPicture] = new MemoryStream(png.ToArray());
                    page.Images.Add(new Model.Image { ImageFileName = OutsidePdfPicture, Width = page.Width, Height = page.Height });
                    WritePage(document, page, null);
                }
                count++;
            }
            return count;
        }

        /// <summary>The bytes cached under the key in the LFO cache, else those of the file it names; null when neither has them.</summary>
        protected byte[] GetCachedOrFileData(string key)
        {
            byte[] data = LFOCacheManager.GetData(ReturnObject, key);
            if (data == null && File.Exists(key))
            {
                data = File.ReadAllBytes(key);
            }
            return data;
        }

        public abstract void Commit();

        #endregion

        #region Drawing helpers

        /// <summary>What a page draws, in order: its processed elements, or its layout if not processed.</summary>
        protected static IEnumerable<Element> GetPageElements(FixedPage page)
        {
            if (page == null)
            {
                return Enumerable.Empty<Element>();
            }
            return (page.ProcessedElements ?? page.Children).Where(e => e != null);
        }

        /// <summary>The bytes of an image: from the page's drawing images, the LFO cache, or its file.</summary>
        protected byte[] GetImageBytes(FixedPage page, Model.Image image)
        {
            Stream stream;
            if (page.DrawingImages != null && image.ImageFileName != null && page.DrawingImages.TryGetValue(image.ImageFileName, out stream))
            {
                return LiteModelSerializer.ReadAll(stream);
            }
            return GetCachedOrFileData(image.ImageFileName);
        }

        /// <summary>Font size in DIPs: the block's own, or 12 (the WPF default).</summary>
        protected static double GetFontSize(TextBlockBase textBlock)
        {
            return textBlock.CustomFontSize > 0 ? textBlock.CustomFontSize : 12;
        }

        protected static bool IsBold(TextBlockBase textBlock)
        {
            return string.Equals(textBlock.FontWeight, "Bold", StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        public virtual void Dispose()
        {
            if (m_viewBinder != null)
            {
                m_viewBinder.Dispose();
                m_viewBinder = null;
            }
        }
    }
}
