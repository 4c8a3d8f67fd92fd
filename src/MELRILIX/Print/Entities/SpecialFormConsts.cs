using System.Collections.Generic;

namespace MELRILIX.Print.Entities
{
    /// <summary>Names of special forms with fixed handling in printing.</summary>
    public static class SpecialFormConsts
    {
        /// <summary>
        /// The special-form reports that are printed with a return but are not pages of it, so they
        /// take no page number: diagnostics, transmittals, estimates, hash totals, notes and lists,
        /// overrides, worksheet input overrides, reversed tick marks and the data-entry listing.
        /// </summary>
        public static readonly IList<string> FormsDontPageCount = new List<string>
        {
            "DIAGS", "TRANS", "ESTIMATE", "CTOTALS", "LISTNOTE", "OVRIDE", "WINPDIAG", "REVTICKM", "DEDPRINT"
        }.AsReadOnly();
    }
}
