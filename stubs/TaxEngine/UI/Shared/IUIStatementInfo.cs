// Stands in for the product's tax UI: which statements of a form occurrence the statement engine is asked about.
namespace MELRILIX.Tax.UI.Shared
{
    public interface IUIStatementInfo
    {
        int FormNumber { get; set; }

        string FormName { get; set; }

        uint Entity { get; set; }

        int Sheet { get; set; }

        /// <summary>True when only the statements of Entity and Sheet are meant; false for all of the form's.</summary>
        bool SetEntity { get; set; }

        bool IsK1Form { get; set; }

        bool IsAOverFlowform { get; set; }

        string PartnerId { get; set; }

        string OverflowInfoFieldName { get; set; }

        /// <summary>Number printed on the first of the statements.</summary>
        int StartStatementNumber { get; set; }

        string unitGSetName { get; set; }

        /// <summary>Set by the statement engine when a statement prints in landscape.</summary>
        bool IsLandscape { get; set; }
    }
}
