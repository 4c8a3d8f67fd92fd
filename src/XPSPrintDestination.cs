/*
 * Writes a FixedDocumentSequence to an XPS file at the path in the settings. When the document is
 * to be published, it writes a second copy under a publishing temp folder. GenerateXPSFile either
 * renders the sequence into a new XPS package or, when a temp file is already set, copies that
 * file over the target.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using MELRILIX.Print.Entities;
using MELRILIX.Print.ShellServices;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Handle the request to print an XPS file
    /// </summary>
    public class XPSPrintDestination : IPrintDestination
    {

        #region IPrintDestination Members

        /// <summary>
        /// Print an XPS document
        /// </summary>
        /// <param name="printSettings"></param>
        /// <param name="fds"></param>
        /// <param name="printTicket"></param>
        public Boolean Print(PrintObjectSettings printSettings, FixedDocumentSequence fds, PrintTicket printTicket)
        {
            var fileName = printSettings.PathFileName;
            Boolean retVal = GenerateXPSFile(printSettings, fds, fileName);
            // When publishing, the file is written again under the publishing temp folder, and the
            // returned value comes from that second write alone.
            if (printSettings.PublishToDocument || printSettings.PublishToPortal)
            {
                fileName = PublishHelper.GetPublishingTempFolderPath(fileName);
                retVal = GenerateXPSFile(printSettings, fds, fileName);
            }
            return retVal;
        }

        /// <summary>
        /// Generates the XPS file
        /// </summary>
        /// <param name="printSettings"></param>
        /// <param name="fds"></param>
        /// <param name="outputFile"></param>
        /// <returns></returns>
        private static Boolean GenerateXPSFile(PrintObjectSettings printSettings, FixedDocumentSequence fds, String outputFile)
        {
            try
            {
                var sourceFolder = Path.GetDirectoryName(outputFile);
                // The folder is taken before the .xps extension is added; adding an extension does
                // not change the folder.
                outputFile = ConstantData.VerifyAndAppendFileExtensionIfMissing(outputFile, ".xps");

                if (!Directory.Exists(sourceFolder))
                {
                    Directory.CreateDirectory(sourceFolder);
                }

                // With no temp file the sequence is rendered afresh. The package is opened with
                // FileMode.Create, which replaces any existing file.
                if (string.IsNullOrEmpty(printSettings.TempFile))
                {
                    using (Package xpsPackage = Package.Open(outputFile, FileMode.Create))
                    {
                        using (XpsDocument xpsDoc = new XpsDocument(xpsPackage))
                        {
                            XpsDocument.CreateXpsDocumentWriter(xpsDoc).Write(fds);
                        }
                    }
                }
                else
                {
                    //if in cache, copy to the appropriate location.
                    File.Copy(printSettings.TempFile, outputFile, true);
                }
                return true;
            }
            catch(Exception ex)
            {
                // HandleApplicationException decides whether the error is rethrown; otherwise the
                // failure is reported as false.
                if (PrintExceptionHelper.HandleApplicationException(ex))
                {
                    throw;
                }
                return false;
            }
        }

        #endregion
    }
}
