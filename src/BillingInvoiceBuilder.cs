/*
 * Lays out a billing invoice as a fixed document of monospaced text, one TextBlock per line. Text
 * builds up in the inherited Content builder. CheckForEndOfPage flushes it to the current page
 * through AddData and starts a new page with a fresh header once the line count reaches
 * ConditionalMaxLines. GetFxReport writes the header first, then the billable forms for the main
 * unit and each unit in UnitsInReturn, adding each form's amount to InvoiceData.FormsTotal as it
 * goes. It then writes the charges block, whose computer charge reads those totals. The
 * hasFormsWithAmounts field carries state between form lines and decides whether a zero-amount
 * form can turn off the computer-charge and total displays.
 */
namespace MELRILIX.Print.Printing.Classes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Entities;
    using Tax.Library.Shared;
    using FxModel = FxControlLibrary.Lite.Model;
    using FxShape = FxControlLibrary.Lite.Shared;
    using PrintEntities = MELRILIX.Print.Entities;
    using System.Text.RegularExpressions;

    /// <summary>
    ///  Builds the billing invoice as an Fx fixed document,
    ///  using the assets created by  <see cref="InvoiceReportBuilder"/>
    /// </summary>
    public class BillingInvoiceBuilder : InvoiceReportBuilder
    {
        #region Local Variables


        /// <summary>
        /// Cleared at the start of ProcessBillableForms and set once a form with a nonzero amount
        /// is listed. While it is set, later zero-amount forms can no longer switch off
        /// InvoiceData.DisplayComputerCharge or DisplayTotal.
        /// </summary>
        bool hasFormsWithAmounts;

        #endregion Local Variables

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BillingInvoiceBuilder" /> class.
        /// </summary>
        /// <param name="taxReturn">The tax return.</param>
        /// <param name="form12Data">The form12 data.</param>
        public BillingInvoiceBuilder(IReturn taxReturn, BillingFormData form12Data, InvoiceType invoiceType)
            : base(taxReturn, form12Data, invoiceType)
        {
        }

        #endregion constructor

        #region public methods

        /// <summary>
        /// The steps must run in this order. The form listing fills InvoiceData.FormsTotal and the
        /// display flags, and the charges block reads both. Text still in Content at the end is
        /// flushed by the final AddData, and the result is the document held in
        /// BillingReportFxDocument.
        /// </summary>
        public override FxModel.FixedDocument GetFxReport()
        {
            InitAddonFormsAndAdjustments();
            // Replaces Content with a new builder, so the header opens the first page's text.
            AddBillingHeader();
            ProcessBillableForms();
            // Writes nothing when there is no billing data.
            ProcessForm3Information();
            // Flushes whatever was written since the last page break; an empty builder adds
            // nothing.
            if (Content.Length > 0)
            {
                AddData();
            }

            return BillingReportFxDocument;
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Lists the "FD" unit first, then each unit from UnitsInReturn. Within each unit the order
        /// is basic forms, then schedules, then forms, then the rest, then add-on entries. Add-on
        /// forms and charges follow all units, each preceded by a page check so a full page is
        /// flushed before them.
        /// </summary>
        private void ProcessBillableForms()
        {
            // Resetting here lets the display-flag rules in AddBillingFormDescToReport start fresh
            // for each build.
            hasFormsWithAmounts = false;

            ProcessBasicForms("FD", "M");
            ProcessFormsAndSchedules("FD", string.Empty);
            ProcessAddOnItems("FD");
            foreach (string taxUnit in UnitsInReturn.Keys)
            {
                // Unit codes of two characters use bill types "S" and "E", and any other length
                // uses "C" and "D". For example, "AB" gives S/E and "ABC" gives C/D.
                string billFormType = taxUnit.Length == 2 ? "S" : "C";

                ProcessBasicForms(taxUnit, billFormType);
                string formType = taxUnit.Length == 2 ? "E" : "D";
                ProcessFormsAndSchedules(taxUnit, formType);
                ProcessFormsAndSchedules(taxUnit, "F");
                ProcessAddOnItems(taxUnit);
            }

            CheckForEndOfPage();
            ProcessAddOnForms();
            CheckForEndOfPage();
            ProcessCharges();
        }

        /// <summary>
        /// Basic forms are those that are included in the return but are not attached to a Fd, Schedule or Worksheet i.e. Memo, Letters etc.
        /// </summary>
        /// <param name="taxUnit">The tax unit.</param>
        /// <param name="billFormType">Type of the bill form.</param>
        private void ProcessBasicForms(string taxUnit, string billFormType)
        {
            // Filters by unit and by a case-insensitive bill form type, then sorts by description.
            // The query is deferred, so it runs only when ProcessForms enumerates it, and Distinct
            // judges duplicates by BigTableData's own equality.
            IEnumerable<PrintEntities.BigTableData> orderedItems =
                BigTableEntries.FindAll(
                    form =>
                        form.UnitCode == taxUnit && string.Compare(form.BillFormType, billFormType, StringComparison.OrdinalIgnoreCase) == 0).OrderBy(x => x.FormDescription).Distinct();

            ProcessForms(orderedItems);
        }

        private void ProcessFormsAndSchedules(string taxUnit, string billFormType)
        {
            // Entries with an AddOnOption are left out here because ProcessAddOnItems lists them.
            // Entries without a FormName are dropped altogether.
            List<PrintEntities.BigTableData> forms =
                BigTableEntries.FindAll(
                    form =>
                        form.UnitCode == taxUnit && !string.IsNullOrEmpty(form.FormName) &&
                        string.IsNullOrEmpty(form.AddOnOption) &&
                        string.Compare(form.BillFormType, billFormType, StringComparison.OrdinalIgnoreCase) == 0);

            // The StartsWith overload with ignoreCase true and a null culture compares
            // case-insensitively under the current culture, so "Schedule A" also matches.
            // Schedules are written before forms.
            IEnumerable<PrintEntities.BigTableData> schedules = forms.FindAll(x => !string.IsNullOrEmpty(x.FormDescription) && x.FormDescription.StartsWith("SCHEDULE", true, null)).OrderBy(c => c.FormDescription).Distinct();
            ProcessForms(schedules);

            IEnumerable<PrintEntities.BigTableData> documents = forms.FindAll(x => !string.IsNullOrEmpty(x.FormDescription) && x.FormDescription.StartsWith("FORM", true, null)).OrderBy(c => c.FormDescription).Distinct();
            ProcessForms(documents);

            // Except returns distinct elements, so this keeps each remaining entry once. That
            // includes entries with empty descriptions, which ProcessForms then leaves out of the
            // output.
            IEnumerable<PrintEntities.BigTableData> rest = forms.Except(schedules.Concat(documents)).OrderBy(c => c.FormDescription).Distinct();
            ProcessForms(rest);

        }

        private void ProcessAddOnItems(string taxUnit)
        {
            // Add-on entries match on unit alone, whatever their bill form type. Unlike the other
            // lists, they are sorted but not deduplicated.
            IOrderedEnumerable<PrintEntities.BigTableData> bufferEntries =
                BigTableEntries.FindAll(
                    form => form.UnitCode == taxUnit && !string.IsNullOrEmpty(form.AddOnOption))
                    .OrderBy(c => c.FormDescription);

            ProcessForms(bufferEntries);
        }

        /// <summary>
        /// Writes one line per entry that passes both checks. Entries that are skipped add nothing
        /// to FormsTotal, because only AddBillingFormDescToReport accumulates amounts.
        /// </summary>
        private void ProcessForms(IEnumerable<PrintEntities.BigTableData> list)
        {
            // Handle the common content
            foreach (PrintEntities.BigTableData form in list)
            {
                // Skip coming from FxBilledReturn if cm form or special form. Not displayed or processed for write.
                if (form.IsCmOrSpecialForm ||
                    form.FormNumber <= 0)
                {
                    // CM or special forms and entries with no positive form number are never
                    // written or totaled.
                    continue;
                }

                // if the form is not flagged for display, then don't add to output.
                if (string.Compare(form.DisplayOnInvoice, "D",
                                   StringComparison.OrdinalIgnoreCase) == 0 &&
                    !string.IsNullOrEmpty(form.FormDescription))
                {
                    // Only entries flagged "D" (any case) with a description reach the invoice.
                    AddBillingFormDescToReport(form.FormDescription, form.FormNumber);
                }
            }
        }

        /// <summary>
        /// Fetches the form amount only when the Form output type is to be included in the total,
        /// and uses 0 otherwise.
        /// </summary>
        private void AddBillingFormDescToReport(string longMenuName, ushort formNum)
        {
            bool needsIncludeInTotal = NeedsIncludeInTotal(InvoiceOutputType.Form);
            bool needsDisplayAmount = NeedsDisplayAmount(InvoiceOutputType.Form);
            double formAmount = needsIncludeInTotal ? InvoiceData.GetFormTotal(formNum) : 0;
            //added a minimum zero constraint otherwise for some forms value becomes zero
            string longMenuNameWithAmount = (formAmount >= 0) && NeedsDisplayAmount(InvoiceOutputType.Form) ? string.Format(DescrWithAmountLongFormat, Offset, longMenuName, formAmount) : string.Format("{0}{1,-10}", Offset, longMenuName);
            // double.Epsilon is the smallest positive double, so this is a plain nonzero test. A
            // priced form feeds FormsTotal, which the computer charge for bill types 3, 4, 8 and 9
            // adds up.
            if (Math.Abs(formAmount) > double.Epsilon)
            {
                InvoiceData.FormsTotal += formAmount;
                hasFormsWithAmounts = true;
                InvoiceData.DisplayComputerCharge = true;
                InvoiceData.DisplayTotal = true;
            }
            else if (needsIncludeInTotal & needsDisplayAmount && !hasFormsWithAmounts)
            {
                // A zero-amount form seen before any priced form hides both the computer charge
                // and the total. Once hasFormsWithAmounts is set, this branch cannot run again in
                // the same build.
                InvoiceData.DisplayComputerCharge = false;
                InvoiceData.DisplayTotal = false;
            }

            // The page check runs before appending so the line lands on a page that still has
            // room.
            CheckForEndOfPage();
            Content.AppendLine(longMenuNameWithAmount.ToUpper());

        }


        private void ProcessForm3Information()
        {
            // Without billing data there are no invoice options to read, so the charges block is
            // skipped.
            if (Form12Data == null)
            {
                return;
            }
            AddCharges();
        }

        /// <summary>
        /// Text appended with AppendLine ends in a newline, so splitting on NewLine yields one
        /// extra empty element; n written lines count as n+1. On a break the current text is
        /// flushed, a page is created, and the header is written again into a fresh Content.
        /// </summary>
        public void CheckForEndOfPage()
        {
            if (Content == null)
            {
                // A missing builder is only created here; nothing is flushed.
                Content = new StringBuilder();
            }
            else
            {
                long lines = Regex.Split(Content.ToString(), Environment.NewLine).Length;
                // The PageCount zero test forces a break on the first check when no page has been
                // counted yet.
                if (lines >= ConditionalMaxLines || PageCount == 0)
                {
                    AddData();
                    CreateNewPage();
                    AddBillingHeader();
                }
            }
        }

        /// <summary>
        /// Each line of Content becomes a fixed-size TextBlock at OriginX and the running OriginY,
        /// which moves down by OriginYInc per line. Content is not cleared here; callers replace it
        /// afterwards through AddBillingHeader.
        /// </summary>
        private void AddData()
        {
            if (CurrentFxPage == null)
            {
                // Creates the page lazily when nothing has been flushed yet.
                CreateNewPage();
            }

            // The trailing empty element from the split also becomes a block and advances OriginY
            // by one step.
            string[] lines = Regex.Split(Content.ToString(), Environment.NewLine);
            foreach (var line in lines)
            {
                var tb = new FxModel.TextBlock
                {
                    Width = 770,
                    Height = FixedPageSettings.PageHeight,
                    CustomFontSize = 12,
                    FontType = "MELRILIXCourier10",
                    Left = OriginX,
                    Top = OriginY,
                    Text = line.TrimEnd('\r', '\n'),
                };
                if (CurrentFxPage != null)
                {
                    CurrentFxPage.Children.Add(tb);
                }
                OriginY += OriginYInc;
            }
        }

        /// <summary>
        /// Discards any unflushed text, so callers must call AddData before it, as
        /// CheckForEndOfPage does.
        /// </summary>
        private void AddBillingHeader()
        {
            Content = new StringBuilder();
            AddLetterhead();
            AddTopHeader();
            AddAddressBlock();
            AddContextParagraph();
        }

        private void AddContextParagraph()
        {
            // Pages after the first only get a blank line in place of the greeting.
            if (PageCount > 1)
            {
                AddBlankLines(1);
                return;
            }

            AddBlankLines(1);
            string paragraph = string.Empty;
            // A preparer greeting, when present, replaces the default two-line paragraph.
            if (TaxReturn.CDSData != null && TaxReturn.CDSData.TaxPreparerInfo != null)
            {
                paragraph = TaxReturn.CDSData.TaxPreparerInfo.CiGreeting;
            }

            if (string.IsNullOrEmpty(paragraph))
            {
                // Default text: a services line that names TaxSystemInfo.Year, followed by the tax
                // system description ending in "Including:".
                paragraph = string.Format("{0}professional services rendered in the preparation of your {1}", Offset, TaxSystemInfo.Year);
                string taxSystemDescription = string.Format("{0}{1}, Including:", Offset, GetTaxSystemDescription());
                Content.AppendLine(paragraph.ToUpper());
                Content.AppendLine(taxSystemDescription.ToUpper());
            }
            else
            {
                // The greeting is split on CRLF only. Each line longer than 64 characters is
                // wrapped, and a page check runs before every output line.
                string[] lines = Regex.Split(paragraph, "\r\n");
                //wrap lines if text length > 64

                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].Length > 64)
                    {
                        foreach (string line in WrapText(lines[i], 64))
                        {
                            CheckForEndOfPage();
                            paragraph = string.Format("{0}{1}", Offset, line);
                            Content.AppendLine(paragraph.ToUpper());
                        }
                    }
                    else
                    {
                        CheckForEndOfPage();
                        paragraph = string.Format("{0}{1}", Offset, lines[i]);
                        Content.AppendLine(paragraph.ToUpper());
                    }
                }
            }
            AddBlankLines(1);
        }

        /// <summary>
        /// Breaks greedily at the last space at or before maxLengthPerLine and drops that space.
        /// For example, "aaa bbb ccc" with width 5 becomes "aaa", "bbb", "ccc". A run with no space
        /// is cut at exactly the width.
        /// </summary>
        private static IEnumerable<string> WrapText(string text, int maxLengthPerLine)
        {
            var result = new List<string>();
            // Each whitespace character becomes one space; runs are not collapsed.
            text = Regex.Replace(text, @"\s", " ").Trim();
            int start = 0;
            int end;
            // Loops only while the text left is longer than the width; the remainder is added
            // after the loop.
            while ((end = start + maxLengthPerLine) < text.Length)
            {
                while (text[end] != ' ' && end > start)
                {
                    end--;
                }
                if (end == start)
                {
                    end = start + maxLengthPerLine;
                }
                result.Add(text.Substring(start, end - start));
                start = end + 1;
            }
            if (start < text.Length)
            {
                result.Add(text.Substring(start));
            }
            string[] array = new string[result.Count];
            result.CopyTo(array, 0);
            return array;
        }

        /// <summary>
        /// Draws a rule of formatter characters with length from GetFeeLength. Offset is
        /// right-aligned in 62 columns and the rule in 14 columns, so a rule longer than 14 pushes
        /// past the column.
        /// </summary>
        private void AddLine(char formatter)
        {
            string formatLine = new string(formatter, GetFeeLength());
            string line = string.Format("{0,62}{1,14}", Offset, formatLine);
            Content.AppendLine(line);

        }

        private void AddLine(char formatter, double value)
        {
            string formatLine = new string(formatter, GetFeeLength(value));
            string line = string.Format("{0,62}{1,14}", Offset, formatLine);
            Content.AppendLine(line);
        }

        private void AddLine(char formatter, int length)
        {
            if (length <= 0)
            {
                // A missing or negative length falls back to a 12-character rule.
                length = 12;
            }
            string formatLine = new string(formatter, length);
            string line = string.Format("{0,62}{1,14}", Offset, formatLine);
            Content.AppendLine(line);
        }

        /// <summary>
        /// Same as AddLine but with a 66-column lead, so the rule sits 4 columns further right to
        /// match the TOTAL FEE layout for bill types 3 and 8.
        /// </summary>
        private void AddRightAlignedLine(char formatter, double value)
        {
            string formatLine = new string(formatter, GetFeeLength(value));
            string line = string.Format("{0,66}{1,14}", Offset, formatLine);
            Content.AppendLine(line);
        }

        /// <summary>
        /// Writes the fee lines and keeps TotalFee as the sum of all charges shown, minus any
        /// prepayment. blankLineStatus stays true until some amount line is written, and it picks
        /// the sign and symbol style of the prepaid line and the fallback label.
        /// </summary>
        private void AddCharges()
        {
            string line;
            bool computerChargesAdded = false;
            // Takes the first character of the current culture's currency rendering of zero as the
            // symbol.
            string currSymbol = string.Format("{0:C}", 0d).Substring(0, 1);
            string chargeFormatStr;
            bool blankLineStatus = true;

            if (!string.IsNullOrEmpty(Form12Data.BillFormInvoiceOptions.FormDesc))
            {
                line = string.Format("{0}{1,-10}", Offset, Form12Data.BillFormInvoiceOptions.FormDesc);
                Content.AppendLine(line.ToUpper());
            }

            CheckForEndOfPage();
            double computerCharge = CalcComputerCharge();
            bool isPrePaid = Math.Abs(Form12Data.BillFormInvoiceOptions.TaxPayerPrePaid) > double.Epsilon &&
                             Math.Abs(Form12Data.BillFormInvoiceOptions.TaxPayerPrePaid - 0) > double.Epsilon;
            // The amount due block is written exactly when a prepayment exists.
            bool isEfile = isPrePaid;
            bool isPrepFee = Math.Abs(Form12Data.BillFormInvoiceOptions.TaxPrepareationFee - 0) > double.Epsilon;
            bool isCompFee = Math.Abs(Form12Data.BillFormInvoiceOptions.ComputerCharge - 0) > double.Epsilon;

            bool isComputeCharge = Math.Abs(computerCharge - 0.00) > double.Epsilon;
            bool addOnAdjAvailable = HasAddOnAdjustments();

            if (isComputeCharge)
            {
                chargeFormatStr = String.Format("{0,-2}{1:F}", currSymbol, computerCharge);
                // When other charges follow, bill types 3 and 8 without an explicit computer
                // charge get a rule and an unlabeled subtotal here, and listing continues below.
                if (isPrePaid | isPrepFee | addOnAdjAvailable)
                {
                    if (!isCompFee && (Form12Data.BillFormInvoiceOptions.ClientStatementOption == "3" || Form12Data.BillFormInvoiceOptions.ClientStatementOption == "8"))
                    {
                        AddRightAlignedLine('}', computerCharge);
                        line = string.Format("{0}{1,-53}{2,12}", Offset, "", chargeFormatStr);
                        Content.AppendLine(line.ToUpper());
                    }
                }
                else
                {
                    // With no prepayment, preparation fee or add-on adjustment, the computer
                    // charge alone is the total fee. It is written here and the method returns
                    // early, skipping the itemized section.
                    if (!isCompFee)
                    {
                        if (Form12Data.BillFormInvoiceOptions.ClientStatementOption == "3" || Form12Data.BillFormInvoiceOptions.ClientStatementOption == "8")
                        {
                            AddRightAlignedLine('}', computerCharge);
                            line = string.Format("{0}{1,-53}{2,12}", Offset, "TOTAL FEE", chargeFormatStr);
                        }
                        else
                        {
                            AddBlankLines(2);
                            line = string.Format("{0,18}{1,-43}{2,15}", Offset, "TOTAL FEE", chargeFormatStr);
                        }
                    }
                    else
                    {
                        AddBlankLines(1);
                        line = string.Format("{0,18}{1,-43}{2,15}", Offset, "TOTAL FEE", chargeFormatStr);
                    }

                    Content.AppendLine(line.ToUpper());
                    // Reports the computer charge as the invoice amount before the early return.
                    SetInvoiceAmountStatus(computerCharge);
                    return;
                }
                CheckForEndOfPage();
            }

            AddBlankLines(2);

            if (isComputeCharge)
            {
                // When the display is off, the symbol is followed by blanks, but the charge still
                // counts toward TotalFee.
                chargeFormatStr = InvoiceData.DisplayComputerCharge
                                      ? String.Format("{0,-2}{1,8:F}", currSymbol, computerCharge)
                                      : String.Format("{0,-2}", currSymbol + "        ");
                line = string.Format("{0,18}{1,-43}{2,15}", Offset, "COMPUTER CHARGE", chargeFormatStr);
                TotalFee += computerCharge;
                Content.AppendLine(line.ToUpper());
                computerChargesAdded = true;
                blankLineStatus = false;
            }

            if (isPrepFee)
            {
                // Only the first amount line carries the currency symbol; later lines show the
                // bare number.
                chargeFormatStr = !computerChargesAdded
                                      ? String.Format("{0,-2}{1,8:F}", currSymbol,
                                                      Form12Data.BillFormInvoiceOptions.TaxPrepareationFee)
                                      : String.Format("{0:F}", Form12Data.BillFormInvoiceOptions.TaxPrepareationFee);
                line = string.Format("{0,18}{1,-43}{2,15}", Offset, "TAX PREPARATION FEE", chargeFormatStr);
                TotalFee += Form12Data.BillFormInvoiceOptions.TaxPrepareationFee;
                Content.AppendLine(line.ToUpper());
                computerChargesAdded = true;
                blankLineStatus = false;
            }

            // Adjustment lines use AdjustmentDesc as their label. They do not set
            // computerChargesAdded, so a later line would still omit the symbol.
            if (Math.Abs(Form12Data.BillFormInvoiceOptions.AdjustmentAmount - 0) > double.Epsilon)
            {
                chargeFormatStr = !computerChargesAdded
                                      ? String.Format("{0,-2}{1,8:F}", currSymbol,
                                                      Form12Data.BillFormInvoiceOptions.AdjustmentAmount)
                                      : String.Format("{0:F}", Form12Data.BillFormInvoiceOptions.AdjustmentAmount);
                line = string.Format("{0,18}{1,-43}{2,15}", Offset, Form12Data.BillFormInvoiceOptions.AdjustmentDesc,
                                     chargeFormatStr);
                TotalFee += Form12Data.BillFormInvoiceOptions.AdjustmentAmount;
                Content.AppendLine(line.ToUpper());
                blankLineStatus = false;
            }

            CheckForEndOfPage();
            bool isAddOn = false;
            if (addOnAdjAvailable)
            {
                isAddOn = ProcessAddOnAdjustments();
                // When ProcessAddOnAdjustments returns false, the block counts as having nothing
                // printed.
                blankLineStatus = blankLineStatus || !isAddOn;
            }

            // The match flag is true only when both values are nonzero and equal, so the fee
            // consists solely of these adjustments. For example, adjustments of 25.00 with no
            // other charge give TotalFee 25.00 and the flag is true.
            double rcsAndReturnAdjTotals = InvoiceData.RcsAdjustmentsTotal + InvoiceData.ReturnAdjustmentsTotal;
            TotalFee += rcsAndReturnAdjTotals;
            bool isTotalFeeMatchesToAdjTotal = Math.Abs(TotalFee - 0) > double.Epsilon &&
                                               Math.Abs(rcsAndReturnAdjTotals - 0) > double.Epsilon &&
                                               Math.Abs(TotalFee - rcsAndReturnAdjTotals) <= double.Epsilon;

            if (Math.Abs(TotalFee) > double.Epsilon)
            {
                // Since | binds tighter than &&, this reads isComputeCharge && (isPrepFee |
                // addOnAdjAvailable). The second part reads (!isComputeCharge & addOnAdjAvailable)
                // && !match.
                if ((isComputeCharge && isPrepFee | addOnAdjAvailable) || (!isComputeCharge & addOnAdjAvailable && !isTotalFeeMatchesToAdjTotal))
                {
                    AddLine('}', 10);
                }

                // With a prepayment, the total is written without a symbol under the same
                // condition as the rule above. Otherwise it is written with a symbol when there is
                // a computer charge, or add-ons that are not adjustments only.
                if (isPrePaid)
                {
                    if ((isComputeCharge && isPrepFee | addOnAdjAvailable) || (!isComputeCharge & addOnAdjAvailable && !isTotalFeeMatchesToAdjTotal))
                    {
                        line = string.Format("{0,18}{1,-43}{2,15:F}", Offset, "TOTAL FEE", TotalFee);
                        Content.AppendLine(line.ToUpper());
                        blankLineStatus = false;
                    }
                }
                else
                {
                    if (isComputeCharge || isAddOn && !isTotalFeeMatchesToAdjTotal)
                    {
                        chargeFormatStr = String.Format("{0,-2}{1,8:F}", currSymbol, TotalFee);
                        line = string.Format("{0,18}{1,-43}{2,15}", Offset, "TOTAL FEE", chargeFormatStr);
                        Content.AppendLine(line.ToUpper());
                        blankLineStatus = false;
                    }
                }
            }

            if (isPrePaid)
            {
                // Example: TotalFee 150.00 with 50.00 prepaid gives a "-50.00" line and an amount
                // due of 100.00. The symbol form is used when no amount line came before.
                TotalFee -= Form12Data.BillFormInvoiceOptions.TaxPayerPrePaid;
                chargeFormatStr = !blankLineStatus
                                      ? string.Format("-{0:F}", Form12Data.BillFormInvoiceOptions.TaxPayerPrePaid)
                                      : String.Format("{0,-2}{1,8:F}", currSymbol,
                                                      -Form12Data.BillFormInvoiceOptions.TaxPayerPrePaid);
                line = string.Format("{0,18}{1,-43}{2,15}", Offset, "LESS: AMOUNT PAID", chargeFormatStr);
                Content.AppendLine(line.ToUpper());
                blankLineStatus = false;
            }

            if (isEfile)
            {
                // Amount due sits between a '}' rule above and a '~' rule below. It shows blanks
                // when DisplayTotal is off.
                AddLine('}', 10);
                chargeFormatStr = InvoiceData.DisplayTotal
                                      ? String.Format("{0,-2}{1,8:F}", currSymbol, TotalFee)
                                      : String.Format("{0,-2}", currSymbol + "        ");
                line = string.Format("{0,18}{1,-43}{2,15}", Offset, "AMOUNT DUE", chargeFormatStr);
                Content.AppendLine(line.ToUpper());
                AddLine('~', 10);
            }

            if (blankLineStatus)
            {
                // When no amount was printed, detail-style options "D" or "4" still get a bare TAX
                // PREPARATION FEE label, unless the fee is adjustments only.
                if ((InvoiceData.UTXSummaryOrDetail == "D" ||
                     InvoiceData.UTXSummaryOrDetail == "4") &&
                    !isTotalFeeMatchesToAdjTotal)
                {
                    line = string.Format("{0,30}{1,-20}", Offset, "TAX PREPARATION FEE");
                    Content.AppendLine(line.ToUpper());
                }
            }
            // Reports the net amount after any prepayment.
            SetInvoiceAmountStatus(TotalFee);
        }

        /// <summary>
        /// Bill type "5" yields no charge, and an explicit ComputerCharge always wins. Otherwise
        /// the charge is derived from the InvoiceData totals by bill type, and any type not listed
        /// yields 0. A multiplier of zero is treated as no multiplier.
        /// </summary>
        private double CalcComputerCharge()
        {
            string billType = Form12Data.BillFormInvoiceOptions.ClientStatementOption;
            if (billType == "5")
            {
                // just the tax preparation fee, no computer charges
                return 0;
            }
            if (Math.Abs(Form12Data.BillFormInvoiceOptions.ComputerCharge - 0.0) > double.Epsilon)
            {
                return Form12Data.BillFormInvoiceOptions.ComputerCharge;
            }
            // True when IncludeInClientFee has any non-whitespace character.
            bool hasIncludeInClientFee = !string.IsNullOrEmpty(Form12Data.BillFormInvoiceOptions.IncludeInClientFee) && !string.IsNullOrEmpty(Form12Data.BillFormInvoiceOptions.IncludeInClientFee.Trim());
            double fMulti = GetFeeMultiplier();
            bool noMultiplier = Math.Abs(fMulti - 0.0) <= double.Epsilon;

            // Without IncludeInClientFee and without a multiplier, the charge is
            // ReturnAddonFormsTotal alone, unrounded and without NetFee. Every other combination
            // goes through BillRoundTo5.
            if (billType == "D" || billType == "1" || billType == "6")
            {
                return hasIncludeInClientFee
                           ? noMultiplier
                                 ? InvoiceData.BillRoundTo5(InvoiceData.ReturnAddonFormsTotal + InvoiceData.NetFee)
                                 : InvoiceData.BillRoundTo5((InvoiceData.ReturnAddonFormsTotal + InvoiceData.NetFee) * fMulti)
                           : noMultiplier
                                 ? InvoiceData.ReturnAddonFormsTotal
                                 : InvoiceData.BillRoundTo5((InvoiceData.ReturnAddonFormsTotal + InvoiceData.NetFee) * fMulti);
            }

            if (billType == "3" || billType == "8")
            {
                // Types 3 and 8 ignore the multiplier and apply BillRound to the four totals.
                // FormsTotal here includes the amounts gathered while the forms were listed.
                return InvoiceData.BillRound(InvoiceData.RcsAddonFormsTotal + InvoiceData.ReturnAddonFormsTotal + InvoiceData.FormsTotal + InvoiceData.ChargesTotal);
            }

            if (billType == "4" || billType == "9")
            {
                // Types 4 and 9 leave the sum unrounded only when there is neither a multiplier
                // nor IncludeInClientFee.
                return noMultiplier
                           ? hasIncludeInClientFee
                                 ? InvoiceData.BillRoundTo5(InvoiceData.RcsAddonFormsTotal + InvoiceData.ReturnAddonFormsTotal + InvoiceData.FormsTotal + InvoiceData.ChargesTotal)
                                 : InvoiceData.RcsAddonFormsTotal + InvoiceData.ReturnAddonFormsTotal + InvoiceData.FormsTotal + InvoiceData.ChargesTotal
                           : InvoiceData.BillRoundTo5((InvoiceData.RcsAddonFormsTotal + InvoiceData.ReturnAddonFormsTotal + InvoiceData.FormsTotal + InvoiceData.ChargesTotal) * fMulti);
            }

            return 0;
        }

        #endregion private methods
    }
}
