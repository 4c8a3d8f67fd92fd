/*
 * Exercises the Lite model: XamlToLiteModelExtractor turns FixedDocument XAML into pages and
 * elements, and the PDF and TIFF writers render those pages. Writing follows the order Init,
 * ProcessFixedDocument, then WriteFixedDocument and Commit. LFOCacheManager stores and returns
 * documents and raw data by file-path key. The last test binds named fields to the sample return
 * through an InterviewBinder. Each instance works in its own temporary folder, which Dispose
 * deletes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using MELRILIX.Print.FxControlLibrary.Lite.LFO;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.ViewBinder.Interview;
using UglyToad.PdfPig;
using Xunit;

namespace Printing.Tests
{
    public class LiteModelTests : IDisposable
    {
        /// <summary>
        /// Page 1 holds a named, font-tagged text block, an unnamed block inside an offset Canvas,
        /// a filled rectangle and a 2-unit horizontal line. Page 2 holds one named text block. The
        /// page size is 816 x 1056.
        /// </summary>
        private const string Layout =
            "<FixedDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">" +
            "<PageContent><FixedPage Width=\"816\" Height=\"1056\" Name=\"Page1\">" +
            "<TextBlock x:Name=\"f1\" Canvas.Left=\"72\" Canvas.Top=\"90\" Width=\"200\" Height=\"14\" FontFamily=\"Courier New\" FontSize=\"10\">Taxpayer name</TextBlock>" +
            "<Canvas Canvas.Left=\"100\" Canvas.Top=\"200\"><TextBlock Canvas.Left=\"10\" Canvas.Top=\"5\" Text=\"Form 1040 label\" /></Canvas>" +
            "<Rectangle Canvas.Left=\"50\" Canvas.Top=\"60\" Width=\"300\" Height=\"20\" Fill=\"LightGray\" />" +
            "<Line X1=\"50\" Y1=\"400\" X2=\"750\" Y2=\"400\" Stroke=\"Black\" StrokeThickness=\"2\" />" +
            "</FixedPage></PageContent>" +
            "<PageContent><FixedPage Width=\"816\" Height=\"1056\"><TextBlock x:Name=\"f2\" Canvas.Left=\"72\" Canvas.Top=\"500\">Second page text</TextBlock></FixedPage></PageContent>" +
            "</FixedDocument>";

        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "LiteModelTests_" + Guid.NewGuid().ToString("N"));

        public LiteModelTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private static FixedDocument ReadLayout(string xaml)
        {
            // The extractor reads from the stream, and the using block disposes it once the
            // document has been read.
            using (XamlToLiteModelExtractor reader = new XamlToLiteModelExtractor(new MemoryStream(Encoding.UTF8.GetBytes(xaml))))
            {
                return (FixedDocument)reader.Read();
            }
        }

        [Fact]
        public void XamlLayoutIsReadIntoPagesAndNamedTextBlocks()
        {
            FixedDocument document = ReadLayout(Layout);

            Assert.Equal(2, document.Children.Count);
            FixedPage first = Assert.IsType<FixedPage>(document.Children[0]);
            Assert.Equal("Page1", first.Name);
            // 816 units is 8.5 inches at 96 per inch.
            Assert.Equal(816, first.Width);
            TextBlock field = first.Children.OfType<TextBlock>().Single(t => t.Name == "f1");
            Assert.Equal("Taxpayer name", field.Text);
            Assert.Equal(72, field.Left);
            Assert.Equal(90, field.Top);
            Assert.Equal("Courier New", field.FontType);
            // The page's font table picks up each FontFamily used on it.
            Assert.True(first.Fonts.ContainsKey("Courier New"));
            TextBlock label = first.Children.OfType<TextBlock>().Single(t => t.Name == null);
            // A child's position adds its Canvas offset: 100 + 10 = 110 and 200 + 5 = 205.
            Assert.Equal(new[] { 110.0, 205.0 }, new[] { label.Left, label.Top });
            Assert.Contains(first.Children.OfType<Rectangle>(), r => r.FillColor == System.Drawing.Color.LightGray && r.Width == 300);
            // The stroke becomes a rectangle centred on the line: 400 - 2/2 = 399 top, height 2
            // from StrokeThickness, width 750 - 50 = 700.
            Assert.Contains(first.Children.OfType<Rectangle>(), r => r.Top == 399 && r.Height == 2 && r.Width == 700);
            Assert.Equal("Second page text", ((FixedPage)document.Children[1]).Children.OfType<TextBlock>().Single().Text);

            // A FixedPage root with no FixedDocument around it still yields a document with one
            // page, and a plain Name attribute is read like x:Name.
            FixedDocument barePage = ReadLayout("<FixedPage xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" Width=\"816\" Height=\"1056\"><TextBlock Name=\"f9\" Text=\"x\"/></FixedPage>");
            Assert.Equal("f9", ((FixedPage)Assert.Single(barePage.Children)).Children.Cast<TextBlock>().Single().Name);
        }

        [Fact]
        public void PdfHasOnePagePerLitePageWithPlacedTextMaskAndCanvas()
        {
            FixedDocument document = ReadLayout(Layout);
            string output = Path.Combine(m_folder, "form.pdf");
            using (LiteModelPdfWriter writer = new LiteModelPdfWriter())
            {
                writer.Init(null, output, null);
                Element laserMask = null;
                // Processing with no binder leaves ProcessedElements of the first page empty,
                // while the static layout still prints.
                FixedDocument processed = (FixedDocument)writer.ProcessFixedDocument(document, null, true, ref laserMask);
                Assert.Empty(((FixedPage)processed.Children[0]).ProcessedElements);
                // Footer and page number are set after processing and before ApplyPrintCanvas;
                // numbering starts at 3, so page 2 must show "Page 4".
                processed.FooterControlLine = "FOOTER CONTROL LINE";
                processed.PageNumber = 3;
                writer.ApplyPrintCanvas(processed);
                writer.WriteFixedDocument(processed, laserMask, 0);
                writer.Commit();
                Assert.Equal(1, writer.TotalForms);
                // Two outline entries for this two-page form.
                Assert.Equal(2, writer.OutlineEntries.Count);
            }

            using (PdfDocument pdf = PdfDocument.Open(output))
            {
                Assert.Equal(2, pdf.NumberOfPages);
                UglyToad.PdfPig.Content.Page first = pdf.GetPage(1);
                // PDF points are 72 per inch: 816 x 72 / 96 = 612 and 1056 x 72 / 96 = 792.
                Assert.Equal(612, first.Width, 0);
                Assert.Equal(792, first.Height, 0);
                string firstText = string.Join(" ", first.GetWords().Select(w => w.Text));
                Assert.Contains("Taxpayer name", firstText);
                // Text from inside the nested Canvas must reach the PDF too.
                Assert.Contains("Form 1040 label", firstText);
                Assert.Contains("FOOTER CONTROL LINE", firstText);
                Assert.Contains("Page 3", firstText);
                string secondText = string.Join(" ", pdf.GetPage(2).GetWords().Select(w => w.Text));
                Assert.Contains("Second page text", secondText);
                Assert.Contains("Page 4", secondText);
            }
        }

        [Fact]
        public void TiffHasOnePagePerLitePage()
        {
            FixedDocument document = ReadLayout(Layout);
            string output = Path.Combine(m_folder, "form.tiff");
            using (LiteModelTiffWriter writer = new LiteModelTiffWriter())
            {
                writer.Init(null, output, null);
                // The processed document is written directly, with no laser mask.
                writer.WriteFixedDocument(writer.ProcessFixedDocument(document, null), null, 0);
                writer.Commit();
            }

            using (BitMiracle.LibTiff.Classic.Tiff tiff = BitMiracle.LibTiff.Classic.Tiff.Open(output, "r"))
            {
                // One TIFF directory per Lite page.
                Assert.Equal(2, tiff.NumberOfDirectories());
                // 1700 pixels is 8.5 inches at 200 dots per inch.
                Assert.Equal(1700, tiff.GetField(BitMiracle.LibTiff.Classic.TiffTag.IMAGEWIDTH)[0].ToInt());
            }
        }

        [Fact]
        public void CachedDocumentsAndDataAreFoundAgainByKey()
        {
            string documentKey = Path.Combine(m_folder, "abc.lite");
            string dataKey = Path.Combine(m_folder, "letter.pdf");
            FixedDocument document = ReadLayout(Layout);
            document.WaterMark = "DRAFT";
            document.StatementNumberList.Add(4);

            LFOCacheManager.CacheDocument(null, documentKey, document);
            // The data file is read into the cache and then deleted, so GetData can only get its
            // bytes from the cache.
            File.WriteAllBytes(dataKey, new byte[] { 1, 2, 3 });
            LFOCacheManager.CacheData(null, dataKey, File.ReadAllBytes(dataKey));
            File.Delete(dataKey);

            Assert.True(LFOCacheManager.DocumentExists(null, documentKey));
            // DocumentExists answers for data entries as well as cached documents.
            Assert.True(LFOCacheManager.DocumentExists(null, dataKey));
            Assert.False(LFOCacheManager.DocumentExists(null, Path.Combine(m_folder, "other.lite")));
            Assert.Equal(new byte[] { 1, 2, 3 }, LFOCacheManager.GetData(null, dataKey));
            FixedDocument cached = (FixedDocument)LFOCacheManager.GetDocument<Element>(null, documentKey);
            // WaterMark and StatementNumberList must come back from the cache unchanged, not only
            // the page tree.
            Assert.Equal("DRAFT", cached.WaterMark);
            Assert.Equal(new[] { 4 }, cached.StatementNumberList);
            Assert.Equal(2, cached.ChildrenCount);
            Assert.Equal("Taxpayer name", ((FixedPage)cached.Children[0]).Children.OfType<TextBlock>().Single(t => t.Name == "f1").Text);
        }

        [Fact]
        public void NamedFieldsAreFilledFromTheReturnAndBlankFormsStayEmpty()
        {
            // Uses the shared sample return and its 1040 layout, so the expected values come from
            // that sample's data.
            string sample = SampleData.Folder;
            IReturn taxReturn = SampleReturnLoader.Load(sample);
            string layout = File.ReadAllText(Path.Combine(sample, "Xaml", "1040.xaml"));

            using (InterviewBinder binder = new InterviewBinder(taxReturn.GetTaxSystem(), taxReturn, "1040"))
            using (LiteModelPdfWriter writer = new LiteModelPdfWriter())
            {
                FixedDocument bound = ReadLayout(layout);
                // BindData is what makes ProcessFixedDocument fill named blocks from the binder.
                bound.BindData = true;
                FixedPage page = (FixedPage)((FixedDocument)writer.ProcessFixedDocument(bound, binder)).Children[0];
                Assert.Equal("JOHN Q SAMPLE", page.ProcessedElements.OfType<TextBlock>().Single(t => t.Name == "TaxpayerName").Text);
                Assert.Contains("85", page.ProcessedElements.OfType<TextBlock>().Single(t => t.Name == "Wages").Text);

                // A freshly read layout without BindData, through the same binder: the named field
                // must not appear among the processed elements.
                FixedPage blank = (FixedPage)((FixedDocument)writer.ProcessFixedDocument(ReadLayout(layout), binder)).Children[0];
                Assert.DoesNotContain(blank.ProcessedElements.OfType<TextBlock>(), t => t.Name == "TaxpayerName");
            }
        }
    }
}
