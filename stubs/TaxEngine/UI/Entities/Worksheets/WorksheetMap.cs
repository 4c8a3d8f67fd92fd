// Stands in for the product's tax UI entities: the worksheet map (worksheet records of a tax system).
using System.Linq;
using MELRILIX.Tax.Library.ServerRuntime;

namespace MELRILIX.Tax.UI.Entities.Worksheets
{
    public static class WorksheetMap
    {
        /// <summary>Null when no loaded tax system of that year and short code has the worksheet.</summary>
        public static WorksheetMapData GetWSData(string taxYear, string taxSystem, int worksheetNumber)
        {
            CatalogWorksheet worksheet = Find(taxYear, taxSystem, worksheetNumber);
            return worksheet == null ? null : new WorksheetMapData { Unit = worksheet.Unit };
        }

        /// <summary>The worksheet's record when it belongs to the unit; otherwise null.</summary>
        public static WorksheetRecord GetWSRecord(string taxYear, string taxSystem, string unit, int worksheetNumber)
        {
            CatalogWorksheet worksheet = Find(taxYear, taxSystem, worksheetNumber);
            if (worksheet == null || worksheet.Unit != unit)
            {
                return null;
            }

            return new WorksheetRecord
            {
                Number = worksheet.Number,
                Description = worksheet.Description,
                EntityPanel = worksheet.EntityPanel,
                Sections = worksheet.Sections.Select(s => new WorksheetSection { Number = s.Number, Description = s.Description }).ToArray()
            };
        }

        private static CatalogWorksheet Find(string taxYear, string taxSystem, int worksheetNumber)
        {
            TaxSystem system = TaxSystemRegistry.Find(taxYear, taxSystem);
            return system == null ? null : system.Info.FindWorksheet(worksheetNumber);
        }
    }

    public class WorksheetMapData
    {
        public string Unit { get; set; }
    }
}
