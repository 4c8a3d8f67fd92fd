/*
 * Creates TPLExtractPage processors for lists of TPLExtractPageTaskInfo from settings held on the
 * factory, and exposes the same settings through IExtractPageConsumerProcessorEntities. All
 * properties must be set before Get is called, because each call copies their current values into
 * a newly created processor.
 */
using MELRILIX.Print.Common.TPLPrint;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using System.Collections.Generic;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Printing.Classes
{
    public class ExtractPageProcessorFactory : IParallelProcessorFactory<IList<TPLExtractPageTaskInfo>>, IExtractPageConsumerProcessorEntities
    {

        public IReturn ReturnObject { get; set; }

        public ILiteModelWriterBase LiteModelWriterBase { get; set; }

        public PrintFormattingOptions PrintFormattingOptions { get; set; }

        public bool CommitFixedDocument { get; set; }

        public CopyTypeOptions CopyTypeOption { get; set; }

        public bool EntireReturnCreateSingleFile { get; set; }

        public bool IsK1Package { get; set; }

        public PrintingStatusUpdateHelper PrintingStatusUpdateHelper { get; set; }

        public string PrintLiteCachePath { get; set; }

        public bool MasterCopyPrepared { get; set; }

        public PrintObjectWriterMode WriterMode { get; set; }

        public LiteFileReturnInfo LiteFileReturnInfo { get; set; }

        public CorrespondenceReturnOptions CorrespondenceReturnOptions { get; set; }

        /// <summary>
        /// Returns a fresh processor on each call, with every one of the factory's thirteen
        /// properties copied into the matching processor property. Shared objects such as the
        /// return, the writer and the status helper pass by reference, so processors built by
        /// separate calls use the same instances.
        /// </summary>
        public IParallelProcessor<IList<TPLExtractPageTaskInfo>> Get()
        {

            return new TPLExtractPage
            {
                ReturnObject = ReturnObject,
                LiteModelWriterBase = LiteModelWriterBase,
                PrintFormattingOptions = PrintFormattingOptions,
                CommitFixedDocument = CommitFixedDocument,
                CopyTypeOption = CopyTypeOption,
                EntireReturnCreateSingleFile = EntireReturnCreateSingleFile,
                IsK1Package = IsK1Package,
                PrintingStatusUpdateHelper = PrintingStatusUpdateHelper,
                PrintLiteCachePath = PrintLiteCachePath,
                MasterCopyPrepared = MasterCopyPrepared,
                WriterMode = WriterMode,
                LiteFileReturnInfo = LiteFileReturnInfo,
                CorrespondenceReturnOptions = CorrespondenceReturnOptions
            };
        }       
    }
}
