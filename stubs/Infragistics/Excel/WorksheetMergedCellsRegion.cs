// Stands in for Infragistics.Excel (a paid spreadsheet library): a block of cells merged into one, with one
// value and one format.
using System.Collections.ObjectModel;

namespace Infragistics.Excel
{
    public class WorksheetMergedCellsRegion
    {
        internal WorksheetMergedCellsRegion(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            FirstRow = firstRow;
            FirstColumn = firstColumn;
            LastRow = lastRow;
            LastColumn = lastColumn;
            CellFormat = new WorksheetCellFormat();
        }

        public int FirstRow { get; private set; }

        public int FirstColumn { get; private set; }

        public int LastRow { get; private set; }

        public int LastColumn { get; private set; }

        public object Value { get; set; }

        public WorksheetCellFormat CellFormat { get; private set; }
    }

    public class WorksheetMergedCellsRegionCollection : Collection<WorksheetMergedCellsRegion>
    {
        /// <summary>
        /// Overlapping regions are accepted here; Infragistics throws on an overlap.
        /// </summary>
        public WorksheetMergedCellsRegion Add(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            var region = new WorksheetMergedCellsRegion(firstRow, firstColumn, lastRow, lastColumn);
            Add(region);
            return region;
        }
    }
}
