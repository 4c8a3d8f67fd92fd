using System.Collections.Generic;
using System.Linq;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// A node of the print-object tree the user picks from (e.g. "Federal/States/Cities" >
    /// "States" > "CA"). A leaf holds the forms to print; an inner node holds child items and its
    /// selection is worked out from theirs.
    /// </summary>
    public class PrintItem
    {
        /// <summary>Name of the federal/state/city root item.</summary>
        public const string FederalStatesCitiesName = "Federal/States/Cities";

        /// <summary>Name of the extensions root item.</summary>
        public const string ExtensionsName = "Extensions";

        private CHKState _isSelected;

        public PrintItem()
        {
            Name = string.Empty;
            PrintItems = new List<PrintItem>();
            PrintForms = new List<IPrintForm>();
        }

        /// <summary>Creates an item and adds it to <paramref name="parent"/>'s children.</summary>
        public PrintItem(string name, PrintItem parent)
            : this()
        {
            Name = name;
            if (parent != null)
            {
                ParentPrintItem = parent;
                parent.PrintItems.Add(this);
            }
        }

        public string Name { get; set; }

        public PrintItem ParentPrintItem { get; set; }

        public List<PrintItem> PrintItems { get; private set; }

        public List<IPrintForm> PrintForms { get; set; }

        public bool HasPrintItems
        {
            get { return PrintItems.Count > 0; }
        }

        /// <summary>
        /// A leaf's own state. An inner item is checked when all children are, unchecked when none
        /// is, and indeterminate otherwise; setting it checks or unchecks every child.
        /// </summary>
        public CHKState IsSelected
        {
            get
            {
                if (!HasPrintItems)
                {
                    return _isSelected;
                }

                if (PrintItems.All(item => item.IsSelected == CHKState.Checked))
                {
                    return CHKState.Checked;
                }

                return PrintItems.All(item => item.IsSelected == CHKState.UnChecked) ? CHKState.UnChecked : CHKState.IAllIndeterminate;
            }

            set
            {
                _isSelected = value;
                if (value != CHKState.IAllIndeterminate)
                {
                    foreach (PrintItem item in PrintItems)
                    {
                        item.IsSelected = value;
                    }
                }
            }
        }

        /// <summary>True when <paramref name="item"/> is the federal/state/city root or lies under it.</summary>
        public bool BelongsToFSCPrintItem(PrintItem item)
        {
            return BelongsTo(item, FederalStatesCitiesName);
        }

        /// <summary>True when <paramref name="item"/> is the extensions root or lies under it.</summary>
        public bool BelongsToExtensionPrintItem(PrintItem item)
        {
            return BelongsTo(item, ExtensionsName);
        }

        private static bool BelongsTo(PrintItem item, string rootName)
        {
            for (PrintItem current = item; current != null; current = current.ParentPrintItem)
            {
                if (current.Name == rootName)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
