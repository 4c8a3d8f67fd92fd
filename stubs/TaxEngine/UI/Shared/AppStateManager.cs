// Stands in for the tax UI shell's application state: the signed-in user's options. The shell (here the
// start, or a test) sets them; until then every option is off.
using MELRILIX.Pfx.TaxServices.Common;

namespace MELRILIX.Tax.UI.Shared
{
    public class AppStateManager
    {
        private static readonly AppStateManager instance = new AppStateManager();

        private AppStateManager()
        {
            TaxUsersOptions = new TaxUsersOptions();
        }

        public static AppStateManager Instance
        {
            get { return instance; }
        }

        public TaxUsersOptions TaxUsersOptions { get; set; }
    }
}
