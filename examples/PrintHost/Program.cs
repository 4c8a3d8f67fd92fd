// The start: does the shell's part and no more. It loads the sample return through the tax-engine stand-in, creates
// the CAB root work item with the services the printing module asks for, then runs the job named on the command line
// through the module's public classes.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using MELRILIX.Print.CMIntegration;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Core;
using MELRILIX.Print.DataAccess.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Entities.FormDef;
using MELRILIX.Tax.UI.Return;
using MELRILIX.Tax.UI.Shared;
using Microsoft.Practices.CompositeUI;
using LetterRequest = MELRILIX.Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService.ReturnInfo;
using ReturnSheetManager = MELRILIX.Tax.Library.SheetManager.SheetManager;

namespace PrintHost
{
    public static class Program
    {
        private sealed class Job
        {
            public string Usage;
            public Func<WorkItem, string[], int> Run;
        }

        private static readonly SortedDictionary<string, Job> Jobs = new SortedDictionary<string, Job>(StringComparer.OrdinalIgnoreCase)
        {
            { "pdf", new Job { Usage = "<FORM>[:<n>] <out.pdf>  (FORM as the print list names it, n its entity or n-th form; unknown FORM lists them)", Run = MakePdf } },
        };

        /// <summary>
        /// "--return PATH" names the sample return (its folder or XML file); otherwise the app setting
        /// "SampleReturn", otherwise stubs/SampleReturn found above the current directory or the executable.
        /// </summary>
        public static int Main(string[] args)
        {
            List<string> arguments = args.ToList();
            string returnPath = TakeOption(arguments, "--return") ?? ConfigurationManager.AppSettings["SampleReturn"] ?? FindSampleReturn();
            if (returnPath == null)
            {
                Console.WriteLine("No sample return: pass --return PATH (stubs/SampleReturn was not found above the current directory).");
                return 1;
            }

            IReturn taxReturn = SampleReturnLoader.Load(returnPath);
            WorkItem root = CreateRootWorkItem(taxReturn);
            args = arguments.ToArray();

            Job job;
            if (args.Length == 0 || !Jobs.TryGetValue(args[0], out job))
            {
                if (args.Length > 0)
                {
                    Console.WriteLine("Unknown job: " + args[0]);
                }

                PrintJobList();
                PrintReturn(root, returnPath);
                return args.Length == 0 ? 0 : 1;
            }

            return job.Run(root, args);
        }

        /// <summary>
        /// The shell opens the return for printing through the module's print context (print mode on) and
        /// registers that context's return manager, so modules reach the return through IIOCContainer.
        /// </summary>
        private static WorkItem CreateRootWorkItem(IReturn taxReturn)
        {
            var root = new WorkItem();
            var printContext = new PrintFxContextHelper();
            printContext.SetPrintContext(taxReturn, null, false);
            root.Services.Add<IIOCContainer>(new IOCContainer(printContext.FxContext.Return));
            return root;
        }

        private static void PrintJobList()
        {
            Console.WriteLine("usage: PrintHost [--return PATH] <job> [arguments]");
            Console.WriteLine("jobs:");
            foreach (KeyValuePair<string, Job> entry in Jobs)
            {
                Console.WriteLine("  " + entry.Key + " " + entry.Value.Usage);
            }

            if (Jobs.Count == 0)
            {
                Console.WriteLine("  (none yet)");
            }
        }

        /// <summary>Prints the tax system and the forms with data (with their entity counts) of the return the root work item hands out.</summary>
        private static void PrintReturn(WorkItem root, string returnPath)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            ITaxSystemInfo taxSystem = taxReturn.GetTaxSystem().TaxSystemInfo;
            var aliasMap = (IAliasFormNumberMapper)taxSystem.GetNamedProperty("AliasMap");
            var viewBinders = (IViewBinderProvider)taxSystem.GetNamedProperty("ViewBinder");
            var sheetManager = (ReturnSheetManager)taxReturn.GetNamedProperty("SheetManager");

            Console.WriteLine();
            Console.WriteLine("return: " + Path.GetFullPath(returnPath));
            Console.WriteLine("  client " + taxReturn.ReturnInfo.GetClientID() + ", return " + taxReturn.ReturnInfo.GetReturnID());
            Console.WriteLine("tax system: year " + taxSystem.Year + ", country " + taxSystem.Country + ", short code " + taxSystem.ShortCode);
            Console.WriteLine("forms:");
            foreach (KeyValuePair<ushort, ushort> form in sheetManager.GetAllSheetNumbers())
            {
                string name = aliasMap.GetFormName(form.Key);
                FormMapData data = FormMap.GetFormData(taxSystem.Year.ToString(), taxSystem.ShortCode, form.Key);
                int entities = viewBinders.GetViewBinder(name, taxReturn).GetEntities().Length;
                Console.WriteLine(string.Format("  {0,5}  {1,-9} {2} ({3} entit{4})", form.Key, name, data.MenuName, entities, entities == 1 ? "y" : "ies"));
            }
        }

        /// <summary>
        /// The shell's print of one form to PDF: the form is taken from the shell's print list and handed to
        /// PrintDocument2.MakePdfPage; the file and its page count are printed.
        /// </summary>
        private static int MakePdf(WorkItem root, string[] args)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            List<KeyValuePair<string, IPrintForm>> printList = ShellPrintList(taxReturn);
            string[] name = (args.Length > 1 ? args[1] : string.Empty).Split(':');
            int n;
            IPrintForm form = printList.Where(f => string.Equals(f.Key, name[0], StringComparison.OrdinalIgnoreCase)).Select(f => f.Value)
                .Skip(name.Length > 1 && int.TryParse(name[1], out n) ? n - 1 : 0).FirstOrDefault();
            if (form == null || args.Length < 3)
            {
                Console.WriteLine((form == null ? "Unknown form: " + (args.Length > 1 ? args[1] : "(none)") : "No output file") + "; the print list:");
                foreach (IGrouping<string, KeyValuePair<string, IPrintForm>> entry in printList.GroupBy(f => f.Key))
                {
                    int i = 0;
                    foreach (IPrintForm listed in entry.Select(f => f.Value))
                    {
                        Console.WriteLine(string.Format("  {0,-16} {1}", entry.Key + (entry.Count() > 1 ? ":" + ++i : string.Empty), listed.LongMenuName));
                    }
                }

                return 1;
            }

            UserAttachedPdfInfo attachment = form is PrintForm ? ((PrintForm)form).UserAttachedPdfInfo : null;
            if (attachment != null)
            {
                // The shell downloads the attachment into the return's print cache folder as "<attach id>-<file>".
                string cacheFolder = PrintCacheManager.GetReturnSpecificPrintLiteCachePath(taxReturn);
                Directory.CreateDirectory(cacheFolder);
                File.Copy(attachment.PdfFilepath, Path.Combine(cacheFolder, UserAttachPdfHelper.SanitzeAttachId(attachment.AttachId) + "-" + attachment.PdfFileName), true);
            }

            string file = Path.GetFullPath(args[2]);
            File.Delete(file);
            PrintDocument2.MakePdfPage(taxReturn, form, new PrintFormattingOptions { PrintDestination = "PDF" }, file);
            Console.WriteLine(File.Exists(file) ? "wrote " + file + " (" + AsposeHelper.GetPdfFilePageCount(file) + " pages): " + form.LongMenuName : args[1] + " (" + form.MenuName + "): no document, nothing written");
            return File.Exists(file) ? 0 : 1;
        }

        /// <summary>
        /// The print list the shell hands the module, each form under the name the pdf job takes: the installed
        /// forms with data once per entity, titled from the print offset data as the e-file export names them;
        /// per unit one statement form of the statements the module counts on them, numbered in form order and
        /// named as the collation names it ("FD Stmts 1, 2"); the data-entry forms the module prepares ("IVF-"
        /// and the form's name); the return's letters as the correspondence service lists them; then the
        /// shell's own list (named property "PrintForms": special forms, external objects, attached PDFs).
        /// </summary>
        private static List<KeyValuePair<string, IPrintForm>> ShellPrintList(IReturn taxReturn)
        {
            ITaxSystemInfo taxSystem = taxReturn.ReturnInfo.TaxSystemInfo;
            var sheetManager = (ReturnSheetManager)taxReturn.GetNamedProperty("SheetManager");
            Dictionary<string, StringCollection> titles;
            using (var offsetData = new DBComponent())
            {
                offsetData.GetMenuNameAndTitlesFromOffsetDB(taxSystem.Year, taxSystem.Country, taxSystem.ShortCode, out titles);
            }

            var laserForms = new List<PrintForm>();
            using (var formHelper = new FormHelper(taxReturn))
            {
                foreach (CatalogForm catalogForm in ((Return)taxReturn).TaxSystem.Info.Forms.Where(f => f.Installed && sheetManager.GetAllSheetNumbers().ContainsKey(f.Number)))
                {
                    StringCollection title;
                    IViewBinder2 binder = formHelper.GetFormViewBinder(catalogForm.Name);
                    if (!titles.TryGetValue(catalogForm.Name, out title) || !formHelper.FormHasData(binder))
                    {
                        continue;
                    }

                    foreach (uint entity in binder.GetEntities())
                    {
                        binder.SetCurrent(entity, 1);
                        laserForms.Add(new PrintForm { Name = catalogForm.Name, FormNumber = catalogForm.Number, MenuName = title[0], LongMenuName = title[1].TrimStart('*'), UnitCode = catalogForm.Unit, CurrentEntity = entity, CurrentSheet = binder.GetCurrentSheet() });
                    }
                }
            }

            new TPLExtractStatementInfo(taxReturn) { ListPrintForm = laserForms }.Process(laserForms.Select((f, i) => new TPLTaskInfo { Idx = i }).ToList());
            var statementForms = new List<PrintForm>();
            foreach (IGrouping<string, PrintForm> unit in laserForms.Where(f => f.StatementInfo.StatementCount > 0).GroupBy(f => f.GetUnitGSetCode()))
            {
                var statementForm = new PrintForm { FormType = PrintFormType.Statement, UnitCode = unit.Key, StatementNumber = 1 };
                foreach (PrintForm parent in unit)
                {
                    int first = statementForm.StatementNumberList.Count + 1;
                    statementForm.ListStatementInfo.Add(new StatementInfo { FormName = parent.Name, FormNumber = parent.FormNumber, Entity = parent.CurrentEntity, Sheet = parent.CurrentSheet, UnitCode = parent.UnitCode, GSet = unit.Key, StatementCount = parent.StatementInfo.StatementCount, StartStatementNumber = first, EndStatementNumber = first + parent.StatementInfo.StatementCount - 1 });
                    statementForm.StatementNumberList.AddRange(Enumerable.Range(first, parent.StatementInfo.StatementCount));
                }

                statementForm.Name = statementForm.MenuName = unit.Key + " Stmts " + string.Join(", ", statementForm.StatementNumberList);
                statementForm.LongMenuName = unit.Key + " Statement(s) " + string.Join(", ", statementForm.StatementNumberList);
                statementForms.Add(statementForm);
            }

            var interviewForms = new List<InterviewPrintForm>();
            using (var preparer = new DataEntryFormsPreparer(taxReturn))
            {
                preparer.PrepareataEntryForms(interviewForms);
            }

            var letterRequest = new LetterRequest { LetterTypeElementCollection = (CorrespondenceHelper.GetLetterTypes(taxSystem.ShortCode, taxSystem.Year) ?? new List<LetterTypeElement>()).ToArray(), IsElfLetters = true };
            IEnumerable<PrintForm> letters = new CMHandler().GenerateCorrespondenceLetters(taxReturn, letterRequest).Select(letter => new PrintForm
            {
                FormType = PrintFormType.Correspondence, Name = letter.LetterTypeTag, MenuName = letter.LetterTypeName, LongMenuName = letter.LetterName,
                LetterTemplateGUID = letter.LetterTemplateGUID, TaxUnit = letter.TaxUnit, UnitCode = letter.TaxUnit, PartnerID = letter.PartnerNumber
            });

            return laserForms.Concat(statementForms).Select(f => new KeyValuePair<string, IPrintForm>(f.Name, f))
                .Concat(interviewForms.Select(f => new KeyValuePair<string, IPrintForm>("IVF-" + f.Name, f)))
                .Concat(letters.Concat(((List<IPrintForm>)taxReturn.GetNamedProperty("PrintForms")).OfType<PrintForm>().Where(f => f.FormType != PrintFormType.Laser)).Select(f => new KeyValuePair<string, IPrintForm>(f.Name, f))).ToList();
        }

        private static string TakeOption(List<string> arguments, string name)
        {
            int index = arguments.FindIndex(a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase));
            if (index < 0 || index + 1 >= arguments.Count)
            {
                return null;
            }

            string value = arguments[index + 1];
            arguments.RemoveRange(index, 2);
            return value;
        }

        /// <summary>stubs/SampleReturn in the nearest folder above the current directory, or else above the executable, that has stubs/.</summary>
        private static string FindSampleReturn()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var folder = new DirectoryInfo(start); folder != null; folder = folder.Parent)
                {
                    string candidate = Path.Combine(folder.FullName, "stubs", "SampleReturn");
                    if (Directory.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }

            return null;
        }
    }
}
