/*
 * Builds a paged, fixed-layout input listing of a tax return's interview forms. The constructor
 * takes the form list from the print cache, or prepares it when the cache has none, and loads the
 * menu titles used in "Attached to" text. GetFxDataEntryDocument starts a page and, for each form
 * other than DEDPRINT, writes a header block and then the form's field values wrapped to 75
 * characters. Each line becomes a text block stacked down the current page. m_lineCount, m_originY
 * and m_fxCurrentPage are shared by the page and line helpers, and every call appends pages to the
 * one document made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Text.RegularExpressions;

using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.BusinessObjects;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.BusinessObjects.Return;
using MELRILIX.Print.PrintPrepare.Classes;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.DataAccess.Classes;
using MELRILIX.Print.Settings.Classes;
using MELRILIX.Tax.Library.Common.BusinessObjects.Tax.IRS;
using MELRILIX.Tax.Library.Common.BusinessObjects.Tax;

using MELRILIX.Print.FxControlLibrary.Lite.Model;

namespace MELRILIX.Print.Printing.Classes
{
    public class DataEntryDocument : IDisposable
    {
        #region Member Variables

        IReturn m_return;
        List<InterviewPrintForm> m_dataEntryForms;

        /// <summary>
        /// Line budget per page; it is compared with m_lineCount, which counts form lines only and
        /// not the page-title line.
        /// </summary>
        int m_maxLines = 60;
        int m_maxCharsPerLine = 75;

        int m_pageCount = 0;
        int m_lineCount = 0;

        bool m_isMasked = false;
        FixedDocument m_fxDataEntryDocument;
        FixedPage m_fxCurrentPage;
        double m_originY;
        Dictionary<string, StringCollection> m_FormTitles = new Dictionary<string, StringCollection>();
        bool _disposed = false;

        #endregion

        #region Ctor

        public DataEntryDocument()
        {

        }

        /// <summary>
        /// Builds the form list and titles up front, so GetFxDataEntryDocument only lays out text.
        /// The parameterless constructor leaves the document and form list null, so
        /// GetFxDataEntryDocument then returns null.
        /// </summary>
        public DataEntryDocument(IReturn returnObject, bool isMasked)
        {

            if (ConstantData.IsLitePrinting)
            {
                m_maxLines = 57;
            }

            m_return = returnObject;
            m_isMasked = isMasked;

            // Parsing through Guid makes the key use the standard hyphenated GUID format whatever
            // the property's own text looks like. A value that is not a GUID throws here.
            String key = string.Format("{0}{1}", new Guid(m_return.GetNamedProperty("ReturnGuid").ToString()), "DataEntryKey");

            m_dataEntryForms = PrintCacheManager.GetDataFromCache<List<InterviewPrintForm>>(key);

            // A cached empty list counts as a miss, so preparation runs again.
            if (m_dataEntryForms == null || m_dataEntryForms.Count == 0)
            {
                m_dataEntryForms = new List<InterviewPrintForm>();
                PrepareDataEntry();
            }

            InitializeFormNameTitle();

            m_fxDataEntryDocument = new FixedDocument();
        }
        #endregion

        #region Public Properties

        public bool IsMasked
        {
            get { return m_isMasked; }
        }

        #endregion

        #region Private helper methods

        void PrepareDataEntry()
        {
            using (DataEntryFormsPreparer dataEntryPreparer = new DataEntryFormsPreparer(m_return))
            {
                dataEntryPreparer.PrepareataEntryForms(m_dataEntryForms);
            }
        }

        /// <summary>
        /// With no forms, no page is created and the empty document is returned.
        /// </summary>
        public FixedDocument GetFxDataEntryDocument()
        {
            if (m_dataEntryForms != null && m_dataEntryForms.Count > 0)
            {                
                CreateNewPage();

                foreach (InterviewPrintForm Form in m_dataEntryForms)
                {
                    if (!Form.Name.Equals("DEDPRINT"))
                    {
                        // The header string ends with a newline, so splitting gives four lines:
                        // blank, border, form line and an empty tail. All four count against the
                        // page budget.
                        string headerContent = GetSheetEntityBoxCountHeader(Form);
                        AddFormContentToDocument(headerContent, " ", Form, true);

                        string formContent = PrepareFormDataContent(Form);
                        string maskedFormContent = string.Empty;

                        maskedFormContent = PrepareMaskedDataCOntent(Form);

                        AddFormContentToDocument(formContent, " ", Form, false, maskedFormContent);
                    }
                }
            }
            return m_fxDataEntryDocument;
        }

        /// <summary>
        /// Splits the content into lines and writes them one text block each, advancing
        /// m_lineCount. A header that would overflow the page moves whole to a new page. Body
        /// content instead breaks mid-form at the limit, and the form header is written again at
        /// the top of the new page. Example: with 58 lines used and a 4-line header, 62 &gt; 60, so
        /// the header starts a fresh page.
        /// </summary>
        void AddFormContentToDocument(string formContent, string offSet, InterviewPrintForm form, bool isHeader, string maskedContent)
        {
            if (string.IsNullOrEmpty(formContent))
            {
                return;
            }

            string[] maskedContentSplit = null;
            if (!string.IsNullOrEmpty(maskedContent))
            {
                maskedContentSplit = Regex.Split(maskedContent, Environment.NewLine);
            }

            string[] contentsplit = Regex.Split(formContent, Environment.NewLine);

            int numLinesToAdd = contentsplit.Length;

            if (isHeader && ((m_lineCount + numLinesToAdd) > m_maxLines))
            {
                CreateNewPage();
            }

            for (int contentLineCount = 0; contentLineCount < numLinesToAdd; contentLineCount++)
            {
                if (m_lineCount >= m_maxLines)
                {
                    CreateNewPage();

                    //Add Form related Header infor also i.e Form Name, Sheet Number, Entity Number, Box count and attached to
                    string pageContentHeader = GetSheetEntityBoxCountHeader(form);
                    // The header block is passed with isHeader false, and right after a new page
                    // m_lineCount is 0. Its 4 lines therefore cannot hit the limit and start
                    // another page.
                    AddFormContentToDocument(pageContentHeader, " ", form, false);
                }


                string maskedData = string.Empty;

                // The masked array is indexed with the plain line number; plain lines past its end
                // get a blank masked line.
                if (maskedContentSplit != null)
                {
                    maskedData = offSet + (contentLineCount < maskedContentSplit.Length ? maskedContentSplit[contentLineCount] : string.Empty) + Environment.NewLine;
                }

                AddData(offSet + contentsplit[contentLineCount] + Environment.NewLine, maskedData);
                m_lineCount++;

            }
        }

        void AddFormContentToDocument(string formContent, string offSet, InterviewPrintForm form, bool isHeader)
        {
            AddFormContentToDocument(formContent, offSet, form, isHeader, string.Empty);
        }

        /// <summary>
        /// Joins all field values through ProcessData, which shares one accumulator across fields.
        /// Text still held at the end is flushed as a final indented line, and the trailing commas
        /// and spaces are then trimmed from the whole string.
        /// </summary>
        string PrepareFormDataContent(InterviewPrintForm dataEntryForm)
        {
            const string offSet = "  ";
            StringBuilder formattedContent = new StringBuilder();
            string formattedData = string.Empty;

            foreach (DataEntryString dataEntryString in dataEntryForm.FieldInfo)
            {
                string result = ProcessData(ref formattedData, dataEntryString.BoxValue);
                formattedContent.Append(result);
            }

            //Append any left over,
            if (!string.IsNullOrEmpty(formattedData))
            {
                formattedContent.Append(offSet + formattedData);
            }

            //Remove last comma at the end.
            return formattedContent.ToString().TrimEnd(new char[] { ',', ' ' });
        }

        /// <summary>
        /// Produces the masked counterpart of PrepareFormDataContent. It returns empty when every
        /// masked value is blank, and AddData then sets no masked text. Otherwise each field uses
        /// its masked value when present and its plain value when not, so masked lines can wrap
        /// differently from plain ones.
        /// </summary>
        string PrepareMaskedDataCOntent(InterviewPrintForm dataEntryForm)
        {
            if (!dataEntryForm.FieldInfo.Exists((p) => { return (!String.IsNullOrEmpty(p.MaskedBoxValue.Trim())); }))
            {
                return string.Empty;
            }

            const string offSet = "  ";
            StringBuilder formattedContent = new StringBuilder();
            string formattedData = string.Empty;

            foreach (DataEntryString dataEntryString in dataEntryForm.FieldInfo)
            {
                string result = string.Empty;
                if (!string.IsNullOrEmpty(dataEntryString.MaskedBoxValue))
                {
                    result = ProcessData(ref formattedData, dataEntryString.MaskedBoxValue);
                }
                else
                {
                    result = ProcessData(ref formattedData, dataEntryString.BoxValue);
                }

                formattedContent.Append(result);
            }
            //Append any left over,
            if (!string.IsNullOrEmpty(formattedData))
            {
                formattedContent.Append(offSet + formattedData);
            }

            //Remove last comma at the end.
            return formattedContent.ToString().TrimEnd(new char[] { ',', ' ' });
        }

        /// <summary>
        /// Wraps one field into the running line held in formattedData, which persists across
        /// calls. Each newline-separated part is appended while the combined length stays within
        /// 75. Otherwise the current line is emitted and the part starts a new one, cut into
        /// 75-character chunks if longer. Example: an accumulator of 70 characters plus a
        /// 10-character part gives 80 &gt; 75, so the 70 are written and the part begins the next
        /// line. A 160-character part emits 75 and 75 and keeps 10.
        /// </summary>
        string ProcessData(ref string formattedData, string fieldValue)
        {
            StringBuilder formattedContent = new StringBuilder();
            const string offSet = "  ";

            //Break if string Contains a new line.
            string[] newlineSplitBoxValues = Regex.Split(fieldValue, Environment.NewLine);

            foreach (string boxValues in newlineSplitBoxValues)
            {
                if ((boxValues + formattedData).Length > m_maxCharsPerLine)
                {
                    formattedContent.AppendLine(offSet + formattedData.TrimEnd(new char[] { ',', ' ' })); ;
                    formattedData = boxValues;
                    while (formattedData.Length > m_maxCharsPerLine)
                    {
                        formattedContent.AppendLine(offSet + formattedData.Substring(0, m_maxCharsPerLine));
                        formattedData = formattedData.Substring(m_maxCharsPerLine);
                    }
                }
                else
                {
                    formattedData = formattedData + boxValues;
                }
            }

            return formattedContent.ToString();
        }

        string GetSheetEntityBoxCountHeader(InterviewPrintForm dataEntryForm)
        {
            StringBuilder pageHeaderBuilder = new StringBuilder();
            // The border is fixed at 80 tildes, wider than the 75-character wrap width.
            string borderLine = new string('~', 80);
            string attachTo = string.Empty;

            if (dataEntryForm.AttachFormInfo != null)
            {
                // The occurrence of the form this one is attached to is shown as its entity
                // number. The name comes from the title table and is empty when the form is
                // unknown there.
                attachTo = string.Format("Attached to {0} Entity {1}  ", this.GetMenuName(dataEntryForm.AttachFormInfo.Name), dataEntryForm.AttachFormInfo.Occurrence);
            }

            pageHeaderBuilder.AppendLine();
            pageHeaderBuilder.AppendLine(string.Format("  {0}", borderLine));
            // Entity and box count are right-aligned in two columns. The box count is the number
            // of field entries, not the number of printed lines.
            string content = string.Format("  {0}, Sheet #{1}, Entity{2,2}        {3}Box Cnt {4,2}", dataEntryForm.MenuName, dataEntryForm.CurrentSheet.ToString(), dataEntryForm.CurrentEntity.ToString(), attachTo, dataEntryForm.FieldInfo.Count.ToString());
            pageHeaderBuilder.AppendLine(content);
            return pageHeaderBuilder.ToString();
        }

        /// <summary>
        /// Trailing CR/LF is stripped because each block already sits on its own line through its
        /// Top position.
        /// </summary>
        void AddData(string data, string maskedData)
        {
            TextBlock txt = CreateFxTextBlock();
            txt.Text = data.TrimEnd(new char[] { '\r', '\n' });

            if (!string.IsNullOrEmpty(maskedData))
            {
                txt.MaskedText = maskedData.TrimEnd(new char[] { '\r', '\n' });
            }

            txt.Text = data.TrimEnd(new char[] { '\r', '\n' });

            m_fxCurrentPage.Children.Add(txt);
        }

        /// <summary>
        /// m_lineCount is reset after AddPage and before the page title is written. The title line
        /// is therefore not counted, so a page can hold one more block than m_maxLines.
        /// </summary>
        void CreateNewPage()
        {
            m_pageCount++;
            AddPage();

            m_lineCount = 0;

            AddHeader();
        }

        void AddPage()
        {
            // Each page restarts text placement at 40, so blocks sit at 40, 54.5, 69 and so on.
            m_originY = 40;
            // Each page is loaded from a page template for the return, and the fixed-pitch font
            // the text blocks use is registered on it if missing.
            m_fxCurrentPage = ReportingHelper.GetFxLaserMaskXAML(m_return, "SPL_000481.XAML");

            if (!m_fxCurrentPage.Fonts.ContainsKey("MELRILIXCourier10"))
            {
                m_fxCurrentPage.Fonts.Add("MELRILIXCourier10", "");
            }

            m_fxDataEntryDocument.Children.Add(m_fxCurrentPage);
        }

        void AddHeader()
        {
            CreateHeaderContent();
        }
        /// <summary>
        /// Allocates the next vertical slot: Top is the current origin, and the origin then moves
        /// down by the block height of 14.5.
        /// </summary>
        TextBlock CreateFxTextBlock()
        {
            TextBlock txt = new TextBlock();
            txt.Height = 14.5;
            txt.FontType = "MELRILIXCourier10";
            txt.CustomFontSize = 13;
            txt.Left = 0;
            txt.Top = m_originY;
            m_originY = m_originY + 14.5;
            return txt;
        }
        void CreateHeaderContent()
        {
            string version = FileUtils.GetReturnVersion(m_return);
            // Takes the last two digits of the tax year, so 2023 gives "23". It is followed by the
            // system short code, client ID and version, left-aligned in 30 columns, with the page
            // number right-aligned in 3.
            string taxYearInfo = string.Format("  {0,-30}", (m_return.GetTaxSystem().TaxSystemInfo.Year.ToString().Substring(2, 2) + m_return.GetTaxSystem().TaxSystemInfo.ShortCode + ":" + m_return.ReturnInfo.GetClientID() + ":V" + version));
            string PageInfo = string.Format("Input Listing                          Page {0,3}", m_pageCount);

            AddData(" " + taxYearInfo + PageInfo + Environment.NewLine, string.Empty);
        }
        private void InitializeFormNameTitle()
        {
            m_FormTitles = new Dictionary<string, StringCollection>();
            using (DBComponent comp = new DBComponent())
            {
                ITaxSystemInfo taxSystemInfo = m_return.ReturnInfo.TaxSystemInfo;
                // The out parameter replaces the dictionary created just above with the one read
                // from the database.
                comp.GetMenuNameAndTitlesFromOffsetDB(taxSystemInfo.Year,
                                                taxSystemInfo.Country,
                                                taxSystemInfo.ShortCode,
                                                out m_FormTitles);
            }
        }
        /// <summary>
        /// Returns the first title entry for the form name, or empty when the name is not in the
        /// table.
        /// </summary>
        private string GetMenuName(string formName)
        {
            StringCollection fd;

            if (m_FormTitles.TryGetValue(formName, out fd))
            {
                return fd[0];
            }

            return string.Empty;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "m_fxDataEntryDocument")]
        protected virtual void Dispose(bool disposing)
        {            
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        #endregion
    }
}
