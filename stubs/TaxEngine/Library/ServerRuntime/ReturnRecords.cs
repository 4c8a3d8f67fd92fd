// Stands in for the product's tax engine: the records a loaded return holds (form occurrences, worksheet entities, units, statements, sign-offs).
using System;
using System.Collections.Generic;

namespace MELRILIX.Tax.Library.ServerRuntime
{
    /// <summary>The entered values of one sheet of one entity (occurrence) of a form.</summary>
    public class FormInstance
    {
        public FormInstance()
        {
            Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public string FormName { get; set; }

        public uint Entity { get; set; }

        public int Sheet { get; set; }

        /// <summary>For a linked form: the entity of the form whose link collection lists it.</summary>
        public uint ParentEntity { get; set; }

        /// <summary>For an attached form: the occurrence of the form it attaches to.</summary>
        public uint AttachOccurrence { get; set; }

        /// <summary>Values by field name, as entered.</summary>
        public Dictionary<string, string> Values { get; private set; }
    }

    /// <summary>An entity (occurrence) of a worksheet's entity panel.</summary>
    public class WorksheetEntity
    {
        public ushort Worksheet { get; set; }

        public uint Occ { get; set; }

        public string Description { get; set; }
    }

    public class ReturnUnit
    {
        public string Code { get; set; }

        public bool Resident { get; set; }

        public string Brand { get; set; }
    }

    /// <summary>A supporting statement of a form occurrence.</summary>
    public class StatementRecord
    {
        public StatementRecord()
        {
            Lines = new List<Tuple<string, string>>();
        }

        public int FormNumber { get; set; }

        public uint Entity { get; set; }

        public int Sheet { get; set; }

        public string Title { get; set; }

        public bool Landscape { get; set; }

        /// <summary>Description and amount of each line.</summary>
        public List<Tuple<string, string>> Lines { get; private set; }
    }

    public class DiagSignOff
    {
        public ushort FormNumber { get; set; }

        public uint Occurrence { get; set; }

        public int BlockNo { get; set; }

        public string SignedOffBy { get; set; }

        public DateTime SignedOffDateUtc { get; set; }
    }
}
