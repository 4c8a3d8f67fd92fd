// Stand-in: outside namespaces that the module's files import but in which it uses no type; each must exist for its `using` to compile.

namespace Aspose.Words.Rendering
{
}

namespace Shared
{
}

namespace Infrastructure.Interface
{
}

namespace MELRILIX.Infrastructure.Diagnostics
{
}

namespace MELRILIX.Infrastructure.Library.Entities
{
}

namespace MELRILIX.Pfx.Fam.DataContracts
{
}

namespace MELRILIX.Pfx.SheetManager.Entities
{
}

namespace MELRILIX.Pfx.Tax.Entities.Overrides
{
}

namespace MELRILIX.Pfx.Tax.Item
{
}

namespace MELRILIX.Pfx.Tax.ReturnHelper
{
}

namespace MELRILIX.Pfx.Tax.ReturnHelper.AnnotationFieldHelper
{
}

namespace MELRILIX.Pfx.TaxServices.Integration.Entities
{
}

namespace MELRILIX.Sysvars
{
}

namespace MELRILIX.Tax.Library.BusinessObjects
{
}

namespace MELRILIX.Tax.Library.BusinessObjects.Return
{
}

namespace MELRILIX.Tax.Library.Common
{
}

namespace MELRILIX.Tax.Library.Common.BusinessObjects.Tax
{
}

namespace MELRILIX.Tax.Library.Common.BusinessObjects.Tax.IRS
{
}

namespace MELRILIX.Tax.Library.FormDefinition
{
}

namespace MELRILIX.Tax.Library.Shared.PSIComponents
{
}

namespace MELRILIX.Tax.Library.Shared.SheetCalculation
{
}

namespace MELRILIX.Tax.Library.Ui.CAF
{
}

namespace MELRILIX.Tax.Library.Ui.Reports
{
}

namespace MELRILIX.Tax.Library.ViewBinder
{
}

namespace MELRILIX.Tax.Library.WsViewBinder.Ext
{
}

namespace MELRILIX.Tax.UI.Entities.Annotation
{
}

namespace MELRILIX.Tax.UI.Entities.PDF
{
}

namespace MELRILIX.Tax.UI.Entities.Printing
{
}

namespace MELRILIX.Tax.UI.Entities.ReturnReports
{
}

namespace MELRILIX.Tax.UI.Entities.SPL
{
}

namespace MELRILIX.Tax.UI.Entities.Statements
{
}

namespace MELRILIX.Tax.UI.Entities.Units
{
}

namespace MELRILIX.Tax.UI.MultiDocPrint
{
}

namespace MELRILIX.Tax.UI.Reports.ViewModel
{
}

namespace MELRILIX.Tax.UI.Shared.Entities.Annotations
{
}

namespace MELRILIX.Tax.UI.Shared.Factories
{
}

namespace MELRILIX.Tax.UI.Statements.AdditionalMessages
{
}

namespace MELRILIX.Tax.UI.Statements.ViewModel
{
}

namespace MELRILIX.Tax.UI.TickMarks.Library
{
}

namespace MELRILIX.Tax.UI.TickMarks.Library.ViewModel
{
}

namespace MELRILIX.Tax.UI.TickMarks.ViewModel
{
}

namespace MELRILIX.Tax.UI.ViewBinder.Entities
{
}

namespace Melrilix.Pfx.Fam.DataContracts
{
}

namespace Melrilix.ProSystemFx.Common
{
}

namespace Melrilix.ProSystemFx.Security.Entities
{
}

namespace Melrilix.ProSystemFx.TaxSysCommonProvider
{
}
