// Stands in for the product's tax engine: the forms an e-file (ELF) build lists for printing, and the kinds of build.
namespace MELRILIX.Tax.Library.ServerRuntime
{
    /// <summary>The kinds of e-file build; the printing module checks these.</summary>
    public enum CalcELF_Kind
    {
        CALCELF_BUILDELFONLY,
        CALCELF_BUILDELFWITHPRINT,
        CALCELF_BUILDPRINTWITHELF,
        CALCELF_BUILDPRINTWITHOUTELF,
        CALCELF_BUILDELFONLYFROMMTM
    }

    /// <summary>A form the e-file build lists: its name and number, unit, entity (0: all) and control line.</summary>
    public class ELFPrintForm
    {
        public string FormName { get; set; }

        public ushort FormNumber { get; set; }

        public string TaxUnit { get; set; }

        public uint Entity { get; set; }

        public string ControlLine { get; set; }
    }
}
