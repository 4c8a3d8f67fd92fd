using System.Collections.Generic;
using MELRILIX.Print.Entities;
using MELRILIX.Print.PrintPrepare;

namespace MELRILIX.Print.Interface
{
    /// <summary>
    /// A custom print set's forms per copy type, for one tax year, product and unit, with the copy
    /// type being reported. The print-set editor of the shell hands it to the print-set report.
    /// </summary>
    public interface ICopyTypeForms
    {
        string TaxYear { get; }

        TaxProduct TaxProduct { get; }

        string TaxUnit { get; }

        CopyTypeOptions CopyType { get; }

        IDictionary<CopyTypeOptions, PrintSetCopyTypeForms> CopyTypeForms { get; }
    }
}
