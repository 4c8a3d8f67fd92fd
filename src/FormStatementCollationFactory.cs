using System;
using System.Collections.Generic;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// A factory class to get the right instance of Form/Statement printing controller.
    /// </summary>
    public sealed class FormStatementCollationFactory
    {
        /// <summary>
        /// Gets the statement collation factory.
        /// </summary>
        /// <param name="iReturn">The i return.</param>
        /// <param name="lstPForm">The LST P form.</param>
        /// <param name="oneStatement">if set to <c>true</c> [one statement].</param>
        /// <param name="behindForm">if set to <c>true</c> [behind form].</param>
        /// <returns></returns>
        public static IFormStatementCollationController GetStatementCollationFactory(IReturn iReturn, List<IPrintForm> lstPForm, bool oneStatement, bool behindForm)
        {
            IFormStatementCollationController ctlr = null;
            // Returns null for a null return object, which callers must handle alongside the null
            // result from the catch block.
            if (iReturn == null)
			{
				return null;
			}
            try
            {
                //Take care of Fiduciary print W9/PD3450 forms or Grantor/Custodial print W9/PD3450/K1F forms
                if (iReturn.ReturnInfo.TaxSystemInfo.ShortCode.Equals("F"))
                {
                    if (PrepareSupportingData.IsFidGrantorOrCustodial(iReturn))
                    {
                        ctlr = new FiduciaryPrintFormStatement(iReturn, lstPForm, oneStatement, behindForm);
                    }
                    else
                    {
                        ctlr = new PrintFormStatement(iReturn, lstPForm, oneStatement, behindForm);
                    }
                }
                else
                {
                    ctlr = new PrintFormStatement(iReturn, lstPForm, oneStatement, behindForm);
                }
            }
            catch (Exception)
            {
                if (ctlr != null)
                {
                    ctlr.Dispose();
                }
            }
            return ctlr;
        }
    }
}
