/*
 * Builds the Field Estimate Report for a tax return as a fixed document whose pages carry
 * column-padded text lines. The constructor reads the return's estimate entries, client ID, tax
 * year and system, and its comma and pennies settings. GetFieldEstimateReportFxDocument then lays
 * the entries out in one of two ways: as a flat list sorted by EstimatesComparer, or, when the
 * worksheet view is active, nested by worksheet, section order, occurrence and section, with
 * government estimates after them. Layout steps append lines to one shared text buffer and line
 * counter. When a check finds the counter at FixedPageSettings.MaxLines, a new mask page is added,
 * a header is prepended to the buffer, the buffered lines are written down the page as text
 * blocks, and the buffer is cleared; a final flush places whatever remains.
 */
using MELRILIX.Print.Common;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Print.Interface;
using MELRILIX.Print.PrintPrepare.Classes;
using MELRILIX.Print.Settings;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.Shared.AnnotationFramework;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework;
using MELRILIX.Tax.Library.ViewBinder;
using MELRILIX.Tax.Library.WsViewBinder;
using MELRILIX.Tax.Library.WsViewBinder.Ext;
using MELRILIX.Tax.Library.WsViewBinder.MetaData;
using MELRILIX.Tax.UI.Entities;
using MELRILIX.Tax.UI.Entities.FormDef;
using MELRILIX.Tax.UI.Entities.Worksheets;
using MELRILIX.Tax.UI.Reports;
using MELRILIX.Tax.UI.Shared.Entities;
using MELRILIX.Tax.UI.Shared.Entities.Annotations;
using MELRILIX.Tax.UI.Shared.Entities.Estimates;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using MELRILIX.Tax.UI.Reports.ViewModel;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Estimate Report Builder - Class to Prepare Estimate Report
    /// </summary>
    public class EstimateReportBuilder : IDisposable
    {
        #region Member Variables

        /// <summary>
        /// Maximum Caption Length
        /// </summary>
        private const int MaxCaptionLength = 62;

        /// <summary>
        /// DateTime length string
        /// </summary>
        private const int DateTimeLength = 17;

        /// <summary>
        /// Return Object
        /// </summary>
        private IReturn m_taxReturn;

        /// <summary>
        /// Page Counter
        /// </summary>
        private int m_pageCount;

        /// <summary>
        /// Line Count
        /// </summary>
        private int m_lineCount;

        /// <summary>
        /// Client Id
        /// </summary>
        private string m_clientID = string.Empty;

        /// <summary>
        /// Comma Indicator
        /// </summary>
        private bool m_comma;

        /// <summary>
        /// Cents Indicator
        /// </summary>
        private bool m_pennies;

        /// <summary>
        /// Estimate Report Information List
        /// </summary>
        private ISortableCollectionBase<IEstimateReportEntry> m_estimateReportInfoList;

        /// <summary>
        /// String Builder to store print content
        /// </summary>
        private StringBuilder m_content = new StringBuilder();

        /// <summary>
        /// Document 
        /// </summary>
        private FxControlLibrary.Lite.Model.FixedDocument m_estimateReportFxDocument;

        /// <summary>
        /// Fixed page
        /// </summary>
        private FxControlLibrary.Lite.Model.FixedPage m_currentFxPage;

        /// <summary>
        /// initial point location
        /// </summary>
        private double originX = 11;
        /// <summary>
        /// Top position of the next text line, in page units. It starts at 40 on every new page and
        /// grows by originYInc after each written line.
        /// </summary>
        private double originY = 40;
        /// <summary>
        /// Vertical step between lines, so rows on a page sit at 40, 54.5, 69 and so on.
        /// </summary>
        private double originYInc = 14.5;
        /// <summary>
        /// Tax year and system short code of the return, captured once in the constructor and
        /// passed to the ReportingHelper worksheet-record and menu-name lookups.
        /// </summary>
        private string m_taxYear;
        private string m_taxSystem;

        /// <summary>
        /// Resolves an estimate entry to its interview report item (form, sheet, box, control).
        /// SortEstimateReport uses it only when an entry has no cached item.
        /// </summary>
        private ReverseMapHelper _reverseMapHelper;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public EstimateReportBuilder()
        {
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="returnObject">Tax Return Object</param>
        public EstimateReportBuilder(IReturn returnObject)
        {
            // The return must be non-null here, because it is dereferenced at once for the client
            // ID, tax system info and settings.
            m_taxReturn = returnObject;

            //Get the Client Id
            m_clientID = m_taxReturn.ReturnInfo.GetClientID();

            m_taxYear = m_taxReturn.GetTaxSystem().TaxSystemInfo.Year.ToString();
            m_taxSystem = m_taxReturn.GetTaxSystem().TaxSystemInfo.ShortCode;

            _reverseMapHelper = new ReverseMapHelper(returnObject);

            //Prepare the data
            PrepareEstimateData();

            // The document is created empty. Pages are added only when buffered content is
            // flushed, so a report with no printable entries has no pages.
            m_estimateReportFxDocument = new FxControlLibrary.Lite.Model.FixedDocument();

            // 420829 Using Comma or not
            if (m_taxReturn.SysVars._commas == 1)
            {
                // Only a setting of exactly 1 turns comma grouping on; any other value leaves it
                // off.
                m_comma = true;
            }

            // 420830 Using Pennies or not
            if (m_taxReturn.SysVars._pennies == 1)
            {
                m_pennies = true;
            }
        }
        #endregion

        #region public properties
        /// <summary>
        /// Gets the Fixed Page containing the Masking Information
        /// </summary>
        public System.Windows.Documents.FixedPage LaserMaskFixedPage
        {
            get
            {
                // Each read asks ReportingHelper for the mask page built from the SPL_000481.XAML
                // resource for this return.
                return ReportingHelper.GetLaserMaskXAML("SPL_000481.XAML", m_taxReturn);
            }
        }

        /// <summary>
        /// Gets the Fixed Page Containing masking information.
        /// </summary>
        public FxControlLibrary.Lite.Model.FixedPage LaserMaskFxFixedPage
        {
            get
            {
                // Fx model counterpart of LaserMaskFixedPage. AddPage reads this property once for
                // each new report page.
                return ReportingHelper.GetFxLaserMaskXAML(m_taxReturn, "SPL_000481.XAML");
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Gets the Field Estimate Report
        /// </summary>
        /// <returns>Fixed Document Instance</returns>
        public FxControlLibrary.Lite.Model.FixedDocument GetFieldEstimateReportFxDocument()
        {
            // The same flag decides in CreateHeaderContent whether the Form/Sheet/Box column
            // heading is printed, so the header and body layouts stay in step.
            if (m_taxReturn.SysVars._wsViewActive != 0)
            {
                PrepareWorksheetEstimateData();
            }
            else
            {
                PrepareReportContent();
            }
           

            return m_estimateReportFxDocument;
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Turns raw estimate entries into report rows and sorts them ascending with
        /// EstimatesComparer. Null entries are dropped, and so are entries whose report item lacks
        /// a form number above zero, a form name or a menu name. A null list gives an empty
        /// collection.
        /// </summary>
        private EstimateReportDataCollection SortEstimateReport(List<IEstimateReportEntry> reportList)
        {
            EstimateReportDataCollection reportData = new EstimateReportDataCollection();

            if (reportList == null)
            {
                return reportData;
            }

            foreach (var estimateReportEntry in reportList)
            {
                ReportItem eachReportItem = null;
                if (estimateReportEntry == null)
                {
                    continue;
                }

                // The cached item is used only when the named property is set and the cache holds
                // a ReportItem. Otherwise the reverse-map lookup runs and its result is stored
                // under "reportitem", so later calls reuse it.
                if (estimateReportEntry.GetNamedProperty("reportitem") != null && estimateReportEntry.CustomDataCache["reportitem"] is ReportItem)
                {
                    eachReportItem = estimateReportEntry.GetNamedProperty("reportitem") as ReportItem;
                }
                else
                {
                    eachReportItem = _reverseMapHelper.GetInterviewReportFieldInfo(estimateReportEntry);
                    estimateReportEntry.SetNamedProperty("reportitem", eachReportItem);
                }

                if (eachReportItem == null || eachReportItem.ViewFormNumber <= 0 || string.IsNullOrEmpty(eachReportItem.ViewFormName) || string.IsNullOrEmpty(eachReportItem.MenuName))
                {
                    continue;
                }

                // Government estimates carry no sheet or box: sheet is 0 and box is empty. For
                // other entries the box text is upper-cased and "BOX " is removed, so "Box 14"
                // becomes "14".
                EstimateReportData eachData = new EstimateReportData()
                {
                    Description = estimateReportEntry.Caption,
                    FxControlName = eachReportItem.ControlName,
                    Value = estimateReportEntry.Value,
                    ViewFormNumber = eachReportItem.ViewFormNumber,
                    SheetNum = estimateReportEntry.EstimateData.IsGovtEstimate ? 0 : eachReportItem.ViewFormSheet,
                    BoxNum = estimateReportEntry.EstimateData.IsGovtEstimate ? string.Empty : eachReportItem.BoxNumber.ToUpper().Replace("BOX ", string.Empty),
                    EntityNumber = estimateReportEntry.InterviewFieldInfo.EntityOccuranceNumber
                };

                // The form name goes through SetFormName. The ViewFormName property is then
                // overwritten with the menu name, which PrepareEstimateReport prints in the Form
                // column.
                eachData.SetFormName(eachReportItem.ViewFormName);
                eachData.ViewFormName = eachReportItem.MenuName;
                reportData.Add(eachData);
            }

            if (reportData.Count >= 0)
            {
                // The sort type and order are set on the collection before Sort is called with the
                // comparer.
                reportData.SortObjectType = typeof(EstimateReportData);
                reportData.SortingOrder = SortOrder.Ascending;
                reportData.Sort(new EstimatesComparer());
            }

            return reportData;
        }

        /// <summary>
        /// Creates FixedDocument of Field Estimate Report
        /// </summary>
        private void PrepareReportContent()
        {
            // No estimate entries means no pages are added to the document.
            if (m_estimateReportInfoList == null || m_estimateReportInfoList.Count <= 0)
            {
               return;
            }

            List<IEstimateReportEntry> estimateDataList = m_estimateReportInfoList.Cast<IEstimateReportEntry>().ToList();
            EstimateReportDataCollection reportItems = SortEstimateReport(estimateDataList);

            if (reportItems == null)
            {
                return;
            }

            // Each row is buffered and may trigger a page flush. Rows after the last flush stay in
            // m_content.
            foreach (var reportData in reportItems.GetCollection())
            {
                PrepareEstimateReport(reportData);
            }

            // Flushes the rows left after the loop onto a final page with its header.
            if (m_content.Length > 0)
            {
                CreateNewPage();
                AddData();
            }
        }

        /// <summary>
        /// Prepare estimate Data
        /// </summary>
        private void PrepareEstimateData()
        {
            // Leaves m_estimateReportInfoList null when the return has no estimate report or no
            // items. Both layout paths then return without adding pages.
            if (m_taxReturn == null || m_taxReturn.AnnotationReportManager.EstimateReport == null || m_taxReturn.AnnotationReportManager.EstimateReport.Items == null)
                return;
            
            //assign it to the local variable
            m_estimateReportInfoList = m_taxReturn.AnnotationReportManager.EstimateReport.Items;
        }

        /// <summary>
        /// The method to create the header content for the Field Estimate Report
        /// </summary>        
        private void CreateHeaderContent()
        {
            // Getting the current date time
            string currentDateTime = DateTime.Now.ToShortDateString();

            // C13772 - Requirement is to leave no extra spaces between Client ID, Field Estimate report and date
            // and right align certain report items
            // specify the space length for adjusting, the new space fit to the new font 
            string leftSpaceLengthStr = new string(' ', 8);
            string rightSpaceLengthStr = new string(' ', 8);

            // We need to bring space to work both in hardware and printer driver
            string refHeaderString = String.Format("{0}{1,-27}{2,21}{3,28}{4}",
                                                   leftSpaceLengthStr,
                                                   m_clientID,
                                                   "Field Estimate Report",
                                                   currentDateTime,
                                                   rightSpaceLengthStr);

            // The title line above is made of 8 spaces, the client ID left-aligned in 27
            // characters, the 21-character title right-aligned in 21, the current-culture short
            // date right-aligned in 28, and 8 trailing spaces. That gives 92 characters when the
            // client ID fits in 27.
            StringBuilder headerString = new StringBuilder();

            headerString.AppendLine(refHeaderString);

            // Header lines count toward the page limit: two here, plus two for the column heading
            // in form layout. CreateNewPage resets the count to zero just before this, so after a
            // flush the counter starts at 2 or 4.
            m_lineCount = m_lineCount + 1;

            headerString.AppendLine(string.Empty);

            m_lineCount = m_lineCount + 1;

            if (m_taxReturn.SysVars._wsViewActive == 0)
            {
                // Preparing header with text aligned to defined characters
                string formHeading = string.Format("{0}{1,-12}{2,-7}{3,-5}{4,-32}{5,-11}",
                                                   leftSpaceLengthStr,
                                                   "Form",
                                                   "Sheet",
                                                   "Box",
                                                   "Description",
                                                   "Amount\\Text");

                headerString.AppendLine(formHeading);
                m_lineCount = m_lineCount + 1;
                headerString.AppendLine(string.Empty);
                m_lineCount = m_lineCount + 1;
            }

            // The header must come before the rows already buffered, so the buffer is rebuilt as
            // header plus the earlier content rather than appended to.
            string tempStr = m_content.ToString();

            m_content = new StringBuilder();

            m_content.Append(headerString.ToString());

            m_content.Append(tempStr);
        }

        /// <summary>
        /// Adds a page to the FixedDocument
        /// </summary>
        private void AddPage()
        {
            // Add Page to Document
            m_currentFxPage = LaserMaskFxFixedPage;
            // The page joins the document before any text is placed, and m_currentFxPage is the
            // page AddData writes to.
            m_estimateReportFxDocument.Children.Add(m_currentFxPage);
        }

        /// <summary>
        /// Method to add header
        /// </summary>
        private void AddHeader()
        {
            CreateHeaderContent();
        }

        /// <summary>
        /// Method to prepare the estimate entries on the field estimate report
        /// </summary>
        /// <param name="reportEntry"></param>
        private void PrepareEstimateReport(EstimateReportData reportEntry)
        {
            string caption = string.Empty;
            string strEstimate = string.Empty;

            // Entries with no description produce no row and are not counted toward the page.
            if (!string.IsNullOrEmpty(reportEntry.Description))
            {
                // The caption is cut to 30 characters, so a 42-character description keeps its
                // first 30.
                caption = reportEntry.Description.Length > 30 ?
                    reportEntry.Description.Substring(0, 30) : reportEntry.Description;

                // Formatting the value as per the settings
                string leftSpaceLengthStr = new string(' ', 8);
                string strValue = ApplyFormatter(reportEntry.Value.ToString());
                string pageNumber = reportEntry.ViewFormName;
                // Row layout: 8 spaces, the menu name left-aligned in 12, sheet and box
                // right-aligned in 4 each, the caption left-aligned in 35 and the formatted value
                // right-aligned in 10. Longer values widen the line rather than being cut.
                strEstimate = String.Format("{0}{1,-12} {2,4} {3,4}  {4,-35} {5,10}",
                                            leftSpaceLengthStr,
                                            pageNumber,
                                            reportEntry.SheetNumber,
                                            reportEntry.BoxNumber,
                                            caption,
                                            strValue);

                // The page check runs before the row is appended. A full buffer is flushed onto a
                // new page with its header and then cleared, so this row starts the next buffer.
                if (m_lineCount >= FixedPageSettings.MaxLines)
                {
                    CreateNewPage();
                    AddData();
                    m_content = new StringBuilder();
                }

                m_content.AppendLine(strEstimate);
                m_lineCount += 1;
            }
        }

        /// <summary>
        /// Formats numeric text according to the comma and pennies settings. Text that does not
        /// parse as a double is returned unchanged.
        /// </summary>
        private string ApplyFormatter(string value)
        {
            double doubleValue;
            var isDoubleVal = double.TryParse(value, out doubleValue);
            string strValue = value;
            if (isDoubleVal)
            {
                if (m_comma)
                {
                    // N adds the current culture's group separators and its default number of
                    // decimal places.
                    strValue = string.Format("{0:N}",
                                                    Convert.ToDouble(strValue));
                }

                if (m_pennies)
                {
                    strValue = string.Format("{0:F}",
                                                    Convert.ToDouble(strValue));
                }
            }

            return strValue;
        }

        /// <summary>
        /// Writes the buffered content lines as text blocks on the current page
        /// </summary>
        private void AddData()
        {
            // Splits the buffer into lines. AppendLine ends the buffer with a newline, so the last
            // element is an empty string, and it also becomes a text block.
            string[] lines = Regex.Split(m_content.ToString(), Environment.NewLine);
            foreach (var line in lines)
            {
                var textBlock = new TextBlock();
                textBlock.Width = FixedPageSettings.PageWidth;
                textBlock.CustomFontSize = 12;
                textBlock.FontType = "MELRILIXCourier10";
                // Every line starts at the same left position; only Top changes between lines.
                textBlock.Left = originX;
                textBlock.Top = originY;
                // Any stray CR or LF left by the split is trimmed from the end of the line.
                textBlock.Text = line.TrimEnd('\r', '\n');

                m_currentFxPage.Children.Add(textBlock);

                // Advances 14.5 units per line, so the third line of a page sits at 40 + 2 × 14.5
                // = 69.
                originY = originY + originYInc;
            }
        }

        /// <summary>
        /// Method to create a new page
        /// </summary>
        private void CreateNewPage()
        {
            // Resets the vertical position so the new page's lines start at the top. The order
            // below matters: the page is added first so AddData writes to it, and the counter is
            // reset before AddHeader so the header lines are counted for this page.
            originY = 40;
            // Incrementing Page Count
            m_pageCount = m_pageCount + 1;

            //Adding Page
            AddPage();

            // Reset Line Counter
            m_lineCount = 0;

            // Add Header
            AddHeader();
        }

        /// <summary>
        /// Flushes the buffer onto a new page once the line count reaches
        /// FixedPageSettings.MaxLines, then clears it. The worksheet layout calls it after section
        /// and field lines.
        /// </summary>
        private void CheckAndCreateNewPage()
        {
            if (m_lineCount >= FixedPageSettings.MaxLines)
            {
                CreateNewPage();
                AddData();
                m_content = new StringBuilder();
            }
        }

        /// <summary>
        /// Writes a "Name: entity" line at the given indent. The line is counted but not
        /// page-checked, so the following section or field line triggers any flush.
        /// </summary>
        private void PrepareWorkSheetEntityName(string wsTitle, int marigin)
        {
            var margnStr = new string(' ', marigin);
            m_content.AppendLine(string.Format("{0}{1}: {2}", margnStr, "Name", wsTitle));

            m_lineCount++;
        }

        /// <summary>
        /// Writes a "Worksheet: title" line at the given indent, counted but not page-checked.
        /// </summary>
        private void PrepareWorkSheetTitle(string wsTitle, int marigin)
        {
            var margnStr = new string(' ', marigin);
            m_content.AppendLine(string.Format("{0}{1}: {2}", margnStr, "Worksheet", wsTitle));

            m_lineCount++;
        }

        /// <summary>
        /// Writes a "Section: name" line, then checks for a page break.
        /// </summary>
        private void PrepareSection(string section, int marigin)
        {
            var margnStr = new string(' ', marigin);
            m_content.AppendLine(string.Format("{0}{1}: {2}", margnStr, "Section", section));

            m_lineCount++;
            CheckAndCreateNewPage();
        }

        /// <summary>
        /// Worksheet field: an optional field-name line, then a Description line. The caption is
        /// padded or cut so that indent, caption and value share the 62-character budget.
        /// </summary>
        private void PrepareField(IEstimateReportEntry field, int margin)
        {
            var margnStr = new string(' ', margin);

            if (!string.IsNullOrEmpty(field.EstimateData.FieldName))
            {
                m_content.AppendLine(string.Format("{0}{1}", margnStr, field.EstimateData.FieldName));
            }

            // The line is counted even when the field name is empty and nothing was appended.
            m_lineCount++;
            CheckAndCreateNewPage();

            var formattedValue = ApplyFormatter(field.Value.ToString());//For worksheet line 4 fmt number
            var caption = string.Empty;
            // When indent plus value length reaches 62, the caption stays empty and only the value
            // follows "Description:". For example, indent 8 and value "1,234.00" give 16, so the
            // caption "Wages" gets 62 − 16 − 5 = 41 dots.
            if (margin + formattedValue.Length < MaxCaptionLength)
            {
                caption = GetFormattedCaptionString(field.Caption, formattedValue.Length + margin);
            }

            m_content.AppendLine(string.Format("{0}Description: {1} {2}", margnStr, caption, formattedValue));

            m_lineCount++;
        }

        /// <summary>
        /// Government estimate field: one Description line at the given indent. The count is raised
        /// once before the page check and again after the line is appended.
        /// </summary>
        private void PrepareField(EstimateReportData field, int marigin)
        {
            var formattedValue = ApplyFormatter(field.Value.ToString());//For worksheet line 4 fmt number
            var margnStr = new string(' ', marigin);
            var caption = string.Empty;
            if (marigin + formattedValue.Length < MaxCaptionLength)
            {
                caption = GetFormattedCaptionString(field.Description, formattedValue.Length + marigin);
            }

            m_lineCount++;
            CheckAndCreateNewPage();
            m_content.AppendLine(string.Format("{0}Description: {1} {2}", margnStr, caption, formattedValue));
            m_lineCount++;
        }

        /// <summary>
        /// Fits a caption into MaxCaptionLength minus nonCaptionLength characters. Overlong
        /// captions lose a trailing date-time text or are cut, short ones are padded with dots, and
        /// an empty caption becomes all dots. The cut needs nonCaptionLength under 62, which both
        /// callers ensure before calling.
        /// </summary>
        private string GetFormattedCaptionString(string caption, int nonCaptionLength)
        {
            if (!string.IsNullOrEmpty(caption))
            {
                int captionLength = caption.Length;

                var generatedStringLength = captionLength + nonCaptionLength;
                if (generatedStringLength > MaxCaptionLength)
                {
                    DateTime date;
                    // When the last 17 characters parse as a DateTime, they are shortened before
                    // any cut. For example, nonCaptionLength 20 and a 50-character caption give
                    // 70; 70 − 9 = 61 is not over 62, so only the last 8 characters go, leaving 42
                    // + 20 = 62.
                    if ((caption.Length > DateTimeLength) &&
                        (DateTime.TryParse(caption.Substring(caption.Length - DateTimeLength, DateTimeLength), out date)))
                    {
                        //cut the last datetimestring and
                        caption = ((generatedStringLength - 9) > MaxCaptionLength)
                                      ? caption.Substring(0, caption.Length - DateTimeLength)
                                      : caption.Substring(0, caption.Length - 8);
                    }
                    generatedStringLength = caption.Length + nonCaptionLength;
                }

                // For example, a 60-character caption with the same date suffix gives 80; 71 is
                // over 62, so all 17 characters go. 43 + 20 = 63 is still too long, so the caption
                // is cut to 42.
                if (generatedStringLength > MaxCaptionLength)
                {
                    //cut the remaining description
                    caption = caption.Substring(0, MaxCaptionLength - nonCaptionLength);
                }
                else if (generatedStringLength < MaxCaptionLength)
                {
                    //add the dotted line
                    caption += new string('.', MaxCaptionLength - generatedStringLength);
                }

                return caption;
            }
            else
            {
                // For an empty or null caption, the space is filled with dots, or nothing is
                // returned when no room is left.
                if (nonCaptionLength < MaxCaptionLength)
                {
                    return new string('.', MaxCaptionLength - nonCaptionLength);
                }

            }
            return string.Empty;
        }



        /// <summary>
        /// Writes one colon-separated trace line per estimate entry, holding its worksheet,
        /// section, occurrence, entity and field placement values.
        /// </summary>
        private void GenerateWorksheetLog()
        {
            foreach (IEstimateReportEntry ese in m_estimateReportInfoList)
            {
                Trace.WriteLine(ese.EstimateData.WorksheetName + ":" + ese.EstimateData.SectionName + ":" + ese.Occurance.ToString() + ":" + ese.TypeCodedFieldIndex.ToString() + ":" + ese.EstimateData.EntityName + ":" + ese.EstimateData.FieldName + ":" + ese.WorksheetFieldInfo.WorksheetNumberParent.ToString() + ":" + ese.WorksheetFieldInfo.WorksheetNumberTarget.ToString() + ":" + ese.WorksheetFieldInfo.SectionNumber.ToString() + ":" + ese.WorksheetFieldInfo.OccurrenceNumberParent.ToString() + ":" + ese.WorksheetFieldInfo.OccurrenceNumberChild.ToString() + ":" + ese.WorksheetFieldInfo.ChildSectionOrder.ToString() + ":" + ese.WorksheetFieldInfo.SectionOrder.ToString() + ":" + ese.WorksheetFieldInfo.SectionInstance.ToString());
            }
        }

        /// <summary>
        /// Resolves display names for an entry's worksheet and section, starting from the names in
        /// its estimate data. With parent set, section number 0 is used in the lookup; otherwise
        /// the entry's own section number is used. If no record is found, the estimate data names
        /// are returned and FieldOnChildWS keeps its default.
        /// </summary>
        private WorksheetMetaInfo GetWorkSheetMetaInfo(IEstimateReportEntry esEntry, bool parent)
        {
            var wsMetaInfo = new WorksheetMetaInfo();
            wsMetaInfo.WSName = esEntry.EstimateData.WorksheetName;
            wsMetaInfo.SectionName = esEntry.EstimateData.SectionName;
            var sno = parent ? (ushort)0 : esEntry.WorksheetFieldInfo.SectionNumber;
            var wsRecord = ReportingHelper.GetWorksheetRecord(m_taxYear, m_taxSystem, (int)esEntry.WorksheetFieldInfo.WorksheetNumberParent, sno, esEntry.WorksheetFieldInfo.ChildSectionOrder);
            if (wsRecord == null)
            {
                return wsMetaInfo;
            }

            if (!string.IsNullOrEmpty(wsRecord.Description))
            {
                wsMetaInfo.WSName = wsRecord.Description;
            }

            var wsSectionDescription = ReportingHelper.GetWSSectionDescriptions(wsRecord, esEntry.WorksheetFieldInfo.SectionOrder);
            // FieldOnChildWS is true when the record found has a different number from the entry's
            // parent worksheet. The layout prints this as a nested Worksheet heading.
            wsMetaInfo.FieldOnChildWS = esEntry.WorksheetFieldInfo.WorksheetNumberParent != wsRecord.Number;

            if (!string.IsNullOrEmpty(wsSectionDescription))
            {
                wsMetaInfo.SectionName = wsSectionDescription;
            }

            return wsMetaInfo;
        }

        /// <summary>
        /// Returns the description of the entry's occurrence on the parent worksheet's entity
        /// panel. It returns an empty string when there is no record or no entity panel, and null
        /// when there is no view binder, no occurrence or no matching occurrence. Callers treat
        /// both results as no name.
        /// </summary>
        private string GetEntityName(IEstimateReportEntry esEntry)
        {
            var wsRecord = ReportingHelper.GetWorksheetRecord(m_taxYear, m_taxSystem, (int)esEntry.WorksheetFieldInfo.WorksheetNumberParent);
            if (wsRecord == null || !wsRecord.EntityPanel)
            {
                return string.Empty;
            }

            var entInfo = esEntry.WorksheetFieldInfo;
            var wsBinderParent = new MELRILIX.Tax.Library.WsViewBinder.MetaData.WsViewBinderProvider(m_taxReturn.GetTaxSystem().TaxSystemInfo).GetViewBinder(entInfo.WorksheetNumberParent, m_taxReturn, WsBinderMode.Normal, false);
            if (wsBinderParent == null)
            {
                return null;
            }
            var occList = wsBinderParent.GetOccList();

            if (occList == null || occList.Count == 0)
            {
                return null;
            }

            // Matches on occurrence number, and the first match is used.
            var entity = occList.Find(x => x.Occ == esEntry.Occurance);

            if (entity == null)
            {
                return null;
            }

            return entity.Description;
        }

        /// <summary>
        /// Worksheet layout. Non-government entries are grouped by parent worksheet number, then by
        /// effective section order, then by occurrence, then by section order, each ascending.
        /// Government entries follow as form-name and field pairs.
        /// </summary>
        private void PrepareWorksheetEstimateData()
        {
            if (m_estimateReportInfoList == null)
            {
                return;
            }

            var reportEntries = m_estimateReportInfoList.Cast<IEstimateReportEntry>().ToList().FindAll(e => !e.EstimateData.IsGovtEstimate);

            const int Offset3 = 3;
            const int Offset6 = 6;
            foreach (var worksheetGroup in from x in reportEntries
                                          group x by x.WorksheetFieldInfo.WorksheetNumberParent into y
                                          orderby y.Key
                                          select y)
            {
                const int WorksheetMargin = 2;

                //WorkSheet Nmae
                var worksheetMetaInfo = GetWorkSheetMetaInfo(worksheetGroup.First(), true);

                PrepareWorkSheetTitle(worksheetMetaInfo.WSName, WorksheetMargin);

                // The effective section order is the child section order unless that is −1, in
                // which case the section order is used. Meta info is resolved here for each entry,
                // so each entry makes its own worksheet-record lookup.
                foreach (var sectionGroup in from x in worksheetGroup
                                             select new { sectionorder = x.WorksheetFieldInfo.ChildSectionOrder == -1 ? x.WorksheetFieldInfo.SectionOrder : x.WorksheetFieldInfo.ChildSectionOrder, estimateEntry = x, WSInfo = GetWorkSheetMetaInfo(x, false) }
                                                 into y
                                                 orderby y.sectionorder
                                                 group y by y.sectionorder into z
                                                 orderby z.Key
                                                 select z)
                {

                    foreach (var filterGroups in from x in sectionGroup
                                                 group x by x.estimateEntry.Occurance into y
                                                orderby y.Key
                                                 select y)
                    {
                        var groupedData = (from x in filterGroups group x by x.estimateEntry.WorksheetFieldInfo.SectionOrder into y orderby y.Key select y);

                        var fieldMargin = 0;
                        // The entity name and child-worksheet state come from the first entry of
                        // the occurrence and apply to all of its sections.
                        var entityName = this.GetEntityName(groupedData.First().First().estimateEntry);

                        if (!string.IsNullOrEmpty(entityName))
                        {
                            // With an entity name and a child worksheet, fieldMargin becomes 6:
                            // Name sits at 5, the child Worksheet title at 8, Section at 11 and
                            // fields at 14. With neither, sections are at 5 and fields at 8.
                            fieldMargin = Offset3;

                            PrepareWorkSheetEntityName(entityName, WorksheetMargin + fieldMargin);
                        }

                        if (groupedData.First().First().WSInfo.FieldOnChildWS)
                        {
                            fieldMargin += Offset3;

                            PrepareWorkSheetTitle(groupedData.First().First().WSInfo.WSName, WorksheetMargin + fieldMargin);
                        }

                        foreach (var sectionInstanceGroup in groupedData)
                        {
                            // The section heading uses the first entry's meta info for this
                            // section-order group.
                            var wsInfo = sectionInstanceGroup.First().WSInfo;

                            PrepareSection(wsInfo.SectionName, WorksheetMargin + fieldMargin + Offset3);

                            foreach (var estData in sectionInstanceGroup)
                            {
                                PrepareField(estData.estimateEntry, WorksheetMargin + fieldMargin + Offset6);
                            }
                        }
                    }
                }
            }

            // Government estimates are printed after all worksheets, sorted as in the form layout.
            // Each gets its form's menu name at indent 2 and a field line at indent 8.
            var genEntries = m_estimateReportInfoList.Cast<IEstimateReportEntry>().ToList().FindAll(x => x.EstimateData.IsGovtEstimate);
            if (genEntries.Count > 0)
            {
                EstimateReportDataCollection governmentEstimates = SortEstimateReport(genEntries);
                foreach (var govtEntry in governmentEstimates.GetCollection())
                {
                    var wso = 2;
                    PrepareGovernmentFormName(govtEntry, wso);
                    PrepareField(govtEntry, 8);
                }
            }

            // Flushes the remaining lines onto a final page.
            if (m_content.Length > 0)
            {
                CreateNewPage();
                AddData();
            }
        }

        /// <summary>
        /// Writes the menu name for the entry's form number at the given indent, counted but not
        /// page-checked.
        /// </summary>
        private void PrepareGovernmentFormName(EstimateReportData govtEntry, int defaultOffset)
        {
            var margnStr = new string(' ', defaultOffset);
            var menu = ReportingHelper.GetMenuName(m_taxYear, m_taxSystem, (int)govtEntry.ViewFormNumber);
            m_content.AppendLine(string.Format("{0}{1}", margnStr, menu));
            m_lineCount++;
        }


        /// <summary>
        /// Set by the first Dispose call; later calls change nothing.
        /// </summary>
        private bool _disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// To Dispose the Objects
        /// </summary>
        /// <param name="disposing">Indicator</param>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "m_estimateReportFxDocument")]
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
