// Stands in for the product's tax UI: the statement engine, which counts and lays out a return's supporting statements.
using System.Collections.Generic;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Shared;

namespace MELRILIX.Tax.UI.Statements
{
    public interface IStatementEngine
    {
        /// <summary>Number of statements the requests cover; marks each request landscape when one of its statements is.</summary>
        int GetStatementCount(List<IUIStatementInfo> statementInfos, bool includeOverflow, int startStatementNumber, bool forPrint, GSetPackage gSetOverrides);

        /// <summary>True when the request's pages have been laid out already.</summary>
        bool IsStatementCached(IUIStatementInfo statementInfo);

        /// <summary>Lays out the requested statements as pages, numbered from each request's StartStatementNumber.</summary>
        List<Element> ProcessStatementForPrint(IList<IUIStatementInfo> statementInfos, bool oneStatementPerPage);
    }
}
