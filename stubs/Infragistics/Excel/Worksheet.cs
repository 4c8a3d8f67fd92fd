// Stands in for Infragistics.Excel (a paid spreadsheet library): a worksheet's rows, columns, cells and
// merged regions, created on first use and written to a ClosedXML sheet on save.
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Infragistics.Excel
{
    public class Worksheet
    {
        internal Worksheet(string name)
        {
            Name = name;
            Columns = new WorksheetItems<WorksheetColumn>();
            Rows = new WorksheetItems<WorksheetRow>();
            MergedCellsRegions = new WorksheetMergedCellsRegionCollection();
        }

        public string Name { get; private set; }

        public WorksheetItems<WorksheetColumn> Columns { get; private set; }

        public WorksheetItems<WorksheetRow> Rows { get; private set; }

        public WorksheetMergedCellsRegionCollection MergedCellsRegions { get; private set; }

        /// <summary>
        /// Indexes are zero-based here and one-based in ClosedXML. A row's format covers the whole row, so it
        /// goes on after the row's values; a merged region's format goes on last, over the rows beneath it.
        /// </summary>
        internal void WriteTo(IXLWorksheet target)
        {
            foreach (KeyValuePair<int, WorksheetColumn> column in Columns)
            {
                // Column widths count 256ths of a character.
                target.Column(column.Key + 1).Width = column.Value.Width / 256.0;
            }

            foreach (KeyValuePair<int, WorksheetRow> row in Rows)
            {
                foreach (KeyValuePair<int, WorksheetCell> cell in row.Value.Cells)
                {
                    target.Cell(row.Key + 1, cell.Key + 1).Value = XLCellValue.FromObject(cell.Value.Value);
                }

                row.Value.CellFormat.ApplyTo(target.Row(row.Key + 1).Style);
            }

            foreach (WorksheetMergedCellsRegion region in MergedCellsRegions)
            {
                IXLRange range = target.Range(region.FirstRow + 1, region.FirstColumn + 1, region.LastRow + 1, region.LastColumn + 1);
                range.Merge();
                range.FirstCell().Value = XLCellValue.FromObject(region.Value);
                region.CellFormat.ApplyTo(range.Style);
            }
        }
    }

    /// <summary>Rows, columns or cells by zero-based index; an item is made the first time its index is read.</summary>
    public class WorksheetItems<T> : IEnumerable<KeyValuePair<int, T>> where T : new()
    {
        private readonly SortedDictionary<int, T> _items = new SortedDictionary<int, T>();

        public T this[int index]
        {
            get
            {
                T item;
                if (!_items.TryGetValue(index, out item))
                {
                    item = new T();
                    _items.Add(index, item);
                }

                return item;
            }
        }

        public IEnumerator<KeyValuePair<int, T>> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class WorksheetColumn
    {
        public int Width { get; set; }
    }

    public class WorksheetRow
    {
        public WorksheetRow()
        {
            CellFormat = new WorksheetCellFormat();
            Cells = new WorksheetItems<WorksheetCell>();
        }

        public WorksheetCellFormat CellFormat { get; private set; }

        public WorksheetItems<WorksheetCell> Cells { get; private set; }
    }

    public class WorksheetCell
    {
        public object Value { get; set; }
    }
}
