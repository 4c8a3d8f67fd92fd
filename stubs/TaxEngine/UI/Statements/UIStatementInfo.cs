// Stands in for the product's tax UI: the plain holder of a statement request.
using MELRILIX.Tax.UI.Shared;

namespace MELRILIX.Tax.UI.Statements
{
    public class UIStatementInfo : IUIStatementInfo
    {
        public int FormNumber { get; set; }

        public string FormName { get; set; }

        public uint Entity { get; set; }

        public int Sheet { get; set; }

        public bool SetEntity { get; set; }

        public bool IsK1Form { get; set; }

        public bool IsAOverFlowform { get; set; }

        public string PartnerId { get; set; }

        public string OverflowInfoFieldName { get; set; }

        public int StartStatementNumber { get; set; }

        public string unitGSetName { get; set; }

        public bool IsLandscape { get; set; }
    }
}
