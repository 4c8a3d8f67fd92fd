/*
 * Prints single forms of each kind to PDF through PrintDocument2.MakePdfPage, then reads the PDF's
 * words back with PdfPig, one string per page. The kinds covered are laser, interview, statement,
 * letter, estimate voucher, external object, user PDF, diagnostics and special forms. Some checks
 * build the Lite document through GetLaserFileFixedDoc instead, or render it to TIFF. The rest pin
 * the helpers these jobs depend on: watermark lookup, cache keys and masking, cache rebuilding,
 * and GSet handling. Each instance loads its own copy of the sample return and temp folder, but
 * the user-PDF tests write into the return's print cache folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BitMiracle.LibTiff.Classic;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Core;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using UglyToad.PdfPig;
using Xunit;

namespace Printing.Tests
{
    /// <summary>One form of each kind to PDF through PrintDocument2.MakePdfPage, as the PrintHost "pdf" job hands it in, and the rules those jobs rest on.</summary>
    public class PdfPageTests : IDisposable
    {
        /// <summary>
        /// Watermark id that PopulateWaterMark resolves to "DRAFT"; callers pass it lowercased.
        /// </summary>
        private const string Draft = "A61F0D28-93C4-4E7B-B5A2-6E1C8D3F0B97";
        private static readonly string Sample = SampleData.Folder;
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "PdfPageTests_" + Guid.NewGuid().ToString("N"));
        private readonly IReturn m_return = SampleReturnLoader.Load(Sample);

        public PdfPageTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private static PrintFormattingOptions Options(bool masked = false, string watermark = null)
        {
            // PDF destination with masking off and no watermark unless asked.
            return new PrintFormattingOptions { PrintDestination = "PDF", IsMasked = masked, Watermark = watermark };
        }

        /// <summary>An entry of the shell's print list (the sample's &lt;PrintForms&gt;).</summary>
        private PrintForm Listed(string name, SpecialFormType kind = SpecialFormType.None)
        {
            // Matches on special kind as well as name because the sample lists TRANS several
            // times, once per transmittal kind.
            return ((List<IPrintForm>)m_return.GetNamedProperty("PrintForms")).OfType<PrintForm>().Single(f => f.Name == name && f.SpecialFormType == kind);
        }

        private static PrintForm Laser(string name, ushort number, string unit, uint entity = 1)
        {
            // A laser form built on the spot, for one entity on sheet 1, with its menu names set
            // to the form name.
            return new PrintForm { Name = name, FormNumber = number, UnitCode = unit, CurrentEntity = entity, CurrentSheet = 1, MenuName = name, LongMenuName = name };
        }

        /// <summary>The words of each page of the PDF MakePdfPage writes; null when it writes none.</summary>
        private List<string> Pdf(IPrintForm form, PrintFormattingOptions options = null)
        {
            string file = Path.Combine(m_folder, Guid.NewGuid().ToString("N") + ".pdf");
            PrintDocument2.MakePdfPage(m_return, form, options ?? Options(), file);
            // MakePdfPage writes no file for a form that renders nothing; callers rely on null for
            // that case.
            if (!File.Exists(file))
            {
                return null;
            }

            using (PdfDocument pdf = PdfDocument.Open(file))
            {
                return pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))).ToList();
            }
        }

        /// <summary>The text of the Lite document GetLaserFileFixedDoc builds, page by page; null when it builds none.</summary>
        private List<string> LiteText(IPrintForm form, bool isQcPrint = false)
        {
            // Lines are trimmed and joined with "\n", the separator the QC-cover assertion
            // expects.
            var document = (FixedDocument)PrintDocument2.GetLaserFileFixedDoc(m_return, form, Options(), string.Empty, isQcPrint);
            return document == null ? null : document.Children.Cast<FixedPage>().Select(p => string.Join("\n", p.Children.OfType<TextBlock>().Select(t => t.Text.Trim()))).ToList();
        }

        [Fact]
        public void LaserFormPrintsItsEntitysValuesUnderTheWatermark()
        {
            // Entity 2 of the W2 is BETA LOGISTICS; ACME is entity 1, so its absence shows that
            // only the chosen entity printed.
            string page = Assert.Single(Pdf(Laser("W2", 3, "FD", 2), Options(watermark: Draft.ToLowerInvariant())));
            Assert.Contains("BETA LOGISTICS LLC", page);
            Assert.Contains("98-7654321", page);
            Assert.Contains("33,500", page);
            Assert.Contains("DRAFT", page);
            Assert.DoesNotContain("ACME", page);
        }

        [Fact]
        public void TheAccountantCopyMarksTheTickedFieldsAndTheClientCopyDoesNot()
        {
            // Tick marks follow the preparer setting, where "T" turns them on for the accountant
            // copy.
            var settings = new EntireReturnPrintSettings { IsAccount_Tickmark = m_return.CDSData.TaxPreparerInfo.POFPOPrntTickAccCpy == "T" };
            var processor = new PrintPipelineTests.Processor();

            // The sample ticks the 1040's wages and no other field of it: the mark prints right of the value.
            string accountant = Assert.Single(Pdf(Laser("1040", 1, "FD"), processor.Options(settings, CopyTypeOptions.Accountant, "PDF")));
            // U+221A, the square-root sign, is the tick mark and must follow the wages value after
            // one space.
            Assert.Contains("85,500 \u221A", accountant);
            Assert.Equal(1, accountant.Count(c => c == '\u221A'));
            Assert.DoesNotContain("\u221A", Assert.Single(Pdf(Laser("1040", 1, "FD"), processor.Options(settings, CopyTypeOptions.Client, "PDF"))));
        }

        [Fact]
        public void InterviewFormPrintsTheEnteredValuesOfItsEntity()
        {
            // Wrapped as an interview form for entity 1, the W2 shows ACME's entered values
            // instead of the laser output.
            var form = new InterviewPrintForm(new PrintForm { Name = "W2", FormNumber = 3, UnitCode = "FD", FormType = PrintFormType.Interview, CurrentEntity = 1, CurrentSheet = 1 });
            string page = Assert.Single(Pdf(form));
            Assert.Contains("ACME MANUFACTURING INC", page);
            Assert.Contains("52,000", page);
        }

        [Fact]
        public void StatementFormPrintsTheStatementsOfItsForms()
        {
            var statements = new PrintForm { Name = "FD Stmts 1", MenuName = "FD Stmts 1", FormType = PrintFormType.Statement, UnitCode = "FD" };
            // One statement of the 1040 (entity 1, sheet 1), numbered 1 to 1, so the page holds
            // exactly that statement with its header and total.
            statements.ListStatementInfo.Add(new StatementInfo { FormName = "1040", FormNumber = 1, Entity = 1, Sheet = 1, UnitCode = "FD", GSet = "FD", StatementCount = 1, StartStatementNumber = 1, EndStatementNumber = 1 });
            string page = Assert.Single(Pdf(statements));
            Assert.StartsWith("SAMPLE001 2024 Statement 1 Form 1040 - U.S. Individual Income Tax Return - Line 8z - Other income", page);
            Assert.EndsWith("Total .................................................................. 1,450", page);
        }

        [Fact]
        public void LetterIsFilledFromTheReturnAndMaskedAsAsked()
        {
            var letter = new PrintForm { Name = "CM_TLFD", FormType = PrintFormType.Correspondence, LetterTemplateGUID = "6f1c2b8e-4d3a-4e57-9b10-7a2c5d8e9f31", TaxUnit = "FD", UnitCode = "FD", LongMenuName = "Federal Transmittal Letter" };
            // The key is computed and its file deleted before printing, so the cache file found
            // afterwards must come from this print.
            string cacheKey = PrintDocument2.GetPrintLiteCacheKey(PrintCacheManager.GetReturnSpecificPrintLiteCachePath(m_return), letter, Options(), m_return);
            File.Delete(cacheKey);
            string page = Assert.Single(Pdf(letter, Options(masked: true)));
            // The letter is cached in the return's cache folder, under the key its readers use.
            Assert.True(File.Exists(cacheKey));
            Assert.Contains("Dear John Q Sample,", page);
            Assert.Contains("Total income: 88325.40", page);
            // With masking, the SSN keeps only its last four digits.
            Assert.Contains("XXX-XX-6789", page);
            Assert.DoesNotContain("123-45-6789", page);
            // Printing assigns the letter a GUID.
            Assert.False(string.IsNullOrEmpty(letter.LetterGUID));
        }

        [Fact]
        public void EstimateVoucherPrintsOnlyItsOwnPage()
        {
            // The third 1040ES in the estimate list is voucher 3, so the page must be that voucher
            // alone.
            PrintForm third = ((List<IPrintForm>)m_return.GetNamedProperty("EstimatePrintForms")).OfType<PrintForm>().Where(f => f.Name == "1040ES").ElementAt(2);
            string page = Assert.Single(Pdf(third));
            Assert.StartsWith("Form 1040-ES Payment Voucher 3 2025 Due September 15, 2025", page);
        }

        [Fact]
        public void ExternalObjectPrintsThePrintServicesDocument()
        {
            Assert.StartsWith("Engagement Letter - Tax Year 2024 Client: John Q Sample (SAMPLE001)", Assert.Single(Pdf(Listed("ENGAGE"))));
        }

        [Fact]
        public void UserPdfPrintsAgainFromTheCacheAndItsQcCoverNamesTheAttachment()
        {
            PrintForm form = Listed("USERPDF");
            // A new attachment id, so the cache holds nothing of it yet; the shell puts the file in the print cache folder.
            form.UserAttachedPdfInfo.AttachId = Guid.NewGuid().ToString();
            // The copy is named "<AttachId>-Brokerage1099.pdf" in the return's print cache folder.
            File.Copy(form.UserAttachedPdfInfo.PdfFilepath, Path.Combine(PrintCacheManager.GetReturnSpecificPrintLiteCachePath(m_return), form.UserAttachedPdfInfo.AttachId + "-Brokerage1099.pdf"));

            List<string> pages = Pdf(form);
            Assert.Equal(2, pages.Count);
            Assert.StartsWith("Harbor Brokerage - 2024 Consolidated Form 1099 Recipient: John Q Sample", pages[0]);
            // The copy in the cache folder is gone; the second print reads the converted files from the cache.
            Assert.Equal(pages, Pdf(form));

            // FILETIME converted to local time and formatted in en-US, the form the QC cover
            // prints, so the expectation matches on any machine culture.
            string expectedTime = DateTime.FromFileTime(133853841000000000).ToString("ddd MMM dd hh:mm:ss yyyy", CultureInfo.CreateSpecificCulture("en-US"));
            // The QC print builds a single cover page ending with the attachment's path, IRS name
            // and date/time.
            Assert.EndsWith("File/Path : " + form.UserAttachedPdfInfo.PdfFilepath + "\nIRS Name  : Form 1099-B\nDate/Time : " + expectedTime, Assert.Single(LiteText(form, true)));
        }

        [Fact]
        public void UserPdfInATiffHasItsPages()
        {
            PrintForm form = Listed("USERPDF");
            form.UserAttachedPdfInfo.AttachId = Guid.NewGuid().ToString();
            File.Copy(form.UserAttachedPdfInfo.PdfFilepath, Path.Combine(PrintCacheManager.GetReturnSpecificPrintLiteCachePath(m_return), form.UserAttachedPdfInfo.AttachId + "-Brokerage1099.pdf"));
            string output = Path.Combine(m_folder, "userpdf.tiff");
            using (var writer = new LiteModelTiffWriter())
            {
                writer.Init(m_return, output);
                // The Lite document is built without the QC cover and written as the accountant
                // copy.
                writer.WriteFixedDocument(writer.ProcessFixedDocument(PrintDocument2.GetLaserFileFixedDoc(m_return, form, Options(), string.Empty, false), null), null, CopyTypeOptions.Accountant);
                writer.Commit();
            }

            // Both pages of the attachment, 11 inches high at 200 dots per inch, with its text drawn.
            using (Tiff tiff = Tiff.Open(output, "r"))
            {
                Assert.Equal(2, tiff.NumberOfDirectories());
                for (short page = 0; page < 2; page++)
                {
                    tiff.SetDirectory(page);
                    // 2200 pixels is 11 inches at 200 dots per inch.
                    Assert.Equal(2200, tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt());
                    byte[] row = new byte[tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt()];
                    int dark = 0;
                    for (int y = 0; y < 2200; y++)
                    {
                        tiff.ReadScanline(row, y);
                        // Bytes below 128 count as dark; more than 1000 of them shows text was
                        // drawn and the page is not blank.
                        dark += row.Count(b => b < 128);
                    }
                    Assert.True(dark > 1000, "page " + page + " has " + dark + " dark pixels");
                }
            }
        }

        [Fact]
        public void DiagnosticsReportPrintsEachDiagnosticUnderItsSeverity()
        {
            string page = Assert.Single(Pdf(Listed("DIAGS"), Options(masked: true)));
            // A diagnostic names its category, message and the form and occurrence it refers to.
            Assert.Contains("ELECTRONIC FILING Electronic filing: employer identification number . Reference: Form W-2 - Wage and Tax Statement, occurrence 2", page);
            Assert.Contains("WARNING Underpayment of estimated tax", page);
            // The sign-off line prints with the preparer's name and date.
            Assert.Contains("Signed-off by JANE PREPARER 03/10/2025", page);
        }

        [Fact]
        public void SpecialFormsAreChosenByNameAndTransmittalKind()
        {
            Assert.Contains("FILING INSTRUCTIONS FOR JOHN Q SAMPLE", LiteText(Listed("TRANS", SpecialFormType.TransmittalInstructions))[0]);
            Assert.Contains("EXTRA REPORT - ADDITIONAL INFORMATION", LiteText(Listed("TRANS", SpecialFormType.ExtraReport))[0]);
            Assert.Contains("INCOME FROM PASS-THROUGH ENTITIES AND EMPLOYERS", Assert.Single(LiteText(Listed("TRANS", SpecialFormType.IncomeReportTransmittal))));
            Assert.Contains("ELECTION STATEMENT", Assert.Single(LiteText(Listed("TRANS", SpecialFormType.FederalElectionTransmittal))));
            // TRANS exists in the list, but with no transmittal of this kind nothing is built.
            Assert.Null(LiteText(new PrintForm { Name = "TRANS", FormType = PrintFormType.Special, SpecialFormType = SpecialFormType.SpecialFormC }));
            Assert.Contains("ACCOUNTANT COPY", Assert.Single(LiteText(Listed("COPYACCT"))));
            // An unknown special form name also yields no document.
            Assert.Null(LiteText(new PrintForm { Name = "NOSUCH", FormType = PrintFormType.Special }));

            // The prepare step's "Invoice Amount" form renders nothing, so no PDF is written; the client invoice drops the control lines.
            Assert.Null(Pdf(new PrintForm { FormType = PrintFormType.INVOICEAMT, Name = "CINVOICE", MenuName = "Invoice Amount" }));
            PrintForm invoice = Listed("CINVOICE");
            Assert.NotNull(LiteText(invoice));
            // Building the client invoice set its TopBottomBothLine to "N".
            Assert.Equal("N", invoice.TopBottomBothLine);
        }

        [Fact]
        public void ClientInvoiceCarriesTheLetterheadHeader()
        {
            string file = Path.Combine(m_folder, "invoice.pdf");
            PrintDocument2.MakePdfPage(m_return, Listed("CINVOICE"), Options(), file);

            // The practice's header image (16 x 3 pixels) across the top 1.5 inches of the page.
            using (PdfDocument pdf = PdfDocument.Open(file))
            {
                var header = Assert.Single(Assert.Single(pdf.GetPages()).GetImages());
                Assert.Equal(new[] { 16, 3 }, new[] { header.WidthInSamples, header.HeightInSamples });
                // 792 - 684 = 108 points, which is 1.5 inches at 72 points per inch, spanning the
                // full 612-point width.
                Assert.Equal(new[] { 0.0, 612, 792, 684 }, new[] { header.BoundingBox.Left, header.BoundingBox.Right, header.BoundingBox.Top, header.BoundingBox.Bottom }.Select(v => Math.Round(v, 1)));
            }
        }

        [Fact]
        public void WatermarkNamesResolveToTheirText()
        {
            Assert.Equal("DRAFT", PrintDocument2.PopulateWaterMark(Draft.ToLowerInvariant()));
            // Text that is not a watermark id passes through unchanged.
            Assert.Equal("Sample only", PrintDocument2.PopulateWaterMark("Sample only"));
            // An id not in the watermark list, the empty GUID and null all give an empty string.
            Assert.Equal(string.Empty, PrintDocument2.PopulateWaterMark("3C9A1E52-7D4B-4F0E-8B61-2A5D9C7E4F13"));
            Assert.Equal(string.Empty, PrintDocument2.PopulateWaterMark(Guid.Empty.ToString()));
            Assert.Equal(string.Empty, PrintDocument2.PopulateWaterMark(null));
        }

        [Fact]
        public void CacheKeysKeepApartWhatPrintsDifferently()
        {
            // A fixed folder, so only form, options and return change the key.
            Func<IPrintForm, PrintFormattingOptions, string> key = (form, options) => PrintDocument2.GetPrintLiteCacheKey("/cache/", form, options, m_return);
            PrintForm first = Laser("W2", 3, "FD", 1), second = Laser("W2", 3, "FD", 2);
            // Different entities of one form get different keys by default.
            Assert.NotEqual(key(first, Options()), key(second, Options()));
            // With the trailing true flag both entities share one key.
            Assert.Equal(PrintDocument2.GetPrintLiteCacheKey("/cache/", first, Options(), m_return, true), PrintDocument2.GetPrintLiteCacheKey("/cache/", second, Options(), m_return, true));
            // Suppressing data changes the key, so a blank print never reuses a filled one.
            Assert.NotEqual(key(first, Options()), key(first, new PrintFormattingOptions { DoNotPrintData = true }));

            // Only DIAGS varies with the diagnostics filter; only a form on the K-1 copy varies with the K-1 copy type.
            Assert.NotEqual(key(Listed("DIAGS"), Options()), key(Listed("DIAGS"), new PrintFormattingOptions { DiagnosticsPrintFormatFilter = DiagnosticsPrintFilter.FilterDiagnosticsData }));
            Assert.Equal(key(first, Options()), key(first, new PrintFormattingOptions { DiagnosticsPrintFormatFilter = DiagnosticsPrintFilter.FilterDiagnosticsData }));
            Assert.Equal(key(first, Options()), key(first, new PrintFormattingOptions { CopyType = CopyTypeOptions.K1P }));
            // Setting a K-1 copy order number puts the form on the K-1 copy, and only then does
            // the K-1 copy type change its key.
            first.K1CopyOrderNumber = 3;
            Assert.NotEqual(key(first, Options()), key(first, new PrintFormattingOptions { CopyType = CopyTypeOptions.K1P }));

            // A masked letter gets its own file only on short code "K" returns, when the year and the EIN setting allow masking.
            Assert.Equal("/cache/abc.lite", PrintDocument2.UpdateCacheKeyForMasking("/cache/abc.lite", true, m_return));
            IReturn kReturn = LoadWithShortCode("K");
            // On a "K" return, "Masked" is inserted before the extension, in the same folder.
            Assert.Equal(Path.Combine("/cache", "abcMasked.lite"), PrintDocument2.UpdateCacheKeyForMasking("/cache/abc.lite", true, kReturn));
            Assert.Equal("/cache/abc.lite", PrintDocument2.UpdateCacheKeyForMasking("/cache/abc.lite", false, kReturn));
            // Three fixed cases of year and EIN flag: 2011 without the flag masks; 2010 with it
            // and 2024 without it do not.
            Assert.True(PrintDocument2.GetLetterMaskingForPrepare(2011, false));
            Assert.False(PrintDocument2.GetLetterMaskingForPrepare(2010, true));
            Assert.False(PrintDocument2.GetLetterMaskingForPrepare(2024, false));

            // DIAGS is always rebuilt; laser forms and REVTICKM are rebuilt when tick marks print.
            var tickMarks = new PrintFormattingOptions { IsTickmarkonAccountantCopy = true };
            Assert.True(PrintDocument2.RecreateCache(Options(), Listed("DIAGS"), m_return));
            // With no tick marks, a laser form can reuse its cached document.
            Assert.False(PrintDocument2.RecreateCache(Options(), first, m_return));
            Assert.True(PrintDocument2.RecreateCache(tickMarks, first, m_return));
            Assert.True(PrintDocument2.RecreateCache(tickMarks, Listed("REVTICKM"), m_return));
            // CTOTALS is not rebuilt even with tick marks on.
            Assert.False(PrintDocument2.RecreateCache(tickMarks, Listed("CTOTALS"), m_return));
        }

        [Fact]
        public void GSetIsAppliedForLaserFormsOnlyAndClearedAfterThePdf()
        {
            PrintForm state = Laser("CA540", 20, "CA");
            // A laser form gets a GSet, and the return's GSet unit becomes the form's unit code.
            Assert.NotNull(PrintDocument2.SetGSet(m_return, state));
            Assert.Equal("CA", m_return.GetNamedProperty(GSetHelper.GSetUnitProperty));
            // Clearing for a non-laser form leaves the GSet in place.
            PrintDocument2.ClearGSet(m_return, Listed("DIAGS"));
            Assert.Equal("CA", m_return.GetNamedProperty(GSetHelper.GSetUnitProperty));
            Assert.Null(PrintDocument2.SetGSet(m_return, Listed("DIAGS")));

            // The CA540 is printed under the FD GSet, so the federal wages appear on its page.
            state.UnitGSet = "FD";
            Assert.Contains("85,500", Assert.Single(Pdf(state)));
            // After the PDF the GSet unit property is cleared, while ACTIVEGSET keeps the GSet
            // that was used.
            Assert.Null(m_return.GetNamedProperty(GSetHelper.GSetUnitProperty));
            Assert.Equal("FD", m_return.GetNamedProperty("ACTIVEGSET"));
        }

        /// <summary>The sample return under another tax-system short code (its print services' data left out).</summary>
        private IReturn LoadWithShortCode(string shortCode)
        {
            XDocument sample = XDocument.Load(Path.Combine(Sample, "Return.xml"));
            // The copy is saved in the test folder, so the layout folder is given as a full path
            // back into the sample.
            sample.Root.SetAttributeValue("xaml", Path.GetFullPath(Path.Combine(Sample, "Xaml")));
            sample.Root.Element("TaxSystem").SetAttributeValue("shortCode", shortCode);
            // Letters, external objects and the print list are removed, so the copy carries none
            // of the print services' data.
            sample.Root.Elements().Where(e => e.Name == "Letters" || e.Name == "ExternalObjects" || e.Name == "PrintForms").Remove();
            string file = Path.Combine(m_folder, "Return.xml");
            sample.Save(file);
            return SampleReturnLoader.Load(file);
        }
    }
}
