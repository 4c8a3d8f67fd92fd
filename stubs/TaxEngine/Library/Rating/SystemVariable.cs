// Stands in for the product's tax engine: the system variables (SysVars) of a return, read from the sample data.
using System;
using System.Collections.Generic;

namespace MELRILIX.Tax.Library.Rating
{
    /// <summary>
    /// Numeric system variables; one the return does not set reads as 0.
    /// </summary>
    public class SystemVariable
    {
        private readonly Dictionary<string, double> _values;

        public SystemVariable(Dictionary<string, double> values)
        {
            _values = new Dictionary<string, double>(values, StringComparer.OrdinalIgnoreCase);
        }

        public double _curUpper { get { return Get("_curUpper"); } }

        public double _commas { get { return Get("_commas"); } }

        public double _pennies { get { return Get("_pennies"); } }

        public double _negParents { get { return Get("_negParents"); } }

        public double _powerPack { get { return Get("_powerPack"); } }

        public double _printClientID { get { return Get("_printClientID"); } }

        public double _prtCTLLines { get { return Get("_prtCTLLines"); } }

        public bool _isInternalMode { get { return Get("_isInternalMode") != 0; } }

        public double _wsViewActive { get { return Get("_wsViewActive"); } }

        public double _TLSFEEAMOUNT { get { return Get("_TLSFEEAMOUNT"); } }

        public double _GROSSFEE
        {
            get { return Get("_GROSSFEE"); }
            set { _values["_GROSSFEE"] = value; }
        }

        public bool IsTEQReturn { get { return Get("IsTEQReturn") != 0; } }

        public bool PrintControl_Masking_EIN { get { return Get("PrintControl_Masking_EIN") != 0; } }

        private double Get(string name)
        {
            double value;
            return _values.TryGetValue(name, out value) ? value : 0;
        }
    }
}
