// Stands in for the product's tax engine: the view metadata of a form (its binder fields and link collections).
namespace MELRILIX.Tax.Library.ViewMeta
{
    public interface IViewMeta
    {
        BinderFieldMeta[] BinderFields { get; }

        LinkCollectionMeta[] LinkCollections { get; }

        /// <summary>The form's Fx form type.</summary>
        byte FxType { get; }

        /// <summary>"G" when the form is attached to another form's occurrence.</summary>
        string AttachMode { get; }
    }

    public interface IViewMetaProvider
    {
        /// <summary>Null when the tax system has no form of that name.</summary>
        IViewMeta GetViewMeta(string formName);
    }

    /// <summary>One field of a form's view.</summary>
    public class BinderFieldMeta
    {
        public int Index { get; set; }

        public short BoxNumber { get; set; }

        public ushort TypeCodedIndex { get; set; }

        /// <summary>Index of the link collection the field shows a row of; -1 for none.</summary>
        public int LinkCollection { get; set; }
    }
}
