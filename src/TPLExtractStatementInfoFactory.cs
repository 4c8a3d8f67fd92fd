/*
 * Creates TPLExtractStatementInfo processors for a return, each taking this factory's settings.
 */
using System.Collections.Generic;

using MELRILIX.Print.Common.TPLPrint;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Printing.Classes
{
    public class TPLExtractStatementInfoFactory : IParallelProcessorFactory<IList<TPLTaskInfo>>, IExtractStatementInfoConsumerProcessorEntities
    {
        public IReturn ReturnObject { get; set; }
        public bool IsGrantorCustodial { get; set; }
        public List<PrintForm> ListPrintForm { get; set; }

        public IParallelProcessor<IList<TPLTaskInfo>> Get()
        {
            // Each call builds a new processor that copies the flag and shares the same form list
            // reference.
            return new TPLExtractStatementInfo(ReturnObject) { IsGrantorCustodial = IsGrantorCustodial, ListPrintForm = ListPrintForm };
        }
    }
}
