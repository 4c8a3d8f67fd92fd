// Stand-in for the tax service entities: the order of a return's state and city units.
using System;
using System.Collections.Generic;

namespace MELRILIX.Pfx.Tax.Entities
{
    /// <summary>States (two-letter codes) before cities, each group by code.</summary>
    public class TaxUnitStateCityComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            int byKind = (x.Length == 2 ? 0 : 1).CompareTo(y.Length == 2 ? 0 : 1);
            return byKind != 0 ? byKind : string.CompareOrdinal(x, y);
        }
    }
}
