using System;
using System.Collections.Generic;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.FxControlLibrary.Lite.Shared;
using MELRILIX.Print.PrintPrepare;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.ViewBinder.Interview;

namespace MELRILIX.Print.FxControlLibrary.Lite.IO
{
    /// <summary>
    /// Turns Lite documents into output: processes layouts (binds field values through an
    /// InterviewBinder, separates a laser form's static mask from its data), applies the print
    /// canvas, writes pages with their laser mask beneath, keeps one outline entry per written
    /// page, and writes the output on Commit.
    /// </summary>
    public interface ILiteModelWriterBase : IDisposable
    {
        void Init(IReturn returnObject);

        void Init(IReturn returnObject, string outputFile);

        void Init(IReturn returnObject, string outputFile, string password);

        void Init(IReturn returnObject, PrintObjectSettings printSettings, string printDevice, string jobName);

        IPrintForm PrintForm { get; set; }

        CopyTypeOptions CopyType { get; set; }

        PrintType PrintType { get; set; }

        string PrintLiteCachePath { get; set; }

        Dictionary<string, List<LaserPage>> LaserPages { get; set; }

        bool IsMasked { get; set; }

        bool QCPrint { get; set; }

        bool OrganizerReturn { get; set; }

        bool SeparateStaticAndDynamicControls { get; set; }

        bool SuppressStatementRef { get; set; }

        bool CreateBookMarks { get; set; }

        bool SeparateBookMarks { get; set; }

        bool IsMultiLevelOutline { get; set; }

        string OutlineLevel { get; set; }

        /// <summary>One entry per page written, in order.</summary>
        List<OutlineEntry> OutlineEntries { get; }

        /// <summary>Documents written so far.</summary>
        int TotalForms { get; }

        bool IsCancelled { get; }

        InterviewBinder CreateViewBinder(PrintForm printForm);

        InterviewBinder CreateViewBinder(OrganizerPrintForm printForm);

        Element ProcessFixedDocument(Element element, InterviewBinder binder);

        Element ProcessFixedDocument(Element element, InterviewBinder binder, bool isLaserForm, ref Element laserMask);

        void ProcessTextBlock(InterviewBinder binder, TextBlock textBlock, List<Element> processedElements);

        void ApplyPrintCanvas(FixedDocument fixedDocument);

        void ApplyPrintCanvas(OrganizerPrintForm organizerPrintForm, FixedDocument fixedDocument);

        void AssignNameToFixedPageForQC(FixedPage fixedPage, FixedDocument fixedDocument);

        void WriteFixedDocument(Element document, Element laserMask, CopyTypeOptions copyType);

        void CreateOutputFileForPreview(Element element);

        void AddDocumentStructureOutlineEntry(string outlineLevel, string title, int pageIndex, CopyTypeOptions copyType, bool isGroup);

        void Commit();
    }
}
