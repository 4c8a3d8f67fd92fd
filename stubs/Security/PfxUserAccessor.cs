// Stands in for the product's security library (the signed-in user and the licence server). The licence
// check always refuses: no user is licensed for any work product, and nothing here can change that.

namespace Melrilix.ProSystemFx.Security.Authorization.License
{
    /// <summary>The products a user can be licensed for.</summary>
    public enum WorkProduct
    {
        Prosystem_Document
    }
}

namespace Melrilix.ProSystemFx.Security
{
    using Melrilix.ProSystemFx.Security.Authorization.License;

    public static class PfxUserAccessor
    {
        private static readonly PfxUser currentUser = new PfxUser();

        public static PfxUser CurrentUser
        {
            get { return currentUser; }
        }
    }

    public class PfxUser
    {
        private readonly PfxPrincipal principal = new PfxPrincipal();

        public PfxPrincipal PfxPrincipal
        {
            get { return principal; }
        }
    }

    public class PfxPrincipal
    {
        /// <summary>Always false: the licence server can't be had, and a stand-in for it refuses.</summary>
        public bool IsUserLicensed(WorkProduct workProduct)
        {
            return false;
        }
    }
}
