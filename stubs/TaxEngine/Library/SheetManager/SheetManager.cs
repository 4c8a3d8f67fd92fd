// Stands in for the product's tax engine: the sheet manager of a return (which forms have sheets, and how many).
using System.Collections.Generic;
using System.Linq;
using MELRILIX.Tax.Library.ServerRuntime;

namespace MELRILIX.Tax.Library.SheetManager
{
    public class SheetManager
    {
        private readonly Return _return;

        public SheetManager(Return taxReturn)
        {
            _return = taxReturn;
        }

        /// <summary>Form number of every form with entered sheets, with its highest sheet number.</summary>
        public SortedList<ushort, ushort> GetAllSheetNumbers()
        {
            var sheets = new SortedList<ushort, ushort>();
            foreach (IGrouping<string, FormInstance> form in _return.Instances.GroupBy(i => i.FormName.ToUpperInvariant()))
            {
                ushort number = _return.TaxSystem.Info.GetFormNumber(form.Key);
                if (number > 0)
                {
                    sheets[number] = (ushort)form.Max(i => i.Sheet);
                }
            }

            return sheets;
        }
    }
}
