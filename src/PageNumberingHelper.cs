using System.Linq;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Interface;
using System.Windows;

namespace MELRILIX.Print.Printing.Classes
{
  /// <summary>
  /// A helper class to calculate the page number for continous printing of forms
  /// </summary>
  public class PageNumberingHelper
  {
    /// <summary>
    /// Return true if page is assigned number (.ii and .il forms) else false
    /// </summary>
    /// <param name="previouslySelectedUnit">store the unit from the just previous print form processed</param>
    /// <param name="pageNumber">The page number which needs to be incremented</param>
    /// <param name="printForm">The print form for which the page number needs to be processed.</param>
    /// <param name="footerLine">footer line</param>
    /// <returns></returns>
    public bool AssignPageNumber(ref string previouslySelectedUnit, ref int pageNumber, PrintForm printForm, string footerLine)
    {
      bool isPageNumberAssigned = false;
      // -99 marks a page that is not numbered, except on verification forms, which are still
      // numbered.
      if (printForm.PageNumber == -99 && printForm.FormType != PrintFormType.VerificationForm)
      {
        return false;
      }
      if (printForm.Name == "CINVOICE" || printForm.Name == "MEMOBILL")
      {
        return false;
      }
      if (SpecialFormConsts.FormsDontPageCount.Any(formName => string.Compare(formName, printForm.Name, true) == 0))
      {
        return false;
      }
      if (IssueStatementType.IssueStatement == printForm.FormIssueStmtType)
      {
        return false;
      }
      // Numbering starts again at 1 each time the tax unit changes; pageNumber and
      // previouslySelectedUnit are kept by the caller between calls.
      if (string.IsNullOrEmpty(previouslySelectedUnit) ||
        printForm.UnitCode != previouslySelectedUnit)
      {
        pageNumber = 1;
        previouslySelectedUnit = printForm.UnitCode;
      }
      // Without a footer line the counter is still reset for a new unit, but the form gets no
      // number and the method returns false.
      if (!string.IsNullOrEmpty(footerLine))
      {
        printForm.PageNumber = pageNumber;
        isPageNumberAssigned = true;
      }
      return isPageNumberAssigned;
    }
  }
}
