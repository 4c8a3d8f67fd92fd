/*
 * Builds a one-page FixedDocument with three text lines describing a user-attached PDF: its file
 * path, IRS name and modified date/time. The constructor copies these values from the form.
 * GenerateQCUserAttachPdfForm formats them, positions each with CreateMetaDataContent, and places
 * them on the page from CreateFixedPage.
 */
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Print.Printing.Classes;
using MELRILIX.Tax.Library.Shared;
using System;
using System.Globalization;

namespace MELRILIX.Print.Printing {
	public class QcUserAttachPdfBuilder {
		private readonly string _filePath;
		private readonly string _irsName;
		private readonly string _dateTime;

		/// <summary>
		/// Row numbers on a 52-row grid; CreateMetaDataContent turns a row into a vertical position
		/// on the page.
		/// </summary>
		private const double _rowFilePath = 23.0;
		private const double _rowIrsName = 24.0;
		private const double _rowDateTime = 25.0;
		private const double _col = 30.0;

		/// <summary>
		/// Ctor
		/// Reads IrsName, ModifiedDateTime and PdfFilepath from the form's UserAttachedPdfInfo.
		/// </summary>
		/// <param name="form"></param>
		public QcUserAttachPdfBuilder(PrintForm form) {
			// If the form or its info is null, the fields stay null, and string.Format then prints
			// the labels with empty values.
			if(form != null && form.UserAttachedPdfInfo != null) {
				_irsName = form.UserAttachedPdfInfo.IrsName;
				_dateTime = form.UserAttachedPdfInfo.ModifiedDateTime;
				_filePath = form.UserAttachedPdfInfo.PdfFilepath;

			}
		}

		private FixedPage CreateFixedPage(IReturn returnObject) {
			// With no return, a blank page is used; otherwise the page comes from the
			// ReportingHelper mask template.
			FixedPage fp = returnObject == null ? new FixedPage() :
					 MELRILIX.Print.Printing.Classes.ReportingHelper.GetFxLaserMaskXAML(returnObject, "SPL_000481.XAML");
			fp.Width = 816;
			fp.Height = 1056;
			// Guarded so the font entry is added only when the page does not already hold it.
			if(!fp.Fonts.ContainsKey("MELRILIXCourier10")) {
				fp.Fonts.Add("MELRILIXCourier10", MELRILIX.Print.Printing.Classes.ReportingHelper.FontURI);
			}
			return fp;
		}

		private TextBlock CreateMetaDataContent(string metaData, double row) {
			TextBlock tb = new TextBlock();
			tb.FontType = ReportingHelper.CourierFont;  //use this as a default
			tb.HorizontalAlignment = "Left";
			tb.CustomFontSize = 12;
			tb.Width = 816;
			tb.Text = metaData;
			tb.Left = 306;
			// The row is scaled to the 1056-high page, so row 23 gives 23 / 52 * 1056, about
			// 467.1.
			tb.Top = (row / 52) * 1056; //hard coded
			return tb;
		}

		/// <summary>
		/// Generate a fixed page holding 3 meta data lines
		/// </summary>
		/// <param name="returnObject"></param>
		/// <returns></returns>
		public FixedDocument GenerateQCUserAttachPdfForm(IReturn returnObject) {
			FixedDocument fd = new FixedDocument();

			string tmp = string.Format("File/Path : {0}", _filePath);
			TextBlock tb = CreateMetaDataContent(tmp, _rowFilePath);

			tmp = string.Format("IRS Name  : {0}", _irsName);
			TextBlock tb2 = CreateMetaDataContent(tmp, _rowIrsName);

			TextBlock tb3;			
			// A value that parses as a long is read as a Windows file time and shown in local time
			// in a fixed en-US format. Any other text, including null, is printed unchanged. A
			// negative number makes DateTime.FromFileTime throw.
			if(long.TryParse(_dateTime, out long modifiedDateTimeInLong)) {
				var dt = DateTime.FromFileTime(modifiedDateTimeInLong);
				tmp = string.Format("Date/Time : {0}", dt.ToString("ddd MMM dd hh:mm:ss yyyy", CultureInfo.CreateSpecificCulture("en-US")));
			}
			else {
				tmp = string.Format("Date/Time : {0}", _dateTime);
			}
			tb3 = CreateMetaDataContent(tmp, _rowDateTime);
			
			//Create fixed page
			FixedPage fp = CreateFixedPage(returnObject);
			if(fp != null) {
				fp.Children.Add(tb);
				fp.Children.Add(tb2);
				fp.Children.Add(tb3);
			}
			fd.Children.Add(fp);

			return fd;
		}

	}  /* class */

}  /*namespace MELRILIX.Print.Printing*/
