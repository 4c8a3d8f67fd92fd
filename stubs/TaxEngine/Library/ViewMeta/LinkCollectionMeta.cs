// Stands in for the product's tax engine: a link collection of a form (rows of a linked form shown on it, with overflow).
namespace MELRILIX.Tax.Library.ViewMeta
{
    public class LinkCollectionMeta
    {
        /// <summary>The linked form whose occurrences fill the rows.</summary>
        public LinkFormMeta Form { get; set; }

        /// <summary>Rows per page.</summary>
        public int PageSize { get; set; }

        public string _dsetLetter;

        /// <summary>The form the rows overflow to; empty when they do not overflow.</summary>
        public string _overflowFormName;
    }

    public class LinkFormMeta
    {
        public string Name { get; set; }
    }
}
