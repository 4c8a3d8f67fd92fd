/*
 * Builds a tree of CAB WorkItems, raises e-sign and autogen status from a printing work item
 * through ESignHelper and ElfHelper, and records what reaches EFileWorkItem subscribers. Only the
 * work item under the named target should receive the events; a sibling subscribed to the same
 * topics gets nothing. Handlers store each event's arguments in lists, so the test can check both
 * how many arrived and what they carried.
 */
using System.Collections.Generic;
using System.Linq;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Tax.UI.Shared.Entities;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Xunit;

namespace Printing.Tests
{
    /// <summary>E-sign and autogen status reach the work item that asked for them through the CAB event broker.</summary>
    public class StatusEventTests
    {
        /// <summary>
        /// Subscribes through EventSubscription topic strings. The lists keep every received
        /// argument in arrival order.
        /// </summary>
        public class EFileWorkItem : WorkItem
        {
            public readonly List<ESignEventArgs> ESign = new List<ESignEventArgs>();
            public readonly List<ElfAutogenEventArgs> Autogen = new List<ElfAutogenEventArgs>();

            [EventSubscription("topic://CreateESignPkgCompleted")]
            public void OnESign(object sender, ESignEventArgs e)
            {
                ESign.Add(e);
            }

            [EventSubscription("topic://UpdateAutogenPdfStatus")]
            public void OnAutogen(object sender, ElfAutogenEventArgs e)
            {
                Autogen.Add(e);
            }
        }

        [Fact]
        public void StatusGoesOnlyToTheTargetWorkItemsSubscribers()
        {
            // Tree: shell holds target and other; target holds asking and printing.
            var shell = new WorkItem();
            WorkItem target = shell.WorkItems.AddNew<WorkItem>();
            EFileWorkItem asking = target.WorkItems.AddNew<EFileWorkItem>();
            EFileWorkItem other = shell.WorkItems.AddNew<EFileWorkItem>();
            WorkItem printing = target.WorkItems.AddNew<WorkItem>();

            // Raised from printing, with target as the work item that should hear it.
            ESignHelper.UpdateESignEvent(printing, this, target, "0", ESignStatus.Printing, "Form 1040", "/out/esign.pdf");
            ElfHelper.UpdateAutogenStatus(printing, this, target, "E12", default(AutogenStatus), "Generating", "/out/1040.pdf", "F1040");

            ESignEventArgs eSign = Assert.Single(asking.ESign);
            Assert.Equal(new[] { "0", "Form 1040", "/out/esign.pdf" }, new[] { eSign.ErrorCode, eSign.ProgressStatus, eSign.ESignPDFFilePath });
            Assert.Equal(ESignStatus.Printing, eSign.Status);
            ElfAutogenEventArgs autogen = Assert.Single(asking.Autogen);
            Assert.Equal(new[] { "E12", "Generating" }, new[] { autogen.ErrorCode, autogen.ProgressStatus });
            KeyValuePair<string[], List<string>> pdf = Assert.Single(autogen.PdfFiles);
            // The PDF entry's key is three strings, the form id followed by two empty strings. Its
            // value lists the single PDF path.
            Assert.Equal(new[] { "F1040", string.Empty, string.Empty }, pdf.Key);
            Assert.Equal("/out/1040.pdf", pdf.Value.Single());
            // Other subscribes to the same topics but sits outside target, so nothing reaches it.
            Assert.Empty(other.ESign);
            Assert.Empty(other.Autogen);
        }
    }
}
