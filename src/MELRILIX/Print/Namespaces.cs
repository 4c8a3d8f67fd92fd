// The print subsystem's own namespaces that files import but that hold no type the module uses.

namespace MELRILIX.Print.Common.PrintDocument
{
}

namespace MELRILIX.Print.Compounders
{
}

namespace MELRILIX.Print.ExceptionHandle.Exceptions
{
}

namespace MELRILIX.Print.PrintPrepare.Classes
{
}

namespace MELRILIX.Print.PrintPrepare.Common
{
}

namespace MELRILIX.Print.PrintSetUtilities
{
}

namespace MELRILIX.Print.PrintSetUtilities.Classes
{
}

namespace MELRILIX.Print.PrintSetUtilities.Print_Set_Utilities.Common
{
}

namespace MELRILIX.Print.Settings.WPF.ViewModels
{
}

namespace MELRILIX.Print.FxControlLibrary.Lite.Builder
{
}

namespace MELRILIX.Print.FxControlLibrary.Lite.Interface
{
}

namespace MELRILIX.Print.FxControlLibrary.Lite.NIXPS
{
}

namespace MELRILIX.Print.FxControlLibrary.Lite.Renderer
{
}

namespace MELRILIX.Print.FxControlLibrary.Lite.ReportBuilder
{
}

namespace MELRILIX.Print.FxControlLibrary.Lite.Serialization
{
}

namespace MELRILIX.Print.FxControlLibrary.Lite.XC.XAMLModel
{
}

namespace MELRILIX.Print.Printing.ExceptionHandle
{
}

namespace MELRILIX.Print.Printing.Interfaces
{
}

namespace MELRILIX.Print.Printing.TPLPrint.ProcessElements
{
}

namespace MELRILIX.Print.Printing.ViewModels
{
}
