/*
 * Drives the print pipeline's job classes against a sample return loaded from disk. It covers the
 * print-object jobs and unit helpers that name output files, the entire-return job that fills each
 * copy's form list, page numbering, and a Processor subclass that exposes the protected rules for
 * job grouping, writers and formatting options. Jobs that go on to build a form list are stopped
 * there by RunUntilTheFormList, and the tests then read the settings as the job left them. The
 * class shares a collection with PublishJobTests because both write
 * ConfigurationManager.AppSettings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Entities.Categorizer.Categories;
using MELRILIX.Print.FxControlLibrary.Lite.IO;
using MELRILIX.Print.Printing;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Print.Settings.Classes;
using MELRILIX.Pfx.MDS.Service.Common;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using Xunit;

namespace Printing.Tests
{
    /// <summary>
    /// The print pipeline's jobs as PrintHost starts them, each as far as it runs on .NET 10 (the first method
    /// naming a WPF or System.Printing type stops it), then the rules they rest on: page numbering, destinations
    /// and jobs per copy type, writers, formatting per copy type, file names.
    /// </summary>
    [Collection(PublishJobTests.SharedAppSettings)]
    public class PrintPipelineTests : IDisposable
    {
        private static readonly string SampleFolder = SampleData.Folder;
        /// <summary>
        /// xUnit builds a new instance per test, so each test writes into its own GUID-named
        /// folder, which Dispose deletes with everything under it.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "PrintPipelineTests", Guid.NewGuid().ToString());
        private readonly IReturn m_return = SampleReturnLoader.Load(SampleFolder);

        public void Dispose()
        {
            if (Directory.Exists(m_folder))
            {
                Directory.Delete(m_folder, true);
            }
        }

        private List<IPrintForm> Records(string property = "PrintForms")
        {
            // The return exposes its form lists as named properties; a value that is not a
            // List<IPrintForm> makes this cast throw InvalidCastException.
            return (List<IPrintForm>)m_return.GetNamedProperty(property);
        }

        private PrintSettings FileSettings(bool separateFiles)
        {
            // The separate-file option is always enabled here and selected only when separateFiles
            // is true.
            var settings = new PrintSettings { CreateSeparateFileProp = new PrintSettingOption { IsOptionEnabled = true, IsOptionSelected = separateFiles } };
            settings.PrintObjectSettings.PrintDestination = "PDF";
            // CreateDirectory makes the per-test folder on first use and returns the existing one
            // afterwards, so several settings objects in one test share it.
            settings.PrintObjectSettings.PathName = Directory.CreateDirectory(m_folder).FullName;
            // The name keeps FileUtils' print-object placeholder; the expected paths below show it
            // replaced by the item's or unit's name.
            settings.PrintObjectSettings.FileName = FileUtils.GetFileName(m_return, FileUtils.PrintObjectNamePlaceholder);
            return settings;
        }

        /// <summary>Runs a print object's job up to its form list, whose ReachFramework types .NET 10 here lacks.</summary>
        private static void RunUntilTheFormList(Action job)
        {
            try
            {
                job();
            }
            catch (FileNotFoundException e) when (e.FileName != null && e.FileName.StartsWith("ReachFramework,"))
            {
            }
        }

        [Fact]
        public void EachPrintObjectNamesItsFileFromItsItemAndAnUnnamedParentIsRefused()
        {
            // Selected forms: one file for the item.
            var selected = new PrintItem("Forms", null);
            // Both children take their forms by name from the sample return, and with separate
            // files off the single file is named after the parent item.
            new PrintItem("1040", selected).PrintForms = Records().Where(f => f.Name == "1040").ToList();
            new PrintItem("W2", selected).PrintForms = Records().Where(f => f.Name == "W2").ToList();
            selected.IsSelected = CHKState.Checked;
            PrintSettings forms = FileSettings(false);
            RunUntilTheFormList(() => new PrintObjectJob(m_return, forms).Run(selected));
            Assert.Equal(Path.Combine(m_folder, "2024I SAMPLE001 V1 Forms.pdf"), forms.PrintObjectSettings.PathFileName);

            // Federal/states/cities: a file per unit, the federal one first.
            var fsc = new PrintItem(PrintItem.FederalStatesCitiesName, null);
            // Only federal forms with a government order number above 0 join the federal unit; the
            // state item sits one level deeper, under a States item.
            new PrintItem("Federal", fsc).PrintForms = Records().Where(f => f.UnitCode == "FD" && ((PrintForm)f).GovernmentCopyOrderNumber > 0).ToList();
            new PrintItem("CA", new PrintItem("States", fsc)).PrintForms = Records().Where(f => f.UnitCode == "CA").ToList();
            fsc.IsSelected = CHKState.Checked;
            PrintSettings units = FileSettings(true);
            using (var helper = new FedStateCityPrintHelper(fsc, units, m_return, m_folder))
            {
                RunUntilTheFormList(helper.Print);
            }

            // The file name spells the item's name with underscores, while CopyTypeName keeps the
            // slashes; both end with the unit.
            Assert.Equal(Path.Combine(m_folder, "2024I SAMPLE001 V1 Federal_States_Cities Federal.pdf"), units.PrintObjectSettings.PathFileName);
            Assert.Equal("Federal/States/Cities Federal", units.PrintObjectSettings.CopyTypeName);

            // Estimates: a file per unit, described by it.
            var estimates = new PrintItem("Estimates", null);
            // Estimate forms come from their own named property and are grouped by unit code, with
            // the federal code renamed Federal to match the expected description.
            foreach (IGrouping<string, IPrintForm> unit in Records("EstimatePrintForms").GroupBy(f => f.UnitCode))
            {
                new PrintItem(unit.Key == "FD" ? "Federal" : unit.Key, estimates).PrintForms = unit.ToList();
            }

            estimates.IsSelected = CHKState.Checked;
            PrintSettings vouchers = FileSettings(true);
            using (var helper = new EstimatesPrinterHelper(estimates, vouchers, m_return))
            {
                RunUntilTheFormList(helper.Print);
            }

            Assert.Equal("2024I SAMPLE001 V1 Federal Estimates", vouchers.PrintObjectSettings.Description);
            Assert.Equal(Path.Combine(m_folder, "2024I SAMPLE001 V1 Federal Estimates.pdf"), vouchers.PrintObjectSettings.PathFileName);

            // K-1 packages: the partner's file takes the override name.
            IReturn fiduciary = SampleReturnLoader.Load(Path.Combine(SampleFolder, "Fiduciary"));
            var packages = new PrintItem("K-1 Packages", null);
            // The partner copy is added to the parent's list explicitly, with an override file
            // name that differs from its display name.
            var partner = new K1PartnerCopy { Name = "Anna Lee", ParentPrintItem = packages, OverrideFileName = "Lee Anna K-1" };
            packages.PrintItems.Add(partner);
            partner.PrintForms = ((List<IPrintForm>)fiduciary.GetNamedProperty("PrintForms")).Where(f => ((PrintForm)f).PartnerID == "1").ToList();
            packages.IsSelected = CHKState.Checked;
            PrintSettings k1 = FileSettings(true);
            // With the file name cleared, the expected path joins FileUtils' K1P name for the
            // fiduciary return and the partner's override name. The settings' Name takes the
            // display name instead.
            k1.PrintObjectSettings.FileName = string.Empty;
            RunUntilTheFormList(() => new PrintObjectJob(fiduciary, k1).Run(packages));
            Assert.Equal(Path.Combine(m_folder, FileUtils.GetFileName(fiduciary, "K1P") + " Lee Anna K-1.pdf"), k1.PrintObjectSettings.PathFileName);
            Assert.Equal("Anna Lee", k1.PrintObjectSettings.Name);

            var unnamed = new PrintItem(string.Empty, null);
            new PrintItem("1040", unnamed).IsSelected = CHKState.Checked;
            // Assert.Throws checks the exact type, so a derived exception from Run would also fail
            // here.
            Assert.Throws<ArgumentNullException>(() => new PrintObjectJob(m_return, FileSettings(true)).Run(unnamed));
        }

        [Fact]
        public void EntireReturnCollatesEachCopyTypeAndAsksForTheMasterCopy()
        {
            var settings = new EntireReturnPrintSettings();
            foreach (PrintObjectSettings copy in new[] { settings.AccountantCopy, settings.GovernmentCopy, settings.ClientCopy })
            {
                copy.IsCopyTypeSelected = true;
            }

            // UpdatePrintData and the job get a new list holding the same forms, so the return's
            // own list object is not the one they change.
            List<IPrintForm> forms = new List<IPrintForm>(Records());
            PrepareSupportingData.UpdatePrintData(m_return, forms);
            var job = new EntireReturnJob(m_return, settings, forms);
            job.UpdateEntireReturnSettings();

            // California forms get a /CA suffix so that forms sharing a name across units, such as
            // the statement pages, can be told apart.
            Func<PrintObjectSettings, string> names = copy => string.Join(" ", copy.PrintForms.Select(f => f.Name + (f.UnitCode == "CA" ? "/CA" : string.Empty)));
            // The accountant and client copies order the same forms differently: 8879 leads the
            // client copy but follows the schedules in the accountant copy, and the federal
            // statements group differently.
            Assert.Equal("1040 FD Stmts 1 W2 W2 SCHB SCHB 8879 CARRYWKS K3 FD Stmts 2, 3, 4 CA540/CA CA Stmts 1/CA", names(settings.AccountantCopy));
            Assert.Equal("8879 1040 SCHB SCHB K3 W2 W2 FD Stmts 1, 2, 3, 4 CA540/CA CA Stmts 1/CA", names(settings.ClientCopy));
            Assert.Empty(settings.K1Copy.PrintForms);
            // The description joins the file-name prefix and the copy name with no space.
            Assert.Equal("2024I SAMPLE001 V1Government", settings.GovernmentCopy.Description);
            // Only PrintForm instances are checked: the prepared copy must hold none whose
            // prepare-copy order number is 0.
            Assert.DoesNotContain(settings.PreparedCopyType.PrintForms, f => f is PrintForm && ((PrintForm)f).PrepareCopyOrderNumber == 0);
            Assert.True(settings.PrepareMasterCopy && settings.IsJoin);
        }

        [Fact]
        public void PagesAreNumberedFromOnePerUnitAndReportsLettersAndStatementsAreNot()
        {
            var helper = new PageNumberingHelper();
            string unit = null;
            int page = 1;
            Func<PrintForm, int, string, string> number = (form, pages, footer) =>
            {
                // AssignPageNumber can reset unit and page through its ref parameters; the lambda
                // then advances page by the form's page count whether or not the form was
                // numbered.
                bool numbered = helper.AssignPageNumber(ref unit, ref page, form, footer);
                page += pages;
                return numbered ? form.PageNumber.ToString() : "-";
            };

            // Trace: 1040 takes 1, and its two pages bring SCHB to 3. DIAGS, CINVOICE, the
            // issue-statement W2 and 8879 go unnumbered but still move the count to 8, which the
            // verification form takes. The first CA540 restarts at 1 unnumbered, its two pages
            // make 3, and its second sheet takes 3.
            var results = new[]
            {
                number(new PrintForm { Name = "1040", UnitCode = "FD" }, 2, "CTL"),
                number(new PrintForm { Name = "SCHB", UnitCode = "FD" }, 1, "CTL"),
                number(new PrintForm { Name = "DIAGS", UnitCode = "FD" }, 1, "CTL"),
                number(new PrintForm { Name = "CINVOICE", UnitCode = "FD" }, 1, "CTL"),
                number(new PrintForm { Name = "W2", UnitCode = "FD", FormIssueStmtType = IssueStatementType.IssueStatement }, 1, "CTL"),
                number(new PrintForm { Name = "8879", UnitCode = "FD", PageNumber = -99 }, 1, "CTL"),
                number(new PrintForm { Name = "VERIFY", UnitCode = "FD", PageNumber = -99, FormType = PrintFormType.VerificationForm }, 1, "CTL"),
                number(new PrintForm { Name = "CA540", UnitCode = "CA" }, 2, string.Empty),
                number(new PrintForm { Name = "CA540", UnitCode = "CA", CurrentSheet = 2 }, 1, "CTL")
            };

            // Without a footer line the California return restarts the count but takes no number.
            Assert.Equal(new[] { "1", "3", "-", "-", "-", "-", "8", "-", "3" }, results);
        }

        /// <summary>Opens the processor's protected job, writer and formatting rules to the tests.</summary>
        internal sealed class Processor : ProcessPreparePrintProcessor
        {
            /// <summary>
            /// Every Processor is built in prepare-and-print mode with the second base argument
            /// false, so the rules tested below are those of that mode.
            /// </summary>
            public Processor()
                : base(PrintObjectWriterMode.PrepareAndPrint, false)
            {
            }

            public Dictionary<PrintDestinationDetails, List<PrintJobInfo>> Jobs(params PrintObjectSettings[] copies)
            {
                // One dictionary gathers every copy's jobs, so copies sent to the same destination
                // and device share one list, as the accountant and K-1 copies on Laser1 show.
                var jobs = new Dictionary<PrintDestinationDetails, List<PrintJobInfo>>();
                foreach (PrintObjectSettings copy in copies)
                {
                    UpdateJobInfo(copy, ref jobs);
                }

                return jobs;
            }

            public Dictionary<PrintDestinationDetails, List<PrintJobInfo>> Jobs(EntireReturnPrintSettings settings)
            {
                var jobs = new Dictionary<PrintDestinationDetails, List<PrintJobInfo>>();
                GetJobInfoCollection(settings, ref jobs);
                return jobs;
            }

            public ILiteModelWriterBase Writer(string destination, out string tempFile)
            {
                ILiteModelWriterBase writer;
                // The destination is first turned into an extension; the writer comes back through
                // the out parameter and the temp file path as the return value.
                tempFile = AssignWriterAndGetOutputFile(GetExtension(destination), out writer);
                return writer;
            }

            public PrintFormattingOptions Options(PrintSettings settings, CopyTypeOptions copyType, string destination)
            {
                return GetFormattingOptions(settings, copyType, destination);
            }
        }

        private static string Describe(Dictionary<PrintDestinationDetails, List<PrintJobInfo>> jobs)
        {
            // Renders each destination as Destination@Device, leaving out an empty device,
            // followed by each job's short copy-type name and copy count. The expected strings
            // depend on the dictionary's enumeration order.
            return string.Join("; ", jobs.Select(d => d.Key.PrintDestination + (string.IsNullOrEmpty(d.Key.PrintDevice) ? string.Empty : "@" + d.Key.PrintDevice) + ": "
                + string.Join(", ", d.Value.Select(j => CopyTypeShortName.GetCopyTypeShortname(j.CopyType) + " x" + j.CopyNumberToPrint))));
        }

        [Fact]
        public void CombinedDestinationsSplitIntoPrinterAndFileAndPrintersGroupByDevice()
        {
            // The accountant copy goes to both printer and PDF on Laser1, and K-1 shares that
            // printer. Government and prepared share Laser2, and the client copy goes only to PDF.
            var accountant = new PrintObjectSettings { CopyType = CopyTypeOptions.Accountant, PrintDestination = "Printer and PDF", PrintDevice = "Laser1", NumberOfCopies = 2 };
            var client = new PrintObjectSettings { CopyType = CopyTypeOptions.Client, PrintDestination = "PDF", NumberOfCopies = 1 };
            var government = new PrintObjectSettings { CopyType = CopyTypeOptions.Government, PrintDestination = "Printer", PrintDevice = "Laser2", NumberOfCopies = 1 };
            var k1 = new PrintObjectSettings { CopyType = CopyTypeOptions.K1, PrintDestination = "Printer", PrintDevice = "Laser1", NumberOfCopies = 3 };
            var prepared = new PrintObjectSettings { CopyType = CopyTypeOptions.PrepareCopy, PrintDestination = "Printer", PrintDevice = "Laser2", NumberOfCopies = 1 };

            Dictionary<PrintDestinationDetails, List<PrintJobInfo>> jobs = new Processor().Jobs(accountant, client, government, k1, prepared);

            Assert.Equal("Printer@Laser1: " + CopyTypeShortName.GetCopyTypeShortname(CopyTypeOptions.Accountant) + " x2, " + CopyTypeShortName.GetCopyTypeShortname(CopyTypeOptions.K1)
                + " x3; PDF: " + CopyTypeShortName.GetCopyTypeShortname(CopyTypeOptions.Accountant) + " x2, " + CopyTypeShortName.GetCopyTypeShortname(CopyTypeOptions.Client)
                + " x1; Printer@Laser2: " + CopyTypeShortName.GetCopyTypeShortname(CopyTypeOptions.Government) + " x1, " + CopyTypeShortName.GetCopyTypeShortname(CopyTypeOptions.PrepareCopy) + " x1", Describe(jobs));
            // Each destination counts its own copies down.
            PrintJobInfo printed = jobs.First().Value[0];
            // Trace: the accountant's printer job starts at 2, so subtracting 2 leaves 0 and marks
            // it processed. The accountant's PDF job is a separate object and still has its
            // copies.
            printed.CopyNumberToPrint -= 2;
            Assert.True(printed.IsCopyTypeProcessed);
            Assert.False(jobs.ElementAt(1).Value[0].IsCopyTypeProcessed);
        }

        [Fact]
        public void EntireReturnJobsFollowTheCopyOrderAndSkipCopiesWithoutForms()
        {
            var settings = new EntireReturnPrintSettings();
            // The copies are selected client first, yet the expected jobs run accountant,
            // government, client. The K-1 copy, with an empty form list, yields no job, and
            // neither does the prepared copy, which gets forms but is not selected here.
            foreach (PrintObjectSettings copy in new[] { settings.ClientCopy, settings.GovernmentCopy, settings.AccountantCopy, settings.K1Copy })
            {
                copy.IsCopyTypeSelected = true;
                copy.PrintDestination = "TIFF";
                copy.NumberOfCopies = 1;
                copy.PrintForms = copy == settings.K1Copy ? new List<IPrintForm>() : Records();
            }

            settings.PreparedCopyType.PrintForms = Records();

            Assert.Equal("TIFF: " + string.Join(", ", new[] { CopyTypeOptions.Accountant, CopyTypeOptions.Government, CopyTypeOptions.Client }.Select(c => CopyTypeShortName.GetCopyTypeShortname(c) + " x1")),
                Describe(new Processor().Jobs(settings)));
        }

        [Fact]
        public void EachFileDestinationGetsItsWriterAndItsTempFileGoesWithTheProcessor()
        {
            string pdfFile, tiffFile, xpsFile;
            var processor = new Processor();

            // Printer output goes through the PDF writer, and XPS gets no writer, yet each
            // destination still gets a temp file with its own extension.
            Assert.IsType<LiteModelTiffWriter>(processor.Writer("TIFF", out tiffFile));
            Assert.IsType<LiteModelPdfWriter>(processor.Writer("Printer", out pdfFile));
            Assert.Null(processor.Writer("XPS", out xpsFile));
            Assert.Equal(new[] { ".tiff", ".pdf", ".xps" }, new[] { tiffFile, pdfFile, xpsFile }.Select(Path.GetExtension));

            File.WriteAllText(pdfFile, "output");
            // Disposing the processor deletes the temp files it handed out, as the PDF file
            // written here disappearing shows.
            processor.Dispose();
            Assert.False(File.Exists(pdfFile));
        }

        [Fact]
        public void OnlyTheAccountantCopyTakesTickMarksAndTheEntireReturnDiagnosticsFilter()
        {
            var settings = new EntireReturnPrintSettings { IsAccount_Tickmark = true, ErDiagnosticsPrintFilter = DiagnosticsPrintFilter.FilterDiagnosticsData };
            settings.AccountantCopy.PrintDestination = "Printer and PDF";
            settings.AccountantCopy.WatermarkDescription = "no watermark";
            settings.ClientCopy.PrintDestination = "TIFF";
            settings.ClientCopy.WatermarkDescription = "COPY";
            var processor = new Processor();

            // The accountant copy's destination is Printer and PDF but the request is for Printer,
            // and the PDF cover-sheet caution is still on. Its "no watermark" description becomes
            // an empty watermark, while the client's "COPY" passes through.
            PrintFormattingOptions accountant = processor.Options(settings, CopyTypeOptions.Accountant, "Printer");
            PrintFormattingOptions client = processor.Options(settings, CopyTypeOptions.Client, "TIFF");

            Assert.True(accountant.IsTickmarkonAccountantCopy && accountant.IsPrintCautionTextOnPdfCoverSheet);
            Assert.Equal(DiagnosticsPrintFilter.FilterDiagnosticsData, accountant.DiagnosticsPrintFormatFilter);
            Assert.Equal(string.Empty, accountant.Watermark);
            Assert.False(client.IsTickmarkonAccountantCopy || client.IsPrintCautionTextOnPdfCoverSheet);
            Assert.Equal("COPY", client.Watermark);
            Assert.Equal("TIFF", client.PrintDestination);
        }

        [Fact]
        public void ExtraLargePrintThresholdComesFromTheFeatureSettingsAndCountsInclusively()
        {
            // The threshold equals the sample return's own print size, so a true result shows that
            // a size equal to the threshold counts as extra large.
            ConfigurationManager.AppSettings[CommonService.FeaturePrefix + "EXTRA_LARGE_PRINT_SIZE"] = m_return.PrintSize.ToString();
            try
            {
                Assert.True(new Processor().IsExtraLargePrint(m_return));
                // A null return gives false rather than throwing, and an unknown feature key reads
                // as an empty string.
                Assert.False(new Processor().IsExtraLargePrint(null));
                Assert.Equal(string.Empty, ProcessPrintObjectBase.GetFeatureValue("UNKNOWN_FEATURE"));
            }
            finally
            {
                // Cleared in finally, so a failed assertion still leaves no threshold behind for
                // the other classes in the shared app-settings collection.
                ConfigurationManager.AppSettings[CommonService.FeaturePrefix + "EXTRA_LARGE_PRINT_SIZE"] = null;
            }
        }
    }
}
