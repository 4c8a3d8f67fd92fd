/*
 * Walks a tree of print items, collecting the print forms of every selected leaf and handing them
 * to a ProcessPrintObjects2 for output. When the separate-file option is both enabled and
 * selected, each leaf is printed at once to its own file and the collected list is cleared.
 * Otherwise forms accumulate across the whole tree and Run prints them together as one file. The
 * form list and the parent-name field carry state between recursive calls, and the shared print
 * settings are modified along the way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Entities.Categorizer.Categories;
using MELRILIX.Print.Settings.Classes;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// This class will extract printegers from the Print ItemsList Object and print the same
    /// </summary>
    public class PrintObjectJob
    {
        private readonly IReturn m_returnObject;
        private readonly PrintSettings m_printSettings;
        /// <summary>
        /// Forms gathered from selected leaves; shared by every recursive call and emptied after
        /// each separate-file print.
        /// </summary>
        private List<IPrintForm> m_listPrintForm;
        /// <summary>
        /// Name of the parent whose children are being looped over; it is reset on each pass, so it
        /// is correct again after a nested call returns, and GetFileName uses it for non-K-1 file
        /// names.
        /// </summary>
        private string m_fileNameToAppend;

        /// <summary>
        /// constructor    
        /// </summary>
        /// <param name="returnObject"></param>
        /// <param name="printSettings"></param>
        public PrintObjectJob(IReturn returnObject, PrintSettings printSettings)
        {
            m_returnObject = returnObject;
            m_printSettings = printSettings;
            m_listPrintForm = new List<IPrintForm>();
        }

        /// <summary>
        /// A private recursive function used to iterate through the selected print items
        /// and pass them off to server print to print
        /// </summary>
        /// <param name="printItem"> Print items which contains the foms need to be printed </param>
        /// <param name="processPrintObjects"> process object</param>
        [SuppressMessage("MELRILIX.NextGen.Correctness", "NG1002:DirectRecursion", Justification = "TODO: Review suppression.")]
        private void IteratePrintItem(PrintItem printItem, ProcessPrintObjects2 processPrintObjects)
        {
            foreach (PrintItem spi in printItem.PrintItems)
            {
                m_fileNameToAppend = printItem.Name;
                // Any state other than UnCheck counts as selected: branches are descended into,
                // and leaves contribute their forms.
                if (spi.IsSelected != CHKState.UnCheck)
                {
                    if (spi.HasPrintItems)
                    {
                        IteratePrintItem(spi, processPrintObjects);
                    }
                    else
                    {
                        m_listPrintForm.AddRange(spi.PrintForms);

                        if (m_printSettings.CreateSeparateFileProp.IsOptionEnabled && m_printSettings.CreateSeparateFileProp.IsOptionSelected)
                        {
                            string file = GetFileName(printItem.Name, spi);
                            // The settings name is replaced with the leaf name unless it is
                            // exactly "K-1 Packages", which is a case-sensitive comparison.
                            if (0 != string.Compare(m_printSettings.PrintObjectSettings.Name, "K-1 Packages"))
                            {
                                m_printSettings.PrintObjectSettings.Name = spi.Name;
                            }
                            // Setting PathFileName here also makes Run skip its final combined
                            // print.
                            m_printSettings.PrintObjectSettings.PathFileName = Path.Combine(m_printSettings.PrintObjectSettings.PathName, file);
                            processPrintObjects.ProcessPrinting(m_listPrintForm, m_printSettings, m_returnObject);
                            m_listPrintForm.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the per-leaf file name and throws if either argument is null or empty.
        /// </summary>
        private string GetFileName(string parentPItemName, PrintItem curPItem)
        {
            if (string.IsNullOrEmpty(parentPItemName))
            {
                throw new ArgumentNullException("parentPItemName");
            }
            if (curPItem == null)
            {
                throw new ArgumentNullException("curPItem");
            }

            string file;
            string extn = FileUtils.GetFileExtn(m_printSettings.PrintObjectSettings.PrintDestination);

            // Case-insensitive match. For K-1 packages, a partner copy's override file name, when
            // present, replaces the leaf name.
            if (0 == string.Compare(parentPItemName, "K-1 Packages", true))
            {
                string taxPayerName = curPItem.Name;

                K1PartnerCopy copy = curPItem as K1PartnerCopy;
                if (copy != null && !string.IsNullOrEmpty(copy.OverrideFileName))
                {
                    taxPayerName = copy.OverrideFileName;
                }

                file = FileUtils.GetSeperateK1FileName(m_returnObject, taxPayerName, m_printSettings.PrintObjectSettings.FileName, extn);
                file = FileUtils.GetCleansedClientIDForFileName(file);
            }
            else
            {
                // Non-K-1 names join the parent and leaf names with a space, for example "State"
                // and "CA" give "State CA".
                file = FileUtils.GetFileName(m_returnObject, m_fileNameToAppend + " " + curPItem.Name) + extn;
            }

            // Cleansing is applied in both branches, so K-1 names pass through it twice.
            file = FileUtils.GetCleansedClientIDForFileName(file);

            return file;
        }

        /// <summary>
        /// Runs the print job for the given print item.
        /// </summary>
        /// <param name="printItem"> Print Item that needs to be printed. It can contain multiple print forms</param>
        public void Run(PrintItem printItem)
        {
            using (ProcessPrintObjects2 processPrintObjects = new ProcessPrintObjects2())
            {
                // Only these two top-level items force Regular print type; any other item keeps
                // whatever type ProcessPrintObjects2 starts with.
                if (printItem.Name == "Federal/States/Cities" || printItem.Name == "K-1 Packages")
                {
                    processPrintObjects.PrintType = PrintType.Regular;
                }
                IteratePrintItem(printItem, processPrintObjects);
                // Runs only when forms are still pending and no separate-file path was set, i.e.
                // when all selected forms go into one combined file.
                if (m_listPrintForm.Count > 0 && string.IsNullOrEmpty(m_printSettings.PrintObjectSettings.PathFileName))
                {
                    // Replaces the "PrintObjectName" placeholder with the item's short name, for
                    // example "K-1 Packages" becomes "K1P".
                    m_printSettings.PrintObjectSettings.FileName = m_printSettings.PrintObjectSettings.FileName.Replace("PrintObjectName", GetShortName(printItem.Name));
                    m_printSettings.PrintObjectSettings.PathFileName = Path.Combine(m_printSettings.PrintObjectSettings.PathName, m_printSettings.PrintObjectSettings.FileName) + FileUtils.GetFileExtn(m_printSettings.PrintObjectSettings.PrintDestination);
                    processPrintObjects.ProcessPrinting(m_listPrintForm, m_printSettings, m_returnObject);
                }
            } 
        }

        private string GetShortName(string printItemName)
        {
            // Maps only these two names to short forms; any other name is returned unchanged.
            switch (printItemName)
            {
                case "Federal/States/Cities":
                    printItemName = "FSC";
                    break;
                case "K-1 Packages":
                    printItemName = "K1P";
                    break;
            }

            return printItemName; 
        }

    }
}
