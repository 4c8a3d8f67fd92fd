/*
 * Covers the print steps that need no WPF: recording that a return was printed, and cutting a copy
 * type's documents out of an XPS master copy. Each test instance points the process-wide
 * return-store app setting at its own temporary folder, and Dispose clears the setting and deletes
 * the folder. The print-status tests read the result back in two ways: through the default return
 * source, and from the store's per-return history XML. The combiner test writes a three-document
 * master, maps copy names to document numbers, and checks the child copy against the master. It
 * then checks that disposing the combiner removes the child file.
 */
using System;
using System.Configuration;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;
using MELRILIX.Pfx.Tax.Entities;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Tax.Library.ReturnStorage.ReturnSource;
using MELRILIX.Tax.Library.ServerRuntime;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.Library.Shared.ReturnSource;
using Xunit;

namespace Printing.Tests
{
    /// <summary>
    /// The parts of the legacy print path that run without WPF: the print status a printed return gets, and the
    /// master-copy combiner cutting a copy type's XPS out of the master. Each test has its own return store.
    /// </summary>
    [Collection(PublishJobTests.SharedAppSettings)]
    public class LegacyPrintTests : IDisposable
    {
        /// <summary>
        /// XPS 2005/06 namespace used for the sequence and document elements and, with a suffix,
        /// for the package's start relationship type.
        /// </summary>
        private const string Xps = "http://schemas.microsoft.com/xps/2005/06";

        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets a fresh GUID-named store
        /// folder and never sees another test's history files.
        /// </summary>
        private readonly string m_store = Path.Combine(Path.GetTempPath(), "LegacyPrintTests-" + Guid.NewGuid().ToString("N"));
        private readonly IReturn m_return = SampleReturnLoader.Load(SampleData.Folder);

        public LegacyPrintTests()
        {
            // AppSettings is shared by the whole process, which is why the class joins the
            // shared-settings collection: tests in one collection do not run in parallel.
            ConfigurationManager.AppSettings[RTNStoreHelper.StoreRootSetting] = m_store;
        }

        public void Dispose()
        {
            // Cleared before the folder is deleted so no later code in the collection resolves the
            // store to a path that no longer exists.
            ConfigurationManager.AppSettings[RTNStoreHelper.StoreRootSetting] = null;
            if (Directory.Exists(m_store))
            {
                Directory.Delete(m_store, true);
            }
        }

        /// <summary>
        /// Reads the status attribute of every Activity element in History/&lt;ReturnGUID&gt;.xml,
        /// in file order; an empty array when no history file was written.
        /// </summary>
        private string[] History()
        {
            string file = Path.Combine(m_store, "History", m_return.ReturnGUID + ".xml");
            return File.Exists(file) ? XDocument.Load(file).Root.Elements("Activity").Select(a => (string)a.Attribute("status")).ToArray() : new string[0];
        }

        [Fact]
        public void PrintStatusMarksTheReturnsRecordPrintedAndAddsToItsHistory()
        {
            // Called twice on purpose: the record ends up the same after each call, but the
            // history must gain one entry per call.
            ProcessPrintObjects.UpdateReturnPrintStatus(m_return);
            ProcessPrintObjects.UpdateReturnPrintStatus(m_return);

            TaxReturnInfo saved = ReturnSourceFactory.GetDefaultReturnSource().ReturnSource.GetReturn(m_return.ReturnGUID);
            // The stored record is checked for activity code RP, pulse type PRI and the return's
            // relative .rtn path together, so a mismatch shows all three values.
            Assert.Equal(new[] { "RP", "PRI", @"2024I\SAMPLE001.rtn" }, new[] { saved.LastActivityCode, saved.PulseType, saved.ReturnURI });
            // The open return's own preferences must also show RP, not only the stored record.
            Assert.Equal(LastActivityCode.RP, m_return.TaxruntimeContext.ReturnPreferences.LastActivity);
            Assert.Equal(new[] { "UpdatePrintStatus", "UpdatePrintStatus" }, History());
        }

        [Fact]
        public void PrintStatusWithoutTheOpenReturnsRecordUsesTheStoresRecordAndElseRecordsNothing()
        {
            // Removes the record the open return carries, forcing UpdateReturnPrintStatus to look
            // the return up in the store instead.
            m_return.SetNamedProperty("TaxReturnInfo", null);
            IReturnSource store = ReturnSourceFactory.GetDefaultReturnSource().ReturnSource;

            ProcessPrintObjects.UpdateReturnPrintStatus(m_return);
            // The store has no record for this GUID yet, so the call must neither create one nor
            // write history.
            Assert.Null(store.GetReturn(m_return.ReturnGUID));
            Assert.Empty(History());

            // Seed the store with an RC record; the next call must find it and change it to RP.
            store.SaveReturn(new TaxReturnInfo { ReturnGuid = new Guid(m_return.ReturnGUID), LastActivityCode = "RC" });
            ProcessPrintObjects.UpdateReturnPrintStatus(m_return);
            Assert.Equal("RP", store.GetReturn(m_return.ReturnGUID).LastActivityCode);
            Assert.Equal(new[] { "UpdatePrintStatus" }, History());
        }

        /// <summary>A master copy as the XPS writer lays it out: documents 1..n and the sequence naming them.</summary>
        private static string WriteMaster(int documents)
        {
            // The master goes in the temp root rather than the store folder, so the caller deletes
            // it itself at the end.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xps");
            using (Package package = Package.Open(file, FileMode.Create))
            {
                var sequence = new XElement(XName.Get("FixedDocumentSequence", Xps));
                for (int i = 1; i <= documents; i++)
                {
                    // Parts are numbered from 1, so the document number passed to
                    // AddMasterCopyReference matches the folder number here.
                    PackagePart document = package.CreatePart(new Uri("/Documents/" + i + "/FixedDocument.fdoc", UriKind.Relative), "application/vnd.ms-package.xps-fixeddocument+xml");
                    new XDocument(new XElement(XName.Get("FixedDocument", Xps))).Save(document.GetStream());
                    // Source is relative (no leading slash), the same form the child's sequence is
                    // later compared against.
                    sequence.Add(new XElement(XName.Get("DocumentReference", Xps), new XAttribute("Source", "Documents/" + i + "/FixedDocument.fdoc")));
                }

                PackagePart part = package.CreatePart(new Uri("/FixedDocumentSequence.fdseq", UriKind.Relative), "application/vnd.ms-package.xps-fixeddocumentsequence+xml");
                new XDocument(sequence).Save(part.GetStream());
                package.CreateRelationship(part.Uri, TargetMode.Internal, Xps + "/fixedrepresentation");
            }

            return file;
        }

        private static bool[] Documents(Package package)
        {
            // Presence of documents 1 to 3, in that order, for example { true, false, true } when
            // only 1 and 3 are kept.
            return Enumerable.Range(1, 3).Select(i => package.PartExists(new Uri("/Documents/" + i + "/FixedDocument.fdoc", UriKind.Relative))).ToArray();
        }

        [Fact]
        public void ChildCopyKeepsTheListedMasterDocumentsInListOrderAndLeavesTheMasterAsItWas()
        {
            string master = WriteMaster(3);
            string child;
            using (var combiner = new XPSCombiner { InputFileName = master })
            {
                combiner.AddMasterCopyReference("1040_1_1", 1);
                combiner.AddMasterCopyReference("W2_1_1", 2);
                combiner.AddMasterCopyReference("SCHB_1_1", 3);
                // Asks for SCHB (document 3) before 1040 (document 1) and leaves out W2 (document
                // 2), so both filtering and reordering are checked.
                combiner.CreateChildCopy(new[] { "SCHB_1_1", "1040_1_1" }.Select(combiner.GetDocumentReference).ToList());
                child = combiner.OutputFileName;

                using (Package package = Package.Open(child, FileMode.Open, FileAccess.Read))
                {
                    Assert.Equal(new[] { true, false, true }, Documents(package));
                    PackageRelationship start = package.GetRelationshipsByType(Xps + "/fixedrepresentation").Single();
                    XDocument sequence = XDocument.Load(package.GetPart(start.TargetUri).GetStream());
                    // Order follows the requested list, 3 then 1, not the master's numbering.
                    Assert.Equal(new[] { "Documents/3/FixedDocument.fdoc", "Documents/1/FixedDocument.fdoc" }, sequence.Root.Elements(XName.Get("DocumentReference", Xps)).Select(d => (string)d.Attribute("Source")));
                }

                using (Package package = Package.Open(master, FileMode.Open, FileAccess.Read))
                {
                    // The master still holds all three documents after the child is cut.
                    Assert.Equal(new[] { true, true, true }, Documents(package));
                }
            }

            // Disposing the combiner deleted its output file; the master is left for the test to
            // remove.
            Assert.False(File.Exists(child));
            File.Delete(master);
        }
    }
}
