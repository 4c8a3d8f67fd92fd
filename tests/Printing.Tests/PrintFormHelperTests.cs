/*
 * Checks the static PrintFormHelper rules that decide what each copy type holds: which forms it
 * takes, which property names it reads, the prepared-copy flag, suppression, the K-1 merge and the
 * partner prefix. Each test builds PrintForm objects in memory, so no return is loaded.
 */
using System.Collections.Generic;
using MELRILIX.Print.Entities;
using Xunit;

namespace Printing.Tests
{
    public class PrintFormHelperTests
    {
        /// <summary>
        /// Sets only the accountant and government properties that the filtering tests read; the
        /// flag is "Y" or "N".
        /// </summary>
        private static PrintForm Form(string name, string accountantFlag, int accountantOrder, string governmentFlag, int governmentOrder)
        {
            return new PrintForm
            {
                Name = name,
                AccountantForm = accountantFlag,
                AccountantCopyOrderNumber = accountantOrder,
                GovernmentForm = governmentFlag,
                GovernmentCopyOrderNumber = governmentOrder
            };
        }

        [Fact]
        public void EachCopyPrintsTheFormsFlaggedAndOrderedForIt()
        {
            PrintForm both = Form("1040", "Y", 1, "Y", 1);
            PrintForm accountantOnly = Form("WKS", "Y", 2, "N", 2);
            // A form reaches a copy only with flag "Y" and an order number above 0. The unordered
            // form is flagged for both copies yet appears in neither, and an "N" drops its form
            // from just that copy.
            PrintForm unordered = Form("8879", "Y", 0, "Y", 0);
            PrintForm noAccountantFlag = Form("8453", "N", 3, "Y", 3);
            var forms = new List<IPrintForm> { both, accountantOnly, unordered, noAccountantFlag };

            Assert.Equal(new IPrintForm[] { both, accountantOnly }, PrintFormHelper.GetPrintableFormsList(CopyTypeOptions.Accountant, forms));
            Assert.Equal(new IPrintForm[] { both, noAccountantFlag }, PrintFormHelper.GetPrintableFormsList(CopyTypeOptions.Government, forms));
        }

        [Fact]
        public void CollationNamesUseTheSamePropertiesAsTheEntireReturnCopies()
        {
            // The first two pairs show that the collation copy types resolve to the same property
            // names as the accountant and governmental copies.
            Assert.Equal(PrintFormHelper.GetCopyTypeOrder(CopyTypeOptions.Accountant), PrintFormHelper.GetCopyTypeOrder(CopyTypeOptions.TaxDC));
            Assert.Equal(PrintFormHelper.GetPrintFormPropertyNameByCopyType(CopyTypeOptions.Governmental), PrintFormHelper.GetPrintFormPropertyNameByCopyType(CopyTypeOptions.GovDC));
            Assert.Equal("K1CopyOrderNumber", PrintFormHelper.GetCopyTypeOrder(CopyTypeOptions.K1DC));
            Assert.Equal("K1PackageOrderNumber", PrintFormHelper.GetCopyTypeOrder(CopyTypeOptions.K1PDC));
            Assert.Equal("FullGovtForm", PrintFormHelper.GetPrintFormPropertyNameByCopyType(CopyTypeOptions.FullEfile));
            Assert.Equal("FedCityStateOrderNumber", PrintFormHelper.GetCopyTypeOrder(CopyTypeOptions.NTFDC));
        }

        [Fact]
        public void PreparedCopyFlagFollowsItsOrderNumber()
        {
            // The flag is derived from the order number: 4 gives "Y", and a new form's default
            // order number gives "N".
            Assert.Equal("Y", PrintFormHelper.GetPrintFlagByCopyType(CopyTypeOptions.PrepareCopy, new PrintForm { PrepareCopyOrderNumber = 4 }, null));
            Assert.Equal("N", PrintFormHelper.GetPrintFlagByCopyType(CopyTypeOptions.Prepared, new PrintForm(), null));
        }

        [Fact]
        public void FormsFlaggedOutOfACopyAreSuppressedOnlyThere()
        {
            PrintForm accountantOnly = Form("WKS", "Y", 2, "N", 2);

            // The form is flagged "N" only for government, so only the governmental copy
            // suppresses it; an organizer form is not suppressed even for government.
            Assert.True(PrintFormHelper.IsFormTobeSuppressed(accountantOnly, CopyTypeOptions.Governmental));
            Assert.False(PrintFormHelper.IsFormTobeSuppressed(accountantOnly, CopyTypeOptions.Accountant));
            Assert.False(PrintFormHelper.IsFormTobeSuppressed(accountantOnly, CopyTypeOptions.MasterCopy));
            Assert.False(PrintFormHelper.IsFormTobeSuppressed(accountantOnly, CopyTypeOptions.None));
            Assert.False(PrintFormHelper.IsFormTobeSuppressed(new OrganizerPrintForm(), CopyTypeOptions.Government));
        }

        [Fact]
        public void FederalAttachmentFormsJoinTheK1CopyOnce()
        {
            PrintForm k1 = new PrintForm { Name = "K1" };
            PrintForm attachment = new PrintForm { Name = "ATT" };

            // k1 is in both lists yet appears once in the result, ahead of the attachment.
            List<IPrintForm> merged = PrintFormHelper.UpdateK1CopyWithFedUnitGForms(new List<IPrintForm> { k1, attachment }, new List<IPrintForm> { k1 });

            Assert.Equal(new IPrintForm[] { k1, attachment }, merged);
        }

        [Fact]
        public void PartnerIdentifierNamesThePartnerFromTheNameYear()
        {
            PrintForm form = new PrintForm { PartnerID = "12", PartnerName = "Jane Doe" };

            // With the later year the prefix is ID, " - " and name; with the earlier year it is
            // the ID alone. A form with neither ID nor name gives an empty string.
            Assert.Equal("12 - Jane Doe: ", PrintFormHelper.GetPartnerIdentifier(form, 2023));
            Assert.Equal("12: ", PrintFormHelper.GetPartnerIdentifier(form, 2017));
            Assert.Equal(string.Empty, PrintFormHelper.GetPartnerIdentifier(new PrintForm(), 2023));
        }
    }
}
