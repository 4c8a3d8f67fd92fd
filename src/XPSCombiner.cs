using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.Utils;
using MELRILIX.Print.Interface;
using MELRILIX.Print.PrintPrepare;
using System;

using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Windows.Documents;
using System.Xml;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Designed to clone single xps to create a child copy or to efficiently re-order the documents.
    /// </summary>
    public class XPSCombiner : IDisposable
    {
        #region Members

        private string m_inputFileName;
        private string m_outputFileName;
        private Dictionary<string, string> m_masterCopyDocumentsReferences;
        private List<string> m_tempFiles;
        private List<IDisposable> m_openXpsDocuments;
        private bool _disposed;

        /// <summary>
        /// Index 3 gives "/Documents/3/FixedDocument.fdoc".
        /// </summary>
        const string FixedDocumentReference = "/Documents/{0}/FixedDocument.fdoc";

        #endregion

        #region Constructors

        public XPSCombiner()
        {

            m_masterCopyDocumentsReferences = new Dictionary<string, string>();
            m_tempFiles = new List<string>();
            m_openXpsDocuments = new List<IDisposable>();
        }

        #endregion

        #region Attributes

        public string InputFileName
        {
            get { return m_inputFileName; }
            set { m_inputFileName = value; }
        }

        public string OutputFileName
        {
            get { return m_outputFileName; }
            set { m_outputFileName = value; }
        }

        /// <summary>
        /// Maps document identifiers to fixed document part names. CreateChildCopy compares the
        /// list it gets with the part names, not with the identifiers.
        /// </summary>
        public Dictionary<string, string> MasterCopyDocumentsReferences
        {
            get
            {
                return m_masterCopyDocumentsReferences;
            }
        }

        #endregion

        #region GetDocumentReference

        /// <summary>
        /// Throws KeyNotFoundException for an identifier that was never registered.
        /// </summary>
        public string GetDocumentReference(string key)
        {
            return m_masterCopyDocumentsReferences[key];
        }

        #endregion

        #region AddMasterCopyReference

        /// <summary>
        /// Registers the fixed document reference of a document in the master copy.
        /// </summary>
        /// <param name="documentIdentifier">Document identifier of New Part</param>
        /// <param name="documentIndex">Document index of New Part</param>
        public void AddMasterCopyReference(string documentIdentifier, int documentIndex)
        {
            // If the same identifier is registered twice, the first index is kept.
            if (!m_masterCopyDocumentsReferences.ContainsKey(documentIdentifier))
            {
                m_masterCopyDocumentsReferences.Add(documentIdentifier, string.Format(FixedDocumentReference, documentIndex));
            }
        }

        #endregion

        #region CreateFixedDocumentSequence

        /// <summary>
        /// Creates the new fixed document sequence.
        /// </summary>
        /// <param name="outputPackage">The package (created from a file) which as to be extended.</param>
        /// <param name="documents">List of reference documents to be included in the fixed document sequence.</param>
        private void CreateFixedDocumentSequence(Package outputPackage, IList<string> documents)
        {
            // Writes a new sequence part with the referenced documents in list order. This is how
            // the child copy gets its order.
            Uri uri = new Uri("/FixedDocumentSequence.fdseq", UriKind.Relative);
            using (XmlTextWriter writer = new XmlTextWriter(outputPackage.CreatePart(uri, @"application/vnd.ms-package.xps-fixeddocumentsequence+xml", CompressionOption.Normal).GetStream(), System.Text.Encoding.UTF8))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("FixedDocumentSequence", @"http://schemas.microsoft.com/xps/2005/06");

                foreach (string item in documents)
                {
                    writer.WriteStartElement("DocumentReference");
                    // Drops the leading '/', so "/Documents/3/FixedDocument.fdoc" is written as
                    // the relative Source "Documents/3/FixedDocument.fdoc".
                    writer.WriteAttributeString("Source", item.Remove(0, 1));
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            outputPackage.Flush();

        }

        #endregion

        #region CreateChildCopy

        /// <summary>
        /// Create a new XPS document with the specified Fixed documents.
        /// </summary>
        /// <param name="formsList">List of documents to be kept in the package.</param>
        public void CreateChildCopy(IList<string> formsList)
        {
            // The output is a temp file, so Dispose deletes it; callers must use it before
            // disposing.
            m_outputFileName = GetTempXpsFile();
            Dictionary<string, Uri> docsToRemove = GetListOfDocumentsToRemove(formsList);

            CreateChildCopy(formsList, docsToRemove);
        }

        /// <summary>
        /// Lists every master document not in formsList, and always adds the sequence part, so the
        /// old sequence is removed and written again.
        /// </summary>
        private Dictionary<string, Uri> GetListOfDocumentsToRemove(IList<string> formsList)
        {
            Dictionary<string, Uri> docsToRemove = new Dictionary<string, Uri>();
            
            foreach (KeyValuePair<string, string> doc in m_masterCopyDocumentsReferences)
            {
                if (!formsList.Contains(doc.Value))
                {
                    docsToRemove.Add(doc.Value, new Uri(doc.Value, UriKind.Relative));
                }
            }

            string fdseq = "/FixedDocumentSequence.fdseq";

            if (!docsToRemove.ContainsKey(fdseq))
            {
                Uri fixedDocSeqUri = new Uri(fdseq, UriKind.Relative);
                docsToRemove.Add(fixedDocSeqUri.ToString(), fixedDocSeqUri);
            }

            return docsToRemove;
        }

        /// <summary>
        /// Delete the specified list of documents from a copy of the master XPS package.
        /// </summary>
        /// <param name="childDocuments">List of documents which has to be added to FixedDocumentSequence.</param>
        public void CreateChildCopy(IList<string> childDocuments, IDictionary<string, Uri> docsToRemove)
        {

            // Works on a copy so the master file stays unchanged; an existing output file is
            // overwritten.
            File.Copy(m_inputFileName, m_outputFileName, true);

            using (Package package = Package.Open(m_outputFileName, FileMode.Open, FileAccess.ReadWrite))
            {
                foreach (string item in docsToRemove.Keys)
                {
                    package.DeletePart(docsToRemove[item]);

                    // The sequence is rebuilt right after its old part is removed, within the same
                    // package session, before the package is flushed and closed.
                    if (item.Contains("fdseq"))
                    {
                        CreateFixedDocumentSequence(package, childDocuments);
                    }
                }

                package.Flush();
            }
        }

        #endregion

        #region CreateFds

        /// <summary>
        /// Creates an fds.
        /// </summary>
        /// <param name="fds">Fixed document sequence to add to the new created Xps file.</param>
        /// <returns>The name of the file which has the new copy with a single Fds</returns>
        public string CreateFds(FixedDocumentSequence fds)
        {
            // The new file is tracked as a temp file and is deleted when this instance is
            // disposed.
            string result = GetTempXpsFile();

            using (Package outputPackage = Package.Open(result, FileMode.Create))
            {
                // Uses SuperFast compression, trading file size for write speed.
                using (System.Windows.Xps.Packaging.XpsDocument newdoc = new System.Windows.Xps.Packaging.XpsDocument(outputPackage, System.IO.Packaging.CompressionOption.SuperFast))
                {
                    System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(newdoc).Write(fds);
                }
            }

            return result;
        }

        #endregion

        public FixedDocumentSequence ReadFromXps(string tempXpsFile)
        {
            // The document stays open so pages can be loaded on demand; it is closed when this
            // instance is disposed.
            System.Windows.Xps.Packaging.XpsDocument xpsDoc = new System.Windows.Xps.Packaging.XpsDocument(tempXpsFile, FileAccess.Read);
            m_openXpsDocuments.Add(xpsDoc);
            return xpsDoc.GetFixedDocumentSequence();
        }

        /// <summary>
        /// Create a unique temp xps file and add to the temp files collection.
        /// </summary>
        /// <returns>The name of the temp file created.</returns>
        private string GetTempXpsFile()
        {
            string result = Helper.GetTempFileName(".xps");
            m_tempFiles.Add(result);
            return result;
        }

        #region IDisposable Members
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Deletes all temp files. A file that cannot be deleted is traced and skipped, so Dispose
        /// does not throw for it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    foreach (IDisposable doc in m_openXpsDocuments)
                    {
                        try
                        {
                            doc.Dispose();
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Trace.WriteLine(ex.Message);
                        }
                    }
                    m_openXpsDocuments.Clear();

                    foreach (string item in m_tempFiles)
                    {
                        try
                        {
                            if (File.Exists(item))
                            {
                                File.Delete(item);
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Trace.WriteLine(ex.Message);
                        }
                    }
                }

                this._disposed = true;
            }
        }
        #endregion

    }
}
