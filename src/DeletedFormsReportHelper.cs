/*
 * Builds a deleted-forms report from a list of DeletedForms, either as an Excel workbook or as a
 * printed WPF fixed document. Both outputs carry the same header (tax year, tax system text and a
 * timestamp) followed by one row per item with release, tax authority and form. For printing,
 * GetFixedDocument splits the list stored in m_deletedForms into pages, and createvisual draws
 * each page as a grid on a canvas. The two PrintReport overloads must set m_deletedForms before
 * building the document, then add a watermark and send the result to a printer.
 */
namespace MELRILIX.Print.Printing.Classes
{
    #region NameSpaces

    using System;
    using System.Collections.Generic;
    using System.Text;
    using MELRILIX.Print.Entities;
    using Infragistics.Excel;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows;
    using System.Windows.Controls;

    #endregion NameSpaces

    #region Class

    /// <summary>
    /// Holds the header texts from construction; the form list is given later to each export or
    /// print call.
    /// </summary>
    public class DeletedFormsReportHelper
    {
        #region Variables

        /// <summary>
        /// Read only by GetFixedDocument and assigned only by the PrintReport overloads, so it
        /// stays null until one of them runs.
        /// </summary>
        private List<DeletedForms> m_deletedForms;
        /// <summary>
        /// Used in the header of both the Excel sheet and every printed page.
        /// </summary>
        private string m_taxYear = string.Empty;
        private string m_TaxSysetm = string.Empty;

        #endregion Variables

        #region Constructors

        /// <summary>
        /// Keeps only the tax year and tax system text for the headers; no form list is taken here.
        /// </summary>
        public DeletedFormsReportHelper(string reportDefaultFileName, string taxYear, string taxSysetm)
        {
            m_taxYear = taxYear;
            m_TaxSysetm = taxSysetm;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Export the Deleted Forms  in Excel
        /// </summary>
        /// <param name="deletedFormses">List of Deleted Forms  to be exported</param>
        /// <param name="strPath">Path of the Excel file to be saved</param>
        public void ExportToExcel(List<DeletedForms> deletedFormses, string strPath)
        {
            Workbook book = new Workbook();
            Worksheet sheet = book.Worksheets.Add("Deleted Forms Report");
            string fontName = FixedPageSettings.Font_MELRILIXCourier10.ToString();
            // Column widths are in the workbook's own units; column 2, which holds the form text,
            // is the widest.
            sheet.Columns[0].Width = 8000;
            sheet.Columns[1].Width = 6000;
            sheet.Columns[2].Width = 15000;
            // Arguments are first row, first column, last row, last column, so each of rows 0 to 2
            // is merged across columns 0 to 2 for one header line.
            WorksheetMergedCellsRegion r1 = sheet.MergedCellsRegions.Add(0, 0, 0, 2);
            r1.CellFormat.Font.Name = fontName;
            r1.CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
            r1.Value = "Tax Year - " + m_taxYear;
            r1.CellFormat.Alignment = HorizontalCellAlignment.Left;

            WorksheetMergedCellsRegion r2 = sheet.MergedCellsRegions.Add(1, 0, 1, 2);
            r2.CellFormat.Font.Name = fontName;
            r2.CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
            r2.Value = m_TaxSysetm;
            r2.CellFormat.Alignment = HorizontalCellAlignment.Left;

            WorksheetMergedCellsRegion r3 = sheet.MergedCellsRegions.Add(2, 0, 2, 2);
            r3.CellFormat.Font.Name = fontName;
            r3.CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
            // The timestamp is read once, when the export runs.
            r3.Value = GetDateTime();
            r3.CellFormat.Alignment = HorizontalCellAlignment.Left;
            
            // Row 3 is left empty as a gap, and row 4 holds the bold column titles.
            sheet.Rows[4].CellFormat.Font.Name = fontName;
            sheet.Rows[4].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;

            sheet.Rows[4].Cells[0].Value = "Deleted form Release";
            sheet.Rows[4].Cells[1].Value = "Tax Authority";
            sheet.Rows[4].Cells[2].Value = "Form";

            // Data starts at row index 6, leaving row 5 blank under the titles; an empty list
            // gives a sheet with the header only.
            int exportRows = 6;
            foreach (var deletedForm in deletedFormses)
            {
                sheet.Rows[exportRows].CellFormat.Font.Name = fontName;
                // Wrapping is switched off, so long form text stays on one line in the cell.
                sheet.Rows[exportRows].CellFormat.WrapText = ExcelDefaultableBoolean.False;
                sheet.Rows[exportRows].Cells[0].Value = deletedForm.DeletedFromRelease;
                sheet.Rows[exportRows].Cells[1].Value = deletedForm.TaxAuthority;
                sheet.Rows[exportRows].Cells[2].Value = deletedForm.Form;
                exportRows++;
            }          

            // The workbook is written to strPath only after every row is filled.
            book.Save(strPath);
        }

        /// <summary>
        /// Returns the current date and time formatted for the report header
        /// </summary>
        /// <returns>Formatted date and time</returns>
        private static string GetDateTime()
        {
            // Uses local time, so the header shows the machine's clock.
            var dt = DateTime.Now;
            string month = monthFinder(dt);           
            // Builds day-of-week name, month name, day, a comma, year, two spaces, then hour and
            // minute in parentheses; both are plain integers from the 24-hour clock and are not
            // padded.
            return new StringBuilder().Append(dt.DayOfWeek).Append(" ").Append(month).Append(" ").Append(dt.Day).Append(", ").Append(dt.Year).Append("  (").Append(dt.Hour).Append(":").Append(dt.Minute).Append(")").ToString();
        }

        /// <summary>
        /// Returns Fixed Document to print the Deleted Forms
        /// </summary>
        /// <returns>Returns Fixed Document to print the Deleted Forms</returns>
        private FixedDocument GetFixedDocument()
        {
            // Needs m_deletedForms to be set first; it groups the items into pages, renders each
            // page to a canvas with createvisual, and wraps each canvas in its own FixedPage.
            var lstCanvas = new List<Canvas>();           
            var fixedDocument = new FixedDocument();            
            var deletedFormses = new List<DeletedForms>();

           
            int page = 1;
            // Items build up in deletedFormses and are flushed as a page when the index is a
            // nonzero multiple of 50; the buffer is cleared after each page so the next page
            // starts empty.
            for (var pageCount = 0; pageCount < m_deletedForms.Count; pageCount++)
            {
                deletedFormses.Add(m_deletedForms[pageCount]);
                if (pageCount%50 == 0 && pageCount!=0)
                {
                    lstCanvas.Add(createvisual(deletedFormses, page));
                    page++;
                    deletedFormses.Clear();
                }
            }
            // Items left after the loop are rendered as the last page, with the next page number.
            if (deletedFormses.Count <= 50)
            {
                lstCanvas.Add(createvisual(deletedFormses, page));
            }            

            // Pages are added in the same order as the canvases, so page order follows list order.
            for (var currentPage = 0; currentPage < lstCanvas.Count; currentPage++)
            {
                var pageContent = new PageContent();
                var fixedPage = new FixedPage();
                // Every page uses the fixed size from FixedPageSettings, whatever the printer.
                fixedPage.Width = FixedPageSettings.PageWidth;
                fixedPage.Height = FixedPageSettings.PageHeight;
                fixedPage.Children.Add(lstCanvas[currentPage]);
                ((System.Windows.Markup.IAddChild) pageContent).AddChild(fixedPage);
                fixedDocument.Pages.Add(pageContent);
            }
            return fixedDocument;
        }

        /// <summary>
        /// Add watermark to a fixed document
        /// </summary>
        /// <param name="fixedDoc">Fixed Document</param>
        /// <param name="waterMark">Watermark string</param>
        private static void AddWatermark(FixedDocument fixedDoc, string waterMark)
        {
            // Delegates to PrintDocument.AddWaterMark, which receives the whole document.
            PrintDocument.AddWaterMark(fixedDoc, waterMark);
        }

        /// <summary>
        /// Creates the visual.
        /// </summary>
        /// <param name="lstForm">The LST form.</param>
        /// <returns></returns>
        private Canvas createvisual(List<DeletedForms> lstForm,int pageNumber)
        {
            // The label is shown after the last item row, at the right of the form column.
            var pageNo = "Page " + pageNumber;


            var canvas = new Canvas();
            var grid = new Grid();
            // Grid width 734.4 is split 22/15/63 percent, giving columns of 161.568, 110.16 and
            // 462.672 units, which add back to 734.4.
            grid.Width = 734.4;
            ColumnDefinition col1 = new ColumnDefinition();
            col1.Width = new GridLength((grid.Width * 22) / 100);
            ColumnDefinition col2 = new ColumnDefinition();
            col2.Width = new GridLength((grid.Width * 15) / 100);
            ColumnDefinition col3 = new ColumnDefinition();
            col3.Width = new GridLength((grid.Width * 63) / 100);
            grid.ColumnDefinitions.Add(col1);
            grid.ColumnDefinitions.Add(col2);
            grid.ColumnDefinitions.Add(col3);
            // Six fixed header rows of 20 units each take 120 units before the first item.
            GridLength gridLength = new GridLength(20);
            RowDefinition rowsHeader1 = new RowDefinition();
            rowsHeader1.Height = gridLength;
            RowDefinition rowsHeader2 = new RowDefinition();
            rowsHeader2.Height = gridLength;
            RowDefinition rowsHeader3 = new RowDefinition();
            rowsHeader3.Height = gridLength;
            RowDefinition rowsHeader4 = new RowDefinition();
            rowsHeader4.Height = gridLength;
            RowDefinition rowsHeader5 = new RowDefinition();
            rowsHeader5.Height = gridLength;
            RowDefinition rowsHeader6 = new RowDefinition();
            rowsHeader6.Height = gridLength;
            grid.RowDefinitions.Add(rowsHeader1);
            grid.RowDefinitions.Add(rowsHeader2);
            grid.RowDefinitions.Add(rowsHeader3);
            grid.RowDefinitions.Add(rowsHeader4);
            grid.RowDefinitions.Add(rowsHeader5);
            grid.RowDefinitions.Add(rowsHeader6);

            // Header and title blocks use the report font; tx5, tx13 and tx14, the underline rows,
            // keep the default font.
            var tx = new TextBlock();
            tx.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;

            var tx1 = new TextBlock();
            tx1.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;

            var tx2 = new TextBlock();
            tx2.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;

            var tx3 = new TextBlock();
            tx3.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;

            var tx4 = new TextBlock();
            tx4.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;

            var tx6 = new TextBlock();
            tx6.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;

            var tx7 = new TextBlock();
            tx7.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;

            var tx5 = new TextBlock();
            var tx13 = new TextBlock();
            var tx14 = new TextBlock();

            // Rows 0 to 3 hold title, tax year, tax system and timestamp, each spanning all three
            // columns and centred.
            tx.Text = "Deleted Forms Report";
            tx.FontSize = 10;
            tx.TextAlignment = System.Windows.TextAlignment.Justify;
            tx.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            grid.Children.Add(tx);
            Grid.SetColumn(tx, 0);
            Grid.SetRow(tx, 0);
            Grid.SetColumnSpan(tx, 3);

            tx1.Text = "Tax Year - " + m_taxYear;
            tx1.FontSize = 10;
            tx1.TextAlignment = System.Windows.TextAlignment.Justify;
            tx1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            grid.Children.Add(tx1);
            Grid.SetColumn(tx1, 0);
            Grid.SetRow(tx1, 1);
            Grid.SetColumnSpan(tx1, 3);
            
            tx2.Text = m_TaxSysetm;
            tx2.FontSize = 10;
            tx2.TextAlignment = System.Windows.TextAlignment.Justify;
            tx2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            grid.Children.Add(tx2);
            Grid.SetColumn(tx2, 0);
            Grid.SetRow(tx2, 2);
            Grid.SetColumnSpan(tx2, 3);

            // GetDateTime is called for each page, so every page shows the time it was built.
            tx3.Text = GetDateTime();
            tx3.FontSize = 10;
            tx3.TextAlignment = System.Windows.TextAlignment.Justify;
            tx3.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            grid.Children.Add(tx3);
            Grid.SetColumn(tx3, 0);
            Grid.SetRow(tx3, 3);
            Grid.SetColumnSpan(tx3, 3); 

            // Row 4 holds the left-aligned column titles, one per column.
            tx4.FontSize = 10;
            tx4.Text = "Deleted from Release";
            tx4.TextAlignment = System.Windows.TextAlignment.Justify;
            tx4.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            grid.Children.Add(tx4);
            Grid.SetColumn(tx4, 0);
            Grid.SetRow(tx4, 4);

            // Row 5 draws underscores, aligned to the top, to underline each column title; the
            // lengths differ to suit the column widths.
            tx5.Text = "____________________________";
            tx5.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            grid.Children.Add(tx5);
            Grid.SetColumn(tx5, 0);
            Grid.SetRow(tx5, 5);
            
            tx6.FontSize = 10;
            tx6.Text = "Tax Authority";
            tx6.TextAlignment = System.Windows.TextAlignment.Justify;
            tx6.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            grid.Children.Add(tx6);
            Grid.SetColumn(tx6, 1);
            Grid.SetRow(tx6, 4);
 
            tx13.Text = "__________________";
            tx13.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            grid.Children.Add(tx13);
            Grid.SetColumn(tx13, 1);
            Grid.SetRow(tx13, 5);
            
            tx7.FontSize = 10;
            tx7.Text = "Form";
            tx7.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            grid.Children.Add(tx7);
            Grid.SetColumn(tx7, 2);
            Grid.SetRow(tx7, 4);

            tx14.Text = "________________________________________________________";
            tx14.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            grid.Children.Add(tx14);
            Grid.SetColumn(tx14, 2);
            Grid.SetRow(tx14, 5);

            // Item rows start right below the six header rows.
            var rowCount = 6;

            for (var items = 0; items < lstForm.Count; items++)
            {
                // Each item adds a 15-unit row, so a page with 50 items takes 120 + 750 units
                // before the page-number row.
                var rows = new RowDefinition();
                rows.Height = new GridLength(15);
                grid.RowDefinitions.Add(rows);
                var textDeletedFormReleased = new TextBlock();
                textDeletedFormReleased.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;
                textDeletedFormReleased.FontSize = 10;
                textDeletedFormReleased.Text = lstForm[items].DeletedFromRelease;                
                grid.Children.Add(textDeletedFormReleased);            
                Grid.SetColumn(textDeletedFormReleased, 0);
                Grid.SetRow(textDeletedFormReleased, rowCount);


                var textTaxAuthority= new TextBlock();
                textTaxAuthority.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;
                textTaxAuthority.FontSize = 10;
                textTaxAuthority.Text = lstForm[items].TaxAuthority;
                grid.Children.Add(textTaxAuthority);
                Grid.SetColumn(textTaxAuthority, 1);
                Grid.SetRow(textTaxAuthority, rowCount);

                var textForm = new TextBlock();
                textForm.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;
                textForm.FontSize = 10;
                // Only the form column wraps, so long form text can spread across lines while the
                // other columns stay on one line.
                textForm.TextWrapping = System.Windows.TextWrapping.Wrap;
                textForm.Text = lstForm[items].Form;
                grid.Children.Add(textForm);
                Grid.SetColumn(textForm, 2);
                Grid.SetRow(textForm, rowCount);
                
                rowCount++;
            }

            // One more 15-unit row is added after the items to hold the page number.
            var newRows = new RowDefinition();
            newRows.Height = new GridLength(15);
            grid.RowDefinitions.Add(newRows);

            var textPageNo = new TextBlock();                   
            textPageNo.Text = pageNo;
            textPageNo.TextAlignment = System.Windows.TextAlignment.Right;
            textPageNo.FontSize = 10;
            grid.Children.Add(textPageNo);
            Grid.SetColumn(textPageNo, 2);
            // The post-increment places the label at the current rowCount, the row just added.
            Grid.SetRow(textPageNo, rowCount++);

            // The grid is placed 70 units down and 40.8 units in from the left, so its right edge
            // sits at 775.2.
            Canvas.SetTop(grid, 70);
            Canvas.SetLeft(grid, 40.8);
            canvas.Children.Add(grid);
            return canvas;
        }                
  
        /// <summary>
        /// Prints Deleted Forms
        /// </summary>
        /// <param name="settings">Object Settings</param>
        /// <param name="deletedFormses">DeletedForms</param>
        public void PrintReport(PrintObjectSettings settings, List<DeletedForms> deletedFormses)
        {
            // Stores the list for GetFixedDocument; this must come before building the document.
            m_deletedForms = deletedFormses;
            // Sets the shared ConstantData flag to false before printing.
            ConstantData.IsPDFSharpPrinting = false;
            var fixedDocSequence = new FixedDocumentSequence();
            var fixeddoc = GetFixedDocument();
            if (fixeddoc != null)
            {
                // The watermark text comes from the caller's settings.
                AddWatermark(fixeddoc, settings.WaterMark);
                var documentReference = new DocumentReference();
                documentReference.SetDocument(fixeddoc);
                // The reference is initialised after SetDocument so the sequence holds the
                // document already built.
                documentReference.BeginInit();
                documentReference.EndInit();
                fixedDocSequence.References.Add(documentReference);
            }
            // Overwrites Description on the caller's settings object before it is passed on.
            settings.Description = "Deleted Forms List";
            // Hands the settings and the document sequence to PrintDestinations, passing null as
            // the third argument.
            PrintDestinations.ApplySettingsToPrint(settings, fixedDocSequence, null);
        }

       
        #endregion Methods

        #region Print

        /// <summary>
        /// Deleted Forms List report
        /// </summary>
        /// <param name="deletedFormses">Deleted List items</param>
        /// <param name="printDialog">Print Dialog</param>
        public void PrintReport(List<DeletedForms> deletedFormses, PrintDialog printDialog)
        {
            // Same build steps as the other overload, but prints through the given PrintDialog and
            // passes an empty watermark.
            m_deletedForms = deletedFormses;
            var fixedDocSequence = new FixedDocumentSequence();
            var fixeddoc = GetFixedDocument();
            if (fixeddoc != null)
            {
                AddWatermark(fixeddoc, string.Empty);
                var documentReference = new DocumentReference();
                documentReference.SetDocument(fixeddoc);
                documentReference.BeginInit();
                documentReference.EndInit();
                fixedDocSequence.References.Add(documentReference);
            }
            // Prints through the sequence's paginator under a fixed job description.
            printDialog.PrintDocument(fixedDocSequence.DocumentPaginator, "Deleted forms list");
        }
        #endregion Print

        #region Private Methods

        /// <summary>
        /// Maps DateTime.Month to a month name with a switch; since Month is always 1 to 12, every
        /// call hits a case and the empty default is never returned.
        /// </summary>
        private static string monthFinder(DateTime dt)
        {
            var month = string.Empty;
            switch (dt.Month)
            {
                case 1:
                    month = "January";
                    break;
                case 2:
                    month = "Febrauary";
                    break;
                case 3:
                    month = "March";
                    break;
                case 4:
                    month = "April";
                    break;
                case 5:
                    month = "May";
                    break;
                case 6:
                    month = "June";
                    break;
                case 7:
                    month = "July";
                    break;
                case 8:
                    month = "August";
                    break;
                case 9:
                    month = "September";
                    break;
                case 10:
                    month = "October";
                    break;
                case 11:
                    month = "November";
                    break;
                case 12:
                    month = "December";
                    break;
            }
            return month;
        }
        #endregion Private Methods      
}

        #endregion Class
}
