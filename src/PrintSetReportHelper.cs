/*
 * Builds a report listing the forms of a custom print set for the current copy type, either as an
 * Excel workbook or as printed fixed pages. The constructor captures the form-detail source and
 * the print set type name. ExportToExcel writes a title block and one row per top-level form.
 * PrintReport stores the print set, then GetFixedDocument flattens forms and their child forms
 * into pages of 50 entries, each drawn by createvisual as a grid on a canvas. The document is then
 * watermarked and handed to the print destinations. createvisual reads the print set name from the
 * field that PrintReport sets, so it depends on PrintReport running first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Markup;
using Melrilix.ProSystemFx.PfxExceptions;
using Infragistics.Excel;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Interface;
using MELRILIX.Print.PrintPrepare;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Print.ShellServices;

namespace MELRILIX.Print.Printing.Classes
{
  public class PrintSetReportHelper
  {
    /// <summary>
    /// Source of the tax year, product, unit, current CopyType and the CopyTypeForms map that both
    /// the export and the printed report read.
    /// </summary>
    private readonly ICopyTypeForms m_printSetFormDetails;
    /// <summary>
    /// Set only by PrintReport and read by createvisual for the second title line; it stays null
    /// until PrintReport runs.
    /// </summary>
    private PrintSetName m_printSet;
    string m_printSetTypeName = string.Empty;
    public PrintSetReportHelper(ICopyTypeForms printSetFormDetails, string printSetTypeName, string reportDefaultFileName)
    {
      m_printSetFormDetails = printSetFormDetails;
      m_printSetTypeName = printSetTypeName;
    }
    /// <summary>
    /// Unlike PrintReport, this method takes its print set name from the printSet argument and
    /// never touches m_printSet.
    /// </summary>
    public void ExportToExcel(PrintSetName printSet, string path)
    {
      string file = path;
      Workbook book = new Workbook();
      // All content goes in columns 1 and 2, so column 0 stays empty at its default width.
      Worksheet sheet =  book.Worksheets.Add("CustomizationReport");
      string fontName = FixedPageSettings.Font_MELRILIXCourier10.ToString();
      //File columns header
      sheet.Columns[1].Width = 15000;
      sheet.Columns[2].Width = 7000;      

      ///First Row 
      sheet.Rows[0].CellFormat.Font.Name = fontName;
      sheet.Rows[0].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
      sheet.Rows[0].Cells[1].Value = "Custom PrintSets -" + m_printSetTypeName;
      sheet.Rows[0].CellFormat.Alignment = HorizontalCellAlignment.Center;

      //Files Contents
      //Second Row
      sheet.Rows[1].CellFormat.Font.Name = fontName;
      sheet.Rows[1].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
      sheet.Rows[1].Cells[1].Value = printSet.Name;
      sheet.Rows[1].CellFormat.Alignment = HorizontalCellAlignment.Center;

      //Third Row
      sheet.Rows[2].CellFormat.Font.Name = fontName;
      sheet.Rows[2].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;       
      // Built from the same fields as the third title line of the printed page, so the export and
      // the printout show the same heading.
      sheet.Rows[2].Cells[1].Value = "Setting for " + m_printSetFormDetails.TaxYear + " " + m_printSetFormDetails.TaxProduct.ProductDescription + " "
        + m_printSetFormDetails.TaxUnit;
      sheet.Rows[2].CellFormat.Alignment = HorizontalCellAlignment.Center;

      //Fourth Row
      sheet.Rows[3].CellFormat.Font.Name = fontName;
      sheet.Rows[3].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
      sheet.Rows[3].Cells[1].Value = GetDateTime();
      sheet.Rows[3].CellFormat.Alignment = HorizontalCellAlignment.Center;

      //Sixth Row
      sheet.Rows[5].CellFormat.Font.Name = fontName;
      // Row 4 is left empty as a spacer. Row 5 holds the column headings, and data starts at row
      // 6.
      sheet.Rows[5].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;

      sheet.Rows[5].Cells[1].Value = "Form Description";
      sheet.Rows[5].Cells[2].Value = "Property";

      int i = 6;
      // Only top-level PrintsetFormDetails of the current CopyType are written here; ChildForms
      // are not exported, while the printed report includes them.
      foreach (var item in m_printSetFormDetails.CopyTypeForms[m_printSetFormDetails.CopyType].PrintsetFormDetails)
      {
        sheet.Rows[i].CellFormat.Font.Name = fontName;
        sheet.Rows[i].CellFormat.WrapText = ExcelDefaultableBoolean.False;
        sheet.Rows[i].Cells[1].Value = item.FormDescription;
        sheet.Rows[i].Cells[2].Value = item.FormProperty.Description;
        i++;
      }
      // Nothing is written until every row is filled. Any exception from Save reaches the caller,
      // because this method has no handler.
      book.Save(file);
    }
    private string GetDateTime()
    {
      // "D" is the current culture's long date pattern and "HH:mm" is a 24-hour time, giving the
      // long date followed by the time in parentheses.
      return string.Format("{0} ({1})",DateTime.Now.ToString("D"), DateTime.Now.ToString("HH:mm"));
    }
    private bool IsFileUsedbyAnotherProcess(string filename)
    {
      try
      {
        if (System.IO.File.Exists(filename))
        {
          // open the existing file for reading
          System.IO.FileStream fs;
          // FileShare.None makes the open fail while any other handle is open on the file, so the
          // stream only serves as a probe and is closed at once.
          fs = System.IO.File.Open(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);

          if (fs != null) fs.Close();
        }
      }
      catch (Exception ex)
      {
        // When HandleApplicationException returns true, the exception is rethrown. Otherwise any
        // failure to open counts as the file being in use. A missing file, or one that opens,
        // yields false.
        if (PrintExceptionHelper.HandleApplicationException(ex))
        {
          throw;
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Get's the fixed document(Pages)
    /// </summary>
    /// <returns></returns>
    private FixedDocument GetFixedDocument()
    {
      List<Canvas> visuals = new List<Canvas>();
      FixedDocument fixeddoc = new FixedDocument();
      ObservableCollection<PrintSetForm> lstForm = new ObservableCollection<PrintSetForm>();
      // Pages are numbered from 1, and the number is printed in the last row of each page.
      int pagenumber = 1;
      int count = 0;
      for (int i = 0; i < m_printSetFormDetails.CopyTypeForms[m_printSetFormDetails.CopyType].PrintsetFormDetails.Count; i++)
      {
        PrintSetForm item = m_printSetFormDetails.CopyTypeForms[m_printSetFormDetails.CopyType].PrintsetFormDetails[i];
        lstForm.Add(item);
        count++;
        // The counter covers parents and children alike. For example, 120 entries produce full
        // pages at counts 50 and 100, and the remaining 20 go on page 3.
        if (count % 50 == 0 && count != 0)
        {
          visuals.Add(createvisual(lstForm, pagenumber));
          pagenumber++;
          lstForm.Clear();
        }
        // Child forms are counted right after their parent, so a parent and its children can land
        // on different pages.
        if (item.ChildForms != null && item.ChildForms.Count > 0)
        {
          for (int j = 0; j < item.ChildForms.Count; j++)
          {
            lstForm.Add(item.ChildForms[j]);
            count++;
            if (count % 50 == 0 && count != 0)
            {
              visuals.Add(createvisual(lstForm, pagenumber));
              pagenumber++;
              lstForm.Clear();
            }
          }
        }
      }
      // This emits the leftover entries as the last page. With no forms at all, the result is a
      // single page holding only the headings.
      if (lstForm.Count < 50)
      {
        visuals.Add(createvisual(lstForm, pagenumber));
      }

     

      for (int i = 0; i < visuals.Count; i++)
      {
        PageContent pagecontent = new PageContent();
        // WPF uses 96 units per inch, so this is a US Letter page of 816 by 1056 units.
        FixedPage fixedPage = new FixedPage()
        {
          Width = 8.5 * 96,
          Height = 11 * 96
        };
        fixedPage.Children.Add(visuals[i]);
        ((IAddChild)pagecontent).AddChild(fixedPage);
        fixeddoc.Pages.Add(pagecontent);
      }
      return fixeddoc;
    }

    /// <summary>
    /// Adds watermark to the generated fixed document containing the printset forms list
    /// </summary>
    /// <param name="fixedDoc">Fixed document having the list of printset form</param>
    /// <param name="waterMark">Watermark text which needs to be added</param>
    private void AddWatermark(FixedDocument fixedDoc, string waterMark)
    {
      PrintDocument.AddWaterMark(fixedDoc, waterMark);
    }

    /// <summary>
    /// Creates the visual(Canvas) rendering the around 50 Print Set forms with necessary attributes.
    /// </summary>
    /// <param name="lstForm">List of Max 50 PrintSet Forms</param>
    /// <param name="pageNumber">The page number</param>
    /// <returns>The Canvas color rendering the Prints Set forms</returns>
    private Canvas createvisual(IList<PrintSetForm> lstForm, int pageNumber)
    {
      // m_printSet must already be set by PrintReport. When createvisual is reached through
      // GetFixedDocument before that, title is read from a null field.
      string fonttitle = "Page " + pageNumber.ToString();
      string title = m_printSet.Name;
      Canvas maincan = new Canvas();
      Grid gd = new Grid();
      // The column widths are 15, 65 and 20 percent of 734.4, that is 110.16, 477.36 and 146.88.
      // Column 0 holds no per-form text and only indents the other two columns.
      gd.Width = 734.4;
      ColumnDefinition cd = new ColumnDefinition();
      cd.Width = new GridLength((gd.Width * 15) / 100);
      ColumnDefinition cd1 = new ColumnDefinition();
      cd1.Width = new GridLength((gd.Width * 65) / 100);
      ColumnDefinition cd2 = new ColumnDefinition();
      cd2.Width = new GridLength((gd.Width * 20) / 100);
      gd.ColumnDefinitions.Add(cd);
      gd.ColumnDefinitions.Add(cd1);
      gd.ColumnDefinitions.Add(cd2);
      // Six fixed 20-unit rows hold the report title, print set name, settings line, date, column
      // headings and underlines, so form rows start at index 6.
      GridLength gilength = new GridLength(20);
      RowDefinition rd = new RowDefinition();
      rd.Height = gilength;
      RowDefinition rd1 = new RowDefinition();
      rd1.Height = gilength;
      RowDefinition rd2 = new RowDefinition();
      rd2.Height = gilength;
      RowDefinition rd3 = new RowDefinition();
      rd3.Height = gilength;
      RowDefinition rd4 = new RowDefinition();
      rd4.Height = gilength;
      RowDefinition rd5 = new RowDefinition();
      rd5.Height = gilength;
      gd.RowDefinitions.Add(rd);
      gd.RowDefinitions.Add(rd1);
      gd.RowDefinitions.Add(rd2);
      gd.RowDefinitions.Add(rd3);
      gd.RowDefinitions.Add(rd4);
      gd.RowDefinitions.Add(rd5);
      // Create and initialize a TextBlock.
      TextBlock tb = new TextBlock();
      tb.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;
      TextBlock tb3 = new TextBlock();
      tb3.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;
      TextBlock tb4 = new TextBlock();
      tb4.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;
      TextBlock tb5 = new TextBlock();
      tb5.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;
      TextBlock tb7 = new TextBlock();
      tb7.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;
      TextBlock tb10 = new TextBlock();
      tb10.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;
      // tb11, tb12 and tb13 get no FontFamily, so the page label and underlines use the default
      // font instead of the Courier font set on the other blocks.
      TextBlock tb11 = new TextBlock();
      TextBlock tb12 = new TextBlock();
      TextBlock tb13 = new TextBlock();
      tb.Text = "Custom Print Sets - " + m_printSetTypeName;
      tb.FontSize = 10;
      tb.TextAlignment = TextAlignment.Justify;
      tb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
      gd.Children.Add(tb);
      Grid.SetColumn(tb, 0);
      Grid.SetRow(tb, 0);
      Grid.SetColumnSpan(tb, 3);


      tb3.Text = title;
      tb3.FontSize = 10;
      tb3.TextAlignment = TextAlignment.Justify;
      tb3.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
      gd.Children.Add(tb3);
      Grid.SetColumn(tb3, 0);
      Grid.SetRow(tb3, 1);
      Grid.SetColumnSpan(tb3, 3);

      tb4.Text = "Setting for " + m_printSetFormDetails.TaxYear + " " + m_printSetFormDetails.TaxProduct.ProductDescription + " "
        + m_printSetFormDetails.TaxUnit;      
      tb4.FontSize = 10;
      tb4.TextAlignment = TextAlignment.Justify;
      tb4.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
      gd.Children.Add(tb4);
      Grid.SetColumn(tb4, 0);
      Grid.SetRow(tb4, 2);
      Grid.SetColumnSpan(tb4, 3);

      tb10.Text = GetDateTime();
      tb10.FontSize = 10;
      tb10.TextAlignment = TextAlignment.Justify;
      tb10.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
      gd.Children.Add(tb10);
      Grid.SetColumn(tb10, 0);
      Grid.SetRow(tb10, 3);
      Grid.SetColumnSpan(tb10, 3);
      tb5.FontSize = 10;
      tb5.Text = "Form";
      tb5.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
      gd.Children.Add(tb5);
      Grid.SetColumn(tb5, 1);
      Grid.SetRow(tb5, 4);


      tb12.Text = "________________________________________________________";
      tb12.VerticalAlignment = VerticalAlignment.Top;
      gd.Children.Add(tb12);
      Grid.SetColumn(tb12, 1);
      Grid.SetRow(tb12, 5);



      tb7.FontSize = 10;
      tb7.Text = "Property";
      tb7.TextAlignment = TextAlignment.Justify;
      tb7.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
      gd.Children.Add(tb7);
      Grid.SetColumn(tb7, 2);
      Grid.SetRow(tb7, 4);


      tb13.Text = "__________________";
      tb13.VerticalAlignment = VerticalAlignment.Top;
      gd.Children.Add(tb13);
      Grid.SetColumn(tb13, 2);
      Grid.SetRow(tb13, 5);

      int rownumber = 6;
      for (int i = 0; i < lstForm.Count; i++)
      {
        // Each form adds one 15-unit row, so the grid height grows with the number of entries on
        // the page, up to 50.
        rd = new RowDefinition();
        rd.Height = new GridLength(15);
        gd.RowDefinitions.Add(rd);
        TextBlock tb2 = new TextBlock();
        tb2.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;
        tb2.FontSize = 10;
        // The text block is 20 units narrower than its column (477.36 - 20 = 457.36), which leaves
        // a gap before the Property column. Longer descriptions wrap inside that width.
        tb2.Width = (cd1.Width.Value - 20);
        tb2.TextWrapping = TextWrapping.Wrap;
        tb2.Text = lstForm[i].FormDescription;
        gd.Children.Add(tb2);
        Grid.SetColumn(tb2, 1);
        Grid.SetRow(tb2, rownumber);


        TextBlock tb14 = new TextBlock();
        tb14.FontFamily = FixedPageSettings.Font_MELRILIXCourier10;
        tb14.FontSize = 10;
        tb14.Text = lstForm[i].FormProperty.Description;
        gd.Children.Add(tb14);
        Grid.SetColumn(tb14, 2);
        Grid.SetRow(tb14, rownumber);

        rownumber = rownumber + 1;
      }

      // One more row follows the form rows for the "Page n" label, which is right-aligned in the
      // last column.
      rd = new RowDefinition();
      rd.Height = new GridLength(15);
      gd.RowDefinitions.Add(rd);
      tb11.Text = fonttitle;
      tb11.TextAlignment = TextAlignment.Right;
      tb11.FontSize = 10;
      gd.Children.Add(tb11);
      Grid.SetColumn(tb11, 2);
      Grid.SetRow(tb11, rownumber);
      rownumber = rownumber + 1;
      


      // A left offset of 40.8 on either side of the 734.4-wide grid adds up to the 816-unit page
      // width, so the grid sits centred horizontally, 70 units from the top.
      Canvas.SetTop(gd, 70);
      Canvas.SetLeft(gd, 40.8);
      maincan.Children.Add(gd);
      return maincan;

    }

    public void PrintReport(PrintSettings settings, PrintSetName printSet)
    {
      // This must come before GetFixedDocument, because createvisual reads the print set name from
      // this field.
      m_printSet = printSet;
      // A shared static flag is cleared before this report is printed.
      ConstantData.IsPDFSharpPrinting = false;
      FixedDocumentSequence fds = new FixedDocumentSequence();
      FixedDocument fd = GetFixedDocument();
      if (fd != null)
      {
        AddWatermark(fd, settings.PrintObjectSettings.WaterMark);         
        // The single fixed document is wrapped in a DocumentReference, and BeginInit/EndInit
        // finish its initialization before it joins the sequence.
        DocumentReference dr = new DocumentReference();
        dr.SetDocument(fd);
        ((ISupportInitialize)dr).BeginInit();
        ((ISupportInitialize)dr).EndInit();
        fds.References.Add(dr);
      }
      // The description is set on the shared settings object just before it goes to
      // ApplySettingsToPrint together with the assembled sequence.
      settings.PrintObjectSettings.Description = "PrintSet - " + printSet.Name;
      PrintDestinations.ApplySettingsToPrint(settings.PrintObjectSettings, fds, null);
    }

    /// <summary>
    /// Maps DateTime.Month, which is always 1 to 12, to an English month name, so the empty-string
    /// default is never returned.
    /// </summary>
    private static string monthFinder(DateTime dt)
    {
      string monthName = string.Empty;
      switch (dt.Month)
      {
        case 1:
          monthName = "January";
          break;
        case 2:
          monthName = "Febrauary";
          break;
        case 3:
          monthName = "March";
          break;
        case 4:
          monthName = "April";
          break;
        case 5:
          monthName = "May";
          break;
        case 6:
          monthName = "June";
          break;
        case 7:
          monthName = "July";
          break;
        case 8:
          monthName = "August";
          break;
        case 9:
          monthName = "September";
          break;
        case 10:
          monthName = "October";
          break;
        case 11:
          monthName = "November";
          break;
        case 12:
          monthName = "December";
          break;
      }
      return monthName;
    }
  }


}
