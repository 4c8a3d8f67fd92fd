// Stands in for Infragistics.Excel (a paid spreadsheet library): a workbook held in memory and written as
// an .xlsx file by ClosedXML. Only the members the printing module calls.
using System.Collections.ObjectModel;
using System.IO;
using ClosedXML.Excel;

namespace Infragistics.Excel
{
    public class Workbook
    {
        public Workbook()
        {
            Worksheets = new WorksheetCollection();
        }

        public WorksheetCollection Worksheets { get; private set; }

        /// <summary>Writes the workbook to the file, whatever its extension, in the .xlsx format.</summary>
        public void Save(string fileName)
        {
            using (var book = new XLWorkbook())
            using (FileStream stream = File.Create(fileName))
            {
                foreach (Worksheet sheet in Worksheets)
                {
                    sheet.WriteTo(book.Worksheets.Add(sheet.Name));
                }

                book.SaveAs(stream);
            }
        }
    }

    public class WorksheetCollection : Collection<Worksheet>
    {
        public Worksheet Add(string name)
        {
            var sheet = new Worksheet(name);
            Add(sheet);
            return sheet;
        }
    }
}
