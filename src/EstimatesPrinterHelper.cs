/*
 * Prints a tree of estimate print items. It walks the items depth-first and skips unchecked ones.
 * For each leaf, it builds a file name from the return and the item name plus "Estimates", writes
 * that description and path into the shared PrintSettings, and hands the leaf's forms to a
 * ProcessPrintObjects2. That processor is created in the constructor, reused for every leaf, and
 * released by Dispose.
 */
using MELRILIX.Print.Entities;
using MELRILIX.Print.PrintPrepare.Common;
using MELRILIX.Print.Settings.Classes;
using MELRILIX.Tax.Library.Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Recursively iterate all print items to print.
    /// </summary>
    public class EstimatesPrinterHelper : IDisposable
    {
        private readonly PrintItem printItem;
        private readonly PrintSettings printSettings;
        private readonly IReturn taxReturn;
        /// <summary>
        /// Shared by every leaf printed through this instance; Dispose disposes it and sets it to
        /// null.
        /// </summary>
        private ProcessPrintObjects2 processPrintObjects2;
        private bool _disposed;
        public EstimatesPrinterHelper(PrintItem printItem, PrintSettings printSettings, IReturn taxReturn)
        {
            this.printItem = printItem;
            this.printSettings = printSettings;
            this.taxReturn = taxReturn;

            processPrintObjects2 = new ProcessPrintObjects2();
        }

        public void Print()
        {
            PerformPrint(printItem);
        }

        [SuppressMessage("MELRILIX.NextGen.Correctness", "NG1002:DirectRecursion", Justification = "TODO: Review suppression.")]
        private void PerformPrint(PrintItem printItem)
        {
            // Only UNCHECKED items are skipped. An item in any other state is printed, or recursed
            // into when it has children.
            foreach (PrintItem item in printItem.PrintItems)
            {
                if (item.IsSelected == CHKState.UNCHECKED)
                    continue;
                if (item.HasPrintItems)
                {
                    PerformPrint(item);
                }
                else
                {
                    // The file name is built separately for each leaf, and the shared settings are
                    // overwritten each time, so after Print they hold the last leaf's values.
                    String printDocName = FileUtils.GetFileName(this.taxReturn, String.Format("{0} {1}", item.Name, "Estimates"));
                    printDocName = FileUtils.GetCleansedClientIDForFileName(printDocName);
                    printSettings.PrintObjectSettings.Description = printDocName;
                    // The extension is appended after Description is set, so the description never
                    // includes it, while PathFileName does.
                    printDocName += FileUtils.GetFileExtn(printSettings.PrintObjectSettings.PrintDestination);
                    printSettings.PrintObjectSettings.PathFileName = Path.Combine(printSettings.PrintObjectSettings.PathName, printDocName);

                    List<IPrintForm> printForms = item.PrintForms;
                    processPrintObjects2.ProcessPrinting(printForms, printSettings, this.taxReturn);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The _disposed flag makes repeated Dispose calls do nothing after the first.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (processPrintObjects2 != null)
                    {
                        processPrintObjects2.Dispose();
                    }
                }
                processPrintObjects2 = null;
                _disposed = true;
            }
        }
    }
}
