/*
 * Builds a billing statement as fixed-layout pages by writing padded, fixed-width text lines into
 * the shared Content buffer and then turning each buffered line into a TextBlock on the current
 * page. GetFxReport runs the steps in order: it writes the header, then the statement heading and
 * preparation fee, then the charges, and finally flushes whatever is still buffered. TotalFee is
 * shared across these steps, so the order matters. GetTotalFee overwrites it with the base fee,
 * and AddCharges then adds the form amount, add-on forms, the adjustment and add-on adjustments.
 * CheckForEndOfPage flushes the buffer to the page and starts a new page with a fresh header once
 * the buffer reaches ConditionalMaxLines lines.
 */
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace MELRILIX.Print.Printing.Classes
{
    public class BillingStatementBuilder : InvoiceReportBuilder
    {
        /// <summary>
        /// Width of the preparation text on the first page. It stays at 50 when the statement
        /// continues onto later pages.
        /// </summary>
        private int m_contextHeaderLength;

        public BillingStatementBuilder(MELRILIX.Tax.Library.Shared.IReturn taxReturn, Entities.BillingFormData form3Data, InvoiceType invoiceType)
          : base(taxReturn, form3Data, invoiceType)
        {
        }

        public int ContextHeaderLength => this.m_contextHeaderLength;

        public override FixedDocument GetFxReport()
        {
            // With no billable forms, nothing is built and the document is returned as it is.
            if (this.BillableForms != null && this.BillableForms.Count > 0)
            {
                this.InitAddonFormsAndAdjustments();
                this.AddBillingHeader();
                this.ProcessForm3Information();
                // Flushes the lines still buffered after the last page break.
                if (this.Content.Length > 0)
                    this.AddData();
            }
            return this.BillingReportFxDocument;
        }

        private void AddBillingHeader()
        {
            // Replaces the buffer, so lines already rendered by AddData are not rendered again on
            // the next page.
            this.Content = new StringBuilder();
            this.AddLetterhead();
            this.AddTopHeader();
            this.AddAddressBlock();
        }

        private void ProcessForm3Information()
        {
            this.AddContextParagraph();
            // Charges are written only when form data exists. Otherwise the statement ends after
            // the preparation line.
            if (this.Form12Data == null)
                return;
            this.AddCharges();
        }

        private void AddContextParagraph()
        {
            // Default width, used when PageCount is above 1 and no preparation line is written.
            this.m_contextHeaderLength = 50;
            if (this.PageCount > 1)
            {
                this.AddBlankLines(1);
            }
            else
            {
                this.AddBlankLines(8);
                // Formats zero as currency in the current culture and keeps its first character,
                // for example "$" from "$0.00".
                string currencySymbol = string.Format("{0:C}", 0).Substring(0, 1);
                // GetTotalFee overwrites TotalFee on each call rather than adding to it, so
                // calling it twice is harmless. With a fee of 125.5 this gives "$ 125.50", because
                // the symbol is padded to two characters. A fee of zero or less prints no amount.
                string feeText = this.GetTotalFee() > 0.0 ? string.Format("{0,-2}{1:F}", currencySymbol, this.GetTotalFee()) : string.Empty;
                string statementHeading = string.Format("{0}{1,40}", this.Offset, "S T A T E M E N T");
                string preparationText = string.Format("PREPARATION OF {0} {1}(S).....", TaxSystemInfo.Year, this.GetTaxSystemDescriptionForStatement());
                this.m_contextHeaderLength = preparationText.Length;
                string preparationLine = string.Format(this.GetDescrWithAmountFormat(false), this.Offset, preparationText, feeText);
                this.Content.AppendLine(statementHeading.ToUpper());
                this.AddBlankLines(2);
                this.Content.AppendLine(preparationLine.ToUpper());
            }
        }

        private void AddCharges()
        {
            string currencySymbol = string.Format("{0:C}", 0).Substring(0, 1);
            if (!string.IsNullOrEmpty(this.Form12Data.BillFormInvoiceOptions.FormDesc))
            {
                string formLine = string.Format(this.GetDescrWithAmountFormat(false), this.Offset, this.Form12Data.BillFormInvoiceOptions.FormDesc, this.Form12Data.BillFormInvoiceOptions.FormAmount);
                this.TotalFee += this.Form12Data.BillFormInvoiceOptions.FormAmount;
                this.Content.AppendLine(formLine.ToUpper());
            }
            this.CheckForEndOfPage();
            bool hasAddOnForms = this.HasAddOnForms();
            bool hasAddOnAdjustments = this.HasAddOnAdjustments();
            if (!hasAddOnForms && !hasAddOnAdjustments)
            {
                this.SetInvoiceAmountStatus(this.TotalFee);
            }
            else
            {
                if (hasAddOnForms)
                {
                    this.ProcessAddOnForms();
                    this.TotalFee += this.InvoiceData.RcsAddonFormsTotal + this.InvoiceData.ReturnAddonFormsTotal;
                    if (hasAddOnAdjustments)
                    {
                        // Draws a rule and a subtotal of the forms before the adjustment line.
                        this.AddLine('}');
                        string subtotalLine = string.Format(this.GetDescrWithAmountFormat(false), this.Offset, "", this.TotalFee);
                        this.Content.AppendLine(subtotalLine.ToUpper());
                        // The adjustment line is written and added to the total only when its
                        // amount is nonzero.
                        if (Math.Abs(this.Form12Data.BillFormInvoiceOptions.AdjustmentAmount - 0.0) > double.Epsilon)
                        {
                            string adjustmentLine = string.Format(this.GetDescrWithAmountFormat(false), this.Offset, this.Form12Data.BillFormInvoiceOptions.AdjustmentDesc, this.Form12Data.BillFormInvoiceOptions.AdjustmentAmount);
                            this.TotalFee += this.Form12Data.BillFormInvoiceOptions.AdjustmentAmount;
                            this.Content.AppendLine(adjustmentLine.ToUpper());
                        }
                    }
                    this.CheckForEndOfPage();
                }
                if (hasAddOnAdjustments)
                {
                    this.ProcessAddOnAdjustments();
                    this.TotalFee += this.InvoiceData.RcsAdjustmentsTotal + this.InvoiceData.ReturnAdjustmentsTotal;
                }
                this.AddLine('}');
                // Worked example: Offset in 24 columns, the label in 41 and the amount in 15 gives
                // 80 columns. The amount lands in the same last 15 columns that AddLine rules use.
                string amountDue = string.Format("{0,-2}{1:F}", currencySymbol, this.TotalFee);
                string amountDueLine = string.Format("{0,24}{1,-41}{2,15}", this.Offset, "AMOUNT DUE", amountDue);
                this.Content.AppendLine(amountDueLine.ToUpper());
                // The closing '~' rule is added only when both add-on forms and add-on adjustments
                // were present.
                if (hasAddOnForms & hasAddOnAdjustments)
                    this.AddLine('~');
                this.SetInvoiceAmountStatus(this.TotalFee);
            }
        }

        protected void CheckForEndOfPage()
        {
            if (this.Content == null)
            {
                this.Content = new StringBuilder();
            }
            else
            {
                // When PageCount is 0 the check never returns early, so the first call always
                // creates a page. Later calls flush only once the buffered line count reaches
                // ConditionalMaxLines.
                if (Regex.Split(this.Content.ToString(), Environment.NewLine).Length < this.ConditionalMaxLines && this.PageCount != 0)
                    return;
                this.AddData();
                this.CreateNewPage();
                this.AddBillingHeader();
            }
        }

        private void AddData()
        {
            // Creates the page lazily when no page exists yet.
            if (this.CurrentFxPage == null)
                this.CreateNewPage();
            // Content ends with the newline left by AppendLine, so the split yields a trailing
            // empty string. That string is rendered as a blank line and still advances OriginY.
            string[] strArray = Regex.Split(this.Content.ToString(), Environment.NewLine);
            foreach (string str in strArray)
            {
                TextBlock fxElement = new TextBlock();
                // The Courier font is monospaced, which keeps the padded columns of each line
                // aligned.
                fxElement.Width = 770.0;
                fxElement.Height = FixedPageSettings.PageHeight;
                fxElement.CustomFontSize = 12.0;
                fxElement.FontType = "MELRILIXCourier10";
                fxElement.Left = this.OriginX;
                fxElement.Top = this.OriginY;
                fxElement.Text = str.TrimEnd('\r', '\n');
                CurrentFxPage?.Children.Add(fxElement);
                // Moves each following line down by OriginYInc.
                this.OriginY += this.OriginYInc;
            }
        }

        private void AddLine(char formatter)
        {
            // The rule is as wide as the fee column and is right-aligned after Offset in 65
            // columns, which puts it over the amount.
            string str = new string(formatter, this.GetFeeLength());
            string s = string.Format("{0,65}{1,15}", this.Offset, str);
            this.Content.AppendLine(s);
        }

        private double GetTotalFee()
        {
            if (this.Form12Data == null)
                return 0.0;
            // With a computer charge override, the total is the preparation fee plus the computer
            // charge, with no rounding.
            if (this.HasComputerChargeOverride)
            {
                this.TotalFee = this.Form12Data.BillFormInvoiceOptions.TaxPrepareationFee + this.Form12Data.BillFormInvoiceOptions.ComputerCharge;
                return this.TotalFee;
            }
            // True only when IncludeInClientFee holds text other than whitespace.
            bool flag = !string.IsNullOrEmpty(this.Form12Data.BillFormInvoiceOptions.IncludeInClientFee) && !string.IsNullOrEmpty(this.Form12Data.BillFormInvoiceOptions.IncludeInClientFee.Trim());
            double feeMultiplier = this.GetFeeMultiplier();
            // A nonzero multiplier gives BillRoundTo5(prep fee + NetFee × multiplier), for example
            // prep 100, NetFee 30 and ×1.5 rounds 145. With a zero multiplier, the flag adds
            // NetFee unscaled and rounds the sum. Otherwise the bare preparation fee is used,
            // unrounded.
            this.TotalFee = Math.Abs(feeMultiplier - 0.0) > double.Epsilon ? InvoiceData.BillRoundTo5(this.Form12Data.BillFormInvoiceOptions.TaxPrepareationFee + this.InvoiceData.NetFee * feeMultiplier) : (flag ? InvoiceData.BillRoundTo5(this.Form12Data.BillFormInvoiceOptions.TaxPrepareationFee + this.InvoiceData.NetFee) : this.Form12Data.BillFormInvoiceOptions.TaxPrepareationFee);
            return this.TotalFee;
        }
    }
}
