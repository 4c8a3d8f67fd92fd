using Aspose.Words;
using Aspose.Words.Rendering;
using Aspose.Pdf;
using MELRILIX.Print.FxControlLibrary.Lite.LFO;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Tax.Library.Shared;
using System;
using System.IO;


namespace MELRILIX.Print.Printing.Classes {
	/// <summary>
	/// This to used for both Pdf and Word File
	/// Main provide License and ConvertToFormat
	///	Conver PDF methods should be used
	///		ConvertPdfFormat().
	///		ConvertXps2Pdf()
	///		ConvertPdf2Xps()
	/// Word should be used only in FX LFO Web now.
	///	leave ConvertToFormat which is used by FXLFO as is. 
	///	Do not change anything in word related code.
	/// </summary>
	public static class AsposeHelper {

		/// <summary>
		/// This should be called before use Aspose Word
		/// </summary>
		public static void SetLicense() {
			// Sets both the Words and the Pdf licenses. It must run before any conversion here.
			Init2();

		}

		private static void Init2() {
			Aspose.Words.License license = new Aspose.Words.License();

			using(Stream stream = GetLicenseFileStream(Properties.Resources.Aspose_Words)) {
				// A missing Words license resource is skipped, so Words keeps running unlicensed.
				if(stream != null) {
					license.SetLicense(stream);
				}
			}
			Aspose.Pdf.License pdfLicense = new Aspose.Pdf.License();
			using(Stream stream = GetLicenseFileStream(Properties.Resources.Aspose_Pdf)) {
				// The Pdf license has no null check, so a missing resource passes a null stream to
				// SetLicense.
				pdfLicense.SetLicense(stream);
			}
		}

		private static Stream GetLicenseFileStream(byte[] licenseFile) {
			if(licenseFile != null) {
				return new MemoryStream(licenseFile);
			}
			return null;
		}

		/// <summary>
		/// Save the document to file according to what format user wants.
		/// By using license, there ar no watermarks.
		/// </summary>
		/// <param name="outputFilePath">Ouput file with entire path</param>
		/// <param name="docxBytes">Word byte array from LocalFormObject.</param>
		/// <param name="saveFormat">User desired format</param>
		public static void ConvertToFormat(string outputFilePath, byte[] docxBytes, Aspose.Words.SaveFormat saveFormat) {
			using(MemoryStream ms = new MemoryStream(docxBytes)) {
				Aspose.Words.Document doc = new Aspose.Words.Document(ms);
				// Fields are refreshed before saving so computed values are written to the output.
				doc.UpdateFields();
				using(FileStream fs = new FileStream(outputFilePath, FileMode.Create)) {
					doc.Save(fs, saveFormat);
				}
			}
		}
		
		/// <summary>
		/// Save the document to Xps file according to what format user wants.
		/// By using license, there ar no watermarks.
		/// </summary>
		/// <param name="outputFilePath">Ouput file with entire path</param>
		/// <param name="pdfFilepath">PDF file path</param>
		public static bool ConvertPdf2Xps(string outputFilePath, string pdfFilepath) {
			bool isConverted = false;
			// Blank paths return false; a missing input file throws instead.
			if(string.IsNullOrWhiteSpace(outputFilePath)) {
				return false;
			}
			if(string.IsNullOrWhiteSpace(pdfFilepath)) {
				return false;
			}
			if(!File.Exists(pdfFilepath)) {
				throw new FileNotFoundException(pdfFilepath);
			}
			using(Aspose.Pdf.Document doc = new Aspose.Pdf.Document(pdfFilepath)) {
				var saveOptions = new XpsSaveOptions();
				doc.Save(outputFilePath, saveOptions);
			}
			// Success is judged only by whether the output file exists afterwards.
			if(File.Exists(outputFilePath)) {
				isConverted = true;
			}
			return isConverted;
		}

		/// <summary>
		/// Convert an XPS stream to the requested format.
		/// </summary>
		/// <param name="outputFilePath"></param>
		/// <param name="inputsStream"></param>
		/// <param name="saveFormat"></param>
		public static void ConvertPdfFormat(string outputFilePath, MemoryStream inputsStream, Aspose.Pdf.SaveFormat saveFormat) {
			if(string.IsNullOrWhiteSpace(outputFilePath)) {
				throw new ArgumentException("outputFilePath is null or empty");
			}
			if(inputsStream == null) {
				throw new ArgumentNullException("inputsStream");
			}
			if(inputsStream.Length == 0) {
				throw new ArgumentException("Zero inputsStream");
			}
			// The input stream is always parsed as XPS, whatever the target format is.
			Aspose.Pdf.LoadOptions loadOptions = new XpsLoadOptions();

			using(Aspose.Pdf.Document doc = new Aspose.Pdf.Document(inputsStream , loadOptions)) {
				using (FileStream fs = new FileStream(outputFilePath, FileMode.Create)) {
					doc.Save(fs, saveFormat);
				}
			}
		}

		/// <summary>
		/// Convert from Xps to Pdf.
		/// </summary>
		/// <param name="fixedDocument"></param>
		/// <param name="returnObj"></param>
		public static string ConvertXps2Pdf(FixedDocument fixedDocument, IReturn returnObj) {
			var outputFile = fixedDocument.OutputFile;
			// "a.XPS" becomes "a.pdf". Names without .xps just get ".pdf" appended.
			var temppdfpath = (outputFile.EndsWith(".xps", StringComparison.OrdinalIgnoreCase)
				? outputFile.Substring(0, outputFile.Length - 4) : outputFile) + ".pdf";

			// The XPS bytes are read from the LFO cache keyed by OutputFile, not from disk.
			using(MemoryStream ms = new MemoryStream(LFOCacheManager.GetData(returnObj, fixedDocument.OutputFile))) {
				AsposeHelper.ConvertPdfFormat(temppdfpath, ms, Aspose.Pdf.SaveFormat.Pdf);
			}

			return temppdfpath;
		}

		public static int GetPdfFilePageCount(string pdfFile) {
			int totalPageCount = 0;
			// A blank or missing path returns 0 rather than throwing.
			if(!string.IsNullOrWhiteSpace(pdfFile) && File.Exists(pdfFile)) {
				Aspose.Pdf.Document doc = null;
				try {
					doc = new Aspose.Pdf.Document(pdfFile);
					if(doc.Pages != null) {
						totalPageCount = doc.Pages.Count;
					}
				}
				finally {
					if(doc != null) {
						doc.Dispose();
					}
				}
				
			}
			return totalPageCount;
		}

		public static void ConvertToPdf(string sourceFilePath, string outputFilePath, Aspose.Pdf.PdfFormat pdfFormat) {
			using (Aspose.Pdf.Document doc = new Aspose.Pdf.Document(sourceFilePath)) {
				// Converts to the requested PDF format and deletes objects that cannot comply,
				// then saves the result as a PDF.
				doc.Convert(new MemoryStream(), pdfFormat, ConvertErrorAction.Delete);
				doc.Save(outputFilePath, Aspose.Pdf.SaveFormat.Pdf);
			}
		}
	}
}
