// Stands in for the product's tax UI entities: a worksheet record (description, entity panel, sections).
namespace MELRILIX.Tax.UI.Entities.Worksheets
{
    public class WorksheetRecord
    {
        public int Number { get; set; }

        public string Description { get; set; }

        /// <summary>True when the worksheet lists entities (occurrences) in a panel.</summary>
        public bool EntityPanel { get; set; }

        /// <summary>Sections in order; each section's Number is the worksheet that holds it.</summary>
        public WorksheetSection[] Sections { get; set; }
    }

    public class WorksheetSection
    {
        public int Number { get; set; }

        public string Description { get; set; }
    }
}
