using MELRILIX.CommonUIFramework.Controls.PDFHelper;
using MELRILIX.Print.Entities;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Print.FxControlLibrary.Lite.Utils;
using MELRILIX.Print.ShellServices;
using MELRILIX.Print.Settings.Classes;
using System;
using System.IO;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.IO.Packaging;
using MELRILIX.Print.Common;
using Melrilix.ProSystemFx.PfxExceptions;

namespace MELRILIX.Print.Printing.Classes
{
    class PDFPrintDestination : IPrintDestination
    {
        /// <summary>
        /// Writes the PDF to the requested path, and also to a temporary publishing path when any
        /// publish option is on. Exceptions are logged, not thrown, and the result of the
        /// publishing copy replaces the first one.
        /// </summary>
        public bool Print(PrintObjectSettings printSettings, FixedDocumentSequence fds, PrintTicket printTicket)
        {
            bool atleastOneFileIsGenerated = false;
            string resultPdfFileName = string.Empty,
                publishingTempFilePath = string.Empty;
            try
            {
                //Verify the path of the user provided file.In case of server side printing this validation will ensure that the SsPortNo
                //or the process id is not present in the PDF File Name.
                var validation = new PrintValidation();
                // An invalid path is replaced with a fixed one before use, so resultPdfFileName
                // always holds the corrected path.
                if (!validation.IsValidFullPath(printSettings.PathFileName))
                {
                    printSettings = validation.FixFullPathFileName(printSettings);
                }
                resultPdfFileName = printSettings.PathFileName;
                //Generate the PDF File
                atleastOneFileIsGenerated = GeneratePDFFile(printSettings, fds, printTicket, resultPdfFileName);

                //Generate PDF file for publishing (to document or portal)
                if (printSettings.PublishPdfToEngagement || printSettings.PublishToDocument || printSettings.PublishToPortal)
                {
                    publishingTempFilePath = PublishHelper.GetPublishingTempFolderPath(resultPdfFileName);
                    atleastOneFileIsGenerated = GeneratePDFFile(printSettings, fds, printTicket, publishingTempFilePath);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.LogException(ex, "PDFPrintDestination - Print");
            }
            finally
            {
                // The temp file is deleted only if both output paths are set and differ from it.
                // So when nothing is published it is kept, since publishingTempFilePath stays
                // empty.
                if (!string.IsNullOrEmpty(printSettings.TempFile) && !string.IsNullOrWhiteSpace(resultPdfFileName) && Path.GetFullPath(printSettings.TempFile) != Path.GetFullPath(resultPdfFileName) && !string.IsNullOrWhiteSpace(publishingTempFilePath) && Path.GetFullPath(printSettings.TempFile) != Path.GetFullPath(publishingTempFilePath))
                {
                    File.Delete(printSettings.TempFile);
                }
            }
            return atleastOneFileIsGenerated;
        }

        /// <summary>
        /// This method generates the PDF file.It first creates a temp xps file using the fixed document and then it converts the temp xps
        /// to the final PDF that is input to this method.
        /// </summary>
        /// <param name="printSettings"></param>
        /// <param name="fds"></param>
        /// <param name="printTicket"></param>
        /// <returns></returns>
        bool GeneratePDFFile(PrintObjectSettings printSettings, FixedDocumentSequence fds, PrintTicket printTicket, string outputFile)
        {
            bool atleastOneFileIsGenerated = false;
            string xpsFile = null;
            string directoryName = string.Empty;
            try
            {
                outputFile = ConstantData.VerifyAndAppendFileExtensionIfMissing(outputFile, ".pdf");
                directoryName = Path.GetDirectoryName(outputFile);
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                //Save the XPS file to temporary location
                if (string.IsNullOrEmpty(printSettings.TempFile))
                {
                    xpsFile = Helper.GetTempFileName(".xps");
                    using (var package = Package.Open(xpsFile, FileMode.Create))
                    {
                        using (var doc = new XpsDocument(package))
                        {
                            var wrt = XpsDocument.CreateXpsDocumentWriter(doc);
                            wrt.Write(fds);
                        }
                    }

                    atleastOneFileIsGenerated = NiXPSHelper.ConvertToPDFWithBookMarks(xpsFile, outputFile);
                }
                else //if TempFile is present then just copy it to destination
                {
                    // CDC-933998 : to avoid file size issue while printing
                    if (!Util.IsServerSide())
                    {
                        File.Copy(printSettings.TempFile, outputFile, true);
                    }
                    else if (Path.GetFullPath(printSettings.TempFile) != Path.GetFullPath(outputFile)) // CDC-940340 : to avoid file in use exception
                    {
                        GenerateFileByChuck(outputFile, printSettings.TempFile);
                    }
                    atleastOneFileIsGenerated = true;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.LogException(ex, "PDFPrintDestination - GeneratePDFFile");
                if (ex is UnauthorizedAccessException || ex is IOException)
                {
                    // On an access or IO error where the file already exists, Print is called
                    // again with a new file name in the user's folder (also when the publishing
                    // copy failed), and its result is returned by this call.
                    if (Directory.Exists(directoryName) && File.Exists(outputFile))
                    {
                        directoryName = Path.GetDirectoryName(printSettings.PathFileName);
                        outputFile = FileUtils.GenerateFileNameForReadOnlyFiles(outputFile, printSettings, directoryName);
                        printSettings.PathFileName = directoryName + "\\" +
                                                    outputFile + Path.GetExtension(printSettings.PathFileName);
                        atleastOneFileIsGenerated = Print(printSettings, fds, printTicket);
                    }
                }
                else
                {
                    NiXPSObjects.NOException noex = ex as NiXPSObjects.NOException;
                    if (noex != null)
                    {
                        // Wraps the conversion error code in an application exception. The bare
                        // throw below rethrows the original exception, not this wrapper.
                        ex = new PfxApplicationException("NOException :- ox" + noex.getError(), ex);

                    }
                    if (PrintExceptionHelper.HandleUnHandledException(ex))
                    {
                        throw;
                    }
                    else
                    {
                        atleastOneFileIsGenerated = false;
                    }
                }

            }
            finally
            {
                if (!string.IsNullOrEmpty(xpsFile))
                {
                    if (File.Exists(xpsFile))
                    {
                        File.Delete(xpsFile);
                    }
                }
            }
            return atleastOneFileIsGenerated;
        }

        /// <summary>
        /// To copy file in chunks to avoid memory out of range exception
        /// </summary>
        /// <param name="destFolder"></param>
        /// <param name="srcFile"></param>
        private static void GenerateFileByChuck(string destFolder, string srcFile)
        {
            using (var reader = new FileStream(srcFile, FileMode.Open, FileAccess.Read))
            {
                using (var writer = new FileStream(destFolder, FileMode.Create, FileAccess.Write))
                {
                    var buffer = new byte[0xA000];
                    int size = 0;

                    while ((size = reader.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        writer.Write(buffer, 0, size);
                    }
                    buffer = null;
                }
            }
        }
    }
}
