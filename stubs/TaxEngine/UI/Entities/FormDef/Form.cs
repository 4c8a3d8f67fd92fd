// Stands in for the product's tax UI entities: a form instance (form name and occurrence) and the form it is attached to.
namespace MELRILIX.Tax.UI.Entities.FormDef
{
    public class Form
    {
        public string FormName { get; set; }

        public uint Occurrence { get; set; }

        /// <summary>The form instance this one is attached to; null when it is not attached.</summary>
        public Form AttachedTo { get; set; }
    }
}
