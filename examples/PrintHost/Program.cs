// The start: does the shell's part and no more. It loads the sample return through the tax-engine stand-in, creates
// the CAB root work item with the services the printing module asks for, then runs the job named on the command line
// through the module's public classes.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using MELRILIX.CommonUIFramework.Controls;
using MELRILIX.Pfx.MDS.DataContracts;
using MELRILIX.Pfx.PSI.Infrastructure.Constants.Publishing;
using MELRILIX.Pfx.PSI.Infrastructure.Consumer.Publishing;
using MELRILIX.Pfx.PSI.Infrastructure.Interfaces.Publishing;
using MELRILIX.Pfx.TaxServices.Common;
using MELRILIX.Print.CMIntegration;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Core;
using MELRILIX.Print.DataAccess.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Interface;
using MELRILIX.Print.PrintPrepare;
using MELRILIX.Print.Printing;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Print.Settings.Classes;
using MELRILIX.Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.ServerRuntime.View;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Entities.FormDef;
using MELRILIX.Tax.UI.Return;
using MELRILIX.Tax.UI.Shared;
using MELRILIX.Tax.UI.ViewBinder.Interview;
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
            { "deletedforms", new Job { Usage = "<out.xlsx|out.pdf>", Run = ExportDeletedForms } },
            { "printset", new Job { Usage = "<out.xlsx|out.pdf>", Run = ExportPrintSet } },
            { "publish", new Job { Usage = "<document|engagement|portal> <FORM>... [--missing FORM]", Run = Publish } },
            { "email", new Job { Usage = "<address> <FORM>...", Run = Email } },
            { "print", new Job { Usage = "<out-folder> <FORM>... [--separate]", Run = PrintForms } },
            { "entire", new Job { Usage = "<out-folder> [TIFF] [--separate]", Run = PrintEntireReturn } },
            { "lite", new Job { Usage = "", Run = GenerateLiteFiles } },
            { "fsc", new Job { Usage = "<out-folder>", Run = PrintFedStateCity } },
            { "estimates", new Job { Usage = "<out-folder>", Run = PrintEstimates } },
            { "page", new Job { Usage = "<out-folder> <FORM> <page>", Run = PrintThisPage } },
            { "cached", new Job { Usage = "<out-folder> <FORM>...", Run = PrintFromCache } },
            { "elf", new Job { Usage = "<kind: BUILDELFONLY, BUILDELFWITHPRINT, BUILDPRINTWITHELF, BUILDPRINTWITHOUTELF, BUILDELFONLYFROMMTM>", Run = ElfForms } },
            { "legacy", new Job { Usage = "<out-folder> [--separate]", Run = PrintLegacy } },
        };

        /// <summary>
        /// "--return PATH" names the sample return (its folder or XML file); otherwise the app setting
        /// "SampleReturn", otherwise stubs/SampleReturn found above the current directory or the executable.
        /// WPF documents and the print path need a single-threaded apartment.
        /// </summary>
        [STAThread]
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
            root.Services.Add<IPublishServiceContract>(new AnsweringPublishService(new PublishService()));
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
            List<IPrintForm> forms = FindPrintForms(taxReturn, new[] { args.Length > 1 ? args[1] : "(none)" }, args.Length < 3 ? "No output file" : null);
            if (forms == null)
            {
                return 1;
            }

            IPrintForm form = forms[0];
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
            PracticeInvoiceAmount invoiceAmount = taxReturn.CDSData.TaxPreparerInfo.PracticeInvoiceAmount as PracticeInvoiceAmount;
            IPracticeInvoiceAmountStatus recorded;
            if (invoiceAmount != null && invoiceAmount.Statuses.TryGetValue(PracticeInvoiceAmountStatusTypeEnum.TransmittalLetterAmount, out recorded))
            {
                var status = (MELRILIX.Tax.Library.ServerRuntime.CDSData.PracticeInvoiceAmountStatus)recorded;
                Console.WriteLine("invoice amount recorded: " + status.Amount.ToString("F2") + " (" + status.Status + ", " + status.Description + ")");
            }

            return File.Exists(file) ? 0 : 1;
        }

        /// <summary>
        /// The forms of the shell's print list that a job names, each as FORM or FORM:n (its entity or n-th form of
        /// that name). When a name is not in the list, or the job gives another reason to stop, it prints that and the
        /// print list, and gives null.
        /// </summary>
        private static List<IPrintForm> FindPrintForms(IReturn taxReturn, IEnumerable<string> names, string stop = null)
        {
            List<KeyValuePair<string, IPrintForm>> printList = ShellPrintList(taxReturn);
            var forms = new List<IPrintForm>();
            foreach (string name in names)
            {
                string[] part = name.Split(':');
                int n;
                IPrintForm form = printList.Where(f => string.Equals(f.Key, part[0], StringComparison.OrdinalIgnoreCase)).Select(f => f.Value)
                    .Skip(part.Length > 1 && int.TryParse(part[1], out n) ? n - 1 : 0).FirstOrDefault();
                stop = form == null ? "Unknown form: " + name : stop;
                forms.Add(form);
            }

            if (stop == null)
            {
                return forms;
            }

            Console.WriteLine(stop + "; the print list:");
            foreach (IGrouping<string, KeyValuePair<string, IPrintForm>> entry in printList.GroupBy(f => f.Key))
            {
                int i = 0;
                foreach (IPrintForm listed in entry.Select(f => f.Value))
                {
                    Console.WriteLine(string.Format("  {0,-16} {1}", entry.Key + (entry.Count() > 1 ? ":" + ++i : string.Empty), listed.LongMenuName));
                }
            }

            return null;
        }

        /// <summary>
        /// The print list the shell hands the module, each form under the name the pdf job takes: the accountant
        /// copy of the return's print-form records (named property "PrintForms") with their statements numbered
        /// and collated as for an entire-return print ("FD Stmts 1"); the data-entry forms the module prepares
        /// ("IVF-" and the form's name); the return's letters as the correspondence service lists them; then the
        /// rest of the shell's own list (special forms, external objects, attached PDFs) and its estimated-tax vouchers
        /// (named property "EstimatePrintForms").
        /// </summary>
        private static List<KeyValuePair<string, IPrintForm>> ShellPrintList(IReturn taxReturn)
        {
            ITaxSystemInfo taxSystem = taxReturn.ReturnInfo.TaxSystemInfo;
            var shellList = (List<IPrintForm>)taxReturn.GetNamedProperty("PrintForms");
            var records = shellList.Where(f => f.FormType == PrintFormType.Laser).ToList();
            PrepareSupportingData.UpdatePrintData(taxReturn, records);
            List<IPrintForm> accountantCopy = FormStatementCollationFactory.GetStatementCollationFactory(taxReturn, records, false, false).CollateAccountantCopy(false);

            var interviewForms = new List<InterviewPrintForm>();
            using (var preparer = new DataEntryFormsPreparer(taxReturn))
            {
                preparer.PrepareataEntryForms(interviewForms);
            }

            var letterRequest = new LetterRequest { LetterTypeElementCollection = (CorrespondenceHelper.GetLetterTypes(taxSystem.ShortCode, taxSystem.Year) ?? new List<LetterTypeElement>()).ToArray() };
            IEnumerable<PrintForm> letters = new CMHandler().GenerateCorrespondenceLetters(taxReturn, letterRequest).Select(letter => new PrintForm
            {
                FormType = PrintFormType.Correspondence, Name = letter.LetterTypeTag, MenuName = letter.LetterTypeName, LongMenuName = letter.LetterName,
                LetterTemplateGUID = letter.LetterTemplateGUID, TaxUnit = letter.TaxUnit, UnitCode = letter.TaxUnit, PartnerID = letter.PartnerNumber
            });

            return accountantCopy.Select(f => new KeyValuePair<string, IPrintForm>(f.Name, f))
                .Concat(interviewForms.Select(f => new KeyValuePair<string, IPrintForm>("IVF-" + f.Name, f)))
                .Concat(letters.Concat(shellList.OfType<PrintForm>().Where(f => f.FormType != PrintFormType.Laser))
                    .Concat(((List<IPrintForm>)taxReturn.GetNamedProperty("EstimatePrintForms")).OfType<PrintForm>()).Select(f => new KeyValuePair<string, IPrintForm>(f.Name, f))).ToList();
        }

        /// <summary>
        /// The shell hands the deleted-forms report its tax year, product and the forms its releases deleted; the report
        /// is printed to a .pdf output file, else exported to Excel.
        /// </summary>
        private static int ExportDeletedForms(WorkItem root, string[] args)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            ITaxSystemInfo taxSystem = taxReturn.GetTaxSystem().TaxSystemInfo;
            var deletedForms = (List<DeletedForms>)taxReturn.GetNamedProperty("DeletedForms");
            var helper = new DeletedFormsReportHelper(args[1], taxSystem.Year.ToString(), ProductName(taxSystem));
            PrintSettings pdf = ReportPdfSettings(taxReturn, args[1]);

            // Named arguments: the other PrintReport takes a WPF PrintDialog, which the build here cannot resolve.
            UntilWpf(() =>
            {
                if (pdf != null)
                {
                    helper.PrintReport(settings: pdf.PrintObjectSettings, deletedFormses: deletedForms);
                }
                else
                {
                    helper.ExportToExcel(deletedForms, args[1]);
                }
            });
            Console.WriteLine(File.Exists(args[1]) ? "wrote " + Path.GetFullPath(args[1]) + " (" + deletedForms.Count + " deleted forms)" : "nothing written");
            return File.Exists(args[1]) ? 0 : 1;
        }

        /// <summary>
        /// The shell's custom print set for the client copy: the federal forms with data in the return, each
        /// form attached to another listed as its child; the report is printed to a .pdf output file, else exported to Excel.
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
            var helper = new PrintSetReportHelper(printSet, "Client", args[1]);
            PrintSettings pdf = ReportPdfSettings(taxReturn, args[1]);
            var printSetName = new PrintSetName { Name = "Forms with data" };
            UntilWpf(() =>
            {
                if (pdf != null)
                {
                    helper.PrintReport(pdf, printSetName);
                }
                else
                {
                    helper.ExportToExcel(printSetName, args[1]);
                }
            });
            Console.WriteLine(File.Exists(args[1]) ? "wrote " + Path.GetFullPath(args[1]) + " (" + copyTypeForms.PrintsetFormDetails.Count + " forms)" : "nothing written");
            return File.Exists(args[1]) ? 0 : 1;
        }

        /// <summary>The print dialog's settings for a report printed to the given .pdf file through PrintDestinations; null for any other file.</summary>
        private static PrintSettings ReportPdfSettings(IReturn taxReturn, string file)
        {
            if (!file.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            PrintSettings settings = FileSettings(taxReturn, Path.GetDirectoryName(Path.GetFullPath(file)), "PDF", false);
            settings.PrintObjectSettings.PathFileName = Path.GetFullPath(file);
            return settings;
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
            EntireReturnPrintSettings settings;
            CollateEntireReturn(taxReturn, args[1], "PDF", args.Contains("--separate"), out settings);
            Console.WriteLine("copies: " + string.Join(", ", new[] { settings.AccountantCopy, settings.GovernmentCopy, settings.ClientCopy }.Select(c => c.Description + " " + c.PrintForms.Count + " forms")) + "; master copy " + settings.PrepareMasterCopy);
            UntilWpf(() => ProcessPrintObjects.ProcessCopyTypes(settings, taxReturn, PrintDocument2.GetUniquePreparerCopyPrintFormsList(settings.PreparedCopyType.PrintForms)));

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

            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            List<IPrintForm> printForms = FindPrintForms(taxReturn, forms);
            if (printForms == null)
            {
                return 1;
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

            var queued = new List<string>();
            for (int i = 0; i < forms.Count; i++)
            {
                settings.PathFileName = PrintFormToPdf(taxReturn, printForms[i], forms[i]);
                bool publishing = settings.PublishPdfToEngagement || settings.PublishToDocument || settings.PublishToPortal;
                if (publishing && forms[i] != missing)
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
            PublishOptionHelper.PublishEntireReturn(root, settings, root, PrintType.EntireReturn);

            foreach (string file in queued)
            {
                Console.WriteLine("  " + file + ": user's copy " + (File.Exists(file) ? "present" : "ABSENT") + ", publishing copy " + (File.Exists(PublishHelper.GetPublishingTempFolderPath(file)) ? "left in " + Path.GetDirectoryName(PublishHelper.GetPublishingTempFolderPath(file)) : "none"));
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
            List<IPrintForm> forms = FindPrintForms(taxReturn, args.Skip(2));
            if (forms == null)
            {
                return 1;
            }

            ((CDSDataContract)taxReturn.CDSData).ReturnSpecificCommonClientProfile = new CommonClientProfile { PrimaryEMail = args[1] };
            for (int i = 0; i < forms.Count; i++)
            {
                PrintDestinations.FilesToEmail.Add(PrintFormToPdf(taxReturn, forms[i], args[i + 2]));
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

        /// <summary>The form printed to a PDF file named as the job names it ("W2:2" as W2_2.pdf) in the PrintHost output folder under the temp folder.</summary>
        private static string PrintFormToPdf(IReturn taxReturn, IPrintForm form, string name)
        {
            string file = Path.Combine(Path.GetTempPath(), "PrintHost", FileUtils.GetCleansedClientIDForFileName(name) + ".pdf");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            PrintDocument2.MakePdfPage(taxReturn, form, new PrintFormattingOptions(), file);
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

        /// <summary>
        /// Print selected forms as the print dialog does: under one parent item, a checked item per form named on
        /// the command line holding that form of the shell's print list; PDF into the output folder (one file, or
        /// one per item with --separate); then PrintObjectJob.Run.
        /// </summary>
        private static int PrintForms(WorkItem root, string[] args)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            List<string> names = args.Skip(2).Where(a => a != "--separate").ToList();
            List<IPrintForm> forms = FindPrintForms(taxReturn, names);
            if (forms == null)
            {
                return 1;
            }

            var selected = new PrintItem("Forms", null);
            for (int i = 0; i < names.Count; i++)
            {
                new PrintItem(names[i], selected).PrintForms = new List<IPrintForm> { forms[i] };
            }

            selected.IsSelected = CHKState.Checked;
            PrintSettings settings = FileSettings(taxReturn, args[1], "PDF", args.Contains("--separate"));
            UntilWpf(() => new PrintObjectJob(taxReturn, settings).Run(selected));
            return ListOutput(settings.PrintObjectSettings);
        }

        /// <summary>
        /// Print the entire return as the print dialog does: the accountant, government and client copies selected,
        /// each to PDF (or TIFF) into the output folder, one file (or one per copy type with --separate); the
        /// return's print-form records with their statements numbered; then EntireReturnJob: the collated forms per
        /// copy type, and Run.
        /// </summary>
        private static int PrintEntireReturn(WorkItem root, string[] args)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            EntireReturnPrintSettings settings;
            EntireReturnJob job = CollateEntireReturn(taxReturn, args[1], args.Contains("TIFF") ? "TIFF" : "PDF", args.Contains("--separate"), out settings);
            foreach (PrintObjectSettings copy in new[] { settings.AccountantCopy, settings.GovernmentCopy, settings.ClientCopy, settings.K1Copy, settings.PreparedCopyType })
            {
                Console.WriteLine(PrintDocument2.GetCopyTypeName(copy.CopyType) + " copy \"" + copy.Description + "\": " + string.Join(", ", copy.PrintForms.Select(FormLabel)));
            }

            Console.WriteLine("prepare master copy: " + settings.PrepareMasterCopy);
            UntilWpf(job.Run);
            return ListOutput(settings.AccountantCopy);
        }

        /// <summary>
        /// Print the federal/state/city object as the print dialog does: "Federal" and, under "States", each state
        /// with the government copy's forms of that unit, ordered by AssignFedCityStateOrderNumber; PDF, one file
        /// per unit; then FedStateCityPrintHelper.Print.
        /// </summary>
        private static int PrintFedStateCity(WorkItem root, string[] args)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            List<PrintForm> government = ((List<IPrintForm>)taxReturn.GetNamedProperty("PrintForms")).Cast<PrintForm>().Where(f => f.GovernmentCopyOrderNumber > 0).ToList();
            var fsc = new PrintItem(PrintItem.FederalStatesCitiesName, null);
            var states = new PrintItem("States", fsc);
            foreach (string unit in government.Select(f => f.UnitCode).Distinct())
            {
                new PrintItem(unit == "FD" ? "Federal" : unit, unit == "FD" ? fsc : states).PrintForms = government.Where(f => f.UnitCode == unit).Cast<IPrintForm>().ToList();
            }

            fsc.PrintItems.Reverse();
            fsc.IsSelected = CHKState.Checked;
            FedStateCityHelper.AssignFedCityStateOrderNumber(fsc, taxReturn.ReturnInfo.TaxSystemInfo.Year);
            PrintSettings settings = FileSettings(taxReturn, args[1], "PDF", true);
            using (var helper = new FedStateCityPrintHelper(fsc, settings, taxReturn, PrintCacheManager.GetReturnSpecificPrintLiteCachePath(taxReturn)))
            {
                UntilWpf(helper.Print);
            }

            return ListOutput(settings.PrintObjectSettings);
        }

        /// <summary>
        /// Print the estimates object as the print dialog does: one checked item per unit ("Federal", then each
        /// state) with the return's estimated-tax vouchers of that unit; PDF into the output folder; then
        /// EstimatesPrinterHelper.Print, which writes one file per unit.
        /// </summary>
        private static int PrintEstimates(WorkItem root, string[] args)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            var vouchers = (List<IPrintForm>)taxReturn.GetNamedProperty("EstimatePrintForms");
            var estimates = new PrintItem("Estimates", null);
            foreach (string unit in vouchers.Select(f => f.UnitCode).Distinct())
            {
                new PrintItem(unit == "FD" ? "Federal" : unit, estimates).PrintForms = vouchers.Where(f => f.UnitCode == unit).ToList();
            }

            estimates.IsSelected = CHKState.Checked;
            PrintSettings settings = FileSettings(taxReturn, args[1], "PDF", true);
            using (var helper = new EstimatesPrinterHelper(estimates, settings, taxReturn))
            {
                UntilWpf(helper.Print);
            }

            return ListOutput(settings.PrintObjectSettings);
        }

        /// <summary>Generates the lite files of the return's print forms into its print-lite cache, as the shell does before printing.</summary>
        private static int GenerateLiteFiles(WorkItem root, string[] args)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            var forms = new List<IPrintForm>((List<IPrintForm>)taxReturn.GetNamedProperty("PrintForms"));
            using (var processPrintObjects = new ProcessPrintObjects2(PrintObjectWriterMode.PrepareOnly))
            {
                UntilWpf(() => processPrintObjects.GenerateLiteFiles(forms, taxReturn));
            }

            Console.WriteLine("lite files: " + string.Join(", ", forms.Where(f => !string.IsNullOrEmpty(f.LiteFileName)).Select(f => FormLabel(f) + " " + f.LiteFileName)));
            return 0;
        }

        /// <summary>The form view's "print this page": one page of the open form, with the form's view binder at its entity and sheet, to PDF into the output folder.</summary>
        private static int PrintThisPage(WorkItem root, string[] args)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            List<IPrintForm> forms = FindPrintForms(taxReturn, new[] { args[2] });
            if (forms == null)
            {
                return 1;
            }

            var form = (PrintForm)forms[0];
            PrintSettings settings = FileSettings(taxReturn, args[1], "PDF", false);
            settings.PrintObjectSettings.PathFileName = Path.Combine(settings.PrintObjectSettings.PathName, FileUtils.GetFileName(taxReturn, form.Name + " page " + args[3]) + ".pdf");
            var viewBinder = new InterviewBinder(taxReturn.GetTaxSystem(), taxReturn, form.Name);
            viewBinder.SetCurrentEntity(form.CurrentEntity);
            viewBinder.SetCurrentSheet(form.CurrentSheet);
            using (var processPrintObjects = new ProcessPrintObjects2())
            {
                UntilWpf(() => processPrintObjects.PrintThisPage(settings.PrintObjectSettings, taxReturn, form.Name, form.LongMenuName, form.FormType, form.UnitCode, int.Parse(args[3]), viewBinder, form.StatementInfo));
            }

            return ListOutput(settings.PrintObjectSettings);
        }

        /// <summary>
        /// Print only, from lite files (the processor of .proc files), as the shell does: the named forms' lite files
        /// made first in the return's print-lite cache (PrepareOnly, GenerateLiteFiles), then printed to PDF from there
        /// by the print-only processor, which has the return's tax system but not the return.
        /// </summary>
        private static int PrintFromCache(WorkItem root, string[] args)
        {
            IReturn taxReturn = root.Services.Get<IIOCContainer>().ReturnManager.Get();
            List<IPrintForm> forms = FindPrintForms(taxReturn, args.Skip(2));
            if (forms == null)
            {
                return 1;
            }

            PrintSettings settings = FileSettings(taxReturn, args[1], "PDF", false);
            settings.PrintObjectSettings.PathFileName = Path.Combine(settings.PrintObjectSettings.PathName, FileUtils.GetFileName(taxReturn, "Forms") + ".pdf");
            using (var processPrintObjects = new ProcessPrintObjects2(PrintObjectWriterMode.PrepareOnly))
            {
                UntilWpf(() => processPrintObjects.GenerateLiteFiles(forms, taxReturn));
            }

            using (var processPrintObjects = new ProcessPrintObjects2(PrintObjectWriterMode.PrintOnly) { TaxSystem = taxReturn.GetTaxSystem() })
            {
                UntilWpf(() => processPrintObjects.ProcessPrinting(forms, settings, FileUtils.GetFileName(taxReturn, "<CopyTypes>"), PrintCacheManager.GetReturnSpecificPrintLiteCachePath(taxReturn), false));
            }

            return ListOutput(settings.PrintObjectSettings);
        }

        /// <summary>The print dialog's settings for output files: destination, output folder, the return's file name template, separate files.</summary>
        private static PrintSettings FileSettings(IReturn taxReturn, string folder, string destination, bool separateFiles)
        {
            var settings = new PrintSettings { CreateSeparateFileProp = new PrintSettingOption { IsOptionEnabled = true, IsOptionSelected = separateFiles } };
            settings.PrintObjectSettings.PrintDestination = destination;
            settings.PrintObjectSettings.PathName = Directory.CreateDirectory(folder).FullName;
            settings.PrintObjectSettings.FileName = FileUtils.GetFileName(taxReturn, FileUtils.PrintObjectNamePlaceholder);
            return settings;
        }

        /// <summary>
        /// The entire-return print as the print dialog sets it up: the accountant, government and client copies
        /// selected, each to the destination in the output folder (one file, or one per copy type); the return's
        /// print-form records with their statements numbered; then EntireReturnJob collates the forms per copy type.
        /// </summary>
        private static EntireReturnJob CollateEntireReturn(IReturn taxReturn, string folder, string destination, bool separateFiles, out EntireReturnPrintSettings settings)
        {
            settings = new EntireReturnPrintSettings { SingleFileName = Directory.CreateDirectory(folder).FullName };
            settings.CreateSeparateFileProp = new PrintSettingOption { IsOptionEnabled = true, IsOptionSelected = separateFiles };
            foreach (PrintObjectSettings copy in new[] { settings.AccountantCopy, settings.GovernmentCopy, settings.ClientCopy })
            {
                copy.IsCopyTypeSelected = copy.IsCopyTypeEnabled = true;
                copy.PrintDestination = destination;
                copy.PathName = settings.SingleFileName;
                copy.FileName = FileUtils.GetFileName(taxReturn, FileUtils.PrintObjectNamePlaceholder);
                copy.NumberOfCopies = 1;
            }

            var forms = new List<IPrintForm>((List<IPrintForm>)taxReturn.GetNamedProperty("PrintForms"));
            PrepareSupportingData.UpdatePrintData(taxReturn, forms);
            var job = new EntireReturnJob(taxReturn, settings, forms);
            job.UpdateEntireReturnSettings();
            return job;
        }

        /// <summary>
        /// Runs a job part. On .NET 10 a method that names a WPF or System.Printing type fails when it is first called:
        /// that stop is printed (the method and the assembly it needs).
        /// </summary>
        private static void UntilWpf(Action part)
        {
            try
            {
                part();
            }
            catch (FileNotFoundException e) when (e.FileName != null && WpfAssemblies.Any(e.FileName.StartsWith))
            {
                System.Reflection.MethodBase method = new System.Diagnostics.StackTrace(e).GetFrame(0).GetMethod();
                Console.WriteLine("stopped in " + method.DeclaringType.Name + "." + method.Name + ": it needs " + e.FileName.Split(',')[0] + " (WPF), which .NET 10 here lacks");
            }
        }

        private static readonly string[] WpfAssemblies = { "PresentationCore", "PresentationFramework", "ReachFramework", "System.Printing", "WindowsBase" };

        /// <summary>The output file the job had named when it ended, and the files in its folder.</summary>
        private static int ListOutput(PrintObjectSettings settings)
        {
            Console.WriteLine("output file named: " + (string.IsNullOrEmpty(settings.PathFileName) ? "(none)" : settings.PathFileName));
            foreach (FileInfo file in new DirectoryInfo(settings.PathName).GetFiles())
            {
                Console.WriteLine("wrote " + file.FullName + " (" + file.Length + " bytes)");
            }

            return 0;
        }

        private static string FormLabel(IPrintForm form)
        {
            return form.FormType == PrintFormType.StatementForm ? "[" + form.Name + "]" : form.UnitCode + " " + form.Name + (form.CurrentEntity > 1 ? " #" + form.CurrentEntity : string.Empty) + (form.CurrentSheet > 1 ? " sheet " + form.CurrentSheet : string.Empty);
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
