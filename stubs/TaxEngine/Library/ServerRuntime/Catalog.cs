// Stands in for the product's tax engine: the form and worksheet catalog of a tax system, as loaded from the sample return.
using System;
using System.Collections.Generic;
using System.Linq;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.UI.Entities.FormDef;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    public class CatalogForm
    {
        public CatalogForm()
        {
            Fields = new List<CatalogField>();
            LinkCollections = new List<CatalogLinkCollection>();
            NoPrintPages = new List<byte>();
        }

        public ushort Number { get; set; }

        /// <summary>The alias form name, also the name of its XAML layout.</summary>
        public string Name { get; set; }

        public string MenuName { get; set; }

        /// <summary>Unit code, e.g. "FD" federal, "CA" California.</summary>
        public string Unit { get; set; }

        public bool Repeating { get; set; }

        public bool Installed { get; set; }

        public byte FxType { get; set; }

        public string AttachMode { get; set; }

        /// <summary>Name of the form an attached form ("G" mode) attaches to.</summary>
        public string AttachedTo { get; set; }

        /// <summary>True for a Schedule K-3 form.</summary>
        public bool K3 { get; set; }

        public bool WatermarkVoucher { get; set; }

        /// <summary>Zero-based indexes of layout pages that never print.</summary>
        public List<byte> NoPrintPages { get; private set; }

        public List<CatalogField> Fields { get; private set; }

        public List<CatalogLinkCollection> LinkCollections { get; private set; }

        public CatalogField FindField(int index)
        {
            return Fields.FirstOrDefault(f => f.Index == index);
        }

        public CatalogField FindField(string name)
        {
            return Fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class CatalogField
    {
        public CatalogField()
        {
            LinkCollection = -1;
        }

        public int Index { get; set; }

        public short Box { get; set; }

        /// <summary>The field name; a layout's text element of this x:Name shows the value.</summary>
        public string Name { get; set; }

        public string Caption { get; set; }

        public DataType DataType { get; set; }

        public ushort TypeCodedIndex { get; set; }

        /// <summary>Offset in the form's string or numeric record.</summary>
        public ushort Offset { get; set; }

        public bool HashTotal { get; set; }

        /// <summary>True when the value belongs to the entity's home form and is shared by all its sheets.</summary>
        public bool Home { get; set; }

        /// <summary>Link collection the field shows a row of, or -1.</summary>
        public int LinkCollection { get; set; }

        /// <summary>Row (1-based) of the link collection the field shows.</summary>
        public int Row { get; set; }

        /// <summary>The field of the linked form a link-collection field shows; its own name when not set.</summary>
        public string LinkField { get; set; }

        public bool IsString
        {
            get
            {
                return DataType == DataType.Text || DataType == DataType.SocialSecurityNumber
                    || DataType == DataType.PhoneNumber || DataType == DataType.Check;
            }
        }
    }

    public class CatalogLinkCollection
    {
        public int Index { get; set; }

        /// <summary>The linked form whose occurrences fill the rows.</summary>
        public string Form { get; set; }

        public string DataSetLetter { get; set; }

        public string OverflowForm { get; set; }

        public int PageSize { get; set; }

        public OverflowType OverflowType { get; set; }
    }

    public class CatalogWorksheet
    {
        public CatalogWorksheet()
        {
            Sections = new List<CatalogSection>();
            Fields = new List<CatalogWorksheetField>();
        }

        public ushort Number { get; set; }

        public string Unit { get; set; }

        public string Description { get; set; }

        public bool EntityPanel { get; set; }

        /// <summary>Sections in order; each names the worksheet that holds it.</summary>
        public List<CatalogSection> Sections { get; private set; }

        public List<CatalogWorksheetField> Fields { get; private set; }
    }

    public class CatalogSection
    {
        public int Number { get; set; }

        public string Description { get; set; }
    }

    public class CatalogWorksheetField
    {
        public ushort TypeCodedIndex { get; set; }

        public string Description { get; set; }

        public int Row { get; set; }

        public int Column { get; set; }
    }

    /// <summary>The text of a diagnostic block.</summary>
    public class CatalogDiagText
    {
        public CatalogDiagText()
        {
            Details = new List<string>();
        }

        public int Block { get; set; }

        /// <summary>"Elf", "Severe", "Caution" or "Informational".</summary>
        public string Category { get; set; }

        public string HeadLine { get; set; }

        public List<string> Details { get; private set; }
    }
}
