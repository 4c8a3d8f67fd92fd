/*
 * Tests for publish validation and the publishing helpers. Most tests build a two-item print tree
 * whose settings objects sit in a WorkItem's State, call PublishValidation to check a destination
 * or rewrite the per-copy publish flags, then assert on the same settings instances they passed
 * in. The last two tests check PublishHelper: the binder maps saved into the sample return, and
 * the publishing temp folder. Tests that change process-wide state (AppStateManager options,
 * ConfigurationManager.AppSettings) put it back in finally blocks. The class joins the collection
 * named by PublishJobTests.SharedAppSettings, so xUnit runs it one test at a time with the other
 * classes in that collection, never alongside them.
 */
using System;
using System.Configuration;
using System.IO;
using MELRILIX.CommonUIFramework.Controls;
using MELRILIX.Pfx.TaxServices.Common;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Print.Settings.Classes;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Shared;
using Microsoft.Practices.CompositeUI;
using Xunit;

namespace Printing.Tests
{
    /// <summary>Publish validation, the publish flags on the print settings, binder maps and the publishing temp folder.</summary>
    [Collection(PublishJobTests.SharedAppSettings)]
    public class PublishingTests
    {
        /// <summary>
        /// Used both as the print item's text and to derive its State cache key, so the two always
        /// match.
        /// </summary>
        private const string EntireReturn = "Entire Return";

        /// <summary>
        /// Sets only the destination and the selected flag. Every other property keeps what the
        /// constructor gives it, so each test sets only the publish flags it wants to check.
        /// </summary>
        private static PrintObjectSettings Copy(string destination, bool selected)
        {
            return new PrintObjectSettings { PrintDestination = destination, IsCopyTypeSelected = selected };
        }

        /// <summary>A print tree with "Entire Return" and one other item, both selected, their settings in the work item's state.</summary>
        private static PrintItem Tree(WorkItem workItem, EntireReturnPrintSettings entireReturn, PrintObjectSettings other)
        {
            var root = new PrintItem();
            // The reference is not kept; the parent argument is the only link from the new item to
            // root.
            new PrintItem(EntireReturn, root).IsSelected = CHKState.Checked;
            // The second item wraps its single PrintObjectSettings in a plain PrintSettings,
            // unlike the entire-return item, so the tree has both kinds of settings.
            new PrintItem(PrintItem.ExtensionsName, root).IsSelected = CHKState.Checked;
            // The key comes from FileUtils.GetPrintSettingsCacheKey with the item name and this
            // same WorkItem. The tests store their own instances here and later assert on those
            // instances.
            workItem.State[FileUtils.GetPrintSettingsCacheKey(EntireReturn, workItem)] = entireReturn;
            workItem.State[FileUtils.GetPrintSettingsCacheKey(PrintItem.ExtensionsName, workItem)] = new PrintSettings { PrintObjectSettings = other };
            return root;
        }

        [Fact]
        public void DocumentIsRefusedWithoutALicenceWhateverTheUserAnswers()
        {
            // Saved here so the finally block can restore the singleton's options for the tests
            // that follow.
            TaxUsersOptions options = AppStateManager.Instance.TaxUsersOptions;
            // Any confirmation prompt answers "Yes"; the test expects the document publish to stay
            // refused even then.
            ConfigurationManager.AppSettings[PFXMessageBox.AnswerSetting] = "Yes";
            try
            {
                // The option to send return files to the document system is turned on, but no
                // licence is set up, so both Validate overloads must report IsPublishToDocument as
                // false.
                AppStateManager.Instance.TaxUsersOptions = new TaxUsersOptions { IsSndRtnFlsToPfxDoc = true };
                var workItem = new WorkItem();
                var entireReturn = new EntireReturnPrintSettings { AccountantCopy = Copy("PDF", true) };
                PrintItem root = Tree(workItem, entireReturn, Copy("TIFF", true));

                // Overload for a single copy: a selected PDF copy, with false as the second
                // argument.
                Assert.False(PublishValidation.Validate(Copy("PDF", true), false).IsPublishToDocument);
                // Overload for the tree: it reads both items' settings from workItem's State.
                Assert.False(PublishValidation.Validate(root, workItem).IsPublishToDocument);
            }
            finally
            {
                AppStateManager.Instance.TaxUsersOptions = options;
                ConfigurationManager.AppSettings[PFXMessageBox.AnswerSetting] = null;
            }
        }

        /// <summary>
        /// Each row gives the destination, then the expected result of IsTheDestinationPDF, then of
        /// IsTheDestinationPDForXPSorTIFF. Matching is case-sensitive ("pdf" fails both),
        /// destinations that combine Printer with PDF or TIFF still count, and "XPS" is expected
        /// false for the second method whatever its name says.
        /// </summary>
        [Theory]
        [InlineData("PDF", true, true)]
        [InlineData("Printer and PDF", true, true)]
        [InlineData("TIFF", false, true)]
        [InlineData("Printer and TIFF", false, true)]
        [InlineData("pdf", false, false)]
        [InlineData("XPS", false, false)]
        [InlineData("Printer", false, false)]
        public void EngagementTakesPdfOnlyAndDocumentAndPortalAlsoTiff(string destination, bool pdf, bool pdfOrTiff)
        {
            Assert.Equal(pdf, PublishValidation.IsTheDestinationPDF(Copy(destination, true)));
            Assert.Equal(pdfOrTiff, PublishValidation.IsTheDestinationPDForXPSorTIFF(Copy(destination, true)));
        }

        [Fact]
        public void EngagementFlagsFollowTheSelectedPdfCopiesAndClearStaleOnes()
        {
            var workItem = new WorkItem();
            var entireReturn = new EntireReturnPrintSettings
            {
                AccountantCopy = Copy("PDF", true),
                GovernmentCopy = Copy("TIFF", true),
                ClientCopy = Copy("PDF", false),
                K1Copy = Copy("Printer and PDF", true)
            };
            // Stale flags: the Government copy is TIFF and the Client copy is not selected, so the
            // update must clear both.
            entireReturn.GovernmentCopy.PublishPdfToEngagement = entireReturn.ClientCopy.PublishPdfToEngagement = true;
            PrintObjectSettings extensions = Copy("PDF", true);
            PrintItem root = Tree(workItem, entireReturn, extensions);
            // The chosen publish targets are read from State under this key. Here only engagement
            // is chosen.
            workItem.State["SendFileToPublisher"] = new PublishOption { IsPublishToEngagement = true };

            // Trace: Accountant (PDF, selected) true; Government (TIFF) false; Client (PDF, not
            // selected) false; K1 ("Printer and PDF", selected) true; Extensions (PDF, selected)
            // true.
            PublishValidation.UpdatePrintSettingsForEngagement(root, workItem);

            Assert.True(entireReturn.AccountantCopy.PublishPdfToEngagement);
            Assert.False(entireReturn.GovernmentCopy.PublishPdfToEngagement);
            Assert.False(entireReturn.ClientCopy.PublishPdfToEngagement);
            Assert.True(entireReturn.K1Copy.PublishPdfToEngagement);
            Assert.True(extensions.PublishPdfToEngagement);
        }

        [Fact]
        public void PortalFlagsTakeTiffAndARefusedDocumentClearsItsFlags()
        {
            var workItem = new WorkItem();
            var entireReturn = new EntireReturnPrintSettings
            {
                AccountantCopy = Copy("PDF", true),
                GovernmentCopy = Copy("TIFF", true),
                ClientCopy = Copy("PDF", false),
                K1Copy = Copy("Printer", true)
            };
            // A document flag set beforehand. Document publishing is not chosen below, so the
            // document update must clear it.
            entireReturn.GovernmentCopy.PublishToDocument = true;
            PrintObjectSettings extensions = Copy("Printer and TIFF", true);
            PrintItem root = Tree(workItem, entireReturn, extensions);
            workItem.State["SendFileToPublisher"] = new PublishOption { IsPublishToPortal = true };

            // The document update runs first and clears document flags. The portal update then
            // sets PublishToPortal on each selected copy whose destination is PDF or TIFF.
            PublishValidation.UpdatePrintSettingsForDocument(root, workItem);
            PublishValidation.UpdatePrintSettingsForPortal(root, workItem);

            // In order: Accountant PDF true, Government TIFF true, Client not selected false, K1
            // "Printer" false, Extensions "Printer and TIFF" true.
            Assert.Equal(new[] { true, true, false, false, true }, new[] { entireReturn.AccountantCopy.PublishToPortal, entireReturn.GovernmentCopy.PublishToPortal, entireReturn.ClientCopy.PublishToPortal, entireReturn.K1Copy.PublishToPortal, extensions.PublishToPortal });
            Assert.False(entireReturn.GovernmentCopy.PublishToDocument);
            Assert.False(extensions.PublishToDocument);
        }

        [Fact]
        public void OrganizerFlagsAreSetByDestinationAndNeverCleared()
        {
            var workItem = new WorkItem();
            // Engagement and portal are chosen, document is not.
            workItem.State["SendFileToPublisher"] = new PublishOption { IsPublishToEngagement = true, IsPublishToPortal = true };
            PrintObjectSettings tiff = Copy("TIFF", true);
            tiff.PublishToDocument = true;

            // The organizer update works on one copy, not on a tree.
            PublishValidation.UpdateOrganizerPrintSettingsForPublishing(tiff, workItem);

            // Engagement takes only PDF, so this TIFF copy stays false. Portal takes TIFF, so it
            // turns true. The document flag stays true even though document was not chosen.
            Assert.False(tiff.PublishPdfToEngagement);
            Assert.True(tiff.PublishToPortal);
            Assert.True(tiff.PublishToDocument);
        }

        [Fact]
        public void BinderMapsAreKeptInTheReturnFileEachUnderItsOwnPart()
        {
            // The sample return starts with no document binder map.
            IReturn taxReturn = SampleReturnLoader.Load(SampleData.Folder);
            Assert.Empty(PublishHelper.GetDocumentBinderMap(taxReturn));
            // Fresh GUIDs, so an equal value read back can only come from what this test saved.
            Guid document = Guid.NewGuid(), binder = Guid.NewGuid(), workpaper = Guid.NewGuid(), portal = Guid.NewGuid();

            // The three maps are saved one after another into the same return. Reading each back
            // afterwards shows that no later save replaced an earlier map.
            PublishHelper.SaveDocumentBinderMap(new DocumentBinderMap { { "return.pdf", new DocBinderData(document) } }, taxReturn);
            PublishHelper.SaveEngagementBinderMap(new EngagementBinderMap { { "2024I SAMPLE001 Accountant", new EngBinderData(binder, workpaper) } }, taxReturn);
            PublishHelper.SavePortalBinderMap(new PortalBinderMap { { "return.pdf", new PortalBinderData(portal) } }, taxReturn);

            Assert.Equal(document, PublishHelper.GetDocumentBinderMap(taxReturn)["return.pdf"].FileGuid);
            EngBinderData engagement = PublishHelper.GetEngagementBinderMap(taxReturn)["2024I SAMPLE001 Accountant"];
            // An engagement entry carries two GUIDs, for the binder and the workpaper, both kept.
            Assert.Equal(new[] { binder, workpaper }, new[] { engagement.BinderGuid, engagement.WorkpaperGuid });
            Assert.Equal(portal, PublishHelper.GetPortalBinderMap(taxReturn)["return.pdf"].FileGuid);
        }

        [Fact]
        public void PublishingCopiesGoToTheConfiguredTempFolderUntilItIsDeleted()
        {
            // A unique folder under the system temp path, so runs do not share files.
            string folder = Path.Combine(Path.GetTempPath(), "PublishingTests-" + Guid.NewGuid().ToString("N"));
            ConfigurationManager.AppSettings[PublishHelper.PublishingTempFolderSetting] = folder;
            try
            {
                // Only the file name is kept and placed in the configured folder; the "out" part
                // is dropped. File.WriteAllText does not create directories, so the folder must
                // exist once this call returns.
                string copy = PublishHelper.GetPublishingTempFolderPath(Path.Combine("out", "2024I SAMPLE001.pdf"));
                File.WriteAllText(copy, "pdf");

                Assert.Equal(Path.Combine(folder, "2024I SAMPLE001.pdf"), copy);
                // The folder is removed together with the file just written into it.
                PublishHelper.DeletePublishTempFolder();
                Assert.False(Directory.Exists(folder));
            }
            finally
            {
                // Clears the setting so other tests fall back to the default folder.
                ConfigurationManager.AppSettings[PublishHelper.PublishingTempFolderSetting] = null;
            }
        }
    }
}
