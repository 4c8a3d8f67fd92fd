/*
 * Tests that check the tax-system codes, the letter types and the one letter generated for the
 * sample return, and that convert a user PDF with AsposeHelper. xUnit makes a new instance for
 * each test, so each test gets its own temporary folder and a freshly loaded return, and Dispose
 * deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using MELRILIX.Print.CMIntegration;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using Xunit;

namespace Printing.Tests
{
    /// <summary>The return's letter types and generated letters, and user PDFs as AsposeHelper converts them.</summary>
    public class CorrespondenceAndAsposeTests : IDisposable
    {
        /// <summary>
        /// The template identifier the generated letter must carry, compared as a plain string.
        /// </summary>
        private const string LetterTemplate = "6f1c2b8e-4d3a-4e57-9b10-7a2c5d8e9f31";
        /// <summary>
        /// Its unique name keeps parallel test instances from sharing files.
        /// </summary>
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

        [Fact]
        public void LetterTypesAndGeneratedLettersComeFromTheTaxSystemsTemplates()
        {
            Assert.Equal("1040", CorrespondenceHelper.GetTaxSystemNumber("I"));
            Assert.Equal("1120S", CorrespondenceHelper.GetTaxSystemNumber("S"));
            // A code with no mapping comes back unchanged.
            Assert.Equal("Z", CorrespondenceHelper.GetTaxSystemNumber("Z"));
            Assert.Equal(new[] { "CM_TLFD" }, CorrespondenceHelper.GetLetterTypes("I", 2024).Select(t => t.LetterTypeTag));
            // For a year without templates, the result is null, not an empty list.
            Assert.Null(CorrespondenceHelper.GetLetterTypes("I", 2023));

            // Generation also fills in the tax system and return identifier on this request, as
            // the last two assertions show.
            ReturnInfo elfRequest = new ReturnInfo { LetterTypeElementCollection = CorrespondenceHelper.GetLetterTypes("I", 2024).ToArray(), IsElfLetters = true };
            PrintMetadata letter = Assert.Single(new CMHandler().GenerateCorrespondenceLetters(m_return, elfRequest));
            Assert.Equal(LetterTemplate, letter.LetterTemplateGUID);
            Assert.Equal("FD", letter.TaxUnit);
            Assert.Equal(string.Empty, letter.SubLetterTypeTag);
            Assert.Equal("1040", elfRequest.TaxSystem);
            Assert.Equal(new Guid(m_return.ReturnGUID), elfRequest.ReturnIdentifier);
        }

        [Fact]
        public void UserPdfIsConvertedToVersion14AndToXps()
        {
            string userPdf = Path.Combine(m_folder, "user.pdf");
            using (PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument())
            {
                // Saves a two-page PDF 1.7, which the conversion must lower to 1.4.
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
            // Blank paths give false, but a missing input file throws.
            Assert.False(AsposeHelper.ConvertPdf2Xps(" ", pdf));
            Assert.False(AsposeHelper.ConvertPdf2Xps(xps, ""));
            Assert.Throws<FileNotFoundException>(() => AsposeHelper.ConvertPdf2Xps(xps, Path.Combine(m_folder, "missing.pdf")));
            Assert.Equal(0, AsposeHelper.GetPdfFilePageCount(Path.Combine(m_folder, "missing.pdf")));

            // An empty path, a null stream and an empty stream are each rejected.
            Assert.Throws<ArgumentException>(() => AsposeHelper.ConvertPdfFormat("", new MemoryStream(new byte[1]), Aspose.Pdf.SaveFormat.Pdf));
            Assert.Throws<ArgumentNullException>(() => AsposeHelper.ConvertPdfFormat(pdf, null, Aspose.Pdf.SaveFormat.Pdf));
            Assert.Throws<ArgumentException>(() => AsposeHelper.ConvertPdfFormat(pdf, new MemoryStream(), Aspose.Pdf.SaveFormat.Pdf));
        }
    }
}
