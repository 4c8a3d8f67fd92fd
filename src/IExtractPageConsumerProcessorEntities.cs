/*
 * Declares the settable properties that a page-extraction consumer processor works from: the
 * return object, a lite model writer, formatting and copy-type options, and flags for committing
 * the fixed document, creating a single file for an entire return, and K1 packages. It also
 * includes a status-update helper, a cache path, a writer mode, lite file return info and
 * correspondence options. Every member has both a getter and a setter.
 */
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using MELRILIX.Print.Entities;

namespace MELRILIX.Print.Printing.Classes
{
    public interface IExtractPageConsumerProcessorEntities
    {
        MELRILIX.Tax.Library.Shared.IReturn ReturnObject
        {
            get;
            set;
        }
        ILiteModelWriterBase LiteModelWriterBase
        {
            get;
            set;
        }
        PrintFormattingOptions PrintFormattingOptions
        {
            get; set;
        }

        bool CommitFixedDocument
        {
            get;
            set;
        }

        CopyTypeOptions CopyTypeOption
        {
            get;
            set;
        }
        bool EntireReturnCreateSingleFile { get; set; }

        bool IsK1Package { get; set; }

        PrintingStatusUpdateHelper PrintingStatusUpdateHelper { get; set; }

        string PrintLiteCachePath { get; set; }
        PrintObjectWriterMode WriterMode { get; set; }
        LiteFileReturnInfo LiteFileReturnInfo { get; set; }

        CorrespondenceReturnOptions CorrespondenceReturnOptions { get; set; }
    }
}
