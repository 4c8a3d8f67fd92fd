// Stands in for the product's tax engine: the tax return as the printing module sees it.
using System.Collections.Generic;
using MELRILIX.Pfx.MDS.DataContracts;
using MELRILIX.Tax.Library.Rating;
using MELRILIX.Tax.Library.Shared.AnnotationReportFramework;

namespace MELRILIX.Tax.Library.Shared
{
    public interface IReturn
    {
        /// <summary>Client, return and tax-system identity.</summary>
        IReturnInfo ReturnInfo { get; }

        string ReturnGUID { get; }

        SystemVariable SysVars { get; }

        ICDSData CDSData { get; }

        AnnotationReportManager AnnotationReportManager { get; }

        ElfSettingsManager ElfSettingsManager { get; }

        /// <summary>Stored parts of the return file (binder maps, hash totals, notes).</summary>
        ReturnFile ReturnFile { get; }

        /// <summary>Memo-bill overrides keyed by form number: [0] short form name, [1] unit price.</summary>
        Dictionary<string, string[]> MemoBillOverrides { get; }

        MiscellaneousOptions MiscellaneousOptions { get; }

        long PrintSize { get; }

        TaxRuntimeContext TaxruntimeContext { get; }

        ITaxSystem GetTaxSystem();

        object GetNamedProperty(string name);

        void SetNamedProperty(string name, object value);

        /// <summary>One record per entered field value: the input the invoice counts.</summary>
        List<BoxAuditEntry> GetBoxAuditData();

        IEnumerable<ushort> GetStateAndCityUnitsInReturn();

        IEnumerable<ushort> GetResidentStateAndCityUnitsInReturn();

        bool HasBrandFUnits();

        bool isConsolidatedCorpReturn();
    }
}
