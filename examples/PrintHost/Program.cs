// The start: does the shell's part and no more. It loads the sample return through the tax-engine stand-in, creates
// the CAB root work item with the services the printing module asks for, then runs the job named on the command line
// through the module's public classes.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Interface;
using MELRILIX.Print.PrintPrepare;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Entities.FormDef;
using MELRILIX.Tax.UI.Return;
using MELRILIX.Tax.UI.Shared;
using Microsoft.Practices.CompositeUI;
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
            { "deletedforms", new Job { Usage = "<out.xlsx>", Run = ExportDeletedForms } },
            { "printset", new Job { Usage = "<out.xlsx>", Run = ExportPrintSet } },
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

        /// <summary>The shell registers the open return's manager, so modules reach the return through IIOCContainer.</summary>
        private static WorkItem CreateRootWorkItem(IReturn taxReturn)
        {
            var root = new WorkItem();
            var returnManager = new ReturnManager(null);
            returnManager.ReInitAfterCalc(taxReturn);
            root.Services.Add<IIOCContainer>(new IOCContainer(returnManager));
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

        /// <summary>The shell hands the deleted-forms report its tax year, product and the forms its releases deleted.</summary>
        private static int ExportDeletedForms(WorkItem root, string[] args)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            ITaxSystemInfo taxSystem = taxReturn.GetTaxSystem().TaxSystemInfo;
            var deletedForms = (List<DeletedForms>)taxReturn.GetNamedProperty("DeletedForms");
            new DeletedFormsReportHelper(args[1], taxSystem.Year.ToString(), ProductName(taxSystem)).ExportToExcel(deletedForms, args[1]);
            Console.WriteLine("wrote " + Path.GetFullPath(args[1]) + " (" + deletedForms.Count + " deleted forms)");
            return 0;
        }

        /// <summary>
        /// The shell's custom print set for the client copy: the federal forms with data in the return, each
        /// form attached to another listed as its child.
        /// </summary>
        private static int ExportPrintSet(WorkItem root, string[] args)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            TaxSystemInfo catalog = ((Return)taxReturn).TaxSystem.Info;
            var sheetManager = (ReturnSheetManager)taxReturn.GetNamedProperty("SheetManager");
            List<CatalogForm> forms = sheetManager.GetAllSheetNumbers().Keys.Select(n => catalog.Forms.First(f => f.Number == n)).Where(f => f.Installed && f.Unit == "FD").ToList();
            Func<CatalogForm, PrintSetForm> entry = f => new PrintSetForm { FormDescription = f.MenuName, FormProperty = new PrintSetFormProperty { Description = "Print" } };
            var copyTypeForms = new PrintSetCopyTypeForms();
            foreach (CatalogForm form in forms.Where(f => f.AttachedTo == null))
            {
                PrintSetForm parent = entry(form);
                parent.ChildForms.AddRange(forms.Where(f => f.AttachedTo == form.Name).Select(entry));
                copyTypeForms.PrintsetFormDetails.Add(parent);
            }

            var printSet = new ShellPrintSet
            {
                TaxYear = catalog.Year.ToString(),
                TaxProduct = new TaxProduct { ProductDescription = ProductName(catalog) },
                TaxUnit = "FD",
                CopyType = CopyTypeOptions.Client,
                CopyTypeForms = new Dictionary<CopyTypeOptions, PrintSetCopyTypeForms> { { CopyTypeOptions.Client, copyTypeForms } }
            };
            new PrintSetReportHelper(printSet, "Client", args[1]).ExportToExcel(new PrintSetName { Name = "Forms with data" }, args[1]);
            Console.WriteLine("wrote " + Path.GetFullPath(args[1]) + " (" + copyTypeForms.PrintsetFormDetails.Count + " forms)");
            return 0;
        }

        private static string ProductName(ITaxSystemInfo taxSystem)
        {
            return taxSystem.ShortCode == "I" ? "Individual" : taxSystem.ShortCode;
        }

        /// <summary>What the shell's print-set editor hands the print-set report.</summary>
        private sealed class ShellPrintSet : ICopyTypeForms
        {
            public string TaxYear { get; set; }

            public TaxProduct TaxProduct { get; set; }

            public string TaxUnit { get; set; }

            public CopyTypeOptions CopyType { get; set; }

            public IDictionary<CopyTypeOptions, PrintSetCopyTypeForms> CopyTypeForms { get; set; }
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
