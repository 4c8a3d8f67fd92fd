using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MELRILIX.Pfx.MDS.DataContracts;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using Xunit;

namespace Printing.Tests
{
    /// <summary>The client invoice, statement and memo bill of the sample return (2024 individual, statement option 3).</summary>
    public class BillingTests
    {
        /// <summary>
        /// Comes from SampleData.Folder, so every test reads the same sample return.
        /// </summary>
        private static readonly string Sample = SampleData.Folder;

        /// <summary>Amounts are formatted in the current culture; the expected texts are those of the invariant culture.</summary>
        public BillingTests()
        {
            // xUnit builds a new instance for each test, so each test starts with the invariant
            // culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>The sample return with its print list stored as the billable forms, as PrepareSupportingData does.</summary>
        private static Return Load(bool withStateForm = true)
        {
            var taxReturn = (Return)SampleReturnLoader.Load(Sample);
            var forms = new List<PrintForm>
            {
                new PrintForm { Name = "CINVOICE" },
                new PrintForm { Name = "TRANS", SpecialFormType = SpecialFormType.SpecialFormC },
                new PrintForm { Name = "1040", FormNumber = 1, UnitCode = "FD" },
                new PrintForm { Name = "SCHB", FormNumber = 2, UnitCode = "FD" },
                new PrintForm { Name = "W2", FormNumber = 3, UnitCode = "FD" },
                new PrintForm { Name = "K3", FormNumber = 30, UnitCode = "FD" }
            };
            // With this false the return has no state form, and the memo bill then leaves out its
            // state section.
            if (withStateForm)
            {
                forms.Add(new PrintForm { Name = "CA540", FormNumber = 20, UnitCode = "CA" });
            }

            // Copy order follows list position and counts from 1: CINVOICE is 1, 1040 is 3 and
            // CA540 is 7.
            for (int i = 0; i < forms.Count; i++)
            {
                forms[i].PrepareCopyOrderNumber = i + 1;
            }

            taxReturn.SetNamedProperty("BillablePrintForms", forms);
            return taxReturn;
        }

        private static void SetBillingField(Return taxReturn, string field, string value)
        {
            // Single throws unless the sample return holds exactly one instance of the billing
            // form.
            taxReturn.Instances.Single(i => i.FormName == BillingHelper.BillingFormName).Values[field] = value;
        }

        private static FixedDocument Bill(IReturn taxReturn, bool memoBill = false)
        {
            // The report is built before the using block disposes the manager.
            using (var manager = new BillingManager(taxReturn, memoBill))
            {
                return memoBill ? manager.GetFxMemoBillReport() : manager.GetFxBillingReport();
            }
        }

        /// <summary>The bill's lines on a page (or on all pages), without the laser mask's text; blanks left out, runs of spaces made one.</summary>
        private static List<string> Lines(FixedDocument document, int page = -1)
        {
            // Page indexes count from 0, and a negative page takes every page. Collapsing spaces
            // turns padded columns into single gaps, so "FORM W-2    2   4.00" compares as "FORM
            // W-2 2 4.00". Dot leaders are kept as they are.
            return document.Children.Cast<FixedPage>().Where((p, i) => page < 0 || i == page)
                .SelectMany(p => p.Children.OfType<TextBlock>().Where(t => t.FontType == "MELRILIXCourier10"))
                .Select(t => Regex.Replace(t.Text.Trim(), " +", " ")).Where(t => t.Length > 0).ToList();
        }

        private static string Line(List<string> lines, string start)
        {
            // Throws unless exactly one line starts with the prefix, so each prefix must be unique
            // among the lines passed in.
            return lines.Single(l => l.StartsWith(start, StringComparison.Ordinal));
        }

        [Fact]
        public void InvoiceListsFormsChargesAndAmountDue()
        {
            Return taxReturn = Load();
            List<string> lines = Lines(Bill(taxReturn));

            Assert.Contains("FORM 1040 - U.S. INDIVIDUAL INCOME TAX RETURN 95.00", lines);
            Assert.Contains("FORM W-2 - WAGE AND TAX STATEMENT 10.00", lines);
            Assert.Contains("SCHEDULE K-3 - PARTNER'S SHARE OF ITEMS 0.00", lines);
            // 38 records at 0.05 give 1.90, and 120 assets at 0.20 give 24.00.
            Assert.Contains("RECORD CHARGE AT $0.05 EACH FOR 38 RECORDS 1.90", lines);
            Assert.Contains("ASSET CHARGE AT $0.20 EACH FOR 120 ASSETS 24.00", lines);
            Assert.EndsWith(" 275.90", Line(lines, "COMPUTER CHARGE"));
            Assert.Contains("LOYALTY DISCOUNT -10.00", lines);
            Assert.Contains("TOTAL FEE 570.90", lines);
            // Amount due is 100.00 below the total fee of 570.90, the same gap as in the override
            // case (355.00 against 255.00).
            Assert.EndsWith(" 470.90", Line(lines, "AMOUNT DUE"));
        }

        [Fact]
        public void StatementChargesTheFeeWithTheMemoBillNetFee()
        {
            Return taxReturn = Load();
            SetBillingField(taxReturn, "StatementOption", "S");
            List<string> lines = Lines(Bill(taxReturn));

            Assert.Contains("S T A T E M E N T", lines);
            Assert.EndsWith(" 600.00", Line(lines, "PREPARATION OF 2024 INDIVIDUAL INCOME TAX RETURN(S)....."));
            Assert.Contains("TAX PLANNING CONSULTATION 60.00", lines);
            Assert.Contains("735.00", lines);
            Assert.EndsWith(" 690.00", Line(lines, "AMOUNT DUE"));
        }

        [Fact]
        public void MemoBillPricesEachSectionAndTheNetFee()
        {
            List<string> lines = Lines(Bill(Load(), true));

            Assert.Contains("BASIC FEDERAL FORM 1040 1 95.00", lines);
            // Two W-2 forms at 4.00 each give 8.00.
            Assert.Contains("FORM W-2 2 4.00 8.00", lines);
            Assert.Contains("SUB-TOTAL........................................ 143.00 S", lines);
            // The memo bill prices the same 120 assets at 0.25 rather than the invoice's 0.20.
            Assert.Contains("ASSET CHARGES 120 0.25 30.00", lines);
            Assert.Contains("CA 540 1 40.00", lines);
            Assert.Contains("CLIENT STATEMENT 1 1.25", lines);
            // This includes the 40.00 CA 540 line. Without the state form the subtotal is 182.55.
            Assert.Contains("SUB-TOTAL........................................ 222.55 S", lines);
            Assert.Contains("PROFORMA 22.26", lines);
            Assert.Contains("NET FEE.......................................... 248.81 T", lines);
        }

        [Fact]
        public void StatementOptionChoosesInvoiceOrStatement()
        {
            Return blank = Load();
            SetBillingField(blank, "StatementOption", string.Empty);
            Assert.DoesNotContain("S T A T E M E N T", Lines(Bill(blank)));
            Assert.Contains(Lines(Bill(blank)), l => l.StartsWith("TAX PREPARATION FEE", StringComparison.Ordinal));

            Return seven = Load();
            SetBillingField(seven, "StatementOption", "7");
            Assert.Contains("S T A T E M E N T", Lines(Bill(seven)));

            // An unknown option bills a detailed invoice only while the invoice amount is sent on.
            Return unknown = Load();
            SetBillingField(unknown, "StatementOption", "Z");
            Assert.EndsWith(" 275.90", Line(Lines(Bill(unknown)), "COMPUTER CHARGE"));
            unknown.CDSData.TaxPreparerInfo.PracticeInvoiceAmount.NeedInvoiceCalc = false;
            SetBillingField(unknown, "StatementOption", "Z");
            Assert.Null(Bill(unknown));
        }

        [Fact]
        public void AddOnAndAdjustmentLinesFollowTheOptionAndTheComputerChargeOverride()
        {
            // Option 4: forms, add-on forms and record charges print without amounts but count;
            // adjustments print with theirs; the computer charge is rounded up to 5.
            Return detailPlusTotals = Load();
            SetBillingField(detailPlusTotals, "StatementOption", "4");
            List<string> lines = Lines(Bill(detailPlusTotals));
            Assert.Contains("FORM W-2 - WAGE AND TAX STATEMENT", lines);
            Assert.Contains("ORGANIZER PROCESSING", lines);
            Assert.Contains("BOOKKEEPING SERVICES", lines);
            Assert.Contains("RECORD CHARGE AT $0.05 EACH FOR 38 RECORDS", lines);
            Assert.Contains("LOYALTY DISCOUNT -10.00", lines);
            // 275.90 rounded up to the next 5 is 280.00, and the total fee rises by the same 4.10,
            // from 570.90 to 575.00.
            Assert.EndsWith(" 280.00", Line(lines, "COMPUTER CHARGE"));
            Assert.Contains("TOTAL FEE 575.00", lines);

            // A computer charge override drops the practice's (RCS) items and the record charges.
            Return overridden = Load();
            SetBillingField(overridden, "ComputerCharge", "50");
            lines = Lines(Bill(overridden));
            Assert.DoesNotContain(lines, l => l.StartsWith("ORGANIZER PROCESSING", StringComparison.Ordinal) || l.StartsWith("LOYALTY", StringComparison.Ordinal) || l.StartsWith("RECORD CHARGE", StringComparison.Ordinal));
            Assert.Contains("BOOKKEEPING SERVICES", lines);
            Assert.Contains("REFERRAL CREDIT -20.00", lines);
            Assert.EndsWith(" 50.00", Line(lines, "COMPUTER CHARGE"));
            // 570.90 − 275.90 + 50.00 + 10.00 for the dropped loyalty discount = 355.00.
            Assert.Contains("TOTAL FEE 355.00", lines);
            Assert.EndsWith(" 255.00", Line(lines, "AMOUNT DUE"));
        }

        [Fact]
        public void MemoBillLeavesOutTheStateSectionWithoutStateForms()
        {
            List<string> lines = Lines(Bill(Load(false), true));

            Assert.DoesNotContain("STATE & CITY FORMS & SCHEDULES", lines);
            // 40.00 below the 222.55 with the state form, which is the CA 540 line.
            Assert.Contains("SUB-TOTAL........................................ 182.55 S", lines);
            Assert.Contains("NET FEE.......................................... 204.81 T", lines);
        }

        [Fact]
        public void LongInvoiceBreaksIntoPagesThatRepeatTheHeading()
        {
            Return taxReturn = Load();
            ((CDSDataContract)taxReturn.CDSData).TaxPreparerInfo.CiGreeting = string.Join("\r\n", Enumerable.Range(1, 60).Select(i => "Greeting line " + i));
            FixedDocument invoice = Bill(taxReturn);

            Assert.Equal(2, invoice.Children.Count);
            List<string> second = Lines(invoice, 1);
            // Take(6) checks order as well as content: firm heading, client and page number open
            // the second page, and the client's name is not repeated.
            Assert.Equal(new[] { "SAMPLE CPA GROUP", "200 CAPITOL MALL, SUITE 500", "SACRAMENTO, CA 95814", "(916) 555-0100", "CLIENT: SAMPLE001", "PAGE 2" }, second.Take(6));
            Assert.DoesNotContain("JOHN Q SAMPLE", second);
            // The greeting is expected in upper case on the bill, though it was stored in mixed
            // case.
            Assert.Contains("GREETING LINE 60", second);
            Assert.EndsWith(" 470.90", Line(second, "AMOUNT DUE"));
        }
    }
}
