using MELRILIX.Pfx.Tax.Entities;

namespace MELRILIX.Print.Printing.Classes
{
  /// <summary>
  /// Orginal converters are not working for neither PrintForms nor badr dtm deamons,
  /// code duplication is not the optimal solution
  /// </summary>
  public static class InvoiceEnumHelper
  {
    #region public methods
    /// <summary>
    /// Gets invoice detail type string from DetailType property of PricingCatalog.
    /// detail types can be either: 
    /// "Main" form, "Small" form, "Form Group", "Federal 4868", "Federal 2688" or "Others"
    /// </summary>
    /// <param name="type">PricingCatalogFormType</param>
    /// <returns>string</returns>
    /// <remarks>now used in Invoice and MemoBill print form</remarks>
    public static string PricingCatalogFormTypeToString(PricingCatalogFormType type)
    {
      // Each pricing form type maps to a one-letter code printed on invoice and memo bill forms;
      // formGroup and fed7004 both give "F", so the letter alone cannot tell them apart.
      switch (type)
      {
        case PricingCatalogFormType.main:
          return "M";
        // mainCA gets an empty code, the same as an unknown value, so callers cannot tell it from
        // the default case.
        case PricingCatalogFormType.mainCA:
          return "";
        case PricingCatalogFormType.small:
          return "S";
        case PricingCatalogFormType.smallCA2:
          return "E";
        case PricingCatalogFormType.formGroup:
          return "F";
        case PricingCatalogFormType.fed4868:
          return "C";
        case PricingCatalogFormType.fed2688:
          return "D";
        case PricingCatalogFormType.fed7004:
          return "F";
        case PricingCatalogFormType.others:
          return "X";
        // Any type not listed here, including values added to the enum later, prints as an empty
        // code instead of throwing.
        default:
          return "";
      }
    }

    /// <summary>
    ///  returns the PResearch type string (codes A & B) based on PRCode1 pricing catalog code, used in invoice and memobill print form
    /// </summary>
    /// <param name="code">PriceCatelogCode1</param>
    /// <returns>string</returns>
    public static string PriceCatalogCode1ToString(PriceCatelogCode1 code)
    {
      // Only free and full have letters; every other code prints as an empty string.
      switch (code)
      {
        case PriceCatelogCode1.free:
          return "A";
        case PriceCatelogCode1.full:
          return "B";
        default:
          return "";
      }
    }

    /// <summary>
    /// Detail Cheat Sheet 
    ///	(S) Small Form 
    ///	(L) Large Form 
    /// AddOn
    /// (A)  Add on
    /// (B)  Base
    /// (T)  Nothing
    /// Others
    /// (C) NON-SWF CFS / Spec. Folder
    /// (F) Federal
    ///	(G) Federal (BNA)
    /// (P) RC-B RC-C
    /// (S) State 
    /// (X) All Others--X
    /// (Y) Special Instructions-Y
    /// (Z) Special Instructions-Z
    /// </summary>
    /// <param name="addonType">SpecHandling</param>
    /// <returns>string</returns>
    public static string PriceCatelogAddOnItemToString(PriceCatelogAddOnItem addonType)
    {
      // The add-on letters A, B and T overlap with letters used by other helpers here, so a code
      // only has meaning next to its column on the form.
      switch (addonType)
      {
        case PriceCatelogAddOnItem.add:
          return "A";
        case PriceCatelogAddOnItem.reduce:
          return "B";
        case PriceCatelogAddOnItem.nothing:
          return "T";
        default:
          return "";
      }
    }

    /// <summary>
    /// Returns calculated price type based on SpecHandling
    /// from /Pfx/Customs/Print/perlbin/SP-PRSetup.pl <br/>
    /// (P) prospect - free<br/>
    /// (X) special handling - free
    /// (C) clearance pricing - $$$
    /// </summary>
    /// <param name="specHandlingType">The spec handling type.</param>
    /// <returns>string</returns>    
    public static string PriceCatelogSpecialHandlingToString(PriceCatelogSpecialHandling specHandlingType)
    {
      // sub80 maps to "S" and special1 to the digit "1"; every other value gives an empty string.
      switch (specHandlingType)
      {
        case PriceCatelogSpecialHandling.clearance:
          return "C";
        case PriceCatelogSpecialHandling.special:
          return "X";
        case PriceCatelogSpecialHandling.prospect:
          return "P";
        case PriceCatelogSpecialHandling.sub80:
          return "S";//IBIS-FRM
        case PriceCatelogSpecialHandling.special1:
          return "1";
        default:
          return "";
      }
    }
    #endregion public methods    
  }//end of helper class
}
