// Stands in for the product's tax engine: a tax system (one year, country and product) and its description.
namespace MELRILIX.Tax.Library.Shared
{
    public interface ITaxSystem
    {
        ITaxSystemInfo TaxSystemInfo { get; }
    }

    public interface ITaxSystemInfo
    {
        int Year { get; }

        string Country { get; }

        /// <summary>Product short code, e.g. "I" individual, "F" fiduciary.</summary>
        string ShortCode { get; }

        /// <summary>
        /// The tax system's services by name: "FormMeta" (IFormMetaAccess), "AliasMap"
        /// (IAliasFormNumberMapper), "ViewMeta" (IViewMetaProvider), "FieldMeta" (IFieldMetaManager),
        /// "ViewBinder" (IViewBinderProvider).
        /// </summary>
        object GetNamedProperty(string name);
    }
}
