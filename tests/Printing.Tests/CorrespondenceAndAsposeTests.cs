using System;
using System.IO;
using System.Linq;
using MELRILIX.Print.CMIntegration;
using MELRILIX.Print.FxControlLibrary.Lite.LFO;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Pfx.TaxServices.Integration.Factories;
using MELRILIX.Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using UglyToad.PdfPig;
using Xunit;

namespace Printing.Tests
{
    /// <summary>Letters, external objects and user PDFs as PrintDocument2 turns them into PDF and XPS through AsposeHelper.</summary>
    public class CorrespondenceAndAsposeTests : IDisposable
    {
        private const string LetterTemplate = "6f1c2b8e-4d3a-4e57-9b10-7a2c5d8e9f31";
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "CorrespondenceAndAsposeTests_" + Guid.NewGuid().ToString("N"));
        private readonly IReturn m_return = SampleReturnLoader.Load(SampleData.Folder);

        public CorrespondenceAndAsposeTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private ReturnInfo LetterRequest(bool masked)
        {
            return new ReturnInfo { ReturnIdentifier = new Guid(m_return.ReturnGUID), CallerType = CallerType.Mod_Form, TaxYear = 2024, TaxSystem = CorrespondenceHelper.GetTaxSystemNumber("I"), UseAspose = true, IsMaskedLetter = masked };
        }

        private static string PdfText(string file, out int pages)
        {
            using (PdfDocument pdf = PdfDocument.Open(file))
            {
                pages = pdf.NumberOfPages;
                return string.Join("\n", pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
            }
        }

        [Fact]
        public void LetterIsFilledFromTheReturnAndConvertedToPdfAndXps()
        {
            PrintNotificationResponse response = CorrespondenceHelper.GetCachedLetterForPrint(LetterRequest(true), LetterTemplate, "FD", LetterFormat.Xaml, "CM_TLFD", false);
            Assert.Equal(DocumentTypes.Printed, response.DocumentType);
            Assert.Equal(response.LetterGUID, CorrespondenceHelper.GetCachedLetterForPrint(LetterRequest(true), LetterTemplate, "FD", LetterFormat.Xaml, "CM_TLFD", false).LetterGUID);

            string pdf = Path.Combine(m_folder, "letter.Pdf");
            string xps = Path.Combine(m_folder, "letter.Xps");
            AsposeHelper.ConvertToFormat(pdf, response.Document, Aspose.Words.SaveFormat.Pdf);
            AsposeHelper.ConvertToFormat(xps, response.Document, Aspose.Words.SaveFormat.Xps);

            int pages;
            string text = PdfText(pdf, out pages);
            Assert.Equal(1, pages);
            Assert.Contains("Dear John Q Sample,", text);
            Assert.Contains("Total income: 88325.40", text);
            Assert.Contains("Tax year 2024", text);
            Assert.Contains("XXX-XX-6789", text);
            Assert.DoesNotContain("123-45-6789", text);

            string unmasked = Path.Combine(m_folder, "unmasked.pdf");
            AsposeHelper.ConvertToFormat(unmasked, CorrespondenceHelper.GetCachedLetterForPrint(LetterRequest(false), LetterTemplate, "FD", LetterFormat.Xaml, "CM_TLFD", false).Document, Aspose.Words.SaveFormat.Pdf);
            Assert.Contains("123-45-6789", PdfText(unmasked, out pages));
            Assert.True(File.Exists(xps));
        }

        [Fact]
        public void UnknownLetterTemplateGivesAnErrorDocument()
        {
            PrintNotificationResponse response = CorrespondenceHelper.GetCachedLetterForPrint(LetterRequest(false), Guid.NewGuid().ToString(), "FD", LetterFormat.Xaml, "CM_XX", false);
            Assert.Equal(DocumentTypes.ErrorDocument, response.DocumentType);
            string pdf = Path.Combine(m_folder, "error.pdf");
            AsposeHelper.ConvertToFormat(pdf, response.Document, Aspose.Words.SaveFormat.Pdf);
            int pages;
            Assert.Contains("The letter CM_XX could not be generated", PdfText(pdf, out pages));
        }

        [Fact]
        public void LetterTypesAndGeneratedLettersComeFromTheTaxSystemsTemplates()
        {
            Assert.Equal("1040", CorrespondenceHelper.GetTaxSystemNumber("I"));
            Assert.Equal("1120S", CorrespondenceHelper.GetTaxSystemNumber("S"));
            Assert.Equal("Z", CorrespondenceHelper.GetTaxSystemNumber("Z"));
            Assert.Equal(new[] { "CM_TLFD" }, CorrespondenceHelper.GetLetterTypes("I", 2024).Select(t => t.LetterTypeTag));
            Assert.Null(CorrespondenceHelper.GetLetterTypes("I", 2023));

            ReturnInfo elfRequest = new ReturnInfo { LetterTypeElementCollection = CorrespondenceHelper.GetLetterTypes("I", 2024).ToArray(), IsElfLetters = true };
            PrintMetadata letter = Assert.Single(new CMHandler().GenerateCorrespondenceLetters(m_return, elfRequest));
            Assert.Equal(LetterTemplate, letter.LetterTemplateGUID);
            Assert.Equal("FD", letter.TaxUnit);
            Assert.Equal(string.Empty, letter.SubLetterTypeTag);
            Assert.Equal("1040", elfRequest.TaxSystem);
            Assert.Equal(new Guid(m_return.ReturnGUID), elfRequest.ReturnIdentifier);
        }

        [Fact]
        public void ExternalObjectFromThePrintServiceBecomesPdf()
        {
            string xps = Path.Combine(m_folder, "ENGAGE.xps");
            LFOCacheManager.CacheData(m_return, xps, TaxPrintServiceFactory.GetProxy().GetExternalObject(new Guid("c3d8a1f4-2b6e-4f09-8d75-1e9a0b4c6d28")));
            string pdf = AsposeHelper.ConvertXps2Pdf(new FixedDocument { OutputFile = xps }, m_return);
            Assert.Equal(Path.Combine(m_folder, "ENGAGE.pdf"), pdf);

            int pages;
            string text = PdfText(pdf, out pages);
            Assert.Equal(1, pages);
            Assert.Contains("Engagement Letter - Tax Year 2024", text);
        }

        [Fact]
        public void UserPdfIsConvertedToVersion14AndToXps()
        {
            string userPdf = Path.Combine(m_folder, "user.pdf");
            using (PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument())
            {
                document.Version = 17;
                document.AddPage();
                document.AddPage();
                document.Save(userPdf);
            }
            string pdf = userPdf + ".pdf";
            AsposeHelper.ConvertToPdf(userPdf, pdf, Aspose.Pdf.PdfFormat.v_1_4);
            Assert.StartsWith("%PDF-1.4", File.ReadAllText(pdf).Substring(0, 8));
            Assert.Equal(2, AsposeHelper.GetPdfFilePageCount(pdf));

            string xps = Path.Combine(m_folder, "user.xps");
            Assert.True(AsposeHelper.ConvertPdf2Xps(xps, pdf));
            Assert.False(AsposeHelper.ConvertPdf2Xps(" ", pdf));
            Assert.False(AsposeHelper.ConvertPdf2Xps(xps, ""));
            Assert.Throws<FileNotFoundException>(() => AsposeHelper.ConvertPdf2Xps(xps, Path.Combine(m_folder, "missing.pdf")));
            Assert.Equal(0, AsposeHelper.GetPdfFilePageCount(Path.Combine(m_folder, "missing.pdf")));

            Assert.Throws<ArgumentException>(() => AsposeHelper.ConvertPdfFormat("", new MemoryStream(new byte[1]), Aspose.Pdf.SaveFormat.Pdf));
            Assert.Throws<ArgumentNullException>(() => AsposeHelper.ConvertPdfFormat(pdf, null, Aspose.Pdf.SaveFormat.Pdf));
            Assert.Throws<ArgumentException>(() => AsposeHelper.ConvertPdfFormat(pdf, new MemoryStream(), Aspose.Pdf.SaveFormat.Pdf));
        }
    }
}
