// Stands in for the product's tax engine: the alias map between form names and form numbers.
namespace MELRILIX.Tax.Library.Shared
{
    public interface IAliasFormNumberMapper
    {
        /// <summary>Null when the number is not a form of the tax system.</summary>
        string GetFormName(ushort formNumber);

        /// <summary>0 when the name is not a form of the tax system.</summary>
        ushort GetFormNumber(string formName);
    }
}
