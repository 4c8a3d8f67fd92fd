/*
 * Gathers page-extraction settings on a factory and turns them into a TPLExtractPage processor for
 * a list of TPLExtractPageTaskInfo items. Callers set the properties first and then call Get,
 * because Get reads them at the time of the call. It also exposes those settings through
 * IExtractPageConsumerProcessorEntities, so the same object can be read as that interface.
 */
using MELRILIX.Print.Common.TPLPrint;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using System.Collections.Generic;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// create instance of TPLExtractPage with properties passed to factory
    /// </summary>
    public class ExtractPageParallelFactory : IParallelProcessorFactory<IList<TPLExtractPageTaskInfo>>, IExtractPageConsumerProcessorEntities
    {
        public string PrintDestinationValue { get; set; }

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
        /// Builds a new TPLExtractPage on every call by copying thirteen of the factory's settings
        /// into it. Reference-typed settings such as ReturnObject, LiteModelWriterBase and
        /// PrintingStatusUpdateHelper are assigned by reference, so every processor made by this
        /// factory shares those same objects, and a change to one of them is seen by all. Bool and
        /// enum values are copied, so changing them on the factory later affects only processors
        /// created after the change.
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
