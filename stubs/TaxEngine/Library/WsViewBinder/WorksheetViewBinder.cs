// Stands in for the product's tax engine: worksheet view binders (the entity panel of a worksheet).
using System.Collections.Generic;
using System.Linq;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Tax.Library.WsViewBinder
{
    public enum WsBinderMode
    {
        Normal
    }

    public class WorksheetViewBinder
    {
        private readonly Return _return;
        private readonly ushort _worksheetNumber;

        public WorksheetViewBinder(Return taxReturn, ushort worksheetNumber)
        {
            _return = taxReturn;
            _worksheetNumber = worksheetNumber;
        }

        /// <summary>The worksheet's entities in occurrence order.</summary>
        public List<WorksheetOccurrence> GetOccList()
        {
            return _return.WorksheetEntities.Where(e => e.Worksheet == _worksheetNumber).OrderBy(e => e.Occ)
                .Select(e => new WorksheetOccurrence { Occ = e.Occ, Description = e.Description }).ToList();
        }
    }

    public class WorksheetOccurrence
    {
        public uint Occ { get; set; }

        public string Description { get; set; }
    }
}

namespace MELRILIX.Tax.Library.WsViewBinder.MetaData
{
    public class WsViewBinderProvider
    {
        private readonly ITaxSystemInfo _taxSystemInfo;

        public WsViewBinderProvider(ITaxSystemInfo taxSystemInfo)
        {
            _taxSystemInfo = taxSystemInfo;
        }

        /// <summary>Null when the tax system has no worksheet of that number.</summary>
        public WorksheetViewBinder GetViewBinder(ushort worksheetNumber, IReturn taxReturn, WsBinderMode mode, bool readOnly)
        {
            var info = (TaxSystemInfo)_taxSystemInfo;
            return info.FindWorksheet(worksheetNumber) == null ? null : new WorksheetViewBinder((Return)taxReturn, worksheetNumber);
        }
    }
}
