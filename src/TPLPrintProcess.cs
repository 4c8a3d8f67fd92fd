/*
 * Queues print work items and hands each, in the order added, to one processor obtained from a
 * factory at construction. Process then signals the processor to exit. TPLTaskInfo is a value
 * type, so copies of it get their own scalar fields, while FormList and the dictionary remain
 * shared references.
 */
using MELRILIX.Print.Common.TPLPrint;
using MELRILIX.Print.Entities;
using MELRILIX.Print.PrintPrepare.Classes;
using MELRILIX.Tax.Library.BusinessObjects;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Shared;
using MELRILIX.Tax.UI.Shared.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MELRILIX.Print.Printing.Classes
{
    public struct TPLTaskInfo
    {
        public int Idx { get; set; }
        public string LastUnitCode { get; set; }
        public IssueStatementType LastFormIssueStmtType { get; set; }
        public bool LastFedAttachmentForm { get; set; }
        public bool LastPrepareOrderNumberZero { get; set; }
        public List<IUIStatementInfo> FormList { get; set; }
        public int LastStatementNumber { get; set; }
        public int LastFedAttachmentFormNumber { get; set; }
        public Dictionary<PrintForm, List<int>> ListNonK1FormInGrantorCustodial { get; set; }
    }

    public class TPLParallelPrint<T, U>
        where T : System.Collections.Generic.IList<U>
    {
        readonly List<T> _printItems = new List<T>();
        readonly IParallelProcessor<T> _parallelTaskProcessor;
        readonly int _parallelTasksCount;

        public TPLParallelPrint(IParallelProcessorFactory<T> parallelProcessorFactory, int ParallelTaskCount = 1)
        {
            _parallelTasksCount = ParallelTaskCount;
            // The factory is asked once, so every item goes to the same processor instance.
            _parallelTaskProcessor = parallelProcessorFactory.Get();
        }
        public void Add(List<T> items)
        {
            _printItems.AddRange(items);
        }
        public void Add(T item)
        {
            _printItems.Add(item);
        }
        public void Process()
        {
            // Items are passed sequentially on the calling thread, each with an empty string as
            // the second argument, and the exit notification follows the last one.
            foreach (var item in _printItems)
            {
                _parallelTaskProcessor.Process(item, String.Empty);
            }
            _parallelTaskProcessor.NotifyExitThreadEvent();
        }
    }
}
