// Stands in for Infragistics.Excel (a paid spreadsheet library): the font, alignment and wrapping of a row,
// cell or merged region; what is left at Default is not written.
using ClosedXML.Excel;

namespace Infragistics.Excel
{
    public enum ExcelDefaultableBoolean
    {
        Default,
        True,
        False
    }

    /// <summary>
    /// Only Default, Left and Center exist here, while Infragistics' HorizontalCellAlignment also
    /// offers Right and further Excel alignments.
    /// </summary>
    public enum HorizontalCellAlignment
    {
        Default,
        Left,
        Center
    }

    public class WorksheetFont
    {
        public string Name { get; set; }

        public ExcelDefaultableBoolean Bold { get; set; }
    }

    public class WorksheetCellFormat
    {
        public WorksheetCellFormat()
        {
            Font = new WorksheetFont();
        }

        public WorksheetFont Font { get; private set; }

        public HorizontalCellAlignment Alignment { get; set; }

        public ExcelDefaultableBoolean WrapText { get; set; }

        internal void ApplyTo(IXLStyle style)
        {
            if (Font.Name != null)
            {
                style.Font.FontName = Font.Name;
            }

            if (Font.Bold != ExcelDefaultableBoolean.Default)
            {
                style.Font.Bold = Font.Bold == ExcelDefaultableBoolean.True;
            }

            if (Alignment != HorizontalCellAlignment.Default)
            {
                style.Alignment.Horizontal = Alignment == HorizontalCellAlignment.Left ? XLAlignmentHorizontalValues.Left : XLAlignmentHorizontalValues.Center;
            }

            if (WrapText != ExcelDefaultableBoolean.Default)
            {
                style.Alignment.WrapText = WrapText == ExcelDefaultableBoolean.True;
            }
        }
    }
}
