/*
 * Builds a paged, fixed-layout Input Override Report for a tax return. Entries from the return's
 * annotation report manager first get worksheet, section and field names from a reverse-map
 * lookup. They are then grouped by parent worksheet, occurrence and section, and each group writes
 * indented text lines into one shared StringBuilder while a line counter runs. When the counter
 * reaches the page limit, a header is put in front of the buffered lines and each line becomes a
 * text block on a new page of the FixedDocument. Field values are formatted by the return's comma,
 * negative-bracket and pennies settings.
 */
using MELRILIX.Print.Entities;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Print.FxControlLibrary.Lite.Builder;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Utils;
using MELRILIX.Print.Interface;
using MELRILIX.Tax.Library.Shared.AnnotationFramework;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework.Interfaces;
using MELRILIX.Tax.UI.Entities.FormDef;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.RegularExpressions;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// The document, content buffer and line count live on the instance and are not reset when a
    /// report run starts, so each run builds on whatever the instance already holds.
    /// </summary>
    public class WorkSheetInputOverridesBuilder : IDisposable
    {
        #region global_members  
        private IReturn m_return;
        private ISortableCollectionBase<IInputOverrideReportEntry> m_overrideReportInfoList;
        private int m_pageCount;
        /// <summary>
        /// Counts lines appended since the last page break, including the two header lines that
        /// CreateHeaderContent adds.
        /// </summary>
        private int m_lineCount;
        /// <summary>
        /// Holds lines not yet placed on a page; CreateHeaderContent rebuilds it with the header in
        /// front, and CheckAndCreateNewPage swaps in an empty one after each flush.
        /// </summary>
        private StringBuilder m_content = new StringBuilder();
        private string m_clientID = string.Empty;
        private FixedDocument m_overridesFxDocument;
        private FixedPage m_currentFxPage;
        private double originX = 11;
        /// <summary>
        /// Top of the next text block; reset to 40 per page and advanced by originYInc per line, so
        /// the 56th line sits at 40 + 55 × 14.5 = 837.5.
        /// </summary>
        private double originY = 40;
        private double originYInc = 14.5;
        private const int MAXLINES = 56;
        private bool m_comma;
        private bool m_negativeNosinBrackets;
        private bool m_pennies;
        private ReverseMapHelper _reverseMapHelper;
        /// <summary>
        /// Report items whose unit equals this value get no unit prefix on their worksheet name.
        /// </summary>
        private const string FederalUnit = "FD";
        private bool _disposed;
        #endregion
        #region constructor  
        public WorkSheetInputOverridesBuilder(IReturn taxReturn)
        {
            m_return = taxReturn;
            m_clientID = m_return.ReturnInfo.GetClientID();
            _reverseMapHelper = new ReverseMapHelper(m_return);
            m_overridesFxDocument = new FixedDocument();
            // Each flag becomes true only when its setting is exactly 1; any other value leaves it
            // false.
            if (taxReturn.SysVars._commas == 1)
                m_comma = true;
            if (taxReturn.SysVars._negParents == 1)
                m_negativeNosinBrackets = true;
            if (taxReturn.SysVars._pennies == 1)
                m_pennies = true;
        }

        #endregion

        #region methods
        public FixedDocument GetInteractiveInputOverrideReport()
        {
            // Returns null rather than an empty document when the return, its override report or
            // the report's item list is missing.
            if (m_return == null || m_return.AnnotationReportManager.InputOverrideReport == null || m_return.AnnotationReportManager.InputOverrideReport.Items == null)
                return null;

            m_overrideReportInfoList = m_return.AnnotationReportManager.InputOverrideReport.Items;

            // Fills m_overridesFxDocument as a side effect; the returned document is that same
            // field.
            PrepareOverridesData();

            return m_overridesFxDocument;
        }

        private void PrepareOverridesData()
        {
            // Names must be refreshed before grouping, because the worksheet, section and field
            // headings read InputOverrideData.
            RefreshInputOverrideData();
            Dictionary<uint, List<IInputOverrideReportEntry>> overridesDataByWorksheets = GroupByWorkSheets();
            PrepareWorkSheetReport(overridesDataByWorksheets);
        }

        private bool RefreshInputOverrideData()
        {
            // Returns false without touching anything when there are no entries or no lookup
            // helper.
            if (m_overrideReportInfoList == null || m_overrideReportInfoList.Count == 0 || _reverseMapHelper == null)
                return false;

            bool _isUpdated = false;
            for (int i = 0; i < m_overrideReportInfoList.Count; i++)
            {
                if (m_overrideReportInfoList[i] != null)
                {
                    MELRILIX.Tax.UI.Shared.Entities.ReportItem reportItem = null;
                    IWorksheetFieldInfo worksheetFieldInfo = m_overrideReportInfoList[i].WorksheetFieldInfo;
                    if (worksheetFieldInfo != null && !worksheetFieldInfo.IsEmpty)
                    {
                        try
                        {
                            // A ChildSectionOrder of -1 selects the plain worksheet lookup; any
                            // other value uses the detail lookup, which also takes the target
                            // worksheet, child occurrence, row and alternate worksheet.
                            if (worksheetFieldInfo.ChildSectionOrder != -1)
                            {
                                reportItem = _reverseMapHelper.GetWSDetailReportItem((int)worksheetFieldInfo.WorksheetNumberParent, (int)worksheetFieldInfo.WorksheetNumberTarget, (int)worksheetFieldInfo.SectionNumber,
                                        worksheetFieldInfo.OccurrenceNumberParent,
                                        worksheetFieldInfo.OccurrenceNumberChild, m_overrideReportInfoList[i].Occurance,
                                       (int)m_overrideReportInfoList[i].TypeCodedFieldIndex, m_overrideReportInfoList[i].FormNumber, worksheetFieldInfo.ChildSectionOrder,
                                       worksheetFieldInfo.SectionOrder, worksheetFieldInfo.SectionInstance, worksheetFieldInfo.AlternateWorksheet, worksheetFieldInfo.RowNumber, worksheetFieldInfo.ParentSectionInstance);
                            }
                            else
                            {
                                reportItem = _reverseMapHelper.GetWSReportItem((int)worksheetFieldInfo.WorksheetNumberParent, (int)worksheetFieldInfo.SectionNumber,
                                       worksheetFieldInfo.OccurrenceNumberParent, m_overrideReportInfoList[i].Occurance,
                                       (int)m_overrideReportInfoList[i].TypeCodedFieldIndex, m_overrideReportInfoList[i].FormNumber, worksheetFieldInfo.SectionInstance, worksheetFieldInfo.SectionOrder);
                            }
                        }
                        catch (IndexOutOfRangeException exc)
                        {
                            // Only IndexOutOfRangeException is caught and logged with the lookup
                            // keys; reportItem then stays null, so the entry keeps its earlier
                            // names. Other exceptions propagate.
                            LoggingHelper.LogException(exc, string.Format("RefreshInputOverrideData - WSNumberParent:{0}, SectionNumber:{1}, OccNumberParent:{2},Occurance:{3}, TypeCodedFieldIndex:{4}, FormNumber:{5}, SectinoInstance:{6}, SectionOrder{7}", worksheetFieldInfo.WorksheetNumberParent, worksheetFieldInfo.SectionNumber,
                                           worksheetFieldInfo.OccurrenceNumberParent, m_overrideReportInfoList[i].Occurance,
                                           m_overrideReportInfoList[i].TypeCodedFieldIndex, m_overrideReportInfoList[i].FormNumber, worksheetFieldInfo.SectionInstance, worksheetFieldInfo.SectionOrder));

                        }
                        if (reportItem != null)
                        {
                            // For example, unit "XY" with menu name "Wages" gives "XY Wages",
                            // while unit "FD" gives just "Wages".
                            m_overrideReportInfoList[i].InputOverrideData.WorksheetName = reportItem.Unit != FederalUnit ? reportItem.Unit + " " + reportItem.MenuName : reportItem.MenuName;
                            m_overrideReportInfoList[i].InputOverrideData.SectionName = reportItem.SectionName;
                            m_overrideReportInfoList[i].InputOverrideData.FieldName = reportItem.FieldName;
                            m_overrideReportInfoList[i].InputOverrideData.Row = reportItem.Row;
                            m_overrideReportInfoList[i].InputOverrideData.Column = reportItem.Column;
                            _isUpdated = true;
                        }
                    }
                }
            }
            // True when at least one entry received names from the lookup.
            return _isUpdated;
        }

        private Dictionary<uint, List<IInputOverrideReportEntry>> GroupByWorkSheets()
        {
            Dictionary<uint, List<IInputOverrideReportEntry>> overridesDataByWorksheets_wsNumberParent = new Dictionary<uint, List<IInputOverrideReportEntry>>();
            foreach (IInputOverrideReportEntry ovEntry in m_overrideReportInfoList)
            {
                List<IInputOverrideReportEntry> ovEntryList;
                // Keyed by WorksheetNumberParent cast to uint; entries keep their list order
                // inside each group.
                if (overridesDataByWorksheets_wsNumberParent.TryGetValue((uint)ovEntry.WorksheetFieldInfo.WorksheetNumberParent, out ovEntryList))
                {
                    ovEntryList.Add(ovEntry);
                }
                else
                {
                    List<IInputOverrideReportEntry> newOvEntryList = new List<IInputOverrideReportEntry>();
                    newOvEntryList.Add(ovEntry);
                    overridesDataByWorksheets_wsNumberParent.Add((uint)ovEntry.WorksheetFieldInfo.WorksheetNumberParent, newOvEntryList);
                }

            }
            return overridesDataByWorksheets_wsNumberParent;
        }

        private Dictionary<uint, List<IInputOverrideReportEntry>> GroupByEntity(List<IInputOverrideReportEntry> valueList)
        {
            Dictionary<uint, List<IInputOverrideReportEntry>> entityItems = new Dictionary<uint, List<IInputOverrideReportEntry>>();
            foreach (IInputOverrideReportEntry ovEntryinnerItem in valueList)
            {
                List<IInputOverrideReportEntry> innerItem;
                // Splits one worksheet's entries by Occurance, so each occurrence of a worksheet
                // gets its own name heading.
                if (entityItems.TryGetValue(ovEntryinnerItem.Occurance, out innerItem))
                {
                    innerItem.Add(ovEntryinnerItem);
                }
                else
                {
                    List<IInputOverrideReportEntry> newovEntryList = new List<IInputOverrideReportEntry>();
                    newovEntryList.Add(ovEntryinnerItem);
                    entityItems.Add(ovEntryinnerItem.Occurance, newovEntryList);
                }
            }
            return entityItems;
        }

        private Dictionary<ushort, List<IInputOverrideReportEntry>> GroupBySection(List<IInputOverrideReportEntry> entityItem)
        {
            Dictionary<ushort, List<IInputOverrideReportEntry>> sectionItems = new Dictionary<ushort, List<IInputOverrideReportEntry>>();
            foreach (IInputOverrideReportEntry ovEntryinnerItem in entityItem)
            {
                List<IInputOverrideReportEntry> innerItem;
                // Splits one occurrence's entries by SectionNumber; each resulting list is printed
                // under a single section heading.
                if (sectionItems.TryGetValue(ovEntryinnerItem.WorksheetFieldInfo.SectionNumber, out innerItem))
                {
                    innerItem.Add(ovEntryinnerItem);
                }
                else
                {
                    List<IInputOverrideReportEntry> newovEntryList = new List<IInputOverrideReportEntry>();
                    newovEntryList.Add(ovEntryinnerItem);
                    sectionItems.Add(ovEntryinnerItem.WorksheetFieldInfo.SectionNumber, newovEntryList);
                }

            }
            return sectionItems;
        }


        #region Written
        private void PrepareWorkSheetReport(Dictionary<uint, List<IInputOverrideReportEntry>> ovDataByWorksheets)
        {
            // Groups are visited in the order the dictionary enumerates them, which sets the order
            // of worksheets on the page.
            foreach (List<IInputOverrideReportEntry> workSheetItem in ovDataByWorksheets.Values)
            {
                int marginsForWorkSheetTitle = 2;

                // The heading is taken from the first entry of the group; the other entries are
                // assumed to share it.
                PrepareWorkSheetTitle(workSheetItem[0].InputOverrideData.WorksheetName, marginsForWorkSheetTitle);

                foreach (List<IInputOverrideReportEntry> entityItem in GroupByEntity(workSheetItem).Values)
                {
                    int marginsForEntityName = 0;
                    if (!string.IsNullOrEmpty(entityItem[0].InputOverrideData.EntityName))
                    {
                        // Indents trace as follows: title 2; with an entity name, name 5, section
                        // 10 and fields 13; without one, section 5 and fields 8.
                        marginsForEntityName = marginsForWorkSheetTitle + 3;
                        PrepareEntityName(entityItem[0].InputOverrideData.EntityName, marginsForEntityName);
                    }

                    foreach (List<IInputOverrideReportEntry> sectionItem in GroupBySection(entityItem).Values)
                    {
                        PrepareSection(sectionItem[0].InputOverrideData.SectionName, marginsForWorkSheetTitle + marginsForEntityName + 3);

                        foreach (IInputOverrideReportEntry fieldEntry in sectionItem)
                        {
                            PrepareField(fieldEntry, marginsForWorkSheetTitle + marginsForEntityName + 6);
                        }
                    }
                }
            }

            // Flushes what is left after the last page break; when the final field has just
            // triggered a flush, the buffer is empty and no extra page is added.
            if (m_content.Length > 0)
            {
                CreateNewPage();
                AddData();
            }

        }

        private void AddData()
        {
            // The buffer ends with a line break, so the split also yields empty trailing strings,
            // and each one still takes a text block and advances originY.
            string[] lines = Regex.Split(m_content.ToString(), Environment.NewLine);
            foreach (string item in lines)
            {
                TextBlock textBlock = new TextBlock();
                textBlock.Width = FixedPageSettings.PageWidth;
                textBlock.CustomFontSize = 13;
                textBlock.FontType = "MELRILIXCourier12";
                textBlock.Left = originX;
                textBlock.Top = originY;
                // Strips any CR or LF that survives the split, so a text block never holds a line
                // break.
                textBlock.Text = item.TrimEnd('\r', '\n');
                m_currentFxPage.Children.Add(textBlock);
                originY += originYInc;
            }
        }

        private void CreateNewPage()
        {

            // The page is added before the header is built, so the following AddData writes onto
            // this new page.
            originY = 40;
            m_pageCount++;
            AddPage();

            m_lineCount = 0;

            AddHeader();

        }

        private void AddHeader()
        {
            CreateHeaderContent();
        }

        private void CreateHeaderContent()
        {
            string date = DateTime.Now.ToShortDateString();
            string titleNote = "Input Override Report";
            string leftMargin = new string(' ', 2);
            string rightMargin = new string(' ', 8);

            // With the client ID within 27 characters, the header is 2 + 27 + 30 + 30 + 8 = 97
            // characters, with the title and date right-aligned in 30-character columns.
            string header = string.Format("{0}{1,-27}{2,30}{3,30}{4}", leftMargin, m_clientID, titleNote, date, rightMargin);
            string content = m_content.ToString();
            m_content = new StringBuilder();
            m_content.AppendLine(header);
            ++this.m_lineCount;
            m_content.AppendLine();
            ++this.m_lineCount;
            // The buffered text already ends in a line break, and AppendLine adds one more after
            // it.
            m_content.AppendLine(content);
        }

        /// <summary>
        /// Adds new page to the Report document.
        /// </summary>
        private void AddPage()
        {
            // Each page starts from the laser mask layout loaded through ReportingHelper, and the
            // text blocks are drawn on top of it.
            m_currentFxPage = ReportingHelper.GetFxLaserMaskXAML(m_return, "SPL_000481.XAML");
            // Registers the font that AddData's text blocks name, unless the mask page already
            // lists it.
            if (!m_currentFxPage.Fonts.ContainsKey("MELRILIXCourier12"))
                m_currentFxPage.Fonts.Add("MELRILIXCourier12", "");

            m_overridesFxDocument.Children.Add(m_currentFxPage);
        }

        private void PrepareWorkSheetTitle(string wsTitle, int marigin)
        {
            string MarginSpace = new string(' ', marigin);

            m_content.AppendLine(string.Format("{0}{1}: {2}", MarginSpace, "Worksheet", wsTitle));
            ++m_lineCount;
        }

        private void PrepareEntityName(string entity, int marigin)
        {
            string MarginSpace = new string(' ', marigin);
            m_content.AppendLine(string.Format("{0}{1}: {2}", MarginSpace, "Name", entity));
            ++m_lineCount;
        }

        private void PrepareSection(string section, int marigin)
        {
            string MarginSpace = new string(' ', marigin);
            m_content.AppendLine(string.Format("{0}{1}: {2}", MarginSpace, "Section", section));
            ++m_lineCount;
            // Page breaks are checked only after section headings and fields, not after worksheet
            // or name headings.
            CheckAndCreateNewPage();
        }

        private void PrepareField(IInputOverrideReportEntry field, int margin)
        {
            string MarginSpace = new string(' ', margin);
            // Field names longer than 30 characters are cut to their first 30.
            string fieldName = field.InputOverrideData.FieldName.Length > 30 ? field.InputOverrideData.FieldName.Substring(0, 30) : field.InputOverrideData.FieldName;
            string fieldValue = ApplyFormatter(field.Value.ToString());

            int restrictTo = 90;// max no of chars per line   
            // The line is held to 90 characters. Margins are only 8 or 13 and names at most 30, so
            // the truncation length is at least 90 − 13 − 30 − 2 = 45.
            if (MarginSpace.Length + fieldName.Length + fieldValue.Length + 2 > restrictTo)
            {
                //if field value length is too big truncate it
                int lengthOfTruncation = restrictTo - MarginSpace.Length - fieldName.Length - 2;
                fieldValue = fieldValue.Substring(0, lengthOfTruncation);
            }
            // Dots fill the line out to exactly 90 characters, always at least 2. For example,
            // margin 8, name 30 and value 12 give 40 dots.
            string dots = new string('.', restrictTo - MarginSpace.Length - fieldName.Length - fieldValue.Length);
            // The formatted line is appended as plain text, so braces in a name or value are kept
            // as they are.
            m_content.Append(string.Format("{0}{1}{2}{3,0}", MarginSpace, fieldName, dots, fieldValue));
            m_content.AppendLine();
            ++m_lineCount;
            CheckAndCreateNewPage();
        }

        private void CheckAndCreateNewPage()
        {
            // On the first page the count starts at 0, so 56 body lines fit. A flush leaves the
            // count at 2 for the header lines just written, so later pages flush after 54 more
            // body lines.
            if (m_lineCount >= MAXLINES)
            {
                CreateNewPage();
                AddData();
                // The buffer is cleared only after AddData has placed its lines, so the header and
                // body go onto the same page.
                m_content = new StringBuilder();
            }
        }

        private string ApplyFormatter(string value)
        {
            double num;
            string returnValue = value;
            bool addBrackets = false;
            if (double.TryParse(value, out num))
            {
                // Parses the string a second time; num then holds the same value TryParse
                // produced.
                num = double.Parse(value);
                if (m_negativeNosinBrackets && num < 0)
                {
                    // The sign is dropped here and shown later as angle brackets, so the formats
                    // below only ever see a positive number.
                    num *= -1;
                    returnValue = num.ToString();
                    addBrackets = true;
                }
                if (m_comma && m_pennies)
                {
                    // For example, 1234.5 gives "1,234.50".
                    returnValue = num.ToString("#,0.00");
                }
                else if (m_pennies)
                {
                    // "#" drops the leading zero, so 0.5 gives ".50" and 1234.5 gives "1234.50".
                    returnValue = num.ToString("#.00");
                }
                else if (m_comma)
                {
                    // Rounds to a whole number, so 1234.5 gives "1,235".
                    returnValue = num.ToString("#,0");
                }
                if (addBrackets)
                {
                    // With comma and pennies both set, −1234.5 becomes "<1,234.50>"; with neither
                    // set, the brackets wrap the unformatted positive value.
                    returnValue = string.Format("<{0}>", returnValue);
                }
            }
            return returnValue;
        }
        #endregion
        #endregion
        #region IDisposable
        /// <summary>
        /// Runs the shared dispose path and stops any finalizer call for this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases all resources used by instance of <see cref="WorkSheetInputOverridesBuilder"/> class.
        /// </summary>
        /// <param name="disposing">Indicates whether garbage collector has been called Dispose or user code.</param>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "m_overridesFxDocument")]
        protected virtual void Dispose(bool disposing)
        {

            // Only marks the instance as disposed; the document and buffers stay in place for the
            // garbage collector.
            if (!this._disposed)
            {
                this._disposed = true;
            }
        }
        #endregion
    }
}
