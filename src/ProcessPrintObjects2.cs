/*
 * Wraps the print processor chosen by writer mode and relays its status notifications. Every
 * constructor funnels into Init, which gets a processor from
 * ProcessPrintObjectBase.GetProcessPrintObjectInstance, sets its print object mode, subscribes to
 * its status event and attaches a new PrintingStatusUpdateHelper. Most properties pass straight
 * through to that processor, so nearly all state lives there; PrintType is kept on the wrapper and
 * handed over only during lite file generation and ProcessPrinting. PrepareMasterCopy,
 * PrintThisPage, ProcessEntireReturn2 and the IReturn overload of ProcessPrinting call the
 * processor's Init(returnObject) before delegating. Dispose clears this wrapper's subscribers and
 * disposes the processor.
 */
using MELRILIX.CommonUIFramework.Controls;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Entities;
using MELRILIX.Tax.UI.Shared;
using MELRILIX.Tax.UI.ViewBinder;
using MELRILIX.Tax.UI.ViewBinder.Interview;
using Microsoft.Practices.CompositeUI;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MELRILIX.Print.Printing.Classes
{
	/// <summary>
	/// Wraps the print processor chosen for the writer mode
	/// and relays its printing status notifications.
	/// </summary>
	public class ProcessPrintObjects2 : IDisposable
	{
		/// <summary>
		/// Assigned once in Init and never replaced; every member except PrintType and WriterMode
		/// forwards to it, and Dispose(bool) disposes it.
		/// </summary>
		private ProcessPrintObjectBase m_ProcessPrintObjectbase;
		/// <summary>
		/// Set only by the WorkItem constructor, and before Init runs, because Init copies it into
		/// the status helper's LocalWorkItem; with the other constructors it stays null.
		/// </summary>
		private WorkItem m_WorkItem;

		#region   Properties

		public string PDFPreviewFullFilename
		{
			get { return m_ProcessPrintObjectbase.PDFPreviewFullFilename; }
			set { m_ProcessPrintObjectbase.PDFPreviewFullFilename = value; }
		}

        /// <summary>
        /// Reads and writes go to different places: the value is read from the processor's
        /// LiteFileReturnInfo.TaxSystem, but assignment goes to the processor's own TaxSystem
        /// property.
        /// </summary>
        public ITaxSystem TaxSystem
        {
            get { return m_ProcessPrintObjectbase.LiteFileReturnInfo.TaxSystem; }
            set { m_ProcessPrintObjectbase.TaxSystem = value; }
        }

        public LiteFileReturnInfo LiteFileReturnInfo
        {
            get { return m_ProcessPrintObjectbase.LiteFileReturnInfo; }
            set { m_ProcessPrintObjectbase.LiteFileReturnInfo = value; }
        }

        public CorrespondenceReturnOptions CorrespondenceReturnOptions
        {
            get { return m_ProcessPrintObjectbase.CorrespondenceReturnOptions; }
            set { m_ProcessPrintObjectbase.CorrespondenceReturnOptions = value; }
        }

        /// <summary>
        /// Held by the wrapper, not the processor; GenerateLiteFiles passes it on, and
        /// ProcessPrinting copies it into the processor only when that is a
        /// ProcessPreparePrintProcessor.
        /// </summary>
        public PrintType PrintType { get; set; }

        #endregion

        #region   Constructors

		/// <summary>
		/// Defaults: PrepareAndPrint writer mode, PrintObjectMode.None, not a special return, and
		/// no work item.
		/// </summary>
		public ProcessPrintObjects2()
		{
			Init(PrintObjectWriterMode.PrepareAndPrint, PrintObjectMode.None, false);
		}

		public ProcessPrintObjects2(WorkItem workitem)
		{
			m_WorkItem = workitem;
			Init(PrintObjectWriterMode.PrepareAndPrint, PrintObjectMode.None, false);
		}

		public ProcessPrintObjects2(PrintObjectWriterMode writerMode)
		{
			Init(writerMode, PrintObjectMode.None, false);
		}

		public ProcessPrintObjects2(PrintObjectWriterMode writerMode, PrintObjectMode printObjectMode)
		{
			Init(writerMode, printObjectMode, false);
		}

		public ProcessPrintObjects2(PrintObjectWriterMode writerMode, bool isSpecialReturn)
		{
			Init(writerMode, PrintObjectMode.None, isSpecialReturn);
		}

		/// <summary>
		/// Order matters: WriterMode is set first because the factory call reads this.WriterMode,
		/// and the processor must exist before its mode, event and helper are set. The helper is
		/// assigned through the property, so it lands on the processor, replacing any helper the
		/// processor already had, and LocalWorkItem is then set on that same instance.
		/// </summary>
		private void Init(PrintObjectWriterMode writerMode, PrintObjectMode printObjectMode, bool isSpecialReturn)
		{
			WriterMode = writerMode;
			m_ProcessPrintObjectbase = ProcessPrintObjectBase.GetProcessPrintObjectInstance(this.WriterMode, isSpecialReturn);
			m_ProcessPrintObjectbase.CurrentPrintObjectMode = printObjectMode;
			// The processor holds a reference to this wrapper through the subscription; its
			// notifications reach outside subscribers only through
			// OnNotifyServerPrintingStatusEvent.
			m_ProcessPrintObjectbase.NotifyServerPrintingStatusEvent += this.OnNotifyServerPrintingStatusEvent;

			PrintingStatusUpdateHelper = new PrintingStatusUpdateHelper();
			this.PrintingStatusUpdateHelper.LocalWorkItem = m_WorkItem;
		}

		/// <summary>
		/// The private setter fixes the mode for the wrapper's lifetime; a different mode needs a
		/// new instance.
		/// </summary>
		public PrintObjectWriterMode WriterMode { get; private set; }

		public bool IsMultiThreaded
		{
			get { return m_ProcessPrintObjectbase.IsMultiThreaded; }
			set { m_ProcessPrintObjectbase.IsMultiThreaded = value; }
		}

        public PrintingStatusUpdateHelper PrintingStatusUpdateHelper
        {
            get { return m_ProcessPrintObjectbase.PrintingStatusUpdateHelper; }
            set { m_ProcessPrintObjectbase.PrintingStatusUpdateHelper = value; }
        }

        public bool WaitForThreadsToEnd
		{
			get { return m_ProcessPrintObjectbase.WaitForThreadsToEnd; }
			set { m_ProcessPrintObjectbase.WaitForThreadsToEnd = value; }
		}

        /// <summary>
        /// Print LiteCachePath This is for "Print Entire Return"
        /// Each LiteCachePath belongs to one Batch
        /// </summary>
        public string PrintLiteCachePath
        {
            get { return m_ProcessPrintObjectbase.PrintLiteCachePath; }
            set { m_ProcessPrintObjectbase.PrintLiteCachePath = value; }
        }

        #endregion

        #region   Public Events

        public delegate void NotifyServerPrintingStatus(CopyTypeOptions copyType, string batchStatus, PrintStatus printStatus);

        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "This event declaration is intended. No plan to change the parameters.")]
        public event NotifyServerPrintingStatus NotifyServerPrintingStatusEvent;
        #endregion

        #region   Event Relays

        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "This event declaration is intended. No plan to change the parameters.")]
        private void OnNotifyServerPrintingStatusEvent(CopyTypeOptions copyType, string batchStatus, PrintStatus printStatus)
		{
            // With no subscribers the notification is dropped rather than raising a
            // NullReferenceException.
            if (NotifyServerPrintingStatusEvent != null)
            {
                NotifyServerPrintingStatusEvent(copyType, batchStatus, printStatus);
            }
        }

        // Implement IDisposable.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When disposing is false nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
			if (disposing)
			{
				// Subscribers are detached before the processor is disposed, so any notification
				// the processor raises from then on is dropped by the null check in the relay.
				NotifyServerPrintingStatusEvent = null;
				m_ProcessPrintObjectbase.Dispose();
			}
		}

        #endregion

        #region   Public Methods

        /// <summary>
        /// A null return is ignored. Otherwise the return's interview binder is removed from the
        /// ViewBinderFactory singleton and its cached options from ReturnOptionsMap.
        /// </summary>
        public static void RemoveInterviewBinderCache(IReturn taxReturn)
		{
			if (null == taxReturn)
				return;

			ViewBinderFactory.Instance.Remove(taxReturn);

			// Remove the cached options for the return...
			ReturnOptionsMap.RemoveReturn(taxReturn);
		}

		/// <summary>
		/// When a work item is given, it is flagged with PrintRunning and the return manager's
		/// options get PrintModeOn; each step is skipped if services, container, manager or options
		/// are null. Without a work item only the processor work runs.
		/// </summary>
		public void PrepareMasterCopy(EntireReturnPrintSettings entireReturnSettings, IReturn returnObject, List<IPrintForm> printForms, WorkItem wi = null)
		{
			if (wi != null)
			{
				wi.State["PrintRunning"] = true;

				if (wi.Services != null)
				{
					var formContainer = wi.Services.Get<IIOCContainer>();

					if (null != formContainer && null != formContainer.ReturnManager)
					{
						if (null != formContainer.ReturnManager.GetOptions())
						{
							formContainer.ReturnManager.GetOptions().PrintModeOn = true;
						}
					}
				}
			}

			m_ProcessPrintObjectbase.Init(returnObject);
			m_ProcessPrintObjectbase.PrepareMasterCopy(entireReturnSettings, returnObject, printForms);
		}

		/// <summary>
		/// Unlike the other IReturn operations this does not call the processor's Init first, and
		/// it supplies the wrapper's PrintType.
		/// </summary>
		public void GenerateLiteFiles(List<IPrintForm> printForms, IReturn returnObject, DiagnosticsPrintFilter diagPrintFilter = DiagnosticsPrintFilter.FilterDiagnosticsData)
		{
			m_ProcessPrintObjectbase.GenerateLiteFiles(printForms, returnObject, diagPrintFilter, PrintType);
		}

		public void PrintThisPage(PrintObjectSettings printSettings, IReturn returnObject, string fileName, string formDescription, PrintFormType formType, string formUnit, int pageNo, InterviewBinder viewBinder, StatementInfo stmtInfo)
		{
			m_ProcessPrintObjectbase.Init(returnObject);

			m_ProcessPrintObjectbase.PrintThisPage(printSettings, returnObject, fileName, formDescription, formType, formUnit, pageNo, viewBinder, stmtInfo);
		}

		public string ProcessPrinting(List<IPrintForm> formsList, PrintSettings printSettings, IReturn returnObject)
		{
			m_ProcessPrintObjectbase.Init(returnObject);
			// Only a ProcessPreparePrintProcessor receives PrintType here; any other processor
			// type prints without it.
			var p = m_ProcessPrintObjectbase as ProcessPreparePrintProcessor;
			if (p != null)
			{
				p.printType = PrintType;
			}
			return m_ProcessPrintObjectbase.ProcessPrinting(formsList, printSettings, returnObject);
		}

        /// <summary>
        /// The filename-based overloads skip Init and work from the given basic filename and lite
        /// cache path rather than a return object.
        /// </summary>
        public void ProcessEntireReturn(EntireReturnPrintSettings entireReturnSettings, string basicFilename,
            string printLiteCachePath, bool isspecialReturn)
		{
            m_ProcessPrintObjectbase.ProcessEntireReturn(entireReturnSettings,
                basicFilename, printLiteCachePath, isspecialReturn);
		}

        public string ProcessPrinting(List<IPrintForm> formsList, PrintSettings printSettings, string basicFilename,
            string printLiteCachePath, bool isspecialReturn)
		{
            return m_ProcessPrintObjectbase.ProcessPrinting(formsList, printSettings, basicFilename,
                printLiteCachePath, isspecialReturn);
		}

		public void ProcessEntireReturn(EntireReturnPrintSettings entireReturnSettings, IReturn returnObject)
		{
			// The batch result returned by ProcessEntireReturn2 is discarded here.
			ProcessEntireReturn2(entireReturnSettings, returnObject);
		}

		/// <summary>
		/// FB #: PB-0000360 : New batch printing status  notification requirements
		/// Description: Change ProcessEntireReturn to return a collection of all PrintStatus after PrintEntire return is completed.
		/// </summary>
		/// <param name="entireReturnSettings"></param>
		/// <param name="returnObject"></param>
		/// <returns></returns>
		public Dictionary<CopyTypeOptions, PrintStatus> ProcessEntireReturn2(EntireReturnPrintSettings entireReturnSettings, IReturn returnObject)
		{
			m_ProcessPrintObjectbase.Init(returnObject);
			m_ProcessPrintObjectbase.ProcessEntireReturn(entireReturnSettings, returnObject);
			// Read after ProcessEntireReturn returns, so it holds the per-copy-type status of the
			// run just finished.
			return m_ProcessPrintObjectbase.BatchResult;
		}

		public static PrintObjectSettings GetCopySettings(EntireReturnPrintSettings entireReturnSettings, CopyTypeOptions copyType)
		{
			return ProcessPrintObjectBase.GetCopySettings(entireReturnSettings, copyType);
		}

		/// <summary>
		/// Cancellation is forwarded only to a ProcessPreparePrintProcessor; for any other
		/// processor type this does nothing.
		/// </summary>
		public void CancelProcess()
		{
			if (m_ProcessPrintObjectbase is ProcessPreparePrintProcessor)
			{
				m_ProcessPrintObjectbase.CancelPrinting();
			}
		}

		#endregion
	}
}
