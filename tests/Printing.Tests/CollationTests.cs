/*
 * Tests that load the sample returns, count and number their supporting statements, and collate
 * each copy type into an ordered list of print forms with statement forms placed among them. Each
 * result is flattened by Describe into one string and compared with an expected string. Prepare
 * must run before collating, because collation places statements by the counts and numbers that
 * PrepareSupportingData.UpdatePrintData writes onto the forms. Other tests skip the sample
 * numbering and build forms with Form, whose statement numbers are preset, and some call
 * PrintSupportingStatements.UpdateStatementsCount directly. The last tests sort hand-built lists
 * with the comparers and the sorter, and check how a new form is given room in a copy order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using Xunit;

namespace Printing.Tests
{
    /// <summary>
    /// Collation of forms and statements per copy type and statement numbering, on the sample
    /// returns' print-form records (stubs/SampleReturn and its Fiduciary folder).
    /// </summary>
    public class CollationTests
    {
        /// <summary>
        /// Root of the sample individual return; the trust tests load its Fiduciary subfolder.
        /// </summary>
        private static readonly string Sample = SampleData.Folder;

        /// <summary>Loads a sample return and numbers its statements as the shell does before an entire-return print.</summary>
        private static List<IPrintForm> Prepare(string folder, out IReturn taxReturn, Action<Return> change = null)
        {
            // The cast to Return gives access to the change callback and to named properties; the
            // callback runs before the forms are read and numbered, so its edits affect both the
            // numbers and the controller the factory picks.
            var loaded = (Return)SampleReturnLoader.Load(folder);
            if (change != null)
            {
                change(loaded);
            }

            taxReturn = loaded;
            // UpdatePrintData writes counts and numbers onto these same form objects, so the
            // returned list already carries them.
            var forms = (List<IPrintForm>)loaded.GetNamedProperty("PrintForms");
            PrepareSupportingData.UpdatePrintData(loaded, forms);
            return forms;
        }

        /// <summary>The copies as EntireReturnJob collates them, one controller each.</summary>
        private static Dictionary<string, string> CollateCopies(IReturn taxReturn, List<IPrintForm> forms, bool behindForm = false)
        {
            // A delegate rather than one instance, so each copy type is collated by a new
            // controller and nothing one collation leaves behind reaches the next; every Collate
            // call passes false, so the forms list is not extended with statement forms.
            Func<IFormStatementCollationController> controller = () => FormStatementCollationFactory.GetStatementCollationFactory(taxReturn, forms, false, behindForm);
            return new Dictionary<string, string>
            {
                ["Accountant"] = Describe(controller().CollateAccountantCopy(false)),
                ["Government"] = Describe(controller().CollateGovernmentCopy(false)),
                ["Client"] = Describe(controller().CollateClientCopy(false)),
                ["K1"] = Describe(controller().CollateK1Copy(false)),
                ["Prepared"] = Describe(controller().CollatePrepareCopy(false))
            };
        }

        /// <summary>Forms as "name/unit eN sN pPartner", statement forms as "[long menu name]".</summary>
        private static string Describe(IEnumerable<IPrintForm> forms)
        {
            // The cast fails on any form that is not a PrintForm. Units FD and empty, entity 1 and
            // sheet 1 are left out, so a W-2 for entity 2 in unit FD reads "W2 e2" and a 1040 in
            // unit CA reads "1040/CA".
            return string.Join(" | ", forms.Cast<PrintForm>().Select(f => f.FormType == PrintFormType.StatementForm
                ? "[" + f.LongMenuName + "]"
                : f.Name + (f.UnitCode != "FD" && f.UnitCode != string.Empty ? "/" + f.UnitCode : string.Empty) + (f.CurrentEntity > 1 ? " e" + f.CurrentEntity : string.Empty)
                  + (f.CurrentSheet > 1 ? " s" + f.CurrentSheet : string.Empty) + (string.IsNullOrEmpty(f.PartnerID) ? string.Empty : " p" + f.PartnerID)));
        }

        /// <summary>
        /// Reads as "count:start-end", so "1:3-3" is one statement numbered 3 and "0:0-0" is a form
        /// with none.
        /// </summary>
        private static string Numbers(PrintForm form)
        {
            StatementInfo info = form.StatementInfo;
            return info.StatementCount + ":" + info.StartStatementNumber + "-" + info.EndStatementNumber;
        }

        /// <summary>A form in the accountant copy at <paramref name="order"/> whose statements are already counted and numbered.</summary>
        private static PrintForm Form(string name, ushort number, int order, int count = 0, int start = 0, string unit = "FD")
        {
            // The same order is used for the accountant and prepared copies, and AccountantForm
            // "Y" puts the form in the accountant copy.
            var form = new PrintForm { Name = name, FormNumber = number, UnitCode = unit, UnitGSet = unit, CurrentEntity = 1, CurrentSheet = 1, AccountantCopyOrderNumber = order, AccountantForm = "Y", PrepareCopyOrderNumber = order };
            // The end number is derived from the count: count 1 with start 2 gives 2-2, and count
            // 0 gives 0 whatever the start.
            form.StatementInfo = new StatementInfo
            {
                FormName = name, FormNumber = number, Entity = 1, Sheet = 1, UnitCode = unit, GSet = unit, StatementCount = count,
                StartStatementNumber = start, EndStatementNumber = count == 0 ? 0 : start + count - 1
            };
            return form;
        }

        [Fact]
        public void EntireReturnCollatesEachCopyTypeWithItsFormsAndStatements()
        {
            IReturn taxReturn;
            List<IPrintForm> forms = Prepare(Sample, out taxReturn);

            Dictionary<string, string> copies = CollateCopies(taxReturn, forms);

            // The individual sample return gets the general controller.
            Assert.IsType<PrintFormStatement>(FormStatementCollationFactory.GetStatementCollationFactory(taxReturn, forms, false, false));
            // The 1040's statement follows it directly, and statements 2 to 4 wait until behind
            // K3; the CA unit's statement follows CA540.
            Assert.Equal("1040 | [FD Statement(s) 1] | W2 | W2 e2 | SCHB | SCHB s2 | 8879 | CARRYWKS | K3 | [FD Statement(s) 2, 3, 4] | CA540/CA | [CA Statement(s) 1]", copies["Accountant"]);
            // The government and prepared copies also carry the federal 1040 and Schedule B
            // attached to the CA return, with their own statements 1 and 3.
            Assert.Equal("1040 | W2 | W2 e2 | [FD Statement(s) 1, 2] | SCHB | SCHB s2 | K3 | [FD Statement(s) 3, 4] | CA540/CA | [CA Statement(s) 1] | 1040/CA | SCHB/CA | [FD Statement(s) 1, 3]", copies["Government"]);
            Assert.Equal("8879 | 1040 | SCHB | SCHB s2 | K3 | W2 | W2 e2 | [FD Statement(s) 1, 2, 3, 4] | CA540/CA | [CA Statement(s) 1]", copies["Client"]);
            // The sample return has no K-1 forms, so the K1 copy is empty and joins to an empty
            // string.
            Assert.Equal(string.Empty, copies["K1"]);
            Assert.Equal("1040 | W2 | W2 e2 | SCHB | SCHB s2 | [FD Statement(s) 1, 2, 3] | 8879 | CARRYWKS | K3 | [FD Statement(s) 4] | CA540/CA | [CA Statement(s) 1] | 1040/CA | SCHB/CA | [FD Statement(s) 1, 3]", copies["Prepared"]);
        }

        [Fact]
        public void FiduciaryGrantorTrustCollatesThroughTheFiduciaryController()
        {
            IReturn taxReturn;
            List<IPrintForm> forms = Prepare(Path.Combine(Sample, "Fiduciary"), out taxReturn);

            Dictionary<string, string> copies = CollateCopies(taxReturn, forms);

            // The grantor trust gets the fiduciary controller instead of the general one.
            Assert.IsType<FiduciaryPrintFormStatement>(FormStatementCollationFactory.GetStatementCollationFactory(taxReturn, forms, false, false));
            // The grantor letter (category GTR) is left out of every copy, as its statement is.
            Assert.Equal("1041 | W9 | [FD Statement(s) 1, 2, 3] | K1 p1 | [FD Statement(s) 5] | K1 e2 p2 | [FD Statement(s) 6] | CA541/CA | [CA Statement(s) 1]", copies["Accountant"]);
            Assert.Equal("1041 | W9 | [FD Statement(s) 1, 2, 3] | K1 p1 | [FD Statement(s) 5] | K1 e2 p2 | [FD Statement(s) 6] | CA541/CA | [CA Statement(s) 1]", copies["Government"]);
            Assert.Equal(copies["Accountant"], copies["Client"]);
            // In the K1 copy, each partner's forms are followed by their statement form, whose
            // menu name begins with the partner number and name; the W-9 for partner 1 carries
            // statement 3.
            Assert.Equal("K1 p1 | [1 - Anna Lee: FD Statement(s) 5] | W9 p1 | [1 - Anna Lee: FD Statement(s) 3] | K1 e2 p2 | [2 - Ben Lee: FD Statement(s) 6]", copies["K1"]);
            Assert.Equal(copies["Accountant"], copies["Prepared"]);
        }

        [Fact]
        public void SupportingStatementsAreCountedAndNumberedPerUnit()
        {
            IReturn taxReturn;
            // Cast so the statement info can be read.
            List<PrintForm> forms = Prepare(Sample, out taxReturn).Cast<PrintForm>().ToList();

            // 1040, W-2 (1), W-2 (2), Schedule B and its overflow sheet, 8879, worksheet, K-3, CA 540,
            // then the federal 1040 and Schedule B attached to the California return.
            Assert.Equal(new[] { "1:1-1", "0:0-0", "1:2-2", "1:3-3", "1:3-3", "0:0-0", "0:0-0", "1:4-4", "1:1-1", "1:1-1", "1:3-3" }, forms.Where(f => f.FormType == PrintFormType.Laser).Select(Numbers));
            // The fifth form must refer to an existing statement instead of creating its own; in
            // the laser list, that position has the same 1:3-3 as the Schedule B before it.
            Assert.True(forms[4].StatementInfo.SetStatementReference && !forms[4].StatementInfo.CreateStatement);
            // The invoice amount is sent, so the print forms are the billable forms too.
            Assert.True(((List<PrintForm>)taxReturn.GetNamedProperty("BillablePrintForms")).ToHashSet().SetEquals(forms));
        }

        [Fact]
        public void StatementsGoBehindEachFormWhenTheSettingSaysSo()
        {
            IReturn taxReturn;
            List<IPrintForm> forms = Prepare(Sample, out taxReturn);

            // With behindForm set, each form's statements follow it directly; in the default
            // accountant copy, statements 2 to 4 wait until behind K3.
            Assert.Equal("1040 | [FD Statement(s) 1] | W2 | W2 e2 | [FD Statement(s) 2] | SCHB | [FD Statement(s) 3] | SCHB s2 | 8879 | CARRYWKS | K3 | [FD Statement(s) 4] | CA540/CA | [CA Statement(s) 1]",
                CollateCopies(taxReturn, forms, behindForm: true)["Accountant"]);
        }

        [Fact]
        public void StatementsCheckedForACopyAreLeftOutUnlessAllAre()
        {
            IReturn taxReturn = SampleReturnLoader.Load(Sample);
            // The 1040 holds statement 1 and Schedule B statement 2; the W-2 has none.
            PrintForm form1040 = Form("1040", 1, 1, count: 1, start: 1);
            PrintForm scheduleB = Form("SCHB", 2, 2, count: 1, start: 2);
            PrintForm w2 = Form("W2", 3, 3);
            // The W-2 ends the main forms of the accountant copy, so the pending statements are
            // written behind it.
            w2.StatementInfo.IsMainFormEndAcctCopy = true;
            // Only the 1040's statement is checked, so only statement 1 is dropped and the
            // statement form keeps statement 2.
            form1040.StatementInfo.AcctPFProperty = PrintFormProperty.Checked;
            var forms = new List<IPrintForm> { form1040, scheduleB, w2 };

            List<IPrintForm> someChecked = new PrintFormStatement(taxReturn, forms, false, false).CollateAccountantCopy(false);
            scheduleB.StatementInfo.AcctPFProperty = PrintFormProperty.Checked;
            // With both checked, the statement form keeps both numbers but is itself marked
            // Checked and holds no statement info.
            List<IPrintForm> allChecked = new PrintFormStatement(taxReturn, forms, false, false).CollateAccountantCopy(false);

            Assert.Equal("1040 | SCHB | W2 | [FD Statement(s) 2]", Describe(someChecked));
            // Index 3 is the statement form that follows the three forms.
            Assert.Equal(new[] { 2 }, ((PrintForm)someChecked[3]).ListStatementInfo.Select(i => i.StartStatementNumber));
            Assert.Equal("1040 | SCHB | W2 | [FD Statement(s) 1, 2]", Describe(allChecked));
            Assert.Equal(PrintFormProperty.Checked, ((PrintForm)allChecked[3]).AcctPrintProperty);
            Assert.Empty(((PrintForm)allChecked[3]).ListStatementInfo);
        }

        [Fact]
        public void StatementsPendingAtTheEndGoBehindTheLastFormForRegularAndK1Forms()
        {
            IReturn taxReturn = SampleReturnLoader.Load(Sample);
            // The K-1 holds statement 2, after the 1040's statement 1.
            PrintForm k1 = Form("K1", 30, 2, count: 1, start: 2);
            k1.IsK1Form = true;
            var forms = new List<IPrintForm> { Form("1040", 1, 1, count: 1, start: 1), k1 };

            // The prepared copy does not flush the 1040's statement at the K-1, so both lists are still pending at the end.
            Assert.Equal("1040 | K1 | [FD Statement(s) 1] | [FD Statement(s) 2]", Describe(new PrintFormStatement(taxReturn, forms, false, false).CollatePrepareCopy(false)));
        }

        [Fact]
        public void CollatingWithUpdateAddsTheNewStatementFormsToTheReturnsForms()
        {
            IReturn taxReturn = SampleReturnLoader.Load(Sample);
            PrintForm form1040 = Form("1040", 1, 1, count: 1, start: 1);
            form1040.AccountantWP = "Y";
            PrintForm notPrinted = Form("SCHB", 2, 2);
            // AccountantForm "N" keeps Schedule B out of the accountant copy.
            notPrinted.AccountantForm = "N";
            var forms = new List<IPrintForm> { form1040, notPrinted, Form("W2", 3, 3) };

            // A collation without update leaves the list at three forms.
            new PrintFormStatement(taxReturn, forms, false, false).CollateAccountantCopy(false);
            int formsWithoutUpdate = forms.Count;
            // With update, the new statement form is appended to the end of the return's forms.
            List<IPrintForm> collated = new PrintFormStatement(taxReturn, forms, false, false).CollateAccountantCopy(true);

            Assert.Equal("1040 | [FD Statement(s) 1] | W2", Describe(collated));
            Assert.Equal(3, formsWithoutUpdate);
            Assert.Equal(new[] { form1040, notPrinted, forms[2], collated[1] }, forms);
            // The form left out of the copy moved behind the statement form put at its place.
            Assert.Equal(3, notPrinted.AccountantCopyOrderNumber);
        }

        [Fact]
        public void FactoryChoosesTheCollationByReturnAndGivesNoneItCannotMake()
        {
            IReturn trust;
            // Setting the entity type on the PERMCOM instance before numbering makes the trust
            // neither grantor nor custodial.
            List<IPrintForm> forms = Prepare(Path.Combine(Sample, "Fiduciary"), out trust, loaded => loaded.Instances.Single(i => i.FormName == "PERMCOM").Values["EntityType"] = "S");

            IFormStatementCollationController controller = FormStatementCollationFactory.GetStatementCollationFactory(trust, forms, false, false);

            // A trust that is neither grantor nor custodial collates like any return; its grantor's
            // W-9 copy takes no statement numbers of its own.
            Assert.IsType<PrintFormStatement>(controller);
            // Unlike the fiduciary controller's K1 copy, no statement form follows the W-9.
            Assert.Equal("K1 p1 | [1 - Anna Lee: FD Statement(s) 5] | W9 p1 | K1 e2 p2 | [2 - Ben Lee: FD Statement(s) 6]", Describe(controller.CollateK1Copy(false)));
            // With no return, the factory gives no controller.
            Assert.Null(FormStatementCollationFactory.GetStatementCollationFactory(null, forms, false, false));
            // A list holding only an organizer form also gives no controller.
            Assert.Null(FormStatementCollationFactory.GetStatementCollationFactory(trust, new List<IPrintForm> { new OrganizerPrintForm() }, false, false));
        }

        [Fact]
        public void OnlyFormsInThePreparedCopyOrMarkedZTakeStatementNumbers()
        {
            IReturn taxReturn = SampleReturnLoader.Load(Sample);
            // The statement counts come from the sample return's data for each form.
            PrintForm form1040 = Form("1040", 1, 1);
            PrintForm w2 = Form("W2", 3, 2);
            w2.CurrentEntity = 2;
            // The second W-2 is left out of the prepared copy.
            w2.PrepareCopyOrderNumber = 0;
            PrintForm scheduleB = Form("SCHB", 2, 3);
            scheduleB.PrepareCopyOrderNumber = 0;
            // Schedule B is also out of the prepared copy, but AccountantForm "Z" still lets it
            // take a number.
            scheduleB.AccountantForm = "Z";
            PrintForm ca540 = Form("CA540", 20, 4, unit: "CA");
            // With PrepPrintWP "N", the CA 540 ends with no count, although in the sample
            // numbering it had one statement.
            ca540.PrepPrintWP = "N";
            var forms = new List<PrintForm> { form1040, w2, scheduleB, ca540 };

            PrintSupportingStatements.UpdateStatementsCount(taxReturn, forms, false);

            // The W-2 keeps its count of 1 but gets no number; Schedule B takes number 2 right
            // after the 1040's 1.
            Assert.Equal(new[] { "1:1-1", "1:0-0", "1:2-2", "0:0-0" }, new[] { form1040, w2, scheduleB, ca540 }.Select(Numbers));
        }

        [Fact]
        public void EntityLetterGroupNumbersItsFormsByTheEntityTheyBelongTo()
        {
            IReturn taxReturn = SampleReturnLoader.Load(Sample);
            PrintForm form1040 = Form("1040", 1, 1);
            PrintForm w2 = Form("W2", 3, 2);
            w2.CurrentEntity = 2;
            PrintForm scheduleB = Form("SCHB", 2, 3);
            // The last form, an overflow named after itself, takes no number; the group before it still does.
            PrintForm overflow = Form("SCHB", 2, 4);
            overflow.OverflowParentFormName = "SCHB";
            var forms = new List<PrintForm> { form1040, w2, scheduleB, overflow };
            // All four forms share entity group A.
            forms.ForEach(f => f.EntityGroupSeq = "A");

            PrintSupportingStatements.UpdateStatementsCount(taxReturn, forms, false);

            // Entity 1's forms, 1040 and Schedule B, take 1 and 2 first, so the W-2 of entity 2,
            // though second in the list, gets 3.
            Assert.Equal(new[] { "1:1-1", "1:3-3", "1:2-2" }, new[] { form1040, w2, scheduleB }.Select(Numbers));
        }

        [Fact]
        public void PrintFormComparerOrdersByTheCopyOrderThenFormUnitAndStatement()
        {
            var forms = new List<PrintForm>
            {
                new PrintForm { Name = "c", AccountantCopyOrderNumber = 3 },
                new PrintForm { Name = "b2", AccountantCopyOrderNumber = 2, FormNumber = 5, UnitCode = "FD", StatementNumber = 2 },
                new PrintForm { Name = "out", AccountantCopyOrderNumber = 0 },
                new PrintForm { Name = "b1", AccountantCopyOrderNumber = 2, FormNumber = 5, UnitCode = "FD", StatementNumber = 1 },
                new PrintForm { Name = "a", AccountantCopyOrderNumber = 2, FormNumber = 5, UnitCode = "CA" },
                new PrintForm { Name = "a0", AccountantCopyOrderNumber = 2, FormNumber = 4, UnitCode = "NY" }
            };

            // The order key is passed as a property, so one comparer serves any copy order.
            forms.Sort(new PrintFormComparer(typeof(PrintForm).GetProperty("AccountantCopyOrderNumber")));

            // Order 0 sorts first; within order 2, form number 4 comes before 5, then unit CA
            // before FD, then statement 1 before 2.
            Assert.Equal(new[] { "out", "a0", "a", "b1", "b2", "c" }, forms.Select(f => f.Name));
        }

        [Fact]
        public void PrintFormSorterKeepsEachFormsOccurrencesTogether()
        {
            var forms = new List<IPrintForm>
            {
                new PrintForm { Name = "W2", FormNumber = 3, UnitCode = "FD", CurrentEntity = 2 },
                new PrintForm { Name = "1040", FormNumber = 1, UnitCode = "FD", CurrentEntity = 2 },
                new PrintForm { Name = "W2", FormNumber = 3, UnitCode = "FD", CurrentEntity = 1, CurrentSheet = 2 },
                new PrintForm { Name = "1040", FormNumber = 1, UnitCode = "CA" },
                new PrintForm { Name = "W2", FormNumber = 3, UnitCode = "FD", CurrentEntity = 1, CurrentSheet = 1 },
                new PrintForm { Name = "DIAGS" }
            };

            // The sorter uses no copy order, only form, unit, entity and sheet.
            forms.Sort(new PrintFormSorter());

            // The form with no number or unit comes first, and the CA 1040 comes before the FD
            // one; the W-2s stay together as entity 1 sheets 1 and 2, then entity 2.
            Assert.Equal("DIAGS | 1040/CA | 1040 e2 | W2 | W2 s2 | W2 e2", Describe(forms));
        }

        [Fact]
        public void StatementInfoComparerOrdersByTheGivenNumberThenFormAndEntity()
        {
            var statements = new List<StatementInfo>
            {
                new StatementInfo { StartStatementNumber = 5, FormNumber = 1 },
                new StatementInfo { StartStatementNumber = 2, FormNumber = 9, Entity = 1 },
                new StatementInfo { StartStatementNumber = 2, FormNumber = 3, Entity = 2 },
                new StatementInfo { StartStatementNumber = 2, FormNumber = 3, Entity = 1 }
            };

            // The first key is given as a property; ties fall to form number and then entity.
            statements.Sort(new StatementInfoComparer(typeof(StatementInfo).GetProperty("StartStatementNumber")));

            // The three statements starting at 2 are ordered by form number 3 before 9, then
            // entity 1 before 2; the one starting at 5 comes last.
            Assert.Equal(new[] { "2/3/1", "2/3/2", "2/9/1", "5/1/0" }, statements.Select(i => i.StartStatementNumber + "/" + i.FormNumber + "/" + i.Entity));
        }

        [Fact]
        public void NewFormMakesRoomInTheCopyOrderOfTheReturnsForms()
        {
            var forms = new List<IPrintForm>
            {
                new PrintForm { Name = "c", GovernmentCopyOrderNumber = 3 },
                new PrintForm { Name = "a", GovernmentCopyOrderNumber = 1 },
                new PrintForm { Name = "out", GovernmentCopyOrderNumber = 0 },
                new PrintForm { Name = "b", GovernmentCopyOrderNumber = 2 }
            };
            var statementForm = new PrintForm { Name = "stmt", GovernmentCopyOrderNumber = 2 };

            // The statement form asks for government order 2.
            OrderPFormListHelper.ReorderMainPrintFormList(statementForm, CopyTypeOptions.GovDC, forms, true);

            // Forms at order 2 and above move up by one and order 0 stays, so b goes from 2 to 3
            // and c from 3 to 4; the list also comes back sorted by order.
            Assert.Equal(new[] { "out:0", "a:1", "b:3", "c:4" }, forms.Cast<PrintForm>().Select(f => f.Name + ":" + f.GovernmentCopyOrderNumber));
            Assert.Equal(2, statementForm.GovernmentCopyOrderNumber);
        }
    }
}
