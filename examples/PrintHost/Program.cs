// The start: does the shell's part and no more. It loads the sample return through the tax-engine stand-in, creates
// the CAB root work item with the services the printing module asks for, then runs the job named on the command line
// through the module's public classes.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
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
