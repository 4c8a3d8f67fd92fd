// Stands in for the product's tax engine: field metadata (type-coded indexes) of a form.
namespace MELRILIX.Tax.Library.ViewMeta
{
    public interface IFieldMetaManager
    {
        /// <summary>Null when the tax system has no form of that number.</summary>
        IFieldMeta GetFieldMeta(ushort formNumber);
    }

    public interface IFieldMeta
    {
        /// <summary>The type-coded index of the string or numeric field at the offset; 0 when there is none.</summary>
        ushort GetFieldTypeCodedIndex(ushort fieldOffset, bool isString);
    }
}
