/*
 * Settable properties that a statement-info extraction processor holds: the return object, a
 * grantor-custodial flag and a list of print forms.
 */
using System.Collections.Generic;
using MELRILIX.Print.Entities;

namespace MELRILIX.Print.Printing.Classes
{
    public interface IExtractStatementInfoConsumerProcessorEntities
    {
         
        MELRILIX.Tax.Library.Shared.IReturn ReturnObject
        {
            get;
            set;
        }
         bool IsGrantorCustodial { get; set; }
         List<PrintForm> ListPrintForm { get; set; }
       
    }
}
