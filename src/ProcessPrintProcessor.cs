/*
 * Turns a list of print forms into written documents through a lite model writer, either for a
 * whole return or for a chosen list of forms. Both public entry points store the special-return
 * flag and the lite cache path on the instance, then hand off to base-class processing.
 * GetDocumentSequnce overrides a base hook: it adds a watermark for TEQ returns, then
 * FormDocumentSequnce picks a path. Ordinary returns are fed form by form to a page-extraction
 * processor built by ExtractPageProcessorFactory. Special returns are read back from cached lite
 * files one at a time and written as fixed documents, with a running page index. In both loops, no
 * further form starts once the writer reports cancellation.
 */
using System.Collections.Generic;
using MELRILIX.Print.Common.TPLPrint;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Tax.Library.Shared;
using CodeAnalysis = System.Diagnostics.CodeAnalysis;
using Element = MELRILIX.Print.FxControlLibrary.Lite.Shared.Element;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Print processor class for .proc file
    /// </summary>
    public class ProcessPrintProcessor : ProcessPrintObjectBase
    {
        /// <summary>
        /// Passes the writer mode and special-return flag straight to the base; no state of its own
        /// is set here.
        /// </summary>
        public ProcessPrintProcessor(PrintObjectWriterMode writerMode, bool isSpecialReturn)
            : base(writerMode, isSpecialReturn)
        {
        }

        public override void ProcessEntireReturn(EntireReturnPrintSettings entireReturnSettings, string basicFilename, string printLiteCachePath, bool isspecialReturn)
        {
            // set basic values for use 
            IsSpecialReturn = isspecialReturn;
            // The flag and cache path are stored as properties because FormDocumentSequnce and the
            // sequence builders read them from the instance rather than from parameters, so they
            // must be set before processing starts.
            PrintLiteCachePath = printLiteCachePath;
            PerformEntireReturnProcessing(entireReturnSettings, null, basicFilename);
        }
        #region entire print operation entry points

        /// <summary>
        /// Processing of print list
        /// </summary>
        /// <param name="formsList"></param>
        /// <param name="printSettings"></param>
        /// <param name="basicFilename"></param>
        /// <param name="printLiteCachePath"></param>
        /// <param name="isspecialReturn"></param>
        /// <returns></returns>
        public override string ProcessPrinting(List<IPrintForm> formsList, PrintSettings printSettings, string basicFilename, string printLiteCachePath, bool isspecialReturn)
        {
            // Same state as ProcessEntireReturn, set before PrintFormList so the sequence builders
            // see this call's values rather than those left by an earlier call on the same
            // instance.
            IsSpecialReturn = isspecialReturn;
            PrintLiteCachePath = printLiteCachePath;
            return PrintFormList(formsList, printSettings, null, basicFilename);
        }
        #endregion

        #region IPrintProcessor member methods

        /// <summary>
        ///     Create the liteMode elements and validate forms status for each form.
        /// </summary>
        protected override void GetDocumentSequnce(List<IPrintForm> listPrintForm, CopyTypeOptions copyTypeOption, bool isK1Package, PrintFormattingOptions printFormattingOptions, IReturn returnObject, ILiteModelWriterBase liteModelWriterBase)
        {
            // A null returnObject skips the check. For a TEQ return, the watermark is set on the
            // formatting options that FormDocumentSequnce then hands to both sequence builders,
            // replacing any watermark already set there.
            if (returnObject != null && returnObject.SysVars.IsTEQReturn)
            {
                printFormattingOptions.Watermark = "DO NOT FILE";
            }

            FormDocumentSequnce(listPrintForm, copyTypeOption, printFormattingOptions, liteModelWriterBase, isK1Package);
        }


        /// <summary>
        /// Forms the sequence of pages and calls the print method to handle this with the print writer.
        /// </summary>
        /// <param name="listPrintForm"></param>
        /// <param name="copyTypeOption"></param>
        /// <param name="printFormattingOptions"></param>
        /// <param name="liteModelWriterBase"></param>
        private void FormDocumentSequnce(List<IPrintForm> listPrintForm, CopyTypeOptions copyTypeOption, PrintFormattingOptions printFormattingOptions,
            ILiteModelWriterBase liteModelWriterBase, bool isK1Package)
        {
            // A null or empty list writes nothing and leaves the writer untouched, including its
            // OrganizerReturn flag.
            if (listPrintForm == null || listPrintForm.Count == 0)
            {
                return;
            }
            // The helper is only passed to the special-return path; the ordinary path does not
            // take it.
            PageNumberingHelper pageNumberingHelper = new PageNumberingHelper();
            // IsSpecialReturn, stored by the public entry point, picks between reading cached lite
            // files directly and using the extract-page processor.
            if (IsSpecialReturn)
            {
                // OrganizerReturn is raised only for the special-return writes and lowered
                // afterwards, so later writes through the same writer are not treated as organizer
                // output.
                liteModelWriterBase.OrganizerReturn = true;
                FormDocumentSequenceForSpecialIReturn(listPrintForm, PrintLiteCachePath, copyTypeOption, pageNumberingHelper, string.Empty, 1, printFormattingOptions, liteModelWriterBase);
                liteModelWriterBase.OrganizerReturn = false;
            }
            else
            {
                FormDocumentSequenceForIReturn(listPrintForm, PrintLiteCachePath, copyTypeOption, printFormattingOptions, liteModelWriterBase, isK1Package);
            }
        }

        /// <summary>
        /// Formation of document sequence for return
        /// </summary>
        /// <param name="listPrintForm"></param>
        /// <param name="printLiteCachePath"></param>
        /// <param name="copyTypeOption"></param>
        /// <param name="printFormattingOptions"></param>
        /// <param name="liteModelWriterBase"></param>
        /// <param name="isK1Package"></param>
        private void FormDocumentSequenceForIReturn(List<IPrintForm> listPrintForm, string printLiteCachePath, CopyTypeOptions copyTypeOption,
            PrintFormattingOptions printFormattingOptions, ILiteModelWriterBase liteModelWriterBase, bool isK1Package)
        {
            IParallelProcessor<IList<TPLExtractPageTaskInfo>> tplPrintImplementation = null;
            ExtractPageProcessorFactory extractPageProcessorFactory = new ExtractPageProcessorFactory();
            extractPageProcessorFactory.LiteModelWriterBase = liteModelWriterBase;
            extractPageProcessorFactory.PrintFormattingOptions = printFormattingOptions;
            extractPageProcessorFactory.CopyTypeOption = copyTypeOption;
            extractPageProcessorFactory.EntireReturnCreateSingleFile = EntireReturnCreateSingleFile;
            extractPageProcessorFactory.IsK1Package = isK1Package;
            extractPageProcessorFactory.PrintingStatusUpdateHelper = PrintingStatusUpdateHelper;
            extractPageProcessorFactory.WriterMode = WriterMode;
            extractPageProcessorFactory.LiteFileReturnInfo = LiteFileReturnInfo;
            extractPageProcessorFactory.CorrespondenceReturnOptions = CorrespondenceReturnOptions;

            // Without a cache path there is nowhere to read lite files from, so the method returns
            // before building the processor and no form is written.
            if (string.IsNullOrEmpty(PrintLiteCachePath))
            {
                return;
            }

            // The same cache path goes to both the writer and the factory so they resolve lite
            // files from one folder; the masking flag is copied from the formatting options onto
            // the writer.
            liteModelWriterBase.PrintLiteCachePath = PrintLiteCachePath;

            extractPageProcessorFactory.PrintLiteCachePath = PrintLiteCachePath;
            liteModelWriterBase.IsMasked = printFormattingOptions.IsMasked;
            extractPageProcessorFactory.MasterCopyPrepared = MasterCopyPrepared;
            // Get is called only after every factory property is set, so the processor it builds
            // sees the final configuration.
            tplPrintImplementation = extractPageProcessorFactory.Get();

            var extractPageTaskInfoList = new List<TPLExtractPageTaskInfo>();
            for (int i = 0; i < listPrintForm.Count; i++)
            {
                TPLExtractPageTaskInfo extractPageTaskInfo = new TPLExtractPageTaskInfo();

                extractPageTaskInfo.PrintForm = listPrintForm[i];

                // Cancellation is checked before each form. A form already handed to Print runs to
                // its end, but no later form starts: with three forms and cancellation raised
                // during the first, only the first is printed.
                if (liteModelWriterBase.IsCancelled)
                {
                    break;
                }
                // Each form gets its own single-item list, so Print is called once per form, in
                // list order, rather than once for the whole batch.
                extractPageTaskInfoList = new List<TPLExtractPageTaskInfo>();
                extractPageTaskInfoList.Add(extractPageTaskInfo);
                tplPrintImplementation.Print(extractPageTaskInfoList);

            }

        }

        /// <summary>
        /// Special return document handling.
        /// </summary>
        /// <param name="listPrintForm"></param>
        /// <param name="printLiteCachePath"></param>
        /// <param name="copyTypeOption"></param>
        /// <param name="pageNumberingHelper"></param>
        /// <param name="previouslySelectedUnit"></param>
        /// <param name="pageNumber"></param>
        /// <param name="printFormattingOptions"></param>
        /// <param name="liteModelWriterBase"></param>
        private void FormDocumentSequenceForSpecialIReturn(List<IPrintForm> listPrintForm, string printLiteCachePath, CopyTypeOptions copyTypeOption , PageNumberingHelper pageNumberingHelper, string previouslySelectedUnit,
            int pageNumber, PrintFormattingOptions printFormattingOptions, ILiteModelWriterBase liteModelWriterBase)
        {
            // index is the running page position passed to the organizer canvas step. It starts at
            // 1 and is advanced by the page count of each document written.
            var index = 1;

            for (var i = 0; i < listPrintForm.Count; i++)
            {
                if (liteModelWriterBase.IsCancelled)
                {
                    break;
                }

                var formInfo = listPrintForm[i];
                // The cache path and LiteFileName are joined by plain concatenation, so the path
                // must already end with a directory separator. The cast also requires every form
                // in the list to be a PrintForm.
                var printLiteFilepath = printLiteCachePath + ((PrintForm)formInfo).LiteFileName;
                Element sourceModel = null;



                // Master copies report only the form being processed; other copy types also report
                // the copy type as the current unit.
                if (copyTypeOption == CopyTypeOptions.Master)
                {
                    PrintingStatusUpdateHelper.SetCurrentlyProcessingObjectStatus(formInfo);
                }
                else
                {
                    PrintingStatusUpdateHelper.SetCurrentlyProcessingUnitAndObjectStatus(copyType: copyTypeOption, printForm: formInfo);
                }
                // A form whose cached lite file is missing is skipped without error after its
                // status is reported, and index does not move.
                if (System.IO.File.Exists(printLiteFilepath))
                {
                    sourceModel = PrintDocument2.GetCachedElement(null, formInfo, printFormattingOptions, printLiteFilepath, string.Empty, false);

                    // ApplyOrganizerPrintCanvas receives index by reference before this document's
                    // own pages are added, so it sees the position where this document starts.
                    ApplyOrganizerPrintCanvas(formInfo, liteModelWriterBase, sourceModel, printFormattingOptions, ref index);

                    var fixedDocument = sourceModel as MELRILIX.Print.FxControlLibrary.Lite.Model.FixedDocument;
                    // Only a FixedDocument model is written. Any other element type still goes
                    // through the canvas step but is not written and does not advance index.
                    if (fixedDocument != null)
                    {
                        // Only OrganizerPrintForm instances carry a border setting; all other
                        // forms print without one.
                        fixedDocument.PrintBorder = formInfo is OrganizerPrintForm ? ((OrganizerPrintForm)formInfo).PrintBorder : false;
                        // Bar code sheets advance index by TotalPagesCount, other forms by
                        // ChildrenCount. For example, starting at 1, a form with 3 children moves
                        // index to 4.
                        if (formInfo.FormType == PrintFormType.BarCodeSheets)
                            index += fixedDocument.TotalPagesCount;
                        else
                            index += fixedDocument.ChildrenCount;
                        liteModelWriterBase.WriteFixedDocument(fixedDocument, null, copyTypeOption);
                        // The document is disposed right after writing, so nothing may use it once
                        // WriteFixedDocument returns.
                        fixedDocument.Dispose();
                    }
                }
            }
        }
    }
    #endregion
}
