// Stands in for the product's tax engine: reads client-data-store (CDS) fields of a return.
using MELRILIX.Tax.Library.ServerRuntime;

namespace MELRILIX.Tax.Library.Shared
{
    public class CDSData
    {
        private readonly Return _return;

        public CDSData(Return taxReturn)
        {
            _return = taxReturn;
        }

        /// <summary>The stored value of a CDS field, or an empty string when the return has none.</summary>
        public string GetField(IReturn taxReturn, int formNumber, string fieldName)
        {
            return _return.GetCdsField(formNumber, fieldName);
        }
    }
}
