using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using MELRILIX.Print.Common.Classes;
using MELRILIX.Print.Entities;
using MELRILIX.Print.FxControlLibrary.Lite.LFO;
using MELRILIX.Pfx.TaxServices.Integration.Factories;
using MELRILIX.Print.FxControlLibrary.Lite;
using Shared;
using MELRILIX.Pfx.Tax.Entities;
using MELRILIX.Tax.Library.Shared;
using FxShared = MELRILIX.Print.FxControlLibrary.Lite.Shared;
using FxModel = MELRILIX.Print.FxControlLibrary.Lite.Model;
using ElementType = MELRILIX.Print.Entities.BillingInvoiceContainer.ElementType;
using MELRILIX.Tax.Library.Common;
using MELRILIX.Print.FxControlLibrary.Lite.Model;
using MELRILIX.Tax.Library.ServerRuntime.CDSData;
using System.Linq;
using System;
using System.Threading.Tasks;
using MELRILIX.Tax.Library.FormDefinition;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Abstract base for invoice builders; all page, stationery and add-on state lives in the
    /// private fields below and is reached by derived classes through the protected accessors.
    /// Dispose releases nothing and only marks the instance as disposed.
    /// </summary>
    public abstract class InvoiceReportBuilder : IDisposable
    {
        #region Private variables

        /// <summary>
        /// Compared with InvoiceType.Memobill in the constructor, where memo bills skip generating
        /// stationery images even when letterhead is configured.
        /// </summary>
        private InvoiceType _invoiceType;

        /// <summary>
        /// Billing form data for the return. Its BillFormInvoiceOptions supply the client statement
        /// option, the border and letterhead switches, the invoice date text, the computer charge
        /// and the ten return-level add-on slots.
        /// </summary>
        private BillingFormData _form12Data;

        private IReturn _taxReturn;

        /// <summary>
        /// Taken from the return's tax system in the constructor. Its Year picks the year-specific
        /// laser mask and its ShortCode picks the tax system description.
        /// </summary>
        private ITaxSystemInfo _taxSystemInfo;

        /// <summary>
        /// Page counter. CreateNewPage increments it before AddPage runs, so the first page is 1
        /// and it reads 0 only during construction; AddTopHeader, AddAddressBlock and
        /// IsLetterheadApplicable all read it.
        /// </summary>
        private int _pageCount;

        /// <summary>
        /// Filled by MakeClientID in the constructor; until then it is empty, so a header built
        /// earlier would show "CLIENT: " with nothing after it.
        /// </summary>
        private string _clientID = string.Empty;

        /// <summary>
        /// Fifteen-space left margin put in front of nearly every text row, either directly or as
        /// argument {0} of the Descr formats, where the short formats widen it to 18 columns.
        /// </summary>
        private readonly string _offset = new string(' ', 15);

        /// <summary>
        /// Text of the current page only. CreateNewPage replaces it with a new builder, so derived
        /// builders must take the old page's text before starting the next page.
        /// </summary>
        private StringBuilder _content = new StringBuilder();

        /// <summary>
        /// WPF fixed page exposed through CurrentPage; this class only stores it, while the page it
        /// fills with images and fonts is the library-model _currentFxPage.
        /// </summary>
        private System.Windows.Documents.FixedPage _currentPage;
                
        /// <summary>
        /// Data from RCS which is needed during the generation of the billing report.
        /// </summary>
        private List<PrintForm> _billableForms;
                
        /// <summary>
        /// Total read by the parameterless GetFeeLength; this class only sets it through the
        /// TotalFee property.
        /// </summary>
        private double _totalFee;

        /// <summary>
        /// Starting width for the total fee column, exposed to derived builders through
        /// TotalFeeLength.
        /// </summary>
        private int _totalFeeLength = 4;
                
        private double _originX = 11;
        
        /// <summary>
        /// AddPage resets this at the start of every page to _originYCustomLetterheadInitialValue
        /// with letterhead or _originYHeadingInitialValue without.
        /// </summary>
        private double _originY = 160; //(with MELRILIX letter head, top margin is 2 in) (144Pt is converted to 160 as per our formula)

        private double _originYInc = 14.5; //Value per printed line

        /// <summary>
        /// Start position for pages that carry letterhead images, below the 144-high header image.
        /// </summary>
        private double _originYCustomLetterheadInitialValue = 160;

        /// <summary>
        /// Start position for pages without letterhead, where the centred heading lines from
        /// AddHeadingLines take the top of the page instead.
        /// </summary>
        private double _originYHeadingInitialValue = 58;

        /// <summary>
        /// Row limit for the current page. AddPage sets it to
        /// FixedPageSettings.ClientInvoiceMaxLines on letterhead pages and to 64 on plain pages.
        /// </summary>
        private int _conditionalMaxLines = FixedPageSettings.ClientInvoiceMaxLines;

        /// <summary>
        /// Maximum number of characters per line in the billing report.
        /// </summary>
        protected const int MaxCharsPerLine = 60;

        /// <summary>
        /// Priced form table built by InitializeBigTableData: at most one entry per form number,
        /// drawn from the pricing catalog and the C/M catalog, then sorted with
        /// InvoiceData.BillSortForms.
        /// </summary>
        private List<BigTableData> _bigTableData;

        /// <summary>
        /// Cache behind UnitsInReturn, keyed by the unit string and ordered by
        /// TaxUnitStateCityComparer.
        /// </summary>
        private SortedList<String, ushort> _unitsInReturn;

        /// <summary>
        /// Document that AddPage appends every page to; it must exist before the first
        /// CreateNewPage, which is why the constructor creates it just before that call.
        /// </summary>
        private FixedDocument _billingReportFxDocument;

        /// <summary>
        /// Page that currently receives stationery images; AddPage replaces it with a new
        /// laser-mask page each time a page is started.
        /// </summary>
        private FixedPage _currentFxPage;
        
        /// <summary>
        /// Extension used for every cached image file name, and the stationery file type, compared
        /// case-insensitively, that is cached without being redrawn.
        /// </summary>
        protected const string ImageType = "png";

        

        /// <summary>
        /// Pricing helper taken from the return's "CciHelper" property or built in the constructor;
        /// it supplies per-form catalog prices and the RCS-level add-on forms and adjustments.
        /// </summary>
        private CciPricingHelper _cciPricing;

        /// <summary>
        /// RCS-level add-on forms: each description maps to every amount listed under it, so a
        /// description repeated in the source keeps all its amounts.
        /// </summary>
        private Dictionary<String, List<double>> _addonFormsRcsInfo;

        /// <summary>
        /// RCS-level add-on adjustments, grouped by description the same way as the add-on forms.
        /// </summary>
        private Dictionary<String, List<double>> _addonAdjustmentsRcsInfo;

        /// <summary>
        /// Return-level add-on slots whose flag is "X", grouped by description with one amount per
        /// slot.
        /// </summary>
        private Dictionary<String, List<double>> _addonFormsReturnInfo;

        /// <summary>
        /// Return-level add-on slots whose flag is anything but "X", including empty, grouped by
        /// description.
        /// </summary>
        private Dictionary<String, List<double>> _addonAdjustmentsReturnInfo;

        /// <summary>
        /// Configuration set loaded from the tax service for the preparer. Its StationeryOptions
        /// hold the letterhead images and decide whether they repeat on later pages; a null value
        /// or null options make every letterhead check answer no.
        /// </summary>
        private TaxReturnConfigurationMaster _configmaster;

        /// <summary>
        /// Return-specific cache path, used as the prefix of every generated image file name.
        /// </summary>
        private string _printLiteCachePath;

        /// <summary>
        /// Small string to use in the invoice formatting.
        /// </summary>
        public const string DescrWithAmountLongFormat = "{0}{1,-55}{2,10:F}";

        /// <summary>
        /// Long formats: the offset, then the description left-aligned in 55 columns, and for the
        /// amount variant a 10-wide fixed-point amount. A 55-character description gives a row of
        /// 15 + 55 + 10 = 80 characters; alignment never truncates, so a longer description pushes
        /// the amount to the right.
        /// </summary>
        public const string DescrLongFormat = "{0}{1,-55}";

        /// <summary>
        /// Short formats right-align the 15-space offset in 18 columns, which gives an 18-space
        /// indent, then 43 columns of description and a 15-wide amount: 18 + 43 + 15 = 76
        /// characters. GetDescrWithAmountFormat and GetDescrOnlyFormat choose them only for the
        /// bottom section with options other than "S", "2" and "7".
        /// </summary>
        public const string DescrWithAmountFormat = "{0,18}{1,-43}{2,15:F}";

        public const string DescrFormat = "{0,18}{1,-43}";

        /// <summary>
        /// Same layout as DescrWithAmountFormat; ProcessCharges formats its rows with
        /// DescrWithAmountLongFormat instead.
        /// </summary>
        public const string RecordChargeFormat = "{0,18}{1,-43}{2,15:F}";

        #endregion
                        
        /// <summary>
        /// Returns the fixed document of the whole fee summary report.
        /// </summary>
        /// <returns>the complete fixed document</returns>
        public abstract FixedDocument GetFxReport();

        /// <summary>
        /// Invoice numbers and totals for the return, built in the constructor from the pricing
        /// helper and the priced form table. The add-on and charge processing below resets or adds
        /// to its totals and can clear DisplayTotal and DisplayComputerCharge.
        /// </summary>
        protected InvoiceData InvoiceData
        {
            get;
            set;
        }

        /// <summary>
        /// Cache file name of the header image set by GenerateStationaryImages; when it is unset or
        /// not cached, no header image is placed.
        /// </summary>
        protected string HeaderImagePath
        {
            get;
            set;
        }

        /// <summary>
        /// Cache file name of the sidebar image; it is placed only when the file exists in the
        /// return's cache.
        /// </summary>
        protected string SideBarImagePath
        {
            get;
            set;
        }

        /// <summary>
        /// Cache file name of the footer image; it is placed only when the file exists in the
        /// return's cache.
        /// </summary>
        protected string FooterImagePath
        {
            get;
            set;
        }

        public FixedPage LaserMaskFxFixedPage
        {
            get
            {
                // FixedPageSettings substitutes the tax year into the mask name; the year is
                // formatted with the invariant culture so it reads the same under any locale.
                string laserMaskXAML = FixedPageSettings.ReplaceYearSpecificLaserMask("SPL_000481.XAML", _taxSystemInfo.Year.ToString(CultureInfo.InvariantCulture));
                // The bordered mask replaces the default only when the border option is exactly
                // "1" and letterhead is not in use, so invoices with letterhead never get the
                // bordered mask.
                if (IsPrintBorder(_form12Data.BillFormInvoiceOptions.PrintInvoiceWithBorder) && !IsLetterheadUsed())
                {
                    laserMaskXAML = FixedPageSettings.ReplaceYearSpecificLaserMask("SPL_#26330.XAML", _taxSystemInfo.Year.ToString(CultureInfo.InvariantCulture));
                }

                // Each read builds a page from the XAML through ReportingHelper; AddPage reads it
                // once for every new page.
                return ReportingHelper.GetFxLaserMaskXAML(_taxReturn, laserMaskXAML);
            }
        }

        private bool IsPrintBorder(string border)
        {
            // Only the exact string "1" turns the border on; null, blank or any other value means
            // no border.
            return !string.IsNullOrWhiteSpace(border) && border.Equals("1");
        }


        private bool IsLetterheadUsed()
        {
            // Same test as IsLetterheadApplicable without its page-count rule, so it says whether
            // letterhead is configured for the invoice as a whole.
            if (_configmaster != null && _configmaster.StationeryOptions != null)
            {
                // Letterhead counts as in use when the configuration flag is true and
                // SuppressCustomLetterHead holds any non-empty text; the text itself is not
                // inspected.
                if (_configmaster.StationeryOptions.IsuseCCHletterhead == true && !string.IsNullOrEmpty(_form12Data.BillFormInvoiceOptions.SuppressCustomLetterHead))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Add Header Sidebar Footer
        /// </summary>
        protected void AddHeaderSidebarFooter()
        {
            // _configmaster is not null-checked here; AddLetterhead calls this only after
            // IsLetterheadApplicable has returned true, which requires it. Each setter below adds
            // its image only if its stationery bytes are present and the cached file is found.
            if (!string.IsNullOrEmpty(_form12Data.BillFormInvoiceOptions.SuppressCustomLetterHead) && _configmaster.StationeryOptions != null)
            {
                SetLetterHeadoption(_configmaster.StationeryOptions);
                SetSideBaroption(_configmaster.StationeryOptions);
                SetLetterFooteroption(_configmaster.StationeryOptions);
            }
        }

        /// <summary>
        /// Generate Stationary images
        /// </summary>
        protected void GenerateStationaryImages()
        {
            // Called from the constructor only for non-memo invoices with letterhead; without
            // stationery options the image paths stay unset and nothing is cached.
            if (_configmaster == null || _configmaster.StationeryOptions == null) { return; }
            var stationaryOptions = _configmaster.StationeryOptions;

            if (stationaryOptions.StationeryHeader != null && stationaryOptions.StationeryHeader.Length > 0)
            {
                // PNG stationery is cached byte for byte; any other type is decoded and redrawn to
                // a fixed-size PNG: header 816 wide by 144 high, sidebar 96 by 840, footer 816 by
                // 72.
                if (string.Compare(stationaryOptions.HeaderFileType, ImageType, ignoreCase: true) == 0)
                    HeaderImagePath = GenerateImage(stationaryOptions.StationeryHeader, "Header");
                else
                    HeaderImagePath = GenerateImage(stationaryOptions.StationeryHeader, 144, 816, "Header");
            }

            if (stationaryOptions.StationerySidemargin != null && stationaryOptions.StationerySidemargin.Length > 0)
            {
                if (string.Compare(stationaryOptions.SideMarginFileType, ImageType, ignoreCase: true) == 0)
                    SideBarImagePath = GenerateImage(stationaryOptions.StationerySidemargin, "Sidebar");
                else
                    SideBarImagePath = GenerateImage(stationaryOptions.StationerySidemargin, 840, 96, "Sidebar");
            }

            if (stationaryOptions.StationeryFooter != null && stationaryOptions.StationeryFooter.Length > 0)
            {
                if (string.Compare(stationaryOptions.FooterFileType, ImageType, ignoreCase: true) == 0)
                {
                    FooterImagePath = GenerateImage(stationaryOptions.StationeryFooter, "Footer");
                }
                else
                {
                    FooterImagePath = GenerateImage(stationaryOptions.StationeryFooter, 72, 816, "Footer");
                }

            }
        }

        protected string GenerateImage(byte[] imageBytes, string name)
        {
            string fileName = string.Empty;
            if (imageBytes != null && imageBytes.Length > 0)
            {
                // The name is the cache path, the given name, an underscore, the local time to the
                // second as yyyyMMdd_HHmmss, and ".png". Two images with the same name cached in
                // the same second get the same file name. Empty or null bytes return an empty
                // string, which GetStationaryImage treats as no image.
                fileName = string.Format("{0}{1}_{2:yyyyMMdd_HHmmss}.{3}", _printLiteCachePath, name, DateTime.Now, ImageType);
                LFOCacheManager.CacheData(_taxReturn, fileName, imageBytes);
            }
            return fileName;
        }
        protected string GenerateImage(byte[] imageBytes, int height, int width, string name)
        {
            string fileName;

            // Bitmap takes width first, while this method takes height first; callers pass the
            // height, then the width.
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    using (MemoryStream s = new MemoryStream(imageBytes))
                    {
                        // The source image is stretched to fill the whole bitmap whatever its
                        // aspect ratio, using bicubic interpolation and anti-aliasing.
                        g.DrawImage(System.Drawing.Image.FromStream(s), 0, 0, bitmap.Width, bitmap.Height);
                    }

                    fileName = string.Format("{0}{1}_{2:yyyyMMdd_HHmmss}.{3}", _printLiteCachePath, name, DateTime.Now, ImageType);
                    using (MemoryStream output = new MemoryStream())
                    {
                        // Re-encoded as PNG so every cached stationery file matches the PNG type
                        // that GetStationaryImage gives to FxModel.Image.
                        bitmap.Save(output, System.Drawing.Imaging.ImageFormat.Png);
                        LFOCacheManager.CacheData(_taxReturn, fileName, output.ToArray());
                    }
                }
            }
            return fileName;
        }
        /// <summary>
        /// Gets stationary image.
        /// </summary>
        /// <param name="imagePath">image Path</param>
        /// <param name="top">top</param>
        /// <param name="left">left</param>
        /// <param name="height">height</param>
        /// <param name="width">width</param>
        /// <returns></returns>
        protected FxModel.Image GetStationaryImage(string imagePath, double top, double left, double height, double width)
        {
            // Returns null when the path is blank or not in the return's cache, so a missing image
            // leaves the page without it; every caller checks for null before adding.
            if (string.IsNullOrWhiteSpace(imagePath) || !LFOCacheManager.DocumentExists(_taxReturn, imagePath))
                return null;
            FxModel.Image img = new FxModel.Image
            {
                ImageFileName = imagePath,
                ImageType = FxModel.ImageType.PNG,
                Top = top,
                Left = left,
                Width = width,
                Height = height,
            };
            return img;
        }

        /// <summary>
        /// Set Letter Head ooption
        /// </summary>
        /// <param name="taxStationeryOptions">Tax Stationery Options</param>
        protected void SetLetterHeadoption(TaxStationeryOptions taxStationeryOptions)
        {
            // Header placed at the top-left corner, 144 high and the full page width across.
            if (taxStationeryOptions.StationeryHeader == null || taxStationeryOptions.StationeryHeader.Length == 0)
            { return; }

            FxModel.Image headerImg = GetStationaryImage(HeaderImagePath, 0, 0, 144, FixedPageSettings.PageWidth);
            if (headerImg != null)
                _currentFxPage.Images.Add(headerImg);
        }
        /// <summary>
        /// Set Side bar option
        /// </summary>
        /// <param name="taxStationeryOptions">Tax Stationery Options</param>
        protected void SetSideBaroption(TaxStationeryOptions taxStationeryOptions)
        {
            if (taxStationeryOptions.StationerySidemargin == null || taxStationeryOptions.StationerySidemargin.Length == 0)
            { return; }

            // Sidebar starts at 144, where the header ends, and runs 840 high and 96 wide down the
            // left edge.
            FxModel.Image sideBarImg = GetStationaryImage(SideBarImagePath, 144, 0, 840, 96);
            if (sideBarImg != null)
                _currentFxPage.Images.Add(sideBarImg);
        }

        /// <summary>
        /// Set Letter footer Option.
        /// </summary>
        /// <param name="taxStationeryOptions">Tax Stationery Options</param>
        protected void SetLetterFooteroption(TaxStationeryOptions taxStationeryOptions)
        {
            if (taxStationeryOptions.StationeryFooter == null || taxStationeryOptions.StationeryFooter.Length == 0)
            { return;}
            // Footer starts at 984 = 144 + 840, right below the sidebar, and is 72 high, so the
            // three images together span 1056 down the page.
            FxModel.Image footerImg = GetStationaryImage(FooterImagePath, 984, 0, 72, FixedPageSettings.PageWidth);
            if (footerImg != null)
                _currentFxPage.Images.Add(footerImg);
        }
        
        /// <summary>
        /// Order matters: _taxReturn feeds the cache path and the tax system; the configuration set
        /// must be loaded before IsLetterheadApplicable; billable forms and pricing must be ready
        /// before InitializeBigTableData; and the document must exist before CreateNewPage adds
        /// page one. The chained parameterless constructor does nothing.
        /// </summary>
        protected InvoiceReportBuilder(IReturn taxReturn, BillingFormData form12Data, InvoiceType invoiceType):this()
        {
            _invoiceType = invoiceType;

            _taxReturn = taxReturn;
            _form12Data = form12Data;
            _printLiteCachePath = PrintCacheManager.GetReturnSpecificPrintLiteCachePath(_taxReturn);

            _taxSystemInfo = _taxReturn.GetTaxSystem().TaxSystemInfo;
            // Alias form-number mapper read from the tax system's "AliasMap" property; the
            // explicit cast throws if that property holds an unrelated type and yields null if it
            // is absent.
            AliasMapper = (IAliasFormNumberMapper)_taxSystemInfo.GetNamedProperty("AliasMap");

            IOMTaxService proxy = OMTaxFactory.GetProxy();
            // RcsGuid must be a well-formed GUID string, since new Guid throws on null or
            // malformed text.
            _configmaster = proxy.GetConfigurationSetWithoutPermission(new Guid(_taxReturn.CDSData.TaxPreparerInfo.RcsGuid));

            // Runs while PageCount is still 0, so only the letterhead flags matter here, not the
            // all-pages option.
            if (IsLetterheadApplicable() && _invoiceType != InvoiceType.Memobill)
            {
                GenerateStationaryImages();
            }

            if (_taxReturn.GetNamedProperty("BillablePrintForms") != null)
            {
                // The "as" cast leaves _billableForms null when the property holds anything other
                // than a List<PrintForm>, which InitializeBigTableData treats as no billable
                // forms.
                _billableForms = _taxReturn.GetNamedProperty("BillablePrintForms") as List<PrintForm>;
            }

            MakeClientID();

            //wait for any task that we may have spawned to retrieve and process form pricing information:
            Task pricingTask = _taxReturn.GetNamedProperty("CciHelperTask") as Task;
            // Blocks the calling thread only on a task that is still running; a task already
            // completed, canceled or faulted is not waited on, so its failure does not surface
            // here.
            if (pricingTask != null && !pricingTask.IsCompleted && !pricingTask.IsCanceled && !pricingTask.IsFaulted)
            {
                pricingTask.Wait();
            }

            //get the client pricing info from the return's property bag:
            _cciPricing = _taxReturn.GetNamedProperty("CciHelper") as CciPricingHelper;

            if (_cciPricing == null)
            {
                //we are initializing BF w/o normal pricing information retrieval (e.g. when changing a rounding selector in an open return)
                //let's create the pricing information from the data we've stored at the point of retrieving it:
                _cciPricing = new CciPricingHelper(Guid.Parse(_taxReturn.CDSData.TaxPreparerInfo.RcsGuid),
                    (short) _taxSystemInfo.Year,
                    _taxSystemInfo.ShortCode, null);
                // Stored back on the return so later builders for the same return reuse this
                // helper instead of building another.
                _taxReturn.SetNamedProperty("CciHelper", _cciPricing);
            }

            //create a mapping of actual price-relevant forms with a reference to the actual form found in BF's print list:
            Dictionary<uint, List<uint>> formSortMap = InitializeBigTableData();
           
            InvoiceData = new InvoiceData(_taxReturn, _cciPricing, _bigTableData, form12Data, formSortMap);

            _billingReportFxDocument = new FixedDocument();
            // This first CreateNewPage sets PageCount to 1 and adds page one, with its letterhead
            // decision, to the document.
            CreateNewPage();
        }

        protected InvoiceReportBuilder()
        {
        }

        /// <summary>
        /// Initialize Forms pricing catalog info
        /// </summary>
        /// <returns>formSortMap</returns>
        private Dictionary<uint, List<uint>> InitializeBigTableData()
        {
            // A new list on every call, so the table is rebuilt rather than appended to; the early
            // returns below leave it empty and return null.
            _bigTableData = new List<BigTableData>();

            if (_cciPricing == null || _cciPricing.FormNum2PricingRecordMap == null || !_cciPricing.FormNum2PricingRecordMap.Any())
            {
                return null;
            }

            if (_billableForms == null || _billableForms.Count == 0)
            {
                return null;
            }

            List<IPrintForm> forms = _billableForms.ConvertAll(form => (IPrintForm)form);

            List<ushort> uniqueFormNumbers = new List<ushort>(); 

            PropertyInfo propertyInfo = typeof(PrintForm).GetProperty("PrepareCopyOrderNumber");
            // Sorts the list in place by PrepareCopyOrderNumber, so the instance kept for each
            // form number below is the first one in print order.
            PrintFormHelper.SortPrintableForms(forms, propertyInfo);
            
            #region Audit
            string filePath = string.Empty;
            string filteredFilePath = string.Empty;
            // Audit mode is on only when the NGBOXAUDIT environment variable holds a path with a
            // directory part; both form lists are written into that directory.
            string directory = Path.GetDirectoryName(Environment.GetEnvironmentVariable("NGBOXAUDIT"));

            var auditMode = !string.IsNullOrEmpty(directory);
            if (auditMode)
            {
                filePath = Path.Combine(directory, "FormsList-" + _taxReturn.ReturnInfo.GetReturnID() + ".txt");
                filteredFilePath = Path.Combine(directory, "FormsList-" + _taxReturn.ReturnInfo.GetReturnID() + "_filtered.txt");
                // Lists left from an earlier run for the same return ID are deleted, so the
                // AppendAllText calls below start from empty files.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                if (File.Exists(filteredFilePath))
                {
                    File.Delete(filteredFilePath);
                }
            }
            #endregion

            foreach (PrintForm printForm in forms)
            {
                if (auditMode)
                {
                    string strContent = string.Format("Name: {0}\tNumber: {1}\tUnitCode: {2}\tFormIssueStmtType: {3}\tIsFedAtt: {4}\tUnitGSet: {5}\tLongMenu: {6}\r\n",
                                                      printForm.Name, printForm.FormNumber, printForm.UnitCode, printForm.FormIssueStmtType, printForm.IsFedAttachmentForm, printForm.UnitGSet, printForm.LongMenuName);
                    File.AppendAllText(filePath, strContent);

                    // In the filtered list, forms whose UnitGSet is "FD" while their UnitCode
                    // differs are left out.
                    if (printForm.UnitGSet != printForm.UnitCode && printForm.UnitGSet == "FD")
                    {
                        continue;
                    }
                    File.AppendAllText(filteredFilePath, strContent);
                }

                // The entry starts with blank catalog fields and Quantity 0; it is kept only if
                // its form number has a pricing catalog record.
                var bigTableEntry = new BigTableData
                {
                    ForteFormName = printForm.Name,
                    ForteFormType = printForm.FormType,
                    UnitCode = GetUnitCode(printForm.UnitCode),
                    Package = string.Empty,
                    BillFormType = string.Empty,
                    AddOnOption = string.Empty,
                    DisplayOnInvoice = string.Empty,
                    FormDescription = string.Empty,
                    ExcludeFromMemoBill = false,
                    IsCmOrSpecialForm = false,
                    Quantity = 0
                };
                string formNum = printForm.FormNumber.ToString(CultureInfo.InvariantCulture);
                // Catalog lookup uses the form number as invariant-culture text, so form 123 is
                // looked up as "123".
                if (_cciPricing.FormNum2PricingRecordMap.ContainsKey(formNum))
                {
                    CciFormPrice formPricing = _cciPricing.FormNum2PricingRecordMap[formNum];
                    bigTableEntry.FormNumber = printForm.FormNumber;
                    bigTableEntry.FormName = formPricing.PricingCatalogRecord.FormName;
                    bigTableEntry.Package = InvoiceEnumHelper.PriceCatalogCode1ToString(formPricing.PricingCatalogRecord.Code1);
                    bigTableEntry.BillFormType = InvoiceEnumHelper.PricingCatalogFormTypeToString(formPricing.PricingCatalogRecord.FormType);
                    bigTableEntry.AddOnOption = InvoiceEnumHelper.PriceCatelogAddOnItemToString(formPricing.PricingCatalogRecord.AddOnItem);
                    bigTableEntry.SpecialHandling = InvoiceEnumHelper.PriceCatelogSpecialHandlingToString(formPricing.PricingCatalogRecord.SpecialHandling);
                    bigTableEntry.FormDescription = formPricing.PricingCatalogRecord.FormName;
                    bigTableEntry.DisplayOnInvoice = "D";
                    // Catalog fees and the override price are converted to double for the invoice
                    // arithmetic.
                    bigTableEntry.Fee1 = (double)formPricing.PricingCatalogRecord.Fee;
                    bigTableEntry.Fee2 = (double)formPricing.PricingCatalogRecord.Fee2;
                    bigTableEntry.CustomFee = (double)formPricing.OverridePrice;
                    bigTableEntry.ShortFormName =formPricing.PricingCatalogRecord.ShortFormName;

                    //generate a list of already processed unique form numbers
                    //for the case that a form was used multiple times, we should only operate on the first instance
                    if (!uniqueFormNumbers.Contains(printForm.FormNumber))
                    {
                        _bigTableData.Add(bigTableEntry);
                        uniqueFormNumbers.Add(printForm.FormNumber);
                    }
                }
            }


            //handle the case of C/M forms and special forms
            //the catalog has only the 1st instance of a name with the actual form:


            CmFormsPricingCatalog cmFormsPricingCatalog = new CmFormsPricingCatalog(_taxReturn.ReturnInfo.TaxSystemInfo.Country,
                _taxReturn.ReturnInfo.TaxSystemInfo.Year,
                _taxReturn.ReturnInfo.TaxSystemInfo.ShortCode);

            Dictionary<uint, List<uint>> formSortingMap = new Dictionary<uint, List<uint>>();

            Dictionary<string, BigTableData> cmFormsInserted = new Dictionary<string, BigTableData>();

            // Second pass over forms with number 0 and a name, priced by name from the C/M catalog
            // built for the return's country, year and short code.
            foreach (PrintForm printForm in forms.Where(form => form.FormNumber == 0 && !string.IsNullOrEmpty(form.Name)))
            {
                // A form named "TRANS" is priced only when its special form type is SpecialFormC;
                // other TRANS forms are skipped.
                if (printForm.Name == "TRANS" && printForm.SpecialFormType != SpecialFormType.SpecialFormC)
                {
                    continue;
                }

                CmPricingRecord record = cmFormsPricingCatalog.GetCatalogRecord(printForm.Name);
                if (record != null)
                {
                    // A catalog price within double.Epsilon of zero counts as zero.
                    if (Math.Abs(record.Price - 0.0) < double.Epsilon)
                    {
                        //0 value forms do not show up in the invoice
                        continue;
                    }
                    // Unlike catalog entries, these start with Quantity 1 and IsCmOrSpecialForm
                    // set, and take their number and name from the C/M record rather than the
                    // print form.
                    BigTableData bigTableEntry = new BigTableData()
                    {
                        ForteFormName = printForm.Name,
                        ForteFormType = printForm.FormType,
                        UnitCode = GetUnitCode(printForm.UnitCode),
                        DisplayOnInvoice = "D",
                        FormDescription = record.Description,
                        ExcludeFromMemoBill = false,
                        FormNumber = record.FormNumber,
                        FormName = record.FormName,
                        ShortFormName = record.Description,
                        Package = record.XC1,
                        BillFormType = record.XC3
                        ,
                        AddOnOption = record.XC4,
                        SpecialHandling = record.XC5,
                        Fee1 = record.Price,
                        IsCmOrSpecialForm = true,
                        Quantity = 1
                    };

                    //generate a list of already processed unique form numbers
                    //for the case that a form was used multiple times, we should only operate on the first instance
                    if (!uniqueFormNumbers.Contains(record.FormNumber))
                    {
                        _bigTableData.Add(bigTableEntry);
                        uniqueFormNumbers.Add(record.FormNumber);
                    }

                    //total up the number of C/M or special forms of this type:

                    if (!cmFormsInserted.ContainsKey(record.FormName))
                    {
                        cmFormsInserted.Add(record.FormName, bigTableEntry);
                    }
                    else
                        cmFormsInserted[record.FormName].Quantity += 1;

                    // The sort map lists ordinal positions per form number: the first occurrence
                    // gives [1], the next [1, 2], so three instances give [1, 2, 3].
                    if (!formSortingMap.ContainsKey((uint)record.FormNumber))
                    { 
                        formSortingMap.Add(record.FormNumber, new List<uint>() { 1});
                    }
                    else
                    {
                        formSortingMap[(uint)record.FormNumber].Add((uint)(formSortingMap[(uint)record.FormNumber].Count + 1));
                    }
                }
            }


            // Sorted after both passes, so catalog rows and C/M rows are ordered together by
            // BillSortForms.
            _bigTableData.Sort(InvoiceData.BillSortForms);

            return formSortingMap;
        }

        /// <summary>
        /// Return Units In Return
        /// </summary>
        protected SortedList<String, ushort> UnitsInReturn
        {
            get
            {
                // Built lazily and cached; an empty result is not cached, so a return with no
                // state or city units recomputes it on every read.
                if (_unitsInReturn != null && _unitsInReturn.Count > 0)
                {
                    return _unitsInReturn;
                }

                var units = _taxReturn.GetStateAndCityUnitsInReturn();

                var sorted = new SortedList<string, ushort>(new TaxUnitStateCityComparer());
                foreach (var unitnum in units)
                {
                    var unit = unitnum.Num2Unit();
                    // SortedList.Add throws ArgumentException if two unit numbers convert to the
                    // same unit string.
                    sorted.Add(unit, unitnum);
                }

                _unitsInReturn = sorted;
                return sorted;
            }
        }

        private string GetUnitCode(string unitCode)
        {
            // "AA" and "AB", in any letter case, are reported as "FD"; any other code, including
            // null, passes through unchanged.
            if (string.Compare(unitCode, "AA", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(unitCode, "AB", StringComparison.OrdinalIgnoreCase) == 0)
                return "FD";
            return unitCode;
        }
        /// <summary>
        /// Return Big Table Entries
        /// </summary>
        protected List<BigTableData> BigTableEntries
        {
            get
            {
                // An empty table triggers a full rebuild on every read, and the sort map that the
                // rebuild returns is dropped here.
                if (_bigTableData != null && _bigTableData.Count > 0)
                {
                    return _bigTableData;
                }

                InitializeBigTableData();
                return _bigTableData;
            }
        }

        /// <summary>
        /// Retrieves the client id for this return.
        /// </summary>
        private void MakeClientID()
        {
            // Read once in the constructor; later changes on the return are not picked up unless
            // ClientId is set.
            _clientID = _taxReturn.ReturnInfo.GetClientID();
        }

        /// <summary>
        /// Create a new page
        /// </summary>
        protected void CreateNewPage()
        {
            // The increment comes first so AddPage and the header see the new page number; the new
            // StringBuilder drops the previous page's text buffer.
            _pageCount++;
            _content = new StringBuilder();

            AddPage();
        }

        /// <summary>
        /// Add top header
        /// </summary>
        protected virtual void AddTopHeader()
        {
            // Each row is the offset plus its text right-aligned in 65 columns, so it ends at
            // column 80; page 2 reads "PAGE   2".
            string pageNumberText = string.Format("PAGE {0,3}", _pageCount);
            string pageNumberRow = string.Format("{0}{1,65}", _offset, pageNumberText);
            string clientRow = string.Format("{0}{1,65}", _offset, "CLIENT: " + _clientID);

            AddBlankLines(1);

            if (_taxReturn.SysVars._printClientID > 0) //we don't show this info if interview question C.0/D.0/E.0 answer was 0.
            {
                _content.AppendLine(clientRow.ToUpper()); //client ID
            }
            // The page number appears only from page 2 on; page 1 shows the invoice date text
            // instead when that option holds text, and the date row is not upper-cased.
            if (_pageCount > 1)
            {
                _content.AppendLine(pageNumberRow.ToUpper()); //page number in upper right corner
            }
            else if (!string.IsNullOrEmpty(_form12Data.BillFormInvoiceOptions.SupressClientInvoiceDate))
            {
                string dateRow = string.Format("{0}{1,65}", _offset, _form12Data.BillFormInvoiceOptions.SupressClientInvoiceDate);
                _content.AppendLine(dateRow);
            }
            AddBlankLines(1);
        }

        private void AddPage()
        {
            // Letterhead pages start lower to clear the header image and use the configured row
            // limit; plain pages start at 58 and allow 64 rows.
            if (IsLetterheadApplicable())
            {
                _originY = _originYCustomLetterheadInitialValue;
                _conditionalMaxLines = FixedPageSettings.ClientInvoiceMaxLines;
            }
            else
            {
                _originY = _originYHeadingInitialValue;
                _conditionalMaxLines = 64;
            }
            // Each page gets its own laser-mask page; the Courier font entry is added only when
            // the mask has not already declared it.
            _currentFxPage = LaserMaskFxFixedPage;

            if (!_currentFxPage.Fonts.ContainsKey("MELRILIXCourier10"))
            {
                _currentFxPage.Fonts.Add("MELRILIXCourier10", "");
            }
            _billingReportFxDocument.Children.Add(_currentFxPage);
        }

        /// <summary>
        /// Add blank lines.
        /// </summary>
        /// <param name="numberOfLines">number Of Lines</param>
        protected void AddBlankLines(int numberOfLines)
        {
            for (int i = 0; i < numberOfLines; i++)
            {
                _content.AppendLine();
            }
        }
        
        protected virtual void AddAddressBlock()
        {
            // The taxpayer address is printed only on the first page.
            if (_pageCount > 1) return;

            AddAddressLine(_form12Data.TaxPayersAddress.Addr1);
            AddAddressLine(_form12Data.TaxPayersAddress.Addr2);
            AddAddressLine(_form12Data.TaxPayersAddress.Addr3);
            AddAddressLine(_form12Data.TaxPayersAddress.Addr4);
            AddAddressLine(_form12Data.TaxPayersAddress.Addr5);
            AddAddressLine(_form12Data.TaxPayersAddress.Addr6);
            AddAddressLine(_form12Data.TaxPayersAddress.Addr7);
        }

        private void AddAddressLine(string address1)
        {
            // Empty address parts are skipped, so missing lines leave no blank gaps in the block.
            if (string.IsNullOrEmpty(address1))
            {
                return;
            }
            _content.AppendLine(string.Format("{0}{1}", _offset, address1).ToUpper());
        }

        private string GetCenterAlignedLeadHeadingLine(string address1)
        {
            if (string.IsNullOrEmpty(address1))
            {
                return string.Empty;
            }
            // Pads the text to the middle of the 60-character line after the offset: a
            // 20-character line gets |30 − 10| = 20 spaces, and since integer division drops
            // halves, a 21-character line also gets 20.
            int center = Math.Abs((MaxCharsPerLine / 2) - (address1.Length / 2));
            string headingLine = _offset + new string(' ', center);
            return string.Format("{0}{1}", headingLine, address1).ToUpper();
        }

        /// <summary>
        /// Is the letterhead applicable to the current page?
        /// </summary>
        /// <returns></returns>
        private bool IsLetterheadApplicable()
        {
            // On page 1, and on page 0 during construction, letterhead applies whenever the flag
            // is true and SuppressCustomLetterHead is non-empty; later pages get it only if
            // Isuseletterheadonallpages is also true.
            if (_configmaster != null && _configmaster.StationeryOptions != null)
            {
                if (_configmaster.StationeryOptions.IsuseCCHletterhead == true && !string.IsNullOrEmpty(_form12Data.BillFormInvoiceOptions.SuppressCustomLetterHead))
                {
                    if (PageCount > 1)
                    {
                        return _configmaster.StationeryOptions.Isuseletterheadonallpages == true;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Add Letter head
        /// </summary>
        protected virtual void AddLetterhead()
        {
            // Letterhead images and centred heading lines are alternatives, so each page gets
            // exactly one of the two.
            if (IsLetterheadApplicable())
            {
                AddHeaderSidebarFooter();
            }
            else
            {
                AddHeadingLines();
            }
        }

        private void AddHeadingLines()
        {
            // Without preparer info on the return no heading lines are written at all.
            if (_taxReturn.CDSData != null && _taxReturn.CDSData.TaxPreparerInfo != null)
            {
                if (IsPrintBorder(_form12Data.BillFormInvoiceOptions.PrintInvoiceWithBorder))
                {
                    // When the border option is on, one blank row is written before the heading
                    // lines.
                    AddBlankLines(1);
                }
                // An empty heading still produces a blank row, since the helper returns an empty
                // string and AppendLine runs anyway, so the block always takes four rows.
                _content.AppendLine(GetCenterAlignedLeadHeadingLine(_taxReturn.CDSData.TaxPreparerInfo.TransmittalHeadLine1));
                _content.AppendLine(GetCenterAlignedLeadHeadingLine(_taxReturn.CDSData.TaxPreparerInfo.TransmittalHeadLine2));
                _content.AppendLine(GetCenterAlignedLeadHeadingLine(_taxReturn.CDSData.TaxPreparerInfo.TransmittalHeadLine3));
                _content.AppendLine(GetCenterAlignedLeadHeadingLine(_taxReturn.CDSData.TaxPreparerInfo.TransmittalHeadLine4));
            }
        }


        /// <summary>
        /// Retrieves the tax system description.
        /// </summary>
        /// <returns></returns>
        protected string GetTaxSystemDescription()
        {
            string taxSystemDescription = string.Empty;
            // A null tax system, an empty short code or an unknown code gives an empty
            // description; codes are upper-cased first, so "i" matches "I", and the result is
            // upper-cased as well.
            if (_taxSystemInfo == null)
            {
                return taxSystemDescription.ToUpper();
            }
            if (string.IsNullOrEmpty(_taxSystemInfo.ShortCode))
            {
                return taxSystemDescription.ToUpper();
            }
            String shortCode = _taxSystemInfo.ShortCode.ToUpper(); //the short code of the tax system.
            if (shortCode.Equals("I"))
            {
                taxSystemDescription = "Individual Income Tax Returns";
            }
            else if (shortCode.Equals("P"))
            {
                taxSystemDescription = "Partnership Returns";
            }
            else if (shortCode.Equals("C"))
            {
                taxSystemDescription = "Corporation Returns";
            }
            else if (shortCode.Equals("S"))
            {
                taxSystemDescription = "S Corporation Returns";
            }
            else if (shortCode.Equals("F"))
            {
                taxSystemDescription = "Fiduciary Returns";
            }
            else if (shortCode.Equals("X"))
            {
                taxSystemDescription = "Exempt Organization Tax Returns";
            }
            else if (shortCode.Equals("Y"))
            {
                taxSystemDescription = "Gift And Estate Tax Returns";
            }
            else if (shortCode.Equals("K"))
            {
                taxSystemDescription = "Employee Benefit Plan Returns";
            }
            return taxSystemDescription.ToUpper();
        }

        /// <summary>
        /// Method returns TaxSystemDescription For Statement.
        /// </summary>
        /// <returns></returns>
        protected string GetTaxSystemDescriptionForStatement()
        {
            // Same mapping as GetTaxSystemDescription, with singular wording for statements.
            string taxSystemDescription = string.Empty;
            if (_taxSystemInfo == null)
            {
                return taxSystemDescription.ToUpper();
            }
            if (string.IsNullOrEmpty(_taxSystemInfo.ShortCode))
            {
                return taxSystemDescription.ToUpper();
            }
            String shortCode = _taxSystemInfo.ShortCode.ToUpper(); //the short code of the tax system.
            if (shortCode.Equals("I"))
            {
                taxSystemDescription = "Individual Income Tax Return";
            }
            else if (shortCode.Equals("P"))
            {
                taxSystemDescription = "Partnership Return";
            }
            else if (shortCode.Equals("C"))
            {
                taxSystemDescription = "Corporation Return";
            }
            else if (shortCode.Equals("S"))
            {
                taxSystemDescription = "S Corporation Return";
            }
            else if (shortCode.Equals("F"))
            {
                taxSystemDescription = "Fiduciary Return";
            }
            else if (shortCode.Equals("X"))
            {
                taxSystemDescription = "Exempt Organization Tax Return";
            }
            else if (shortCode.Equals("Y"))
            {
                taxSystemDescription = "Gift And Estate Tax Return";
            }
            else if (shortCode.Equals("K"))
            {
                taxSystemDescription = "Employee Benefit Plan Return";
            }
            return taxSystemDescription.ToUpper();
        }

        /// <summary>
        /// Gets the fee length.
        /// </summary>
        /// <returns></returns>
        protected int GetFeeLength()
        {
            // Takes the first character of zero formatted as currency in the current culture, "$"
            // under en-US, pads it to two columns and appends the total in F format: 1234.5
            // becomes "$ 1234.50", length 9.
            string currencyFormat = string.Format("{0:C}", 0.00).Substring(0, 1);

            string feeText = string.Format("{0,-2}{1:F}", currencyFormat, _totalFee);

            return feeText.Length;
        }

        /// <summary>
        /// Gets the fee length.
        /// </summary>
        /// <returns></returns>
        protected int GetFeeLength(double val)
        {
            // Same measure for a given value instead of the stored total: 0 gives "$ 0.00", length
            // 6.
            string currencyFormat = string.Format("{0:C}", 0.00).Substring(0, 1);

            string feeText = string.Format("{0,-2}{1:F}", currencyFormat, val);

            return feeText.Length;
        }

        /// <summary>
        /// Initializes the Addon Forms and Adjustments
        /// </summary>
        protected void InitAddonFormsAndAdjustments()
        {
            //initial the dictionary for add-on forms and add-on adjustments.
            _addonFormsRcsInfo = new Dictionary<string, List<double>>();
            // All four dictionaries are recreated on each call, so calling again does not
            // duplicate amounts; RCS items are always loaded before return-level items.
            _addonAdjustmentsRcsInfo = new Dictionary<string, List<double>>();
            _addonFormsReturnInfo = new Dictionary<string, List<double>>();
            _addonAdjustmentsReturnInfo = new Dictionary<string, List<double>>();

            //first, go through the forms/adj. info stored at the RCS level,
            //as the description of RCS-related items can not be overridden by the print billing info:

            if (_cciPricing != null)
            {
                List<TaxCustomClientDetailsAddItems> partialForms = _cciPricing.GetAdditionalForms();
                List<TaxCustomClientDetailsAddItems> partialAdjustments = _cciPricing.GetAdditionalAdjustments();

                if (partialForms != null && partialForms.Count > 0)
                {
                    foreach (var form in partialForms)
                    {
                        // Repeated descriptions are merged under one key while every amount is
                        // kept, so two items with the same description and amounts 25 and 10 give
                        // [25, 10]; decimal amounts are converted to double.
                        if (!_addonFormsRcsInfo.ContainsKey(form.CIDescription))
                        {
                            _addonFormsRcsInfo.Add(form.CIDescription, new List<double> { (double)form.CIAmount });
                        }
                        else
                        {
                            _addonFormsRcsInfo[form.CIDescription].Add((double)form.CIAmount);
                        }
                    }
                }


                //Add on Adjustment Section
                if (partialAdjustments != null && partialAdjustments.Count > 0)
                {
                    foreach (var form in partialAdjustments)
                    {
                        // RCS adjustments follow the same merge rule as RCS add-on forms, in their
                        // own dictionary.
                        if (!_addonAdjustmentsRcsInfo.ContainsKey(form.CIDescription))
                        {
                            _addonAdjustmentsRcsInfo.Add(form.CIDescription, new List<double> { (double)form.CIAmount });
                        }
                        else
                        {
                            _addonAdjustmentsRcsInfo[form.CIDescription].Add((double)form.CIAmount);
                        }
                    }
                }
            }

            //then, let's see if there are any add-ons specified by e.g. preparer:
            //Add-On Forms section
            if (_form12Data.BillFormInvoiceOptions.HasAddOnItems)
            {


                // A slot counts only when its description is non-empty. Flag "X" files it under
                // forms and any other value, including empty, under adjustments; zero amounts are
                // stored too and are handled when printing.
                if (!string.IsNullOrEmpty(_form12Data.BillFormInvoiceOptions.AddOnDesc1))
                {
                    if (_form12Data.BillFormInvoiceOptions.AddOnFormFlag1 == "X")
                    {
                        if (!_addonFormsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc1))
                        {
                            _addonFormsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc1, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt1 });
                        }
                        else
                        {
                            _addonFormsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc1].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt1);
                        }
                    }
                    else
                    {
                        if (!_addonAdjustmentsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc1))
                        {
                            _addonAdjustmentsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc1, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt1 });
                        }
                        else
                        {
                            _addonAdjustmentsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc1].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt1);
                        }
                    }
                }
                // Slots 2 to 10 repeat slot 1's rule with their own description, flag and amount;
                // a description used in several slots collects all its amounts in slot order.
                if (!string.IsNullOrEmpty(_form12Data.BillFormInvoiceOptions.AddOnDesc2))
                {
                    if (_form12Data.BillFormInvoiceOptions.AddOnFormFlag2 == "X")
                    {
                        if (!_addonFormsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc2))
                        {
                            _addonFormsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc2, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt2 });
                        }
                        else
                        {
                            _addonFormsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc2].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt2);
                        }
                    }
                    else
                    {
                        if (!_addonAdjustmentsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc2))
                        {
                            _addonAdjustmentsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc2, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt2 });
                        }
                        else
                        {
                            _addonAdjustmentsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc2].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt2);
                        }
                    }
                }

                if (!string.IsNullOrEmpty(_form12Data.BillFormInvoiceOptions.AddOnDesc3))
                {
                    if (_form12Data.BillFormInvoiceOptions.AddOnFormFlag3 == "X")
                    {
                        if (!_addonFormsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc3))
                        {
                            _addonFormsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc3, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt3 });
                        }
                        else
                        {
                            _addonFormsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc3].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt3);
                        }
                    }
                    else
                    {
                        if (!_addonAdjustmentsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc3))
                        {
                            _addonAdjustmentsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc3, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt3 });
                        }
                        else
                        {
                            _addonAdjustmentsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc3].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt3);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(_form12Data.BillFormInvoiceOptions.AddOnDesc4))
                {
                    if (_form12Data.BillFormInvoiceOptions.AddOnFormFlag4 == "X")
                    {
                        if (!_addonFormsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc4))
                        {
                            _addonFormsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc4, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt4 });
                        }
                        else
                        {
                            _addonFormsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc4].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt4);
                        }
                    }
                    else
                    {
                        if (!_addonAdjustmentsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc4))
                        {
                            _addonAdjustmentsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc4, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt4 });
                        }
                        else
                        {
                            _addonAdjustmentsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc4].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt4);
                        }
                    }
                }

                if (!string.IsNullOrEmpty(_form12Data.BillFormInvoiceOptions.AddOnDesc5))
                {
                    if (_form12Data.BillFormInvoiceOptions.AddOnFormFlag5 == "X")
                    {
                        if (!_addonFormsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc5))
                        {
                            _addonFormsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc5, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt5 });
                        }
                        else
                        {
                            _addonFormsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc5].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt5);
                        }
                    }
                    else
                    {
                        if (!_addonAdjustmentsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc5))
                        {
                            _addonAdjustmentsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc5, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt5 });
                        }
                        else
                        {
                            _addonAdjustmentsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc5].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt5);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(_form12Data.BillFormInvoiceOptions.AddOnDesc6))
                {
                    if (_form12Data.BillFormInvoiceOptions.AddOnFormFlag6 == "X")
                    {
                        if (!_addonFormsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc6))
                        {
                            _addonFormsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc6, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt6 });
                        }
                        else
                        {
                            _addonFormsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc6].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt6);
                        }
                    }
                    else
                    {
                        if (!_addonAdjustmentsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc6))
                        {
                            _addonAdjustmentsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc6, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt6 });
                        }
                        else
                        {
                            _addonAdjustmentsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc6].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt6);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(_form12Data.BillFormInvoiceOptions.AddOnDesc7))
                {
                    if (_form12Data.BillFormInvoiceOptions.AddOnFormFlag7 == "X")
                    {
                        if (!_addonFormsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc7))
                        {
                            _addonFormsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc7, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt7 });
                        }
                        else
                        {
                            _addonFormsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc7].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt7);
                        }
                    }
                    else
                    {
                        if (!_addonAdjustmentsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc7))
                        {
                            _addonAdjustmentsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc7, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt7 });
                        }
                        else
                        {
                            _addonAdjustmentsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc7].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt7);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(_form12Data.BillFormInvoiceOptions.AddOnDesc8))
                {
                    if (_form12Data.BillFormInvoiceOptions.AddOnFormFlag8 == "X")
                    {
                        if (!_addonFormsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc8))
                        {
                            _addonFormsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc8, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt8 });
                        }
                        else
                        {
                            _addonFormsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc8].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt8);
                        }
                    }
                    else
                    {
                        if (!_addonAdjustmentsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc8))
                        {
                            _addonAdjustmentsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc8, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt8 });
                        }
                        else
                        {
                            _addonAdjustmentsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc8].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt8);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(_form12Data.BillFormInvoiceOptions.AddOnDesc9))
                {
                    if (_form12Data.BillFormInvoiceOptions.AddOnFormFlag9 == "X")
                    {
                        if (!_addonFormsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc9))
                        {
                            _addonFormsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc9, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt9 });
                        }
                        else
                        {
                            _addonFormsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc9].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt9);
                        }
                    }
                    else
                    {
                        if (!_addonAdjustmentsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc9))
                        {
                            _addonAdjustmentsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc9, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt9 });
                        }
                        else
                        {
                            _addonAdjustmentsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc9].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt9);
                        }
                    }
                }

                if (!string.IsNullOrEmpty(_form12Data.BillFormInvoiceOptions.AddOnDesc10))
                {
                    if (_form12Data.BillFormInvoiceOptions.AddOnFormFlag10 == "X")
                    {
                        if (!_addonFormsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc10))
                        {
                            _addonFormsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc10, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt10 });
                        }
                        else
                        {
                            _addonFormsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc10].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt10);
                        }
                    }
                    else
                    {
                        if (!_addonAdjustmentsReturnInfo.ContainsKey(_form12Data.BillFormInvoiceOptions.AddOnDesc10))
                        {
                            _addonAdjustmentsReturnInfo.Add(_form12Data.BillFormInvoiceOptions.AddOnDesc10, new List<double> { _form12Data.BillFormInvoiceOptions.AddOnAmt10 });
                        }
                        else
                        {
                            _addonAdjustmentsReturnInfo[_form12Data.BillFormInvoiceOptions.AddOnDesc10].Add(_form12Data.BillFormInvoiceOptions.AddOnAmt10);
                        }
                    }
                }
            }
        }

        protected string GetDescrWithAmountFormat(bool isBottomSection)
        {
            if (isBottomSection)
            {
                // Only the bottom section with an option other than "S", "2" or "7" uses the
                // indented 76-column layout; every other case uses the 80-column long layout.
                if (_form12Data.BillFormInvoiceOptions.ClientStatementOption != "S"
                    && _form12Data.BillFormInvoiceOptions.ClientStatementOption != "2"
                    && _form12Data.BillFormInvoiceOptions.ClientStatementOption != "7")
                {
                    return DescrWithAmountFormat;
                }

                return DescrWithAmountLongFormat;
            }

            return DescrWithAmountLongFormat;
        }

        protected string GetDescrOnlyFormat(bool isBottomSection)
        {
            if (isBottomSection)
            {
                // Mirrors GetDescrWithAmountFormat, so description-only rows line up with amount
                // rows in the same section.
                if (_form12Data.BillFormInvoiceOptions.ClientStatementOption != "S"
                    && _form12Data.BillFormInvoiceOptions.ClientStatementOption != "2"
                    && _form12Data.BillFormInvoiceOptions.ClientStatementOption != "7")
                {
                    return DescrFormat;
                }

                return DescrLongFormat;
            }

            return DescrLongFormat;
        }

        protected bool HasComputerChargeOverride
        {
            // Any non-zero ComputerCharge counts as an override, which switches off the detailed
            // RCS add-on and charge lines in the checks below.
            get { return Math.Abs(_form12Data.BillFormInvoiceOptions.ComputerCharge) > double.Epsilon; }
        }

        #region Accessors and Mutators for properties

        protected InvoiceType InvoiceType
        {
            get { return _invoiceType; }
            set { _invoiceType = value; }
        }

        protected BillingFormData Form12Data
        {
            get { return _form12Data; }
            set { _form12Data = value; }
        }

        protected IReturn TaxReturn
        {
            get { return _taxReturn; }
            set { _taxReturn = value; }
        }

        protected ITaxSystemInfo TaxSystemInfo
        {
            get { return _taxSystemInfo; }
            set { _taxSystemInfo = value; }
        }

        protected string ClientId
        {
            get { return _clientID; }
            set { _clientID = value; }
        }

        /// <summary>
        /// Set in the constructor from the tax system's "AliasMap" property.
        /// </summary>
        protected IAliasFormNumberMapper AliasMapper { get; set; }

        protected string PrintLiteCachePath
        {
            get { return _printLiteCachePath; }
            set { _printLiteCachePath = value; }
        }

        protected TaxReturnConfigurationMaster ConfigMaster
        {
            get { return _configmaster; }
            set { _configmaster = value; }
        }

        protected Dictionary<String, List<double>> AddonAdjustmentsReturnInfo
        {
            get { return _addonAdjustmentsReturnInfo; }
            set { _addonAdjustmentsReturnInfo = value; }
        }

        protected Dictionary<String, List<double>> AddonFormsReturnInfo
        {
            get { return _addonFormsReturnInfo; }
            set { _addonFormsReturnInfo = value; }
        }

        protected Dictionary<String, List<double>> AddonAdjustmentsRcsInfo
        {
            get { return _addonAdjustmentsRcsInfo; }
            set { _addonAdjustmentsRcsInfo = value; }
        }

        protected Dictionary<String, List<double>> AddonFormsRcsInfo
        {
            get { return _addonFormsRcsInfo; }
            set { _addonFormsRcsInfo = value; }
        }

        protected CciPricingHelper CciPricing
        {
            get { return _cciPricing; }
            set { _cciPricing = value; }
        }

        protected int ConditionalMaxLines
        {
            get { return _conditionalMaxLines; }
            set { _conditionalMaxLines = value; }
        }

        protected double OriginYHeadingInitialValue
        {
            get { return _originYHeadingInitialValue; }
            set { _originYHeadingInitialValue = value; }
        }

        protected double OriginYCustomLetterheadInitialValue
        {
            get { return _originYCustomLetterheadInitialValue; }
            set { _originYCustomLetterheadInitialValue = value; }
        }

        protected double OriginYInc
        {
            get { return _originYInc; }
            set { _originYInc = value; }
        }

        protected double OriginY
        {
            get { return _originY; }
            set { _originY = value; }
        }

        protected double OriginX
        {
            get { return _originX; }
            set { _originX = value; }
        }

        protected FxModel.FixedPage CurrentFxPage
        {
            get { return _currentFxPage; }
            set { _currentFxPage = value; }
        }

        protected FxModel.FixedDocument BillingReportFxDocument
        {
            get { return _billingReportFxDocument; }
            set { _billingReportFxDocument = value; }
        }

        protected int TotalFeeLength
        {
            get { return _totalFeeLength; }
            set { _totalFeeLength = value; }
        }

        protected double TotalFee
        {
            get { return _totalFee; }
            set { _totalFee = value; }
        }

        protected List<MELRILIX.Print.Entities.PrintForm> BillableForms
        {
            get { return _billableForms; }
            set { _billableForms = value; }
        }

        protected StringBuilder Content
        {
            get { return _content; }
            set { _content = value; }
        }

        protected string Offset
        {
            get { return _offset; }
        }

        protected System.Windows.Documents.FixedPage CurrentPage
        {
            get { return _currentPage; }
            set { _currentPage = value; }
        }

        protected int PageCount
        {
            get { return _pageCount; }
            set { _pageCount = value; }
        }
        #endregion
        /// <summary>
        /// Check if the specific type element need to display on invoice regarding on user preference.
        /// </summary>
        /// <param name="type"></param>
        /// <returns>
        /// true: need to display on invoice
        /// false: need NOT to display on invoice
        /// </returns>
        protected bool NeedsDisplay(InvoiceOutputType type)
        {
            // Option "5" suppresses every line type, whatever the other settings.
            string clientStatementOption = _form12Data.BillFormInvoiceOptions.ClientStatementOption;
            if (clientStatementOption == "5") return false;

            switch (type)
            {
                // Return-level add-on forms and adjustments are shown under every option except
                // "5".
                case InvoiceOutputType.ReturnAddonForm:
                case InvoiceOutputType.ReturnAddonAdjustment:
                    return true;
                case InvoiceOutputType.RcsAddonForm:
                case InvoiceOutputType.RcsAddonAdjustment:
                case InvoiceOutputType.RecordCharge:
                case InvoiceOutputType.AssetCharge:
                case InvoiceOutputType.K1Charge:
                    // RCS add-ons and the record, asset and K-1 charges are shown only under
                    // options "3", "4", "8" and "9", and only without a computer-charge override.
                    return !(HasComputerChargeOverride) &&
                           (clientStatementOption == "3" || clientStatementOption == "8" || clientStatementOption == "4" || clientStatementOption == "9");
                    /* "3": Detail: detailed format specific
                     * "4": Detail plus totals
                     * "8": Separate Preparer Detail
                     * "9": Computer charge plus detailed
                     */
                case InvoiceOutputType.Form:
                    // Form lines are shown under every option except "2", "7" and "5", whether or
                    // not there is an override.
                    return clientStatementOption != "2" && clientStatementOption != "7";
                default:
                    return false;
            }
        }

        /// <summary>
        /// Check if the specific type element need to be included in the Total.
        /// </summary>
        /// <param name="type"></param>
        /// <returns>
        /// true: need to be included in the Total.
        /// false: NOT to be included in the Total.
        /// </returns>
        protected bool NeedsIncludeInTotal(InvoiceOutputType type)
        {
            string clientStatementOption = this._form12Data.BillFormInvoiceOptions.ClientStatementOption;
            if (clientStatementOption == "5")
            {
                return false;
            }
            switch (type)
            {
                case InvoiceOutputType.ReturnAddonForm:
                    // Return add-on forms count toward the total unless a computer charge
                    // overrides them, but options "S", "2" and "7" count them even then; with an
                    // override of 150 and option "3" they are left out.
                    return !HasComputerChargeOverride || clientStatementOption == "S" || clientStatementOption == "2" || clientStatementOption == "7";
                case InvoiceOutputType.ReturnAddonAdjustment:
                    return true;
                case InvoiceOutputType.RcsAddonForm:
                case InvoiceOutputType.RcsAddonAdjustment:
                case InvoiceOutputType.RecordCharge:
                // Form lines are totaled under the same rule as RCS add-ons and charges, although
                // NeedsDisplay gives them their own case.
                case InvoiceOutputType.Form:
                case InvoiceOutputType.AssetCharge:
                case InvoiceOutputType.K1Charge:
                    return !HasComputerChargeOverride &&
                           (clientStatementOption == "3" ||
                           clientStatementOption == "8" ||
                           clientStatementOption == "4" ||
                           clientStatementOption == "9");
                    /* "3": Detail: detailed format specific
                     * "4": Detail plus totals
                     * "8": Separate Preparer Detail
                     * "9": Computer charge plus detailed
                     */
                default:
                    return false;
            }
        }

        /// <summary>
        /// Check if the specific type element need to display amount on invoice regarding on user preference
        /// </summary>
        /// <param name="type"></param>
        /// <returns>
        /// true: display
        /// false: NOT display
        /// </returns>
        protected bool NeedsDisplayAmount(InvoiceOutputType type)
        {
            string clientStatementOption = this._form12Data.BillFormInvoiceOptions.ClientStatementOption;
            if (clientStatementOption == "5")
            {
                return false;
            }
            switch (type)
            {
                case InvoiceOutputType.ReturnAddonAdjustment:
                    return true;
                case InvoiceOutputType.ReturnAddonForm:
                    // Return add-on form amounts are shown under "S", "2" and "7" always, and
                    // under "3" and "8" only without an override; under "4" and "9" the line is
                    // printed without its amount.
                    return clientStatementOption == "S" ||
                           clientStatementOption == "2" ||
                           clientStatementOption == "7" ||
                           !HasComputerChargeOverride && (clientStatementOption == "3" || clientStatementOption == "8");
                case InvoiceOutputType.RcsAddonForm:
                    // RCS add-on forms and the charges show amounts only under "3" and "8" without
                    // an override, while RCS adjustments below also show them under "4" and "9".
                    return !HasComputerChargeOverride && (clientStatementOption == "3" || clientStatementOption == "8");
                case InvoiceOutputType.RcsAddonAdjustment:
                    return !HasComputerChargeOverride &&
                           (clientStatementOption == "3" ||
                           clientStatementOption == "8" ||
                           clientStatementOption == "4" ||
                           clientStatementOption == "9");
                case InvoiceOutputType.RecordCharge:
                case InvoiceOutputType.Form:
                case InvoiceOutputType.AssetCharge:
                case InvoiceOutputType.K1Charge:
                    return !HasComputerChargeOverride && (clientStatementOption == "3" || clientStatementOption == "8");
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks for the end of the page when building a billing invoice.
        /// </summary>
        protected void CheckForEndOfPageIfBillingInvoice()
        {
            // Page breaks happen only when the runtime type is BillingInvoiceBuilder; for other
            // builders rows keep accumulating on the current page.
            var builder = this as BillingInvoiceBuilder;
            if (builder != null)
            {
                builder.CheckForEndOfPage();
            }
        }
        /// <summary>
        /// Check if there are add-on forms regarding on user preference
        /// </summary>
        /// <returns></returns>
        protected bool HasAddOnForms()
        {
            if (this._form12Data.BillFormInvoiceOptions.ClientStatementOption == "5")
            {
                return false;
            }
            if ((NeedsDisplay(InvoiceOutputType.RcsAddonForm))
                && this._addonFormsRcsInfo != null
                && this._addonFormsRcsInfo.Any())
            {
                // RCS forms are checked first; if they are displayable and present, the answer
                // comes from them alone and return-level forms are not looked at. Each list
                // InitAddonFormsAndAdjustments creates holds at least one amount, so a non-empty
                // dictionary yields true.
                return this._addonFormsRcsInfo.SelectMany(kvp => kvp.Value).Any();
            }
            if (NeedsDisplay(InvoiceOutputType.ReturnAddonForm)
                && this._addonFormsReturnInfo != null
                && this._addonFormsReturnInfo.Any())
            {
                return this._addonFormsReturnInfo.SelectMany(kvp => kvp.Value).Any();
            }
            return false;
        }

        /// <summary>
        /// Check if there are add-on adjustments regarding on user preference
        /// </summary>
        /// <returns></returns>
        protected bool HasAddOnAdjustments()
        {
            if (this._form12Data.BillFormInvoiceOptions.ClientStatementOption == "5")
            {
                return false;
            }
            // NeedsDisplay gives the same result for RcsAddonForm and RcsAddonAdjustment, so RCS
            // adjustments are gated by the same options as RCS forms.
            if (NeedsDisplay(InvoiceOutputType.RcsAddonForm)
                && this._addonAdjustmentsRcsInfo != null
                && this._addonAdjustmentsRcsInfo.Any())
            {
                return this._addonAdjustmentsRcsInfo.SelectMany(kvp => kvp.Value).Any();
            }
            if (NeedsDisplay(InvoiceOutputType.ReturnAddonAdjustment)
                 && this._addonAdjustmentsReturnInfo != null
                 && this._addonAdjustmentsReturnInfo.Any())
            {
                return this._addonAdjustmentsReturnInfo.SelectMany(kvp => kvp.Value).Any();
            }
            return false;
        }

        /// <summary>
        /// Process the AddOnForms and reslove the dispay on the case of ClientStatementOption
        /// </summary>
        protected void ProcessAddOnForms()
        {
            if (this._form12Data.BillFormInvoiceOptions.ClientStatementOption == "5")
            {
                return;
            }
            // Both totals are reset first, so running this again does not add the amounts twice.
            this.InvoiceData.RcsAddonFormsTotal = 0;
            this.InvoiceData.ReturnAddonFormsTotal = 0;
            bool includeTotal;
            bool displayAmount;
            // false selects the long 80-column layout for add-on forms whatever the statement
            // option.
            string stringFormat = GetDescrWithAmountFormat(false);
            string descrFormat = GetDescrOnlyFormat(false);
            string content;
            if (NeedsDisplay(InvoiceOutputType.RcsAddonForm)
                && _addonFormsRcsInfo != null
                && _addonFormsRcsInfo.Any())
            {
                includeTotal = NeedsIncludeInTotal(InvoiceOutputType.RcsAddonForm);
                displayAmount = NeedsDisplayAmount(InvoiceOutputType.RcsAddonForm);
                foreach (KeyValuePair<string, List<double>> kvp in _addonFormsRcsInfo)
                {

                    foreach (double feeAmount in kvp.Value)
                    {
                        // A non-zero amount is added to the total when included and printed when
                        // allowed. A zero amount prints the description alone, and if that item
                        // would have been totaled and priced, the invoice total and computer
                        // charge are hidden: option "3" with no override and an amount of 0 sets
                        // both flags to false.
                        if (Math.Abs(feeAmount) > double.Epsilon)
                        {
                            if (includeTotal)
                            {
                                this.InvoiceData.RcsAddonFormsTotal += feeAmount;
                            }
                            content = displayAmount ? string.Format(stringFormat, _offset, kvp.Key, feeAmount) : string.Format(descrFormat, _offset, kvp.Key);
                        }
                        else
                        {
                            if (includeTotal && displayAmount)
                            {
                                this.InvoiceData.DisplayTotal = false;
                                this.InvoiceData.DisplayComputerCharge = false;
                            }
                            content = string.Format(descrFormat, _offset, kvp.Key);
                        }
                        _content.AppendLine(content.ToUpper());
                        // Checked after every row, so a page break can fall between two add-on
                        // lines.
                        CheckForEndOfPageIfBillingInvoice();        
                    }
                }
            }

            if (NeedsDisplay(InvoiceOutputType.ReturnAddonForm)
                && _addonFormsReturnInfo != null
                && _addonFormsReturnInfo.Any())
            {
                // Return-level forms are printed after the RCS ones under the same rules, with
                // their own total and include and amount flags.
                includeTotal = NeedsIncludeInTotal(InvoiceOutputType.ReturnAddonForm);
                displayAmount = NeedsDisplayAmount(InvoiceOutputType.ReturnAddonForm);
                foreach (KeyValuePair<string, List<double>> kvp in _addonFormsReturnInfo)
                {
                    foreach (double feeAmount in kvp.Value)
                    {
                        if (Math.Abs(feeAmount) > double.Epsilon)
                        {
                            if (includeTotal)
                            {
                                this.InvoiceData.ReturnAddonFormsTotal += feeAmount;
                            }
                            content = displayAmount ? string.Format(stringFormat, _offset, kvp.Key, feeAmount) : string.Format(descrFormat, _offset, kvp.Key);
                        }
                        else
                        {
                            if (includeTotal && displayAmount)
                            {
                                this.InvoiceData.DisplayTotal = false;
                                this.InvoiceData.DisplayComputerCharge = false;
                            }
                            content = string.Format(descrFormat, _offset, kvp.Key);
                        }
                        _content.AppendLine(content.ToUpper());
                        CheckForEndOfPageIfBillingInvoice();
                    }
                }
            }
        }

        /// <summary>
        /// Process the AddOn Adjustments and resolve the dispay situation on the cast of ClientStatementOption.
        /// </summary>
        /// <returns></returns>
        protected bool ProcessAddOnAdjustments()
        {
            if (this._form12Data.BillFormInvoiceOptions.ClientStatementOption == "5")
            {
                return false;
            }
            this.InvoiceData.RcsAdjustmentsTotal = 0;
            this.InvoiceData.ReturnAdjustmentsTotal = 0;
            bool includeTotal;
            bool displayAmount;

            // Adjustments use the bottom-section formats, so under option "3" they get the
            // 18-space indent and 15-wide amount column, while under "S", "2" and "7" they keep
            // the long layout.
            string stringFormat = GetDescrWithAmountFormat(true);
            string descrFormat = GetDescrOnlyFormat(true);
            string content;
            bool hasAdj = false;

            if (NeedsDisplay(InvoiceOutputType.RcsAddonForm)
                && _addonAdjustmentsRcsInfo != null
                && _addonAdjustmentsRcsInfo.Any())
            {
                includeTotal = NeedsIncludeInTotal(InvoiceOutputType.RcsAddonAdjustment);
                displayAmount = NeedsDisplayAmount(InvoiceOutputType.RcsAddonAdjustment);
                foreach (KeyValuePair<string, List<double>> kvp in _addonAdjustmentsRcsInfo)
                {
                    foreach (double feeAmount in kvp.Value)
                    {
                        if (Math.Abs(feeAmount) > double.Epsilon)
                        {
                            if (includeTotal)
                            {
                                this.InvoiceData.RcsAdjustmentsTotal += feeAmount;
                            }
                            content = displayAmount ? string.Format(stringFormat, _offset, kvp.Key, feeAmount) : string.Format(descrFormat, _offset, kvp.Key);
                        }
                        else
                        {
                            // A zero adjustment hides only the invoice total; unlike add-on forms,
                            // it leaves the computer charge visible.
                            if (includeTotal && displayAmount)
                            {
                                this.InvoiceData.DisplayTotal = false;
                            }
                            content = string.Format(descrFormat, _offset, kvp.Key);
                        }
                        _content.AppendLine(content.ToUpper());
                        CheckForEndOfPageIfBillingInvoice();
                    }
                }
                // Set once a section has been entered; its dictionary is non-empty, so at least
                // one row was written.
                hasAdj = true;
            }

            if (NeedsDisplay(InvoiceOutputType.ReturnAddonAdjustment)
                && _addonAdjustmentsReturnInfo != null
                && _addonAdjustmentsReturnInfo.Any())
            {
                includeTotal = NeedsIncludeInTotal(InvoiceOutputType.ReturnAddonAdjustment);
                displayAmount = NeedsDisplayAmount(InvoiceOutputType.ReturnAddonAdjustment);
                foreach (KeyValuePair<string, List<double>> kvp in _addonAdjustmentsReturnInfo)
                {
                    foreach (double feeAmount in kvp.Value)
                    {
                        if (Math.Abs(feeAmount) > double.Epsilon)
                        {
                            if (includeTotal)
                            {
                                this.InvoiceData.ReturnAdjustmentsTotal += feeAmount;
                            }
                            content = displayAmount ? string.Format(stringFormat, _offset, kvp.Key, feeAmount) : string.Format(descrFormat, _offset, kvp.Key);
                        }
                        else
                        {
                            if (includeTotal && displayAmount)
                            {
                                this.InvoiceData.DisplayTotal = false;
                            }
                            content = string.Format(descrFormat, _offset, kvp.Key);
                        }
                        _content.AppendLine(content.ToUpper());
                        CheckForEndOfPageIfBillingInvoice();
                    }
                }
                hasAdj = true;
            }
            // Tells the caller whether any adjustment rows were written; option "5" and empty or
            // undisplayable sources give false.
            return hasAdj;
        }
        
        /// <summary>
        /// Process RecordCharge, DeprAssetsCharge(for corp only) and K1Charge(for trust&estate only)
        /// </summary>
        protected void ProcessCharges()
        {
            string content;
            // The fee is count times unit charge: 12 records at 0.50 give 6.00, printed as "RECORD
            // CHARGE AT $0.50 EACH FOR 12 RECORDS" with 6.00 in the amount column. A zero fee
            // prints nothing and adds nothing.
            double fee = this.InvoiceData.RecordCount * this.InvoiceData.RecordCharge;
            if (Math.Abs(fee) > double.Epsilon)
            {
                if (NeedsIncludeInTotal(InvoiceOutputType.RecordCharge))
                {
                    // ChargesTotal is only added to here and never reset, so the charges are
                    // processed once per invoice to keep it correct.
                    this.InvoiceData.ChargesTotal += fee;
                }
                if (NeedsDisplay(InvoiceOutputType.RecordCharge))
                {
                    content = string.Format("RECORD CHARGE AT ${0:0.00} EACH FOR {1} RECORDS", this.InvoiceData.RecordCharge, this.InvoiceData.RecordCount);
                    if (NeedsDisplayAmount(InvoiceOutputType.RecordCharge))
                    {
                        content = string.Format(DescrWithAmountLongFormat, _offset, content, fee);
                    }
                    else
                    {
                        // Without an amount, the -10 alignment only pads texts shorter than 10
                        // characters, so the row is in effect the offset followed by the text.
                        content = string.Format("{0}{1,-10}", _offset, content);
                    }
                    _content.AppendLine(content);
                    CheckForEndOfPageIfBillingInvoice();
                }
            }
            // Asset charge follows the record-charge rules with DeprAssetsCount times AssetCharge:
            // 4 assets at 2.50 give 10.00.
            fee = this.InvoiceData.DeprAssetsCount * this.InvoiceData.AssetCharge;
            if (Math.Abs(fee) > double.Epsilon)
            {
                if (NeedsIncludeInTotal(InvoiceOutputType.AssetCharge))
                {
                    this.InvoiceData.ChargesTotal += fee;
                }
                if (NeedsDisplay(InvoiceOutputType.AssetCharge))
                {
                    content = string.Format("ASSET CHARGE AT ${0:0.00} EACH FOR {1} ASSETS", this.InvoiceData.AssetCharge, this.InvoiceData.DeprAssetsCount);
                    if (NeedsDisplayAmount(InvoiceOutputType.AssetCharge))
                    {
                        content = string.Format(DescrWithAmountLongFormat, _offset, content, fee);
                    }
                    else
                    {
                        content = string.Format("{0}{1,-10}", _offset, content);
                    }
                    _content.AppendLine(content);
                    CheckForEndOfPageIfBillingInvoice();
                }
            }

            // K-1 charge follows the same rules with NumberOfExtraK1 times K1Charge: 3 extra K-1s
            // at 5.00 give 15.00.
            fee = this.InvoiceData.NumberOfExtraK1 * this.InvoiceData.K1Charge;
            if (Math.Abs(fee) > double.Epsilon)
            {
                if (NeedsIncludeInTotal(InvoiceOutputType.K1Charge))
                {
                    this.InvoiceData.ChargesTotal += fee;
                }
                if (NeedsDisplay(InvoiceOutputType.K1Charge))
                {
                    content = string.Format("K-1 CHARGE AT ${0:0.00} EACH FOR {1} K-1s", this.InvoiceData.K1Charge, this.InvoiceData.NumberOfExtraK1);
                    if (NeedsDisplayAmount(InvoiceOutputType.K1Charge))
                    {
                        content = string.Format(DescrWithAmountLongFormat, _offset, content, fee);
                    }
                    else
                    {
                        content = string.Format("{0}{1,-10}", _offset, content);
                    }
                    _content.AppendLine(content);
                    CheckForEndOfPageIfBillingInvoice();
                }
            }
        }

        public double GetFeeMultiplier()
        {

            // Returns DTXUTXComputerCharge for any option other than "3" and "8" when that charge
            // is non-zero, and 0.00 otherwise; option "4" with 75 gives 75, option "3" with 75
            // gives 0.
            string cso = _form12Data.BillFormInvoiceOptions.ClientStatementOption;

            if (cso != "3" && cso != "8" && Math.Abs(InvoiceData.DTXUTXComputerCharge - 0.0) > double.Epsilon)
                return InvoiceData.DTXUTXComputerCharge;

            return 0.00;
        }

        protected void SetInvoiceAmountStatus(double amount)
        {
            // Records the amount as the transmittal letter amount with status
            // ReflectedOnClientInvoice, the configured billing description and the current local
            // time; the preparer info's PracticeInvoiceAmount and its Config must be present.
            IPracticeInvoiceAmountStatus invoiceAmountStatus = new PracticeInvoiceAmountStatus(amount, PracticeInvoiceAmountStatusEnum.ReflectedOnClientInvoice, TaxReturn.CDSData.TaxPreparerInfo.PracticeInvoiceAmount.Config.BillingTrnDesc, DateTime.Now);
            TaxReturn.CDSData.TaxPreparerInfo.PracticeInvoiceAmount.SetStatus(PracticeInvoiceAmountStatusTypeEnum.TransmittalLetterAmount, invoiceAmountStatus);
        }

        #region IDisposable Members

        public void Dispose()
        {
            // The standard dispose pattern: Dispose(true) runs, then finalization is suppressed
            // for this instance.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_billingReportFxDocument")]
        protected virtual void Dispose(bool disposing)
        {
            // Only records that disposal happened, so repeated calls return at once; no field,
            // including the document, is released here.
            if (_disposed) { return; }
            _disposed = true;
        }

        private bool _disposed;

        #endregion
    }
}
