/*
 * Builds each transmittal report from the sample return's diagnostic table entries, picked by
 * DiagType, with the return's tax year, country and short code. Document runs PrepareReport and
 * then GetFxFixedDocument inside a using block, so each builder is disposed. Pages keeps only text
 * blocks in the report font, so every line count below counts report lines only. Tests cover page
 * limits, repeated headers, wrapping, upper-casing and SSN/EIN masking; one writes a masked PDF
 * and reads it back with PdfPig. xUnit creates a new class instance for each test, so every test
 * gets its own m_return to change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Tax.Library.Rating;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using UglyToad.PdfPig;
using Xunit;

namespace Printing.Tests
{
    /// <summary>
    /// The transmittal builders on the sample return: the blocks of PrintOffsetData.xml decoded with
    /// the return's field values, laid out in pages.
    /// </summary>
    public class TransmittalBuilderTests
    {
        /// <summary>
        /// Report lines are told apart from other text on the page by this font alone.
        /// </summary>
        private const string ReportFont = "MELRILIXCourier10";

        private readonly Return m_return = (Return)SampleReturnLoader.Load(SampleData.Folder);

        private DiagTableEntryCollection Entries(params int[] diagTypes)
        {
            var entries = new DiagTableEntryCollection();
            // Entries of the given DiagTypes, in table order, copied into a new collection so
            // tests can add to it.
            entries.AddRange(((DiagTableEntryCollection)m_return.GetNamedProperty("DiagTable")).Where(e => diagTypes.Contains(e.DiagType)));
            return entries;
        }

        /// <summary>
        /// Always form 1, occurrence 1. Entries built with a param of 2 print the second employer's
        /// data in the tests below.
        /// </summary>
        private static DiagTableEntry Entry(int diagType, int blockNo, double param = 1)
        {
            return new DiagTableEntry { FormNumber = 1, Occurrence = 1, DiagType = diagType, BlockNo = blockNo, DiagParam = param };
        }

        /// <summary>
        /// Appends the same entry instance count times.
        /// </summary>
        private static DiagTableEntryCollection Repeat(DiagTableEntryCollection head, DiagTableEntry entry, int count)
        {
            head.AddRange(Enumerable.Repeat(entry, count));
            return head;
        }

        private FixedDocument Document(Func<int, string, string, DocumentBuilder> create)
        {
            ITaxSystemInfo info = m_return.ReturnInfo.TaxSystemInfo;
            using (DocumentBuilder builder = create(info.Year, info.Country, info.ShortCode))
            {
                builder.PrepareReport(m_return);
                return builder.GetFxFixedDocument();
            }
        }

        private static List<List<TextBlock>> Pages(FixedDocument document)
        {
            return document.Children.Cast<FixedPage>().Select(p => p.Children.OfType<TextBlock>().Where(t => t.FontType == ReportFont).ToList()).ToList();
        }

        private List<List<TextBlock>> Build(Func<int, string, string, DocumentBuilder> create)
        {
            return Pages(Document(create));
        }

        private static List<string> Lines(List<TextBlock> page)
        {
            return page.Select(t => t.Text).ToList();
        }

        private void SetSysVars(double curUpper, double maskEin)
        {
            // Replaces SysVars with only these three variables, with commas always on.
            m_return.SysVars = new SystemVariable(new Dictionary<string, double> { { "_curUpper", curUpper }, { "_commas", 1 }, { "PrintControl_Masking_EIN", maskEin } });
        }

        [Fact]
        public void FilingInstructionsRepeatTheHeaderOnEachPageWithMarginsAndSkips()
        {
            var pages = Build((y, c, p) => new StdFilingInstructionsBuilder(y, c, p, Entries(5)));

            string[] header = { "FILING INSTRUCTIONS FOR JOHN Q SAMPLE", "FORM 1040 - U.S. INDIVIDUAL INCOME TAX RETURN - TAX YEAR 2024" };
            Assert.Equal(2, pages.Count);
            // The long line breaks after "WITHHELD ", keeping its trailing space, and continues on
            // the next line with the same indent. The two header lines head every page.
            Assert.Equal(header.Concat(new[]
            {
                "", "    SIGN AND DATE THE RETURN. YOUR TOTAL INCOME IS 88,325 AND FEDERAL TAX WITHHELD ", "    IS 9,800.",
                "        KEEP A COPY OF THE RETURN FOR YOUR RECORDS.", "", "    MAIL THE RETURN TO:", "        DEPARTMENT OF THE TREASURY",
                "        INTERNAL REVENUE SERVICE", "        FRESNO, CA 93888-0002", ""
            }), Lines(pages[0]));
            // The new-page block: the W-2 of the entry's own occurrence (2).
            Assert.Equal(header.Concat(new[] { "    ATTACH FORM W-2 FROM BETA LOGISTICS LLC (WAGES 33,500) TO THE FRONT OF THE ", "    RETURN.", "" }), Lines(pages[1]));
        }

        [Fact]
        public void FilingInstructionsCarryTheHeaderOntoOverflowPagesAndDropTextBeforeAHeader()
        {
            // Block 502 before the header has no page; 15 more of it (4 lines each) overflow 59 lines.
            var entries = Repeat(new DiagTableEntryCollection { Entry(5, 502), Entry(5, 501) }, Entry(5, 502), 15);
            var pages = Build((y, c, p) => new StdFilingInstructionsBuilder(y, c, p, entries));

            Assert.Equal(2, pages.Count);
            Assert.Equal("FILING INSTRUCTIONS FOR JOHN Q SAMPLE", pages[0][0].Text);
            Assert.Equal("FILING INSTRUCTIONS FOR JOHN Q SAMPLE", pages[1][0].Text);
            // The 502 block placed before the header prints nothing, so 15 copies print, not 16.
            Assert.Equal(15, pages.Sum(p => p.Count(t => t.Text.StartsWith("    SIGN AND DATE"))));
            // A page holds at most 59 report lines.
            Assert.True(pages[0].Count <= 59);
        }

        [Fact]
        public void ExtraReportPrintsEachEntrysOccurrenceUnderItsHeading()
        {
            var pages = Build((y, c, p) => new ExtraReportBuilder(y, c, p, Entries(23, 24, 25, 26)));

            Assert.Equal(2, pages.Count);
            Assert.Equal(new[]
            {
                "EXTRA REPORT - ADDITIONAL INFORMATION", "TAXPAYER: JOHN Q SAMPLE", "",
                "EMPLOYER 1: ACME MANUFACTURING INC", "              WAGES  52,000 WITHHELD  6,100",
                "EMPLOYER 2: BETA LOGISTICS LLC", "              WAGES  33,500 WITHHELD  3,700"
            }, Lines(pages[0]));
            Assert.Equal(new[] { "COUNTERCLAIM STATEMENT", "", "OTHER INCOME OF 1,450 IS REPORTED ON LINE 8 OF FORM 1040." }, Lines(pages[1]));
        }

        [Fact]
        public void ExtraReportStartsAPageWithTheHeadingAfter53Lines()
        {
            // Heading 3 lines + 30 blocks of 2 lines: 53 lines on page 1, the rest under the heading again.
            var entries = Repeat(new DiagTableEntryCollection { Entry(23, 801) }, Entry(24, 802), 30);
            var pages = Build((y, c, p) => new ExtraReportBuilder(y, c, p, entries));

            // 3 heading lines + 25 blocks of 2 = 53 lines. The other 5 blocks go to page 2 under
            // the heading.
            Assert.Equal(53, pages[0].Count);
            Assert.All(pages, page => Assert.Equal("EXTRA REPORT - ADDITIONAL INFORMATION", page[0].Text));
            Assert.Equal(30, pages.Sum(p => p.Count(t => t.Text == "EMPLOYER 1: ACME MANUFACTURING INC")));

            // A block longer than the rest of the page goes on under the heading of the next page.
            ITaxSystemInfo info = m_return.ReturnInfo.TaxSystemInfo;
            var document = new ExtraReportDocument(info.Year, info.Country, info.ShortCode, m_return, string.Empty);
            // Each line is "text" plus its number, ending in CRLF, and the block ends with a \x1A
            // byte. Only the HEADING block is flagged as a header.
            Func<string, int, int, TransDataDTO> block = (text, first, last) =>
            {
                byte[] data = System.Text.Encoding.ASCII.GetBytes(string.Concat(Enumerable.Range(first, last - first + 1).Select(n => text + n + "\r\n")) + "\x1A");
                return new TransDataDTO { fHeader = text == "HEADING ", data = data, DataLength = data.Length };
            };
            document.PrepareSingleExtraReport(Entry(23, 0), block("HEADING ", 1, 3), false);
            document.PrepareSingleExtraReport(Entry(24, 0), block("LINE ", 1, 40), false);
            // The document keeps pages across calls, and this third call returns all of them.
            // Trace: 3 + 40 lines before; 10 more reach 53; the last 20 go under the 3-line
            // heading, giving 23.
            List<string[]> texts = document.PrepareSingleExtraReport(Entry(24, 0), block("LINE ", 41, 70), false)
                .Select(p => p.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray()).ToList();

            Assert.Equal(new[] { 53, 23 }, texts.Select(p => p.Length));
            Assert.All(texts, p => Assert.Equal("HEADING 1", p[0]));
            Assert.Equal(Enumerable.Range(1, 70).Select(n => "LINE " + n), texts.SelectMany(p => p).Where(l => l.StartsWith("LINE")));
        }

        [Fact]
        public void IncomeReportListsEachPayerWithSsnAndEinMasked()
        {
            FixedDocument document = Document((y, c, p) => new IncomeReportTransmitalBuilder(y, c, p, Entries(27)));

            List<TextBlock> page = Assert.Single(Pages(document));
            Assert.Equal(new[]
            {
                "INCOME FROM PASS-THROUGH ENTITIES AND EMPLOYERS", "TAXPAYER: JOHN Q SAMPLE   SSN: 123-45-6789", "",
                "PAYER                          EIN            AMOUNT",
                "ACME MANUFACTURING INC         12-3456789     52,000",
                "BETA LOGISTICS LLC             98-7654321     33,500",
                "GLOBAL VENTURES LP                             2,400", ""
            }, Lines(page));
            // The SSN is masked down to its last four digits.
            Assert.Equal("TAXPAYER: JOHN Q SAMPLE   SSN: XXX-XX-6789", page[1].MaskedText);
            // The EIN is masked to XX-XXX followed by its last four digits.
            Assert.Equal("BETA LOGISTICS LLC             XX-XXX4321     33,500", page[5].MaskedText);
            // A payer line with no EIN has nothing to mask, so MaskedText is null.
            Assert.Null(page[6].MaskedText);

            // The masked PDF prints the masked text.
            string output = Path.Combine(Path.GetTempPath(), "IncomeReport_" + Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                using (var writer = new LiteModelPdfWriter())
                {
                    // IsMasked is set after Init and before writing. ProcessFixedDocument fills
                    // laserMask through ref, and that value is passed on to WriteFixedDocument.
                    writer.Init(null, output, null);
                    writer.IsMasked = true;
                    Element laserMask = null;
                    writer.WriteFixedDocument(writer.ProcessFixedDocument(document, null, true, ref laserMask), laserMask, 0);
                    writer.Commit();
                }

                using (PdfDocument pdf = PdfDocument.Open(output))
                {
                    // Words are joined with single spaces, so the padded columns collapse into
                    // "GLOBAL VENTURES LP 2,400".
                    string text = string.Join(" ", pdf.GetPage(1).GetWords().Select(w => w.Text));
                    Assert.Contains("SSN: XXX-XX-6789", text);
                    Assert.Contains("GLOBAL VENTURES LP 2,400", text);
                    Assert.DoesNotContain("123-45-6789", text);
                }
            }
            finally
            {
                File.Delete(output);
            }
        }

        [Fact]
        public void IncomeReportStartsAPageAfter45RecordsAndMasksEinOnlyWhenTheReturnAsks()
        {
            // Upper case off and EIN masking off.
            SetSysVars(0, 0);
            var pages = Build((y, c, p) => new IncomeReportTransmitalBuilder(y, c, p, Repeat(new DiagTableEntryCollection { Entry(27, 601) }, Entry(27, 602, 2), 45)));

            Assert.Equal(2, pages.Count);
            // One header record + 45 payer records: page 1 takes 44 payers, and the 45th goes to
            // page 2 with no repeated header.
            Assert.Equal(44, pages[0].Count(t => t.Text.StartsWith("Beta Logistics LLC")));
            Assert.Equal(new[] { "Beta Logistics LLC             98-7654321     33,500", "" }, Lines(pages[1]));
            // The SSN is still masked with EIN masking off.
            Assert.Equal("Taxpayer: John Q Sample   SSN: XXX-XX-6789", pages[0][1].MaskedText);
            // With EIN masking off, the payer line on page 2 has no MaskedText.
            Assert.Null(pages[1][0].MaskedText);
        }

        [Fact]
        public void FederalElectionWrapsAt69AndMasksIdentifiers()
        {
            var pages = Build((y, c, p) => new FederalElectionTransmitalBuilder(y, c, p, Entries(32), true));

            List<TextBlock> page = Assert.Single(pages);
            // The wrap limit is 69: the line holds 62 characters, and adding "REGULATIONS" would
            // make it 73.
            Assert.Equal(new[]
            {
                "ELECTION STATEMENT", "JOHN Q SAMPLE", "SSN: 123-45-6789", "",
                "THE TAXPAYER ELECTS TO APPLY THE DE MINIMIS SAFE HARBOR UNDER ", "REGULATIONS SECTION 1.263(A)-1(F) FOR THE TAX YEAR 2024.", "",
                "EMPLOYER BETA LOGISTICS LLC, EIN 98-7654321, WAGES 33,500", ""
            }, Lines(page));
            Assert.Equal("SSN: XXX-XX-6789", page[2].MaskedText);
            Assert.Equal("EMPLOYER BETA LOGISTICS LLC, EIN XX-XXX4321, WAGES 33,500", page[7].MaskedText);
        }

        [Fact]
        public void FederalElectionOpensAPageAt63LinesAndAtEachHeader()
        {
            // Header 3 lines + 35 blocks of 2 lines pass 63 lines; the second header opens its own page.
            var entries = Repeat(new DiagTableEntryCollection { Entry(32, 701) }, Entry(32, 703, 2), 35);
            // A second header, placed after all 35 blocks.
            entries.Add(Entry(32, 701));
            var pages = Build((y, c, p) => new FederalElectionTransmitalBuilder(y, c, p, entries, true));

            // 3 + 70 = 73 lines: 63 on page 1, the last 10 on page 2, and the second header opens
            // page 3.
            Assert.Equal(3, pages.Count);
            // 63 lines and the empty rest after the last line break.
            Assert.Equal(64, pages[0].Count);
            Assert.Equal(35, pages.Sum(p => p.Count(t => t.Text.StartsWith("EMPLOYER BETA"))));
            Assert.Equal("ELECTION STATEMENT", pages[2][0].Text);
        }

        [Fact]
        public void UpperCaseFollowsTheReturnsOptionsOrTheControlEntry()
        {
            // Upper case off and EIN masking on. The options and the control field below also
            // leave upper-casing off.
            SetSysVars(0, 1);
            m_return.MiscellaneousOptions = new MiscellaneousOptions(new Dictionary<string, string> { { "CMUPPERCASE", "N" } });
            m_return.SetCdsField(22462, "UPPERCS", string.Empty);

            Assert.Equal("Taxpayer: John Q Sample", Build((y, c, p) => new ExtraReportBuilder(y, c, p, Entries(23, 24)))[0][1].Text);
            // Only the fixed title goes to mixed case. The name keeps the case it has in the data.
            Assert.Equal("Filing Instructions for JOHN Q SAMPLE", Build((y, c, p) => new StdFilingInstructionsBuilder(y, c, p, Entries(5)))[0][0].Text);
            Assert.Equal("John Q Sample", Build((y, c, p) => new FederalElectionTransmitalBuilder(y, c, p, Entries(32), true))[0][1].Text);

            // Block 65502 turns the whole transmittal to upper case.
            DiagTableEntryCollection upper = Entries(32);
            // A control entry added after the report's own entries.
            upper.Add(Entry(32, 65502));
            Assert.Equal("JOHN Q SAMPLE", Build((y, c, p) => new FederalElectionTransmitalBuilder(y, c, p, upper, true))[0][1].Text);
        }
    }
}
