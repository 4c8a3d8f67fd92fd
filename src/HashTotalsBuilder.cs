/*
 * Builds a paged hash total report that compares, for each form, sheet and entity, a total the
 * user entered with one computed from the return's fields. The constructor does all the data work:
 * it reads the client ID, the alias mapper and the stored map of entered totals, computes the
 * report rows, and opens page one with its header. GetFxHashTotalReport then writes one text line
 * per row into m_content, which holds the text of the current page. When that text reaches the
 * line limit, it is rendered onto the page as text blocks and a new page with a fresh header
 * begins. The last partial page is rendered before the document is returned.
 */
namespace MELRILIX.Print.Printing.Classes
{
    using MELRILIX.Infrastructure.Annotations;
    using MELRILIX.Infrastructure.Diagnostics;
    using MELRILIX.Print.Core;
    using MELRILIX.Print.Entities;
    using MELRILIX.Print.PrintSetUtilities;
    using MELRILIX.Print.ShellServices;
    using MELRILIX.Tax.Library.Shared;
    using MELRILIX.Tax.Library.Shared.Annotations;
    using MELRILIX.Tax.UI.Entities.FormDef;
    using MELRILIX.Tax.UI.Return.Package;
    using MELRILIX.Tax.UI.ViewBinder.Interview;
    using Melrilix.ProSystemFx.Security;
    using MELRILIX.Tax.UI.Entities.Annotation;
    using MELRILIX.Print.FxControlLibrary.Lite.Model;
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// One report row. A default instance has an empty FormName, which PrepareHashTotalsData uses
    /// to drop rows that could not be computed.
    /// </summary>
    public struct HashTotalReportData
    {
        string m_formName;
        uint m_entityNumber;
        int m_sheetNumber;
        double m_UserEnteredHashTotal;
        double m_SystemGeneratedHashTotal;

        /// <summary>
        /// Name of form for which hash total data is stored
        /// </summary>
        public string FormName
        {
            get { return m_formName; }
            set { m_formName = value; }
        }

        /// <summary>
        /// Entity Number for which hash total data is stored
        /// </summary>
        public uint EntityNumber
        {
            get { return m_entityNumber; }
            set { m_entityNumber = value; }
        }

        /// <summary>
        /// Sheet Number for which hash total data is stored
        /// </summary>
        public int SheetNumber
        {
            get { return m_sheetNumber; }
            set { m_sheetNumber = value; }
        }

        /// <summary>
        /// Positive when the entered total exceeds the calculated one; for example, entered 150.00
        /// and calculated 120.50 give 29.50.
        /// </summary>
        public double Difference
        {
            get
            {
                return m_UserEnteredHashTotal - m_SystemGeneratedHashTotal;
            }
        }

        public double UserEnteredHashTotal
        {
            get { return m_UserEnteredHashTotal; }
            set { m_UserEnteredHashTotal = value; }
        }

        public double SystemGeneratedHashTotal
        {
            get { return m_SystemGeneratedHashTotal; }
            set { m_SystemGeneratedHashTotal = value; }
        }
    }

    public class HashTotalsBuilder : IDisposable
    {
        private string m_clientID = String.Empty;
        /// <summary>
        /// Indent for the data and column-heading lines; SMALL_OFFSET indents the title and rule
        /// lines.
        /// </summary>
        private readonly String OFFSET = new String(' ', 8);
        private readonly String SMALL_OFFSET = new String(' ', 4);
        IReturn m_taxReturn;
        ITaxSystemInfo m_taxSystemInfo;
        HashtotalsMap m_hashTotalsMap;
        Collection<HashTotalReportData> m_hashTotalsReport;
        IAliasFormNumberMapper m_aliasMapper;
        /// <summary>
        /// Text of the current page from its header onward; a new builder replaces it each time a
        /// page header is written.
        /// </summary>
        StringBuilder m_content = new StringBuilder();
        /// <summary>
        /// Number of pages created so far; it is printed in each page header.
        /// </summary>
        int m_pageCount = 0;
        FixedPage m_fxCurrentPage;
        FixedDocument m_fxHashTotalsReportDocument;
        private bool _disposed;

        #region FXAPI Properties
        /// <summary>
        /// Each read calls the helper for a mask page, and AddPage reads it once per new report
        /// page.
        /// </summary>
        public FixedPage LaserMaskFxFixedPage
        {
            get
            {
                return ReportingHelper.GetFxLaserMaskXAML(m_taxReturn, "SPL_000481.XAML");
            }
        }

        #endregion FXAPI Properties

        public HashTotalsBuilder()
        {
        }

        /// <summary>
        /// The steps depend on each other: PrepareHashTotalsData needs the tax system info, the
        /// alias mapper and the map, and the first page header needs the client ID.
        /// </summary>
        public HashTotalsBuilder(IReturn taxReturn)
            : this()
        {
            m_taxReturn = taxReturn;
            MakeClientID();
            m_taxSystemInfo = m_taxReturn.GetTaxSystem().TaxSystemInfo;
            m_aliasMapper = (IAliasFormNumberMapper)m_taxSystemInfo.GetNamedProperty("AliasMap");
            m_hashTotalsMap = GetHashTotalsMap();
            PrepareHashTotalsData();
            InitializeHashTotalDocument();
        }

        private void MakeClientID()
        {
            m_clientID = m_taxReturn.ReturnInfo.GetClientID();
        }
        private void InitializeHashTotalDocument()
        {
            m_fxHashTotalsReportDocument = new FixedDocument();
            CreateNewPage();
        }

        /// <summary>
        /// Returns an empty map rather than null when there is no return or return file, when the
        /// hash totals part is absent, or when reading or deserializing it yields null.
        /// </summary>
        private HashtotalsMap GetHashTotalsMap()
        {
            var map = new HashtotalsMap();
            if (m_taxReturn == null || m_taxReturn.ReturnFile == null) return map;
            if (m_taxReturn.ReturnFile.PartExists(ReturnPaths.HashTotalsPath))
            {
                var hashTotalsStream = PackageManager.Read(m_taxReturn, ReturnPaths.HashTotalsPath);
                if (hashTotalsStream == null) return map;
                var openMap = StreamHelper.ConvertStreamToObject<HashtotalsMap>(hashTotalsStream);
                if (openMap == null) return map;
                map = openMap;
            }
            return map;
        }

        /// <summary>
        /// Builds one row per stored key, in the map's key order. Rows whose FormName stayed empty
        /// are left out: those whose key was missing, whose form had no binder, or whose
        /// computation hit a handled exception.
        /// </summary>
        private void PrepareHashTotalsData()
        {
            if (m_hashTotalsMap == null) return;
            var taxYear = m_taxSystemInfo.Year.ToString();
            var taxSystem = m_taxSystemInfo.ShortCode;

            var keyEnumerator = m_hashTotalsMap.Keys.GetEnumerator();
            m_hashTotalsReport = new Collection<HashTotalReportData>();
            while (keyEnumerator.MoveNext())
            {
                var key = keyEnumerator.Current;
                var reportDataHashTotal = GetComputedHashTotalData(key, taxYear, taxSystem);
                if (!String.IsNullOrEmpty(reportDataHashTotal.FormName))
                {
                    m_hashTotalsReport.Add(reportDataHashTotal);
                }
            }
        }

        /// <summary>
        /// Returns a default row with an empty FormName whenever it cannot finish, which drops the
        /// key from the report.
        /// </summary>
        private HashTotalReportData GetComputedHashTotalData(HashtotalKey key, string taxYear, string taxSystem)
        {
            var reportData = new HashTotalReportData { UserEnteredHashTotal = 0 };
            double userEnteredHashTotal = 0;

            if (!m_hashTotalsMap.ContainsKey(key)) return reportData;
            userEnteredHashTotal = m_hashTotalsMap[key];

            FormHelper formHelper = null;
            InterviewBinder interviewBinder = null;
            try
            {
                // The alias mapper turns the stored form number into the form name used to find
                // the form's binder; Convert.ToUInt16 throws for a number outside 0 to 65535, and
                // the catch below handles that.
                var formName = m_aliasMapper.GetFormName(Convert.ToUInt16(key.FormNumber));
                formHelper = new FormHelper(this.m_taxReturn);
                var formBinder = formHelper.GetFormViewBinder(formName, false);
                if (formBinder == null) return reportData;

                interviewBinder = new InterviewBinder(m_taxReturn.GetTaxSystem(), m_taxReturn, formBinder);

                var systemGeneratedHashTotal = 0d;

                // The binder is set to the key's entity and then its sheet before
                // ComputePageHashTotal reads the fields.
                interviewBinder.SetCurrentEntity(key.EntityNumber);
                interviewBinder.SetCurrentSheet(key.SheetNumber);
                systemGeneratedHashTotal += ComputePageHashTotal(interviewBinder);

                // When the form has a menu name, it replaces the alias name as the label printed
                // in the report.
                var formData = FormMap.GetFormData(taxYear, taxSystem, key.FormNumber);
                if (formData != null && !String.IsNullOrEmpty(formData.MenuName))
                {
                    formName = formData.MenuName;
                }

                reportData.EntityNumber = key.EntityNumber;
                reportData.SheetNumber = key.SheetNumber;
                reportData.FormName = formName;
                reportData.UserEnteredHashTotal = userEnteredHashTotal;
                reportData.SystemGeneratedHashTotal = systemGeneratedHashTotal;
            }
            catch (Exception ex)
            {
                // The exception is rethrown only when the helper asks for it. Otherwise the
                // still-default row is returned and the key is dropped, because all row fields are
                // assigned only after the computation succeeds.
                if (PrintExceptionHelper.HandleApplicationException(ex))
                {
                    throw;
                }
            }
            finally
            {
                // Both helpers are disposed on every path, including the early return when no
                // binder is found.
                if (formHelper != null)
                {
                    formHelper.Dispose();
                }
                if (interviewBinder != null)
                {
                    interviewBinder.Dispose();
                }
            }

            return reportData;
        }

        /// <summary>
        /// Sums the values of fields flagged for hash totals. On the entity's first sheet every
        /// flagged field counts; on later sheets, fields that the binder reports as belonging to a
        /// linked home form are skipped.
        /// </summary>
        private double ComputePageHashTotal(InterviewBinder binder)
        {
            var hashTotal = 0d;
            binder.EnabledFormattedDataSet();
            foreach(var fieldProp in binder.FieldProperties) 
            {
                var fieldNo = fieldProp.FieldNumber;
                if (binder.IsFirstSheetForCurrentEntity() || !binder.IsLinkedFormHomeForm(fieldNo))
                {
                    // Hash total for all occurances of the field is to be computed
                    if (fieldProp.HashTotal)
                    {
                        try
                        {
                            var retVal = binder[fieldNo];
                            if (retVal != null)
                            {
                                var tempVal = retVal.ToString();

                                // Check fields add nothing, and types not listed are ignored.
                                // Float and Money values add as parsed, and unparsable text is
                                // skipped. Percent values are multiplied by 100, so 0.25 adds 25.
                                switch ((DataType)fieldProp.DataType)
                                {
                                    case DataType.Check:
                                        //Do nothing
                                        break;
                                    case DataType.Float:
                                        double floatData;
                                        if (Double.TryParse(tempVal, out floatData))
                                        {
                                            hashTotal += floatData;
                                        }
                                        break;
                                    case DataType.Percent:
                                        double perData;
                                        if (Double.TryParse(tempVal, out perData))
                                        {
                                            hashTotal += (perData * 100);
                                        }
                                        break;
                                    case DataType.PhoneNumber:
                                    case DataType.SocialSecurityNumber:
                                        tempVal = StripSpecialCharsFromString(tempVal);
                                        var result = Convert.ToDouble(tempVal);
                                        hashTotal += result;
                                        break;
                                    case DataType.Money:
                                        double moneyData;
                                        if (Double.TryParse(tempVal, out moneyData))
                                        {
                                            hashTotal += moneyData;
                                        }
                                        break;
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing field is skipped unless the helper asks for a rethrow, so
                            // one bad value does not stop the sum.
                            if (PrintExceptionHelper.HandleApplicationException(ex))
                            {
                                throw;
                            }
                        }
                    }
                }
            }
            return hashTotal;
        }

        private string StripSpecialCharsFromString(string str)
        {
            //Remove '/', '-', ' ' for values like SSN and PN
            str = str.Replace("/", String.Empty);
            str = str.Replace("-", String.Empty);
            str = str.Replace(" ", String.Empty);
            return str;
        }
        

        /// <summary>
        /// Appends one line per row, starting pages as needed, then renders whatever remains of the
        /// current page. With no rows, the header text is never rendered, so the document holds
        /// just the first mask page.
        /// </summary>
        public FixedDocument GetFxHashTotalReport()
        {
            if (m_hashTotalsReport != null && m_hashTotalsReport.Count > 0)
            {
                foreach (HashTotalReportData entry in m_hashTotalsReport)
                {
                    AddHashTotalEntries(entry);
                }
                if (m_content.Length > 0)
                {
                    AddData();
                }
            }
            return m_fxHashTotalsReportDocument;
        }
        private void AddHashTotalEntries(HashTotalReportData htData)
        {
            // Layout: an 8-space indent, the form name left-aligned in 10 columns, sheet and
            // entity left-aligned, then entered, calculated and difference right-aligned in 14
            // columns in fixed-point format.
            string info = String.Format(
                "{0}{1,-10}   Sheet {2,-3} Ent {3,-4} {4,14:F} {5,14:F} {6,14:F}",
                 OFFSET,
                 htData.FormName,
                 htData.SheetNumber,
                 htData.EntityNumber,
                 htData.UserEnteredHashTotal,
                 htData.SystemGeneratedHashTotal,
                 htData.Difference);
            // The page check runs before the append, so a full page is closed before this line is
            // added.
            CheckForEndOfPage();
            m_content.AppendLine(info);
        }

        private void CheckForEndOfPage()
        {
            if (null == m_content)
            {
                m_content = new StringBuilder();
                return;
            }

            // Regex.Split returns one more piece than there are lines, because each line ends with
            // a newline. The header writes 5 lines, which is 6 pieces, so the limit of 52 pieces
            // is reached after 46 entries and the 47th entry starts a new page. The m_pageCount
            // test opens a page when none has been created yet.
            if ((Regex.Split(m_content.ToString(), Environment.NewLine).Length >= FixedPageSettings.MaxLines) || m_pageCount == 0)
            {
                AddData();
                CreateNewPage();
            }
        }

        /// <summary>
        /// Renders m_content onto the current page, one text block per piece, starting at top 40
        /// and left 11, with each block 14.9 units below the last. The empty piece after the final
        /// newline also becomes a block.
        /// </summary>
        private void AddData()
        {
            if (m_fxCurrentPage == null)
            {
                CreateNewPage();
            }

            String[] reportData = System.Text.RegularExpressions.Regex.Split(m_content.ToString(), Environment.NewLine);

            double topPosition = 40.0;

            foreach (String txt in reportData)
            {
                TextBlock tb = new TextBlock();
                tb.FontType = "MELRILIXCourier10";
                tb.CustomFontSize = 12;
                tb.Width = FixedPageSettings.PageWidth;
                tb.Text = txt.TrimEnd('\r', '\n');
                tb.Left = 11;
                tb.Top = topPosition;
                topPosition += 14.9;
                this.m_fxCurrentPage.Children.Add(tb);
            }
        }

        private void CreateNewPage()
        {
            // The page number is incremented before the header is written, so the first page shows
            // 1.
            m_pageCount++;
            AddPage();
            AddHeader();
        }

        /// <summary>
        /// Each page starts as a mask page from LaserMaskFxFixedPage, is sized to the full page and
        /// given the report font if that font is missing, and is added to the document at once,
        /// before any text is rendered onto it.
        /// </summary>
        private void AddPage()
        {
            m_fxCurrentPage = LaserMaskFxFixedPage;
            m_fxCurrentPage.Width = FixedPageSettings.PageWidth;
            m_fxCurrentPage.Height = FixedPageSettings.PageHeight;
            if (!m_fxCurrentPage.Fonts.ContainsKey("MELRILIXCourier10"))
            {
                m_fxCurrentPage.Fonts.Add("MELRILIXCourier10", "");
            }
            m_fxHashTotalsReportDocument.Children.Add(m_fxCurrentPage);
        }

        private void AddHeader()
        {
            AddHashTotalHeader();
        }

        private void AddHashTotalHeader()
        {
            // Starting a new builder discards the previous page's text, so AddData has to run
            // before a new header is written.
            m_content = new StringBuilder();
            string headerInfo = String.Format(
                        "{0}{1,22}{2,28}{3,30}{4,4}",
                        SMALL_OFFSET,
                        m_clientID,
                        "Hash Total Report",
                        "Page",
                        m_pageCount);

            // With a client ID of up to 22 characters and a page number of up to 4 digits, the
            // title line is 88 characters long, and each rule line matches that width.
            int maxLength = headerInfo.Length;
            AddLine(FixedPageSettings.DLINE, maxLength);
            m_content.AppendLine(headerInfo);
            AddLine(FixedPageSettings.DLINE, maxLength);

            headerInfo = String.Format(
                "{0}{1,8}{2,38}{3,15}{4,15}",
                OFFSET,
                "Form",
                "Entered",
                "Calculated",
                "Difference");
            m_content.AppendLine(headerInfo);
            AddLine(FixedPageSettings.DLINE, maxLength);
        }

        private void AddLine(char formatter, int len)
        {
            // The result is len characters in all: the 4-space indent plus len minus 4 copies of
            // formatter. A len below 4 makes the string constructor throw
            // ArgumentOutOfRangeException.
            string strLine = new string(formatter, len - SMALL_OFFSET.Length);
            String formattedline = String.Format("{0}{1}", SMALL_OFFSET, strLine);
            m_content.AppendLine(formattedline);
        }
        
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [SuppressMessage(
            "Microsoft.Usage",
            "CA2213:DisposableFieldsShouldBeDisposed",
            MessageId = "m_fxHashTotalsReportDocument")]
        protected virtual void Dispose(bool disposing)
        {
            // Only marks the instance as disposed; later calls do nothing more.
            if (!_disposed)
            {
                _disposed = true;
            }
        }

        #endregion //IDisposable Members
    }
}
