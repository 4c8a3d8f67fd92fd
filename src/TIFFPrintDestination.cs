using System;
using System.IO;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MELRILIX.Print.Entities;
using MELRILIX.Print.ExceptionHandle;
using MELRILIX.Print.Settings.Classes;
using MELRILIX.Print.ShellServices;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Print destination for TIFF is based on IPrintDestination.
    /// This class takes care of generating TIFF based on the given document.
    /// </summary>
    public class TIFFPrintDestination : IPrintDestination
    {
        public bool Print(PrintObjectSettings printSettings, FixedDocumentSequence fds, PrintTicket printTicket)
        {
            string outputFile = printSettings.PathFileName;

            // The first file goes to the user-chosen path; its result is replaced by the second
            // file's if publishing is on.
            bool success = this.GenerateTIFFFile(printSettings, fds, printTicket, outputFile);

            // Generate a second TIFF file in the publishing temp folder when publishing is selected
            if (printSettings.PublishToDocument || printSettings.PublishToPortal)
            {
                outputFile = PublishHelper.GetPublishingTempFolderPath(outputFile);
                // The publish copy is written separately into the temp folder so publishing does
                // not depend on the user's file.
                success = this.GenerateTIFFFile(printSettings, fds, printTicket, outputFile);
            }

            return success;
        }
        /// <summary>
        /// Method to generate the Tiff file.
        /// </summary>
        /// <param name="printSettings"></param>
        /// <param name="fds"></param>
        /// <param name="printTicket"></param>
        /// <param name="outputFile"></param>
        /// <returns></returns>
        private bool GenerateTIFFFile(PrintObjectSettings printSettings, FixedDocumentSequence fds, PrintTicket printTicket, string outputFile)
        {
            bool success = true;
            String directoryPath = String.Empty;
            FileStream str = null;
            try
            {
                directoryPath = Path.GetDirectoryName(outputFile);

                // Only the local copy changes; a path without .tiff is written with the extension
                // added.
                outputFile = ConstantData.VerifyAndAppendFileExtensionIfMissing(outputFile, ".tiff");
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                if (!string.IsNullOrEmpty(printSettings.TempFile) && File.Exists(printSettings.TempFile))
                {
                    // An existing rendered temp file is copied over the output as-is, so no page
                    // rendering happens.
                    File.Copy(printSettings.TempFile, outputFile, true);
                }
                else if (fds != null)
                {
                    TiffBitmapEncoder encoder = new TiffBitmapEncoder();
                    foreach (DocumentReference documentReference in fds.References)
                    {
                        foreach (PageContent pageContent2 in documentReference.GetDocument(true).Pages)
                        {
                            FixedPage visual = pageContent2.GetPageRoot(true);
                            ContainerVisual containerVisual = PrintDocument2.CreateVisual(visual, null, false, false);
                            // Renders at 96 DPI, so one bitmap pixel equals one page unit; a page
                            // 816 by 1056 units becomes 816 by 1056 pixels. Sizes are cut down to
                            // whole numbers.
                            RenderTargetBitmap bmp = new RenderTargetBitmap((int)visual.Width, (int)visual.Height, 96d, 96d, PixelFormats.Pbgra32);
                            bmp.Render(containerVisual);


                            // Each page becomes one frame, which produces a multi-page TIFF.
                            encoder.Frames.Add(BitmapFrame.Create(bmp));

                        }
                    }
                    // save the data to the stream
                    str = new FileStream(outputFile, FileMode.Create, FileAccess.Write);
                    encoder.Save(str);
                }
                else
                {
                    // Nothing to write: no temp file and no document.
                    success = false;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.LogException(ex, "TIFFPrintDestination");
                if (ex is UnauthorizedAccessException || ex is IOException)
                {
                    // A locked or read-only target that already exists is saved again under a new
                    // name in the user's folder, also when the publishing copy was the target.
                    if (Directory.Exists(directoryPath) && File.Exists(outputFile))
                    {
                        directoryPath = Path.GetDirectoryName(printSettings.PathFileName);
                        outputFile = FileUtils.GenerateFileNameForReadOnlyFiles(outputFile, printSettings, directoryPath);
                        // PathFileName is updated so callers and the e-mail and publish lists use
                        // the new name.
                        printSettings.PathFileName = directoryPath + "\\" + outputFile + Path.GetExtension(printSettings.PathFileName);
                        // Running the whole Print again also redoes the publish copy, and its
                        // result is returned.
                        success = this.Print(printSettings, fds, printTicket);
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    success = false;
                    if (PrintExceptionHelper.HandleUnHandledException(ex))
                    {
                        throw;
                    }
                }
            }
            finally
            {
                if (str != null)
                {
                    str.Dispose();
                }
            }
            return success;
        }
    }
}
