#region Using Directives

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Tax.Library.Shared;

#endregion

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Memo Bill Content Builder Class
    /// </summary>
    public class MemoBillInvoiceBuilder : InvoiceReportBuilder
    {
        #region Members
        /// <summary>
        /// Max Line Count for Memo Bills
        /// </summary>
        private static readonly int _memoBilMaxLines = 60;

        /// <summary>
        /// Max Header Line
        /// </summary>
        private const int HeaderLineCount = 4;

        #endregion

        #region Properties
        /// <summary>
        /// Line Count
        /// </summary>
        protected int LineCount { get; set; } 
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoBillInvoiceBuilder"/> class.
        /// </summary>
        /// <param name="taxReturn">Tax Return</param>
        /// <param name="form12Data">Memo Bill data</param>
        /// <param name="invoiceType">Invoice Type</param>
        public MemoBillInvoiceBuilder(IReturn taxReturn, BillingFormData form12Data, InvoiceType invoiceType)
            : base(taxReturn, form12Data, invoiceType)
        {
        }
        #endregion

        #region Protected Method

        /// <summary>
        /// Return the Fx document
        /// </summary>
        /// <returns>Fx Document</returns>
        public override FixedDocument GetFxReport()
        {
            // Clearing first lets a second call rebuild the document from scratch rather than
            // append a duplicate set of pages.
            BillingReportFxDocument.Children.Clear();
            // The first page is always added, so an empty memo still prints one blank laser-mask
            // page.
            AddPage();
            Content = InvoiceData.MemoBillContent;

            // AddData splits on Environment.NewLine, so content without line breaks prints as one
            // line.
            if (Content.Length > 0)
            {
                AddData();
            }

            return BillingReportFxDocument;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Add data
        /// </summary>
        private void AddData()
        {
            //To resolve the conten to line data
            string[] lines = Regex.Split(Content.ToString(), Environment.NewLine);
            LineCount = 0;
            // Body text starts 64 units down. The same value is passed to InsertPageAndHeaderLines
            // as the top for repeated headers.
            double blh = 64;
            OriginY = blh;
            List<TextBlock> headerLines = new List<TextBlock>();

            foreach (string line in lines)
            {
                TextBlock lineData = new TextBlock();
                lineData.Width = 770;
                lineData.Height = FixedPageSettings.PageHeight;

                lineData.FontType = "MELRILIXCourier10";
                lineData.CustomFontSize = 13;

                lineData.Left = OriginX;
                lineData.Top = OriginY;
                // Only lines 0 and 2 go through ChangeDashes. A dash run on any other line prints
                // as it is.
                lineData.Text = LineCount == 0 || LineCount == 2 ? ChangeDashes(line) : line.TrimEnd(new char[] { '\r', '\n' });

                // A line starting with form feed (char 12) starts a new page. The form-feed line
                // itself is not drawn, but it still advances OriginY and LineCount below.
                if (!string.IsNullOrEmpty(lineData.Text) && lineData.Text[0] == 12) //Separator Char
                {
                    InsertPageAndHeaderLines(headerLines, blh);                    
                }
                else if (CurrentFxPage != null)
                {
                    CurrentFxPage.Children.Add(lineData);
                }

                // The first four lines, counting the form-feed line if it is one of them, are
                // kept. They are redrawn at the top of every later page.
                if (LineCount < HeaderLineCount)
                {
                    //Continue if the HeardLine count is less than max header allowed count                        
                    headerLines.Add(lineData);
                }

                OriginY = OriginY + OriginYInc;
                LineCount++;
                // After 60 lines the page breaks. The count resets to 4, so each later page holds
                // 56 body lines under the 4 repeated header lines.
                if (LineCount >= _memoBilMaxLines)
                {
                    InsertPageAndHeaderLines(headerLines, blh);
                }
            }
        }       

        /// <summary>
        /// Change Dash charecters
        /// </summary>
        /// <param name="data">data</param>
        /// <returns>Modified data</returns>
        private string ChangeDashes(string data)
        {
            string temp = data.TrimEnd(new char[] { '\r', '\n' });
            // The test runs on the untrimmed text. A line with ten or more dashes anywhere is
            // replaced entirely by a fixed run of '}' characters, not only the dash part.
            if (data.Contains("----------"))
            {
                temp = "}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}";
            }

            return temp;
        }

        /// <summary>
        /// To add Memo Bill page
        /// </summary>
        private void AddPage()
        {
            CurrentFxPage = ReportingHelper.GetFxLaserMaskXAML(TaxReturn, "SPL_000481.XAML");

            // The font key is registered only when missing, so pages that share one laser-mask
            // template get no duplicate key.
            if (!CurrentFxPage.Fonts.ContainsKey("MELRILIXCourier10"))
            {
                CurrentFxPage.Fonts.Add("MELRILIXCourier10", "");
            }

            BillingReportFxDocument.Children.Add(CurrentFxPage);
        }

        /// <summary>
        /// Insert Page and Add Header Lines
        /// </summary>
        /// <param name="headerLines">Header Lines</param>
        /// <param name="orgOriginY">Header Line Origin Y</param>
        private void InsertPageAndHeaderLines(List<TextBlock> headerLines, double orgOriginY)
        {
            AddPage();

            // The same TextBlock objects are added to every new page, not copies.
            foreach (TextBlock headerLine in headerLines)
            {
                if (CurrentFxPage != null)
                {
                    CurrentFxPage.Children.Add(headerLine);
                }
            }

            // Hard-coded 4 matches HeaderLineCount. Body lines resume one row below the fourth
            // header, at 64 + 4 * OriginYInc.
            LineCount = 4;
            OriginY = orgOriginY + OriginYInc * 4;
        }
        #endregion
    }
}
