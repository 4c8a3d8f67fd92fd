// Stands in for the product's tax engine: small per-return option holders (miscellaneous options, runtime preferences, box audit records).
using System;
using System.Collections.Generic;
using MELRILIX.Pfx.Tax.Entities;

namespace MELRILIX.Tax.Library.Shared
{
    public class MiscellaneousOptions
    {
        private readonly Dictionary<string, string> _values;

        public MiscellaneousOptions(Dictionary<string, string> values)
        {
            _values = new Dictionary<string, string>(values, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The option's value, or null when the return does not set it.</summary>
        public string GetValue(string name)
        {
            string value;
            return _values.TryGetValue(name, out value) ? value : null;
        }
    }

    public class TaxRuntimeContext
    {
        public TaxRuntimeContext()
        {
            ReturnPreferences = new ReturnPreferences();
        }

        public ReturnPreferences ReturnPreferences { get; private set; }
    }

    public class ReturnPreferences
    {
        public LastActivityCode LastActivity { get; set; }
    }

    /// <summary>One entered field value of a form occurrence.</summary>
    public class BoxAuditEntry
    {
        public ushort FormNumber { get; set; }

        public uint FormOcc { get; set; }

        public string Name { get; set; }

        public int Offset { get; set; }

        public string Value { get; set; }
    }
}
