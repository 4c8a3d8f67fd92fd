/*
 * Sends the selected forms of a print-item tree to one shared ProcessPrintObjects2 instance,
 * either as a single job or as one job per leaf category. Print picks the path: with the
 * separate-file option both enabled and selected, WalkThroughPrintCategories and
 * WalkThroughSelectedPrintItem recurse through the tree and, at each leaf, filter its forms,
 * rewrite the shared PrintSettings file name and description, and print. Otherwise GetForms
 * gathers every selected form recursively for one call. The m_parentCategory field carries a
 * parent name between the two walking methods. Dispose releases the processor, so Print must not
 * be called after it.
 */
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Settings.Classes;
using System;
using System.Collections.Generic;
using System.IO;
using MELRILIX.Tax.Library.Shared;
using System.Diagnostics.CodeAnalysis;


namespace MELRILIX.Print.Printing
{
    public class FedStateCityPrintHelper :IDisposable
    {
        private readonly PrintItem printItem;
        private readonly PrintSettings printSettings;
        private readonly IReturn taxReturn;
        /// <summary>
        /// Name of the item's parent during the walk; WalkThroughSelectedPrintItem sets it just
        /// before each recursive call, and a leaf reads it to build its file and copy-type names.
        /// </summary>
        private string m_parentCategory;
        /// <summary>
        /// Created in the constructor and owned by this helper; every print job goes through it,
        /// and Dispose releases it and sets it to null.
        /// </summary>
        private ProcessPrintObjects2 processPrintObjects2 = null;
        private bool _disposed;
        public FedStateCityPrintHelper(PrintItem printItem, PrintSettings printSettings, IReturn taxReturn, string printLiteCachePath)
        {
            this.printItem = printItem;
            this.printSettings = printSettings;
            this.taxReturn = taxReturn;
			processPrintObjects2 = new ProcessPrintObjects2();
			processPrintObjects2.PrintLiteCachePath = printLiteCachePath;
		}

        public void Print()
        {
            // Both flags must be true to get one output file per leaf category; if either is
            // false, all selected forms go into a single job.
            if (printSettings.CreateSeparateFileProp.IsOptionEnabled && printSettings.CreateSeparateFileProp.IsOptionSelected)
            {
                WalkThroughPrintCategories(printItem, printSettings, printItem.Name);
            }
            else
            {
                List<IPrintForm> forms = GetForms(printItem, printSettings);
                // Path.GetExtension gives an empty string when the name has no extension, so a
                // PathFileName ending in client becomes client plus the extension for the chosen
                // print destination; a name that already has an extension is left unchanged.
                if (Path.GetExtension(printSettings.PrintObjectSettings.PathFileName).Length == 0)
                {
                    printSettings.PrintObjectSettings.PathFileName += FileUtils.GetFileExtn(printSettings.PrintObjectSettings.PrintDestination);
                }
                printSettings.PrintObjectSettings.CopyTypeName = printItem.Name;
                processPrintObjects2.ProcessPrinting(forms, printSettings, taxReturn);
            }
        }

        private void WalkThroughPrintCategories(PrintItem PrintCategory, PrintSettings settings, string printNode)
        {
            if (PrintCategory.HasPrintItems)
            {
                WalkThroughSelectedPrintItem(PrintCategory, settings, printNode);
            }
            else
            {
                // Without year information or settings, the leaf is skipped and nothing is printed
                // for it.
                if (taxReturn != null && taxReturn.ReturnInfo != null 
                    && taxReturn.ReturnInfo.TaxSystemInfo != null && settings != null)
                {
                    List<IPrintForm> forms = new List<IPrintForm>();
                    int taxYear = taxReturn.ReturnInfo.TaxSystemInfo.Year;
                    
                    List<IPrintForm> categoryForms = PrintCategory.PrintForms;
                    if (categoryForms != null)
                    {
                        // Forms pass first through the attachment-and-letter filter and then
                        // through the user-attached-PDF filter, both using the return's tax year;
                        // a null result stops the filtering and leaves the forms list empty.
                        categoryForms = FedStateCityHelper.GetFSCFormsByApplyOptionsForAttachmentAndLetter(settings, PrintCategory, categoryForms, taxYear);
                    }
                    if (categoryForms != null)
                    {
                        categoryForms = FedStateCityHelper.GetFSCFormsByApplyOptionsForUserAttachPdf(settings, PrintCategory, categoryForms, taxYear);
                    }
                    if (categoryForms != null)
                    {
                        forms.AddRange(categoryForms);
                    }

                    // Parent and leaf names are joined with a space, so parent Federal and leaf
                    // Forms give Federal Forms; FileUtils combines this with the return and then
                    // cleanses the result.
                    string filename = FileUtils.GetFileName(taxReturn, $"{m_parentCategory} {PrintCategory.Name}");
                    filename = FileUtils.GetCleansedClientIDForFileName(filename);
                    // The description keeps the bare name because the extension is added
                    // afterwards. The same settings object is overwritten at every leaf, so each
                    // job is processed before the next leaf changes it.
                    settings.PrintObjectSettings.Description = filename;
                    filename += FileUtils.GetFileExtn(settings.PrintObjectSettings.PrintDestination);
                    settings.PrintObjectSettings.PathFileName = Path.Combine(settings.PrintObjectSettings.PathName, filename);

                    settings.PrintObjectSettings.CopyTypeName = $"{m_parentCategory} {PrintCategory.Name}";
                    if (processPrintObjects2 != null)
                    {
                        processPrintObjects2.ProcessPrinting(forms, settings, taxReturn);
                    }
                }
            }
        }

        private void WalkThroughSelectedPrintItem(PrintItem SelectedItem, PrintSettings settings, string printNode)
        {
            // Cleared at each level. Every selected child then sets it again before its recursive
            // call, so a leaf gets its own ParentPrintItem name even after a nested walk has
            // changed the field.
            m_parentCategory = String.Empty;
            foreach (PrintItem newtemp in SelectedItem.PrintItems)
            {
                // Any state other than fully unselected is walked, so partly selected branches are
                // included; GetForms accepts only the fully selected and indeterminate states.
                if (newtemp.IsSelected != CHKState.IAllNotSelected)
                {
                    m_parentCategory = newtemp.ParentPrintItem.Name;
                    WalkThroughPrintCategories(newtemp, settings, printNode);
                }
            }
        }
        
        /// <summary>
        /// Recursively gathers the forms of selected descendants into one flat list in tree order.
        /// A null category gives an empty list. A category without children returns its own
        /// PrintForms list as it is, without the filters that are applied to leaves found under a
        /// branch. Leaves are skipped when the return lacks year information.
        /// </summary>
        [SuppressMessage("MELRILIX.NextGen.Correctness", "NG1002:DirectRecursion", Justification = "TODO: Review suppression.")]
        private List<IPrintForm> GetForms(PrintItem printCategory, PrintSettings printSettings)
        {
            List<IPrintForm> forms = new List<IPrintForm>();
            if(printCategory == null)
            {
                return forms;
            }
            if (printCategory.HasPrintItems)
            {
                foreach(PrintItem printItem in printCategory.PrintItems)
                {
                    if(printItem != null)
                    {
                        List<IPrintForm> fsForms = new List<IPrintForm>();
                        if (printItem.IsSelected == CHKState.IAllEnaledSelected || printItem.IsSelected == CHKState.IAllIndeterminate)
                        {
                            if (printItem.HasPrintItems)
                            {
                                fsForms = GetForms(printItem, printSettings);
                            }
                            else if (taxReturn != null && taxReturn.ReturnInfo != null && taxReturn.ReturnInfo.TaxSystemInfo != null)
                            {
                                int taxYear = taxReturn.ReturnInfo.TaxSystemInfo.Year;
                                
                                fsForms = printItem.PrintForms;
                                fsForms = FedStateCityHelper.GetFSCFormsByApplyOptionsForAttachmentAndLetter(printSettings, printItem, fsForms, taxYear);
                                fsForms = FedStateCityHelper.GetFSCFormsByApplyOptionsForUserAttachPdf(printSettings, printItem, fsForms, taxYear);
                            }
                        }
                        if(fsForms !=null && fsForms.Count > 0)
                        {
                            foreach(IPrintForm form in fsForms)
                            {
                                forms.Add(form);
                            }
                        }
                    }
                }
            }
            else
            {
                forms = printCategory.PrintForms;
            }
            return forms;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only once, because the _disposed flag makes repeated calls do nothing. The
        /// processor is disposed only when this is called from Dispose(), but its reference is
        /// cleared in both cases.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    //Dispose the managed Objects
                    if (processPrintObjects2 != null)
                    {
						processPrintObjects2.Dispose();
                    }
                }

                //Finally Set all object reference to null                
                processPrintObjects2 = null;
                _disposed = true;
            }
        }
    }
}
