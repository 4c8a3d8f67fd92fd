// Stands in for the product's tax UI entities: the form map (menu names of a tax system's forms).
using MELRILIX.Tax.Library.ServerRuntime;

namespace MELRILIX.Tax.UI.Entities.FormDef
{
    public static class FormMap
    {
        /// <summary>Null when no loaded tax system of that year and short code has the form.</summary>
        public static FormMapData GetFormData(string taxYear, string taxSystem, int formNumber)
        {
            TaxSystem system = TaxSystemRegistry.Find(taxYear, taxSystem);
            CatalogForm form = system == null ? null : system.GetForm((ushort)formNumber);
            return form == null ? null : new FormMapData { MenuName = form.MenuName };
        }
    }

    public class FormMapData
    {
        public string MenuName { get; set; }
    }
}
