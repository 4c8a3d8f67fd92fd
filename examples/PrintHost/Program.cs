// The start: does the shell's part and no more. It loads the sample return through the tax-engine stand-in, creates
// the CAB root work item with the services the printing module asks for, then runs the job named on the command line
// through the module's public classes.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using MELRILIX.CommonUIFramework.Controls;
using MELRILIX.Pfx.MDS.DataContracts;
using MELRILIX.Pfx.PSI.Infrastructure.Constants.Publishing;
using MELRILIX.Pfx.PSI.Infrastructure.Consumer.Publishing;
using MELRILIX.Pfx.PSI.Infrastructure.Interfaces.Publishing;
using MELRILIX.Pfx.TaxServices.Common;
using MELRILIX.Print.Common.Classes;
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
            { "legacy", new Job { Usage = "<out-folder> [--separate]", Run = PrintLegacy } },
            { "deletedforms", new Job { Usage = "<out.xlsx>", Run = ExportDeletedForms } },
            { "printset", new Job { Usage = "<out.xlsx>", Run = ExportPrintSet } },
            { "publish", new Job { Usage = "<document|engagement|portal> <FORM>... [--missing FORM]", Run = Publish } },
            { "email", new Job { Usage = "<address> <FORM>...", Run = Email } },
            { "elf", new Job { Usage = "<kind: BUILDELFONLY, BUILDELFWITHPRINT, BUILDPRINTWITHELF, BUILDPRINTWITHOUTELF, BUILDELFONLYFROMMTM>", Run = ElfForms } },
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
            root.Services.Add<IPublishServiceContract>(new PublishService());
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

        /// <summary>
        /// The legacy (WPF/XPS) print of the entire return: the accountant, government and client copies to PDF in the
        /// output folder (one file, or one per copy type with --separate), collated by EntireReturnJob; then
        /// ProcessPrintObjects.ProcessCopyTypes with the prepared copy's forms for the master copy; then, as the shell does
        /// after printing, ProcessPrintObjects.UpdateReturnPrintStatus, which marks the return's record printed and adds
        /// to its history in the return store.
        /// </summary>
        private static int PrintLegacy(WorkItem root, string[] args)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            var settings = new EntireReturnPrintSettings { SingleFileName = Directory.CreateDirectory(args[1]).FullName };
            settings.CreateSeparateFileProp = new PrintSettingOption { IsOptionEnabled = true, IsOptionSelected = args.Contains("--separate") };
            foreach (PrintObjectSettings copy in new[] { settings.AccountantCopy, settings.GovernmentCopy, settings.ClientCopy })
            {
                copy.IsCopyTypeSelected = copy.IsCopyTypeEnabled = true;
                copy.PrintDestination = "PDF";
                copy.PathName = settings.SingleFileName;
                copy.FileName = MELRILIX.Print.Settings.Classes.FileUtils.GetFileName(taxReturn, MELRILIX.Print.Settings.Classes.FileUtils.PrintObjectNamePlaceholder);
                copy.NumberOfCopies = 1;
            }

            var forms = new List<IPrintForm>((List<IPrintForm>)taxReturn.GetNamedProperty("PrintForms"));
            PrepareSupportingData.UpdatePrintData(taxReturn, forms);
            new EntireReturnJob(taxReturn, settings, forms).UpdateEntireReturnSettings();
            Console.WriteLine("copies: " + string.Join(", ", new[] { settings.AccountantCopy, settings.GovernmentCopy, settings.ClientCopy }.Select(c => c.Description + " " + c.PrintForms.Count + " forms")) + "; master copy " + settings.PrepareMasterCopy);
            try
            {
                ProcessPrintObjects.ProcessCopyTypes(settings, taxReturn, PrintDocument2.GetUniquePreparerCopyPrintFormsList(settings.PreparedCopyType.PrintForms));
            }
            catch (FileNotFoundException e)
            {
                System.Reflection.MethodBase method = new System.Diagnostics.StackTrace(e).GetFrame(0).GetMethod();
                Console.WriteLine("print stopped in " + method.DeclaringType.Name + "." + method.Name + ": " + e.GetType().Name + " for " + e.FileName);
            }

            ProcessPrintObjects.UpdateReturnPrintStatus(taxReturn);
            string store = MELRILIX.Tax.Library.ReturnStorage.ReturnSource.RTNStoreHelper.StoreRoot, guid = taxReturn.GetNamedProperty("ReturnGuid").ToString();
            foreach (string file in new[] { Path.Combine(store, "Returns", guid + ".xml"), Path.Combine(store, "History", guid + ".xml") })
            {
                Console.WriteLine("wrote " + file + ":" + Environment.NewLine + File.ReadAllText(file));
            }

            return 0;
        }

        /// <summary>
        /// Publishes forms as the shell and the print path do: the user's send-to option, the publish option
        /// in state (Document through PublishValidation, whose licence check refuses it; Engagement, whose
        /// install check reads the Windows registry, and Portal as the user chose), the print settings'
        /// publish flags; each form printed to PDF and queued as PrintDestinations' PDF hand-off does (the
        /// user's file, its publishing copy, the destination's list); then PublishOptionHelper.PublishEntireReturn.
        /// "--missing FORM" prints FORM without its publishing copy.
        /// </summary>
        private static int Publish(WorkItem root, string[] args)
        {
            List<string> forms = args.Skip(2).ToList();
            string missing = TakeOption(forms, "--missing");
            if (missing != null)
            {
                forms.Add(missing);
            }

            string destination = args[1].ToLowerInvariant();
            AppStateManager.Instance.TaxUsersOptions = new TaxUsersOptions { IsSndRtnFlsToPfxDoc = destination == "document", IsSndRtnFlsToPfxEngmt = destination == "engagement" };
            var settings = new PrintObjectSettings { PrintDestination = "PDF", CopyType = CopyTypeOptions.Standard, CopyTypeName = "Accountant" };
            PublishOption option = PublishValidation.Validate(settings, false);
            option.IsPublishToEngagement = destination == "engagement";
            option.IsPublishToPortal = destination == "portal";
            root.State["SendFileToPublisher"] = option;
            PublishValidation.UpdateOrganizerPrintSettingsForPublishing(settings, root);
            Console.WriteLine("publish option: Document " + option.IsPublishToDocument + ", Engagement " + option.IsPublishToEngagement + ", Portal " + option.IsPublishToPortal);

            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            var queued = new List<string>();
            foreach (string form in forms)
            {
                settings.PathFileName = PrintFormToPdf(taxReturn, form);
                bool publishing = settings.PublishPdfToEngagement || settings.PublishToDocument || settings.PublishToPortal;
                if (publishing && form != missing)
                {
                    File.Copy(settings.PathFileName, PublishHelper.GetPublishingTempFolderPath(settings.PathFileName), true);
                }

                var lists = new[] { settings.PublishPdfToEngagement ? PrintDestinations.FilesToEngagement : null, settings.PublishToDocument ? PrintDestinations.FilesToDocument : null, settings.PublishToPortal ? PrintDestinations.FilesToPortal : null };
                foreach (List<PrintPublish> list in lists.Where(l => l != null))
                {
                    list.Add(new PrintPublish { FilePathName = settings.PathFileName, DocumentType = settings.CopyTypeName });
                    queued.Add(settings.PathFileName);
                }
            }

            Console.WriteLine("queued for publishing: " + queued.Count + " file(s)");
            root.Services.Add<IPublishServiceContract>(new AnsweringPublishService(root.Services.Get<IPublishServiceContract>()));
            PublishOptionHelper.PublishEntireReturn(root, settings, root, PrintType.EntireReturn);

            foreach (string file in queued)
            {
                Console.WriteLine("  " + file + ": user's copy " + (File.Exists(file) ? "present" : "ABSENT") + ", publishing copy " + (File.Exists(PublishHelper.GetPublishingTempFolderPath(file)) ? "left in " + Path.GetDirectoryName(PublishHelper.GetPublishingTempFolderPath(file)) : "gone"));
            }

            Console.WriteLine("binder maps in the return: Document " + string.Join(", ", PublishHelper.GetDocumentBinderMap(taxReturn).Select(e => e.Key + " -> " + e.Value.FileGuid))
                + "; Engagement " + string.Join(", ", PublishHelper.GetEngagementBinderMap(taxReturn).Select(e => e.Key + " -> binder " + e.Value.BinderGuid + ", workpaper " + e.Value.WorkpaperGuid))
                + "; Portal " + string.Join(", ", PublishHelper.GetPortalBinderMap(taxReturn).Select(e => e.Key + " -> " + e.Value.FileGuid)));
            return 0;
        }

        /// <summary>Mails forms printed to PDF and queued for e-mail as PrintDestinations does, to the address the client profile holds.</summary>
        private static int Email(WorkItem root, string[] args)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            ((CDSDataContract)taxReturn.CDSData).ReturnSpecificCommonClientProfile = new CommonClientProfile { PrimaryEMail = args[1] };
            foreach (string form in args.Skip(2))
            {
                PrintDestinations.FilesToEmail.Add(PrintFormToPdf(taxReturn, form));
            }

            PublishOptionHelper.SendEmail(taxReturn.CDSData, false);
            DirectoryInfo message = new DirectoryInfo(MapiMailMessage.Outbox).GetDirectories().OrderBy(d => d.CreationTimeUtc).Last();
            Console.WriteLine("outbox message " + message.FullName + ":");
            Console.WriteLine("  " + string.Join(Environment.NewLine + "  ", File.ReadAllLines(Path.Combine(message.FullName, "message.txt"))));
            Console.WriteLine("  files: " + string.Join(", ", message.GetFiles().Select(f => f.Name + " (" + f.Length + " bytes)")));
            return 0;
        }

        /// <summary>The print forms ElfExportHelper makes of the ELF forms the tax engine listed for the return.</summary>
        private static int ElfForms(WorkItem root, string[] args)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            var elfForms = (List<ELFPrintForm>)taxReturn.GetNamedProperty("ElfForms");
            var kind = (CalcELF_Kind)Enum.Parse(typeof(CalcELF_Kind), "CALCELF_" + args[1], true);
            Console.WriteLine("ELF forms: " + string.Join(", ", elfForms.Select(f => f.FormName + (f.Entity > 0 ? " #" + f.Entity : string.Empty))));
            foreach (PrintForm form in new ElfExportHelper(taxReturn).GetPrintFormsFromElfForms(elfForms, kind))
            {
                Console.WriteLine(string.Format("  {0,-8} {1,-9} unit {2}, entity {3}, sheet {4}: {5} - {6}{7}", form.Name, form.FormType, form.UnitCode, form.CurrentEntity, form.CurrentSheet, form.MenuName, form.LongMenuName,
                    string.IsNullOrEmpty(form.LetterTemplateGUID) ? string.Empty : " (letter template " + form.LetterTemplateGUID + ")"));
            }

            return 0;
        }

        /// <summary>The form printed to a PDF file of its name in the PrintHost output folder under the temp folder.</summary>
        private static string PrintFormToPdf(IReturn taxReturn, string name)
        {
            CatalogForm form = ((Return)taxReturn).TaxSystem.Info.Forms.First(f => f.Name == name);
            string file = Path.Combine(Path.GetTempPath(), "PrintHost", name + ".pdf");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            PrintDocument2.MakePdfPage(taxReturn, new PrintForm { Name = form.Name, MenuName = form.MenuName, FormNumber = form.Number, TaxUnit = form.Unit }, new PrintFormattingOptions(), file);
            Console.WriteLine("printed " + file + " (" + new FileInfo(file).Length + " bytes)");
            return file;
        }

        /// <summary>Prints the publishing service's answer for each file it is handed.</summary>
        private sealed class AnsweringPublishService : IPublishServiceContract
        {
            private readonly IPublishServiceContract m_service;

            public AnsweringPublishService(IPublishServiceContract service)
            {
                m_service = service;
            }

            public PublishStatus Publish(int type, PublishToDocDataContract contract)
            {
                return Answer("Document", m_service.Publish(type, contract), contract.FileList);
            }

            public PublishStatus Publish(int type, PublishToEngDataContract contract)
            {
                return Answer("Engagement", m_service.Publish(type, contract), contract.FileList);
            }

            public PublishStatus Publish(int type, PublishToPortalDataContract contract)
            {
                return Answer("Portal", m_service.Publish(type, contract), contract.FileList);
            }

            private static PublishStatus Answer<T>(string destination, PublishStatus status, List<T> files) where T : IFileInfoDataContract
            {
                Console.WriteLine(destination + " service answered " + status + ":");
                foreach (T file in files)
                {
                    Console.WriteLine("  " + file.FileName + ": " + (file.IsPublishSuccessful ? "stored under " + PublishService.Root : "failed, error " + file.ErrorInfo.Value.ErrorCode));
                }

                return status;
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
