/*
 * Runs PublishOptionHelper against a shell WorkItem built with a return manager and a publishing
 * service, and checks where files land. A queued file's publishing copy goes into the service
 * store for its destination while the return records its binder or file ID, and a failed copy is
 * moved back over the user's file. Mail is written as one folder per message in an outbox. The
 * constructor points the publishing temp folder, service root and outbox under a per-test folder,
 * and Dispose clears those settings and deletes it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using MELRILIX.CommonUIFramework.Controls;
using MELRILIX.Pfx.MDS.DataContracts;
using MELRILIX.Pfx.PSI.Infrastructure.Consumer.Publishing;
using MELRILIX.Pfx.PSI.Infrastructure.Interfaces.Publishing;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Return;
using MELRILIX.Tax.UI.Shared;
using Microsoft.Practices.CompositeUI;
using Xunit;

namespace Printing.Tests
{
    /// <summary>
    /// Publishing through PublishOptionHelper and the work items' CAB topics, and the
    /// e-mail of printed files. Each test has its own publishing temp folder, service store and outbox.
    /// </summary>
    [Collection(SharedAppSettings)]
    public class PublishJobTests : IDisposable
    {
        /// <summary>The app settings are one collection that is not safe for threads: the classes that write them run one at a time.</summary>
        public const string SharedAppSettings = "Shared app settings";

        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "PublishJobTests-" + Guid.NewGuid().ToString("N"));
        private readonly IReturn m_return = SampleReturnLoader.Load(SampleData.Folder);

        public PublishJobTests()
        {
            // Each setting is pointed under this test's folder, so publishing, the service store
            // and the outbox all write where Dispose deletes.
            ConfigurationManager.AppSettings[PublishHelper.PublishingTempFolderSetting] = Path.Combine(m_folder, "Publishing");
            ConfigurationManager.AppSettings[PublishService.RootSetting] = Path.Combine(m_folder, "Service");
            ConfigurationManager.AppSettings[MapiMailMessage.OutboxSetting] = Path.Combine(m_folder, "Outbox");
            // Printed writes user files here and does not create this folder itself.
            Directory.CreateDirectory(Path.Combine(m_folder, "Out"));
        }

        public void Dispose()
        {
            // The message-box answer is cleared too, since one test sets it and later tests must
            // not inherit it.
            foreach (string setting in new[] { PublishHelper.PublishingTempFolderSetting, PublishService.RootSetting, MapiMailMessage.OutboxSetting, PFXMessageBox.AnswerSetting })
            {
                ConfigurationManager.AppSettings[setting] = null;
            }

            // PrintDestinations' queues are static and outlive this instance, so the e-mail queue
            // is reset here before the next test.
            PrintDestinations.ClearFilesToEmailContents();
            Directory.Delete(m_folder, true);
        }

        /// <summary>The shell's root work item: the open return, the publishing service and the publish option in state.</summary>
        private WorkItem Shell(PublishOption option)
        {
            var root = new WorkItem();
            var returnManager = new ReturnManager(null);
            returnManager.ReInitAfterCalc(m_return);
            root.Services.Add<IIOCContainer>(new IOCContainer(returnManager));
            root.Services.Add<IPublishServiceContract>(new PublishService());
            // The tests vary only the portal and engagement flags of the option stored under this
            // key.
            root.State["SendFileToPublisher"] = option;
            return root;
        }

        /// <summary>A printed file in the user's folder and, unless null, its publishing copy with the given text.</summary>
        private string Printed(string name, string publishingCopy = "%PDF copy")
        {
            string file = Path.Combine(m_folder, "Out", name);
            File.WriteAllText(file, "%PDF user");
            // The user's file always holds "%PDF user". Null skips the publishing copy, while an
            // empty string writes an empty one, and the failure test uses these as two different
            // cases.
            if (publishingCopy != null)
            {
                File.WriteAllText(PublishHelper.GetPublishingTempFolderPath(file), publishingCopy);
            }

            return file;
        }

        private static List<PrintPublish> Queue(PublishDestination destination)
        {
            // Any destination other than Document or Engagement maps to the portal queue.
            return destination == PublishDestination.Document ? PrintDestinations.FilesToDocument
                : destination == PublishDestination.Engagement ? PrintDestinations.FilesToEngagement : PrintDestinations.FilesToPortal;
        }

        [Theory]
        [InlineData(PublishDestination.Engagement)]
        [InlineData(PublishDestination.Portal)]
        public void EachDestinationTakesItsQueuedFilesThroughItsTopicAndTheReturnKeepsTheirIds(PublishDestination destination)
        {
            WorkItem shell = Shell(new PublishOption
            {
                IsPublishToEngagement = destination == PublishDestination.Engagement,
                IsPublishToPortal = destination == PublishDestination.Portal
            });
            string file = Printed("2024I SAMPLE001.pdf");
            Queue(destination).Add(new PrintPublish { FilePathName = file, DocumentType = "Accountant" });

            PublishOptionHelper.PublishEntireReturn(shell, new PrintObjectSettings(), shell, PrintType.EntireReturn);

            string store = Path.Combine(m_folder, "Service", destination.ToString());
            if (destination == PublishDestination.Engagement)
            {
                // Engagement files are stored under the binder GUID held in the return's
                // engagement map for the file's base name followed by its document type.
                store = Path.Combine(store, PublishHelper.GetEngagementBinderMap(m_return)["2024I SAMPLE001 Accountant"].BinderGuid.ToString());
            }
            else
            {
                // The portal map is keyed by the full file name and must hold a non-empty file
                // GUID; portal files are stored under the return's client GUID.
                Assert.NotEqual(Guid.Empty, PublishHelper.GetPortalBinderMap(m_return)["2024I SAMPLE001.pdf"].FileGuid);
                store = Path.Combine(store, m_return.GetNamedProperty("ClientGuid").ToString());
            }

            // The store holds the publishing copy's text, not the user's file, and the queue is
            // empty afterwards.
            Assert.Equal("%PDF copy", File.ReadAllText(Path.Combine(store, "2024I SAMPLE001.pdf")));
            Assert.Empty(Queue(destination));
        }

        [Fact]
        public void AFailedFileGoesBackToTheUsersPathAndAMissingCopyNeverCostsTheUsersFile()
        {
            ConfigurationManager.AppSettings[PFXMessageBox.AnswerSetting] = "Yes";
            WorkItem shell = Shell(new PublishOption { IsPublishToPortal = true });
            string good = Printed("good.pdf"), empty = Printed("empty.pdf", string.Empty), uncopied = Printed("uncopied.pdf", null);
            foreach (string file in new[] { good, empty, uncopied })
            {
                PrintDestinations.FilesToPortal.Add(new PrintPublish { FilePathName = file });
            }

            PublishOptionHelper.PublishEntireReturn(shell, new PrintObjectSettings(), shell, PrintType.EntireReturn);

            // Portal fails the empty copy and moves it to the user's path; it finds no copy of the other and fails it too.
            Assert.Equal(string.Empty, File.ReadAllText(empty));
            // The empty copy has replaced the user's file and left the temp folder. The uncopied
            // file keeps the user's text, and only the good file's copy stays and enters the
            // binder map.
            Assert.False(File.Exists(PublishHelper.GetPublishingTempFolderPath(empty)));
            Assert.Equal("%PDF user", File.ReadAllText(uncopied));
            Assert.True(File.Exists(PublishHelper.GetPublishingTempFolderPath(good)));
            Assert.Equal(new[] { "good.pdf" }, PublishHelper.GetPortalBinderMap(m_return).Keys.ToArray());
        }

        [Fact]
        public void TheQueuedFilesAreMailedToTheClientAndTheQueueEmptied()
        {
            string first = Printed("first.pdf"), second = Printed("second.pdf");
            PrintDestinations.FilesToEmail.AddRange(new[] { first, second });

            // With false, the user's files are attached, listed in queue order in message.txt.
            PublishOptionHelper.SendEmail(m_return.CDSData, false);

            string message = Directory.GetDirectories(Path.Combine(m_folder, "Outbox")).Single();
            Assert.Equal(new[] { "To: jq.sample@example.com", "Attachments: first.pdf; second.pdf" }, File.ReadAllLines(Path.Combine(message, "message.txt")));
            Assert.Equal("%PDF user", File.ReadAllText(Path.Combine(message, "second.pdf")));
            Assert.Empty(PrintDestinations.FilesToEmail);
        }

        [Fact]
        public void MailFallsBackToTheLastKnownAddressAndAttachesThePublishingCopyWhilePublishing()
        {
            var cds = new CDSDataContract
            {
                ReturnSpecificCommonClientProfile = new CommonClientProfile { PrimaryEMail = " " },
                LastKnownCommonClientProfile = new CommonClientProfile { PrimaryEMail = "last@example.com" }
            };
            PrintDestinations.FilesToEmail.Add(Printed("return.pdf"));
            // With true, the publishing copy is attached instead of the user's file.
            PublishOptionHelper.SendEmail(cds, true);
            PrintDestinations.FilesToEmail.Add(Printed("blank.pdf"));
            // The second message goes to another outbox so that each message is the single folder
            // in its own outbox; with no client data the recipient line stays blank.
            ConfigurationManager.AppSettings[MapiMailMessage.OutboxSetting] = Path.Combine(m_folder, "Outbox2");
            PublishOptionHelper.SendEmail(null, false);

            string published = Directory.GetDirectories(Path.Combine(m_folder, "Outbox")).Single();
            Assert.Equal("To: last@example.com", File.ReadLines(Path.Combine(published, "message.txt")).First());
            Assert.Equal("%PDF copy", File.ReadAllText(Path.Combine(published, "return.pdf")));
            string blank = Directory.GetDirectories(Path.Combine(m_folder, "Outbox2")).Single();
            Assert.Equal("To:  ", File.ReadLines(Path.Combine(blank, "message.txt")).First());
        }
    }
}
