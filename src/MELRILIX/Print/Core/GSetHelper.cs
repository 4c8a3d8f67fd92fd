using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Core
{
    /// <summary>
    /// Applies and clears GSets (a unit's print-set overrides) on a return while its forms print.
    /// The applied package and its unit are kept as named properties of the return.
    /// </summary>
    public class GSetHelper
    {
        /// <summary>Named property of the return that holds the applied GSet package.</summary>
        public const string GSetPackageProperty = "GSETPACKAGE";

        /// <summary>Named property of the return that holds the unit whose GSet is applied.</summary>
        public const string GSetUnitProperty = "GSETUNIT";

        /// <summary>Applies the standard GSet of <paramref name="unitCode"/> and returns its package.</summary>
        public GSetPackage SetStandardGSets(IReturn taxReturn, string unitCode)
        {
            GSetPackage package = new GSetPackage();
            taxReturn.SetNamedProperty(GSetUnitProperty, unitCode);
            taxReturn.SetNamedProperty(GSetPackageProperty, package);
            return package;
        }

        /// <summary>Removes every applied GSet from the return.</summary>
        public void ClearAllGSets(IReturn taxReturn)
        {
            taxReturn.SetNamedProperty(GSetPackageProperty, null);
            taxReturn.SetNamedProperty(GSetUnitProperty, null);
        }
    }
}
