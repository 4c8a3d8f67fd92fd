/*
 * Checks how ElfExportHelper turns the sample return's ELF form list into print forms. Each test
 * takes the forms from the return's "ElfForms" property and passes them to
 * GetPrintFormsFromElfForms or GetPrintAutogenForm with a CalcELF_Kind. The expected output is
 * compared in list order.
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
    /// <summary>The tax engine's ELF form list of the sample return turned into print forms.</summary>
    public class ElfExportTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each fact, so every test loads its own copy of the
        /// return.
        /// </summary>
        private readonly IReturn m_return = SampleReturnLoader.Load(SampleData.Folder);

        private List<ELFPrintForm> ElfForms
        {
            // A value that is not a List<ELFPrintForm> makes this cast throw, and a null property
            // comes back as null.
            get { return (List<ELFPrintForm>)m_return.GetNamedProperty("ElfForms"); }
        }

        [Fact]
        public void ElfFormsBecomeOnePrintFormPerEntityWithLettersGeneratedAndUnknownFormsDropped()
        {
            List<IPrintForm> forms = new ElfExportHelper(m_return).GetPrintFormsFromElfForms(ElfForms, CalcELF_Kind.CALCELF_BUILDELFONLY);

            // The two W-2 entities become separate print forms, and the letter comes last with
            // entity 0.
            Assert.Equal(new[] { "1040 1", "W2 1", "W2 2", "SCHB 1", "CA540 1", "CM_TLFD 0" }, forms.Select(f => f.Name + " " + ((PrintForm)f).CurrentEntity));
            Assert.Equal(new[] { "Form W-2", "Wage and Tax Statement" }, new[] { forms[1].MenuName, forms[1].LongMenuName });
            Assert.Equal(PrintFormType.CORRLETTER, forms[5].FormType);
            Assert.Equal("6f1c2b8e-4d3a-4e57-9b10-7a2c5d8e9f31", ((PrintForm)forms[5]).LetterTemplateGUID);
        }

        [Fact]
        public void AutogenNumbersTheFormsInListOrderThroughTheAccountantCollation()
        {
            List<IPrintForm> forms = new ElfExportHelper(m_return).GetPrintAutogenForm(ElfForms, CalcELF_Kind.CALCELF_BUILDELFWITHPRINT, false, true);

            // Only DEFAULT forms are compared, so the two W-2s are numbered 2 and 3 by position,
            // not by their entity.
            Assert.Equal(new[] { "1040 1", "W2 2", "W2 3", "SCHB 4", "CA540 5" },
                forms.Where(f => f.FormType == PrintFormType.DEFAULT).Select(f => f.Name + " " + ((PrintForm)f).AccountantCopyOrderNumber));
        }

        [Fact]
        public void AutogenWithStatementsCollatesTheWholeListOnceInListOrder()
        {
            // W-2, 1040, CA 540, Schedule B; a kind that is not an ELF build counts each form's statements.
            List<ELFPrintForm> elfForms = new[] { 1, 0, 3, 2 }.Select(i => ElfForms[i]).ToList();

            List<IPrintForm> forms = new ElfExportHelper(m_return).GetPrintAutogenForm(elfForms, (CalcELF_Kind)99, false, true);

            // Statement forms are shown by their bracketed LongMenuName, and their numbers run on
            // across forms: 1 and 2, then 3, then 4.
            Assert.Equal("W2 1 | W2 2 | 1040 1 | [ Statement(s) 1, 2] | CA540 1 | [ Statement(s) 3] | SCHB 1 | SCHB 1 | [ Statement(s) 4]",
                string.Join(" | ", forms.Cast<PrintForm>().Select(f => f.FormType == PrintFormType.StatementForm ? "[" + f.LongMenuName + "]" : f.Name + " " + f.CurrentEntity)));
        }
    }
}
