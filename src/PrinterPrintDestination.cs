using System;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Xps;
using Melrilix.ProSystemFx.PfxExceptions;
using MELRILIX.Print.Entities;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Print destination for printing is based on IPrintDestination.
    /// This class takes care of printing the given document to a printer.
    /// </summary>
    public class PrinterPrintDestination : IPrintDestination
    {
        /// <summary>
        /// Method to print the given fixed document sequence to printer.
        /// </summary>
        /// <param name="printSettings">print Settings contatining printer details and settings</param>
        /// <param name="fds">FixedDocumentSequence to print</param>
        public bool Print(PrintObjectSettings printSettings, FixedDocumentSequence fds, PrintTicket printTicket)
        {
            // Stays false unless a fax queue renders TrueType fonts as bitmaps; in that case the
            // pages are written without a ticket.
            bool renderAsBitmap = false;
            var printServer = new LocalPrintServer();
            PrintQueue printQueue = null;
            try
            {
                // Instead of using print dialog to select the printer , retrieving the print queue with the printer name from application
                foreach (var queue in printServer.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }))
                {
                    // Matches either the short queue name or the full network name, because the
                    // stored device name may be in either form.
                    if (queue.Name == printSettings.PrintDevice || queue.FullName == printSettings.PrintDevice)
                    {
                        printQueue = queue;
                        break;
                    }
                }

                // If no queue matched, printQueue is still null here; the exception is caught
                // below and turns into a false return unless the policy rethrows it.
                var xpsdw = PrintQueue.CreateXpsDocumentWriter(printQueue);

                // Sets the job name as it appears in the Windows print queue.
                printQueue.CurrentJobSettings.Description = printSettings.Description;

                //For Fax printers that render as bitmap the ticket is not changed
                if (printSettings.PrintDestination == "Fax" && printQueue.DefaultPrintTicket.TrueTypeFontMode != null && printQueue.DefaultPrintTicket.TrueTypeFontMode == TrueTypeFontMode.RenderAsBitmap)
                {
                    renderAsBitmap = true;
                }
                else
                {
                    if (printTicket == null)
                    {
                        // Starts from the queue's default ticket, forcing collated copies and one
                        // page per sheet so pages don't get combined or out of order.
                        printTicket = printQueue.DefaultPrintTicket;
                        printTicket.Collation = Collation.Collated;
                        printTicket.PagesPerSheet = 1;
                    }

                    // The copy count is applied to a caller ticket as well, overriding any copy
                    // count it already had.
                    printTicket.CopyCount = Convert.ToInt32(printSettings.NumberOfCopies);
                }

                this.BatchPrint(fds, printTicket, xpsdw, renderAsBitmap);
            }
            catch (Exception ex)
            {
                //On generic exceptions return false
                if (PfxExceptionPolicy.HandleApplicationException(ex))
                {
                    // The exception policy decides whether the error moves up; otherwise the
                    // failure is reported through the return value only.
                    throw;
                }
                return false;
            }
            finally
            {
                printServer?.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Method to print fixed document sequence
        /// </summary>
        /// <param name="fds">FixedDocumentSequence to be printed</param>
        /// <param name="printTicket">Print ticket to print the document with</param>
        /// <param name="xpsdw">XPS document writer</param>
        private void BatchPrint(FixedDocumentSequence fds, PrintTicket printTicket, XpsDocumentWriter xpsdw, bool renderAsBitmap)
        {
            try
            {
                // The batch write sends every page as one print job rather than one job per page.
                var serializerWriterCollator = xpsdw.CreateVisualsCollator();

                serializerWriterCollator.BeginBatchWrite();
                foreach (DocumentReference documentReference in fds.References)
                {
                    foreach (PageContent pageContent in documentReference.GetDocument(true).Pages)
                    {
                        // Passing true forces the pages to load synchronously, so each page is
                        // complete before it is rendered.
                        var pg = pageContent.GetPageRoot(true);
                        var containerVisual = PrintDocument2.CreateVisual(pg, printTicket, false, renderAsBitmap);
                        if (renderAsBitmap)
                        {
                            serializerWriterCollator.Write(containerVisual);
                        }
                        else
                        {
                            serializerWriterCollator.Write(containerVisual, printTicket);
                        }
                        // Removes the page from its wrapper after writing so it can be released
                        // and reused; skipping this would keep every page attached.
                        containerVisual.Children.RemoveAt(0);
                    }
                }
                // Cancellation skips this call, so the partial job is abandoned and no error is
                // shown.
                serializerWriterCollator.EndBatchWrite();
            }
            catch (PrintingCanceledException)
            {
            }
            catch (PrintSystemException printSysEx)
            {
                // Fix for Print Progress Window was popping up while clicking on Stop button as windows print queue was clearing out the pending print jobs.
                // Checked that in in case of Print Cancel, "Printing was canceled" error was coming. Hence checking that,
                // if any other exception is coming as part of print cancel, may need to take care at that time.
                if (printSysEx.Message.Trim().ToUpper().Contains("Printing was canceled".Trim().ToUpper()))
                {
                    // A cancel from the Windows queue shows up as this message rather than
                    // PrintingCanceledException; returning here treats it as a silent cancel.
                    return;
                }
                if (PfxExceptionPolicy.HandleApplicationException(printSysEx))
                {
                    throw;
                }
            }
        }
    }
}
