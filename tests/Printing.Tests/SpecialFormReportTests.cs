/*
 * Runs each special-form report builder on the sample return and checks the text of the fixed
 * document it returns. LoadSample gives every test its own return with a new ReturnGuid. Pages
 * flattens each FixedPage into normalised text lines, so the asserts compare strings rather than
 * positions. Several tests first add entries to the return's annotation reports or form instances,
 * to check ordering, escaping, page breaks and masking. Builders that take a using block are
 * disposed when the test ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Tax.Library.Rating;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework.Interfaces;
using Xunit;

namespace Printing.Tests
{
    /// <summary>The special-form reports, each through the entry PrintDocument2 calls, on the sample return.</summary>
    public class SpecialFormReportTests
    {
        private static Return LoadSample()
        {
            // The cast to Return gives access to SysVars, AnnotationReportManager and Instances,
            // which later tests change.
            var taxReturn = (Return)SampleReturnLoader.Load(SampleData.Folder);
            // The data-entry listing caches its forms by return GUID; a fresh GUID keeps each test's data its own.
            taxReturn.SetNamedProperty("ReturnGuid", Guid.NewGuid().ToString());
            return taxReturn;
        }

        /// <summary>
        /// Each page's text lines, trimmed and with runs of spaces collapsed; blank lines dropped and the
        /// laser mask's own label ("SPL_...") moved last.
        /// </summary>
        private static List<List<string>> Pages(FixedDocument document)
        {
            // LINQ's OrderBy is stable and false sorts before true. So the lines keep their page
            // order, and only lines starting "SPL_" move to the end.
            return document.Children.Cast<FixedPage>()
                .Select(p => p.Children.OfType<TextBlock>().Select(t => Regex.Replace(t.Text.Trim(), " +", " ")).Where(t => t.Length > 0).OrderBy(t => t.StartsWith("SPL_")).ToList())
                .ToList();
        }

        private static void SetSysVar(Return taxReturn, string name, double value)
        {
            // The whole SysVars object is replaced. Only this fixed baseline, with the one named
            // variable overridden, is set on the return.
            var values = new Dictionary<string, double> { { "_curUpper", 1 }, { "_commas", 1 }, { "_pennies", 0 }, { "_negParents", 1 }, { "_wsViewActive", 0 } };
            values[name] = value;
            taxReturn.SysVars = new SystemVariable(values);
        }

        private static AnnotationReportEntry FieldEntry(ushort form, int field, int sheet, string caption, object value)
        {
            // The entry is fixed to occurrence 1 and entity 1, with an empty EstimateData. Form,
            // field index and sheet are the parts the tests vary.
            return new AnnotationReportEntry
            {
                FormNumber = form,
                Occurance = 1,
                Caption = caption,
                Value = value,
                EstimateData = new EstimateData(),
                InterviewFieldInfo = new InterviewFieldInfo { ViewFormNumber = form, FieldIndex = field, ViewFormSheet = sheet, EntityOccuranceNumber = 1 }
            };
        }

        [Fact]
        public void EstimateReportListsEstimatedFieldsByFormEntityAndBox()
        {
            using (var builder = new EstimateReportBuilder(LoadSample()))
            {
                // Single() also asserts that the report fits on one page.
                List<string> lines = Pages(builder.GetFieldEstimateReportFxDocument()).Single();

                Assert.StartsWith("SAMPLE001 Field Estimate Report", lines[0]);
                Assert.Equal("Form Sheet Box Description Amount\\Text", lines[1]);
                // Skip(2) passes the title and the column header. Descriptions are cut to a fixed
                // width, as the truncated "compensatio" shows.
                Assert.Equal(new[]
                {
                    "Form 1040 - U.S. Individual Income Tax Return 0 Other income (line 8) 1,450.00",
                    "Form W-2 - Wage and Tax Statement 1 11 Wages, tips, other compensatio 52,000.00",
                    "Form W-2 - Wage and Tax Statement 1 11 Wages, tips, other compensatio 33,500.00"
                }, lines.Skip(2).Take(3));
            }
        }

        [Fact]
        public void HashTotalReportShowsEnteredCalculatedAndDifference()
        {
            using (var builder = new HashTotalsBuilder(LoadSample()))
            {
                List<string> lines = Pages(builder.GetFxHashTotalReport()).Single();

                Assert.Contains("SAMPLE001 Hash Total Report Page 1", lines);
                Assert.Contains("Form 1040 - U.S. Individual Income Tax Return Sheet 1 Ent 1 98125.40 98125.40 0.00", lines);
                // The difference is the first amount minus the second: 37500.00 - 37200.00 =
                // 300.00.
                Assert.Contains("Form W-2 - Wage and Tax Statement Sheet 1 Ent 2 37500.00 37200.00 300.00", lines);
            }
        }

        [Fact]
        public void ListNoteReportPrintsReturnNotesThenPreparerNotesThenLists()
        {
            List<List<string>> pages = Pages(new ListNoteReportManager(LoadSample()).GetListNoteReport());

            Assert.Equal(3, pages.Count);
            // The whole first page: heading, a rule of 62 tildes, the note text, and the mask
            // label that Pages moved last.
            Assert.Equal(new[] { "RETURN NOTE ENGAGEMENT LETTER", new string('~', 62), "SIGNED ENGAGEMENT LETTER IS ON FILE FOR TAX YEAR 2024.", "SPL_000921 Return notes" }, pages[0]);
            Assert.Equal("PREPARER NOTE GAMBLING WINNINGS", pages[1][0]);
            Assert.Contains("REVIEW NOTE INTEREST STATEMENTS", pages[1]);
            Assert.Contains("SPL_000911 Preparer notes", pages[1]);
            Assert.Equal("OTHER INCOME DETAIL", pages[2][0]);
            Assert.Contains("JURY DUTY PAY 150.00 0.00", pages[2]);
            Assert.Contains("1,450.00 800.00", pages[2]);
        }

        [Fact]
        public void OverrideReportListsOverriddenValuesInDescendingOrder()
        {
            using (var builder = new OverridesBuilder(LoadSample()))
            {
                List<string> lines = Pages(builder.GetOverrideFxSummaryReport()).Single();

                Assert.StartsWith("SAMPLE001 Field Override Report", lines[0]);
                // In this report the form name and the caption are joined with no space between
                // them.
                Assert.Equal(new[]
                {
                    "Form W-2 - Wage and Tax StatementFederal income tax withheld 6,100.00",
                    "Form 1040 - U.S. Individual Income Tax ReturnDate signed 03/15/2025",
                    "Form 1040 - U.S. Individual Income Tax ReturnTotal income (line 9) 88,325.40"
                }, lines.Skip(2).Take(3));
            }
        }

        [Fact]
        public void InputOverrideReportGroupsByWorksheetEntityAndSection()
        {
            using (var builder = new WorkSheetInputOverridesBuilder(LoadSample()))
            {
                // Skip(1) passes the page title. The W-2 worksheet has an entity Name line, and
                // the interest worksheet goes straight to its section.
                List<string> lines = Pages(builder.GetInteractiveInputOverrideReport()).Single();

                Assert.Equal(new[]
                {
                    "Worksheet: Wages, Salaries and Tips",
                    "Name: ACME MANUFACTURING INC",
                    "Section: Form W-2 information",
                    "Federal income tax withheld" + new string('.', 45) + "6,100",
                    "Worksheet: Interest Payer Detail",
                    "Section: Payer detail",
                    "Interest income" + new string('.', 64) + "420"
                }, lines.Skip(1).Take(7));
            }

            // A brace in a value prints as it is.
            Return taxReturn = LoadSample();
            ((AnnotationReportEntry)taxReturn.AnnotationReportManager.InputOverrideReport.Items.Cast<IInputOverrideReportEntry>().Last()).Value = "{PAYER}";
            using (var builder = new WorkSheetInputOverridesBuilder(taxReturn))
            {
                // The value is four characters longer than "420", and the dot leader is four
                // shorter (64 to 60), so both lines stay 82 characters long.
                Assert.Contains("Interest income" + new string('.', 60) + "{PAYER}", Pages(builder.GetInteractiveInputOverrideReport()).Single());
            }
        }

        [Fact]
        public void ReversedTickMarksReportListsEachFormWithAReversedTickOnce()
        {
            using (var builder = new ReversedTickMarksBuilder(LoadSample()))
            {
                List<string> lines = Pages(builder.GetFxReversedTickMarksReport()).Single();

                Assert.StartsWith("SAMPLE001 Reversed Tick Marks Report (All)", lines[0]);
                // Skip(1) without Take checks every remaining line: the column header, each form
                // once, then the mask label.
                Assert.Equal(new[] { "Form", "Form 1040 - U.S. Individual Income Tax Return", "Form W-2 - Wage and Tax Statement", "SPL_000481 Report" }, lines.Skip(1));
            }
        }

        [Fact]
        public void DataEntryListingPrintsEnteredBoxesPerFormSheetWithSsnsMaskedBeside()
        {
            using (var document = new DataEntryDocument(LoadSample(), true))
            {
                FixedPage page = (FixedPage)document.GetFxDataEntryDocument().Children.Single();
                // TextBlocks are kept, not just their text, so MaskedText can be checked. Mask
                // label lines are left out here instead of being reordered.
                List<TextBlock> lines = page.Children.OfType<TextBlock>().Where(t => !t.Text.StartsWith("SPL_")).ToList();
                List<string> text = lines.Select(t => Regex.Replace(t.Text.Trim(), " +", " ")).ToList();

                Assert.Equal("24I:SAMPLE001:V1 Input Listing Page 1", text[0]);
                Assert.Contains("Form W-2, Sheet #1, Entity 2 Attached to Form 1040 Entity 1 Box Cnt 5", text);
                Assert.Contains("1=BETA LOGISTICS LLC, 2=98-7654321, 3=123-45-6789, 11=33500, 12=3700", text);
                Assert.Contains("1=US TREASURY, 2=500", text);
                Assert.Contains("1=JOHN Q SAMPLE, 12=85500, 31=3120", text);
                TextBlock taxpayer = lines.Single(t => t.Text.Contains("1=JOHN Q SAMPLE, 2=123-45-6789"));
                // Text keeps the full SSN, and MaskedText keeps only its last four digits.
                Assert.Equal("1=JOHN Q SAMPLE, 2=XXX-XX-6789, 3=SINGLE", taxpayer.MaskedText.Trim());
                // A line with nothing to mask has a null MaskedText, not a copy of Text.
                Assert.Null(lines.Single(t => t.Text.Contains("1=US TREASURY")).MaskedText);
            }
        }

        [Fact]
        public void OverridesOfOneFormAreOrderedByBoxNumberNotBoxText()
        {
            Return taxReturn = LoadSample();
            AnnotationReport<IOverrideReportEntry> overrides = taxReturn.AnnotationReportManager.OverrideReport;
            // Two extra overrides on form 1, sheet 1, fields 4 and 5, so the order check below
            // compares boxes of one form.
            overrides.Add(FieldEntry(1, 4, 1, "Home address", "1 Elm St"));
            overrides.Add(FieldEntry(1, 5, 1, "Wages", "85500"));

            using (var builder = new OverridesBuilder(taxReturn))
            {
                List<string> lines = Pages(builder.GetOverrideFxSummaryReport()).Single();
                // Descending: box 11 before box 4, though the text "Box 4" sorts above "Box 11".
                Assert.True(lines.FindIndex(l => l.Contains("Wages 85,500")) < lines.FindIndex(l => l.Contains("Home address 1 Elm St")));
            }
        }

        [Fact]
        public void LongReportsBreakAtTheLineLimitAndRepeatTheirHeaders()
        {
            Return taxReturn = LoadSample();
            // Sixty estimates, each on its own sheet, so the total outgrows one page.
            for (int i = 1; i <= 60; i++)
            {
                taxReturn.AnnotationReportManager.EstimateReport.Add(FieldEntry(1, 7, i, "Estimate " + i, i));
            }

            using (var builder = new EstimateReportBuilder(taxReturn))
            {
                List<List<string>> pages = Pages(builder.GetFieldEstimateReportFxDocument());

                // 63 estimates: the first page takes 52 under its header, the rest go on page 2 under the same header.
                Assert.Equal(2, pages.Count);
                Assert.All(pages, p => Assert.StartsWith("SAMPLE001 Field Estimate Report", p[0]));
                // Minus one, because the column header "Form Sheet Box ..." also starts with "Form
                // ". So 52 + 11 = 63 estimate lines.
                Assert.Equal(52, pages[0].Count(l => l.StartsWith("Form ")) - 1);
                Assert.Equal(11, pages[1].Count(l => l.StartsWith("Form ")) - 1);
            }

            // Six extra interest payer instances, entities 5 to 10, all attached to entity 1, push
            // the input listing past one page.
            for (uint payer = 5; payer <= 10; payer++)
            {
                var instance = new FormInstance { FormName = "INTPAYER", Entity = payer, Sheet = 1, ParentEntity = 1, AttachOccurrence = 1 };
                instance.Values["PayerName"] = "Payer " + payer;
                taxReturn.Instances.Add(instance);
            }

            using (var document = new DataEntryDocument(taxReturn, false))
            {
                List<List<string>> pages = Pages(document.GetFxDataEntryDocument());

                // 60 lines a page: a form header block that no longer fits moves whole to page 2, under the page header.
                Assert.Equal(2, pages.Count);
                Assert.Equal("24I:SAMPLE001:V1 Input Listing Page 2", pages[1][0]);
                // Index 0 is the repeated page header; the moved form block starts at index 2.
                Assert.StartsWith("Interest Payer, Sheet #1", pages[1][2]);
            }
        }

        [Fact]
        public void DataEntryAmountsPrintCentsOnlyWhenPenniesAreOn()
        {
            Return taxReturn = LoadSample();
            // Pennies on: 85500 prints as 85500.00. The listing shows no thousands separators even
            // though the baseline has _commas at 1.
            SetSysVar(taxReturn, "_pennies", 1);

            using (var document = new DataEntryDocument(taxReturn, false))
            {
                List<string> lines = Pages(document.GetFxDataEntryDocument()).Single();

                Assert.Contains("4=100 MAIN STREET, SACRAMENTO CA 95814, 11=85500.00, 12=1375.40", lines);
            }
        }
    }
}
