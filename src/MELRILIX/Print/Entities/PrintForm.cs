using System.Collections.Generic;
using MELRILIX.Print.PrintPrepare;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// A form of the return as the print jobs see it: which copies print it and in what order, its
    /// work-paper flags, its unit, entity and sheet, its statements, and how it is rendered.
    /// </summary>
    public class PrintForm : IPrintForm
    {
        public PrintForm()
        {
            Name = MenuName = LongMenuName = string.Empty;
            UnitCode = UnitGSet = EntityGroupSeq = string.Empty;
            PrintCategories = PrintSubCategories = PrintGroups = string.Empty;
            FullGovtForm = OverflowParentFormName = PartnerID = PartnerName = TopBottomBothLine = string.Empty;
            ListStatementInfo = new List<StatementInfo>();
            StatementNumberList = new List<int>();
            StatementInfo = new StatementInfo();
        }

        /// <summary>
        /// Copies every property of <paramref name="source"/>. The statement info and the lists
        /// are copied too, so the copy can be numbered on its own (another entity, sheet or copy);
        /// the parent form, the laser pages and the attached-PDF info are shared.
        /// </summary>
        public PrintForm(PrintForm source)
        {
            Name = source.Name;
            MenuName = source.MenuName;
            LongMenuName = source.LongMenuName;
            FormNumber = source.FormNumber;
            FormType = source.FormType;
            SpecialFormType = source.SpecialFormType;
            UnitCode = source.UnitCode;
            UnitGSet = source.UnitGSet;
            TaxUnit = source.TaxUnit;
            CurrentEntity = source.CurrentEntity;
            CurrentSheet = source.CurrentSheet;
            EntityGroupSeq = source.EntityGroupSeq;
            SubScriptIntID = source.SubScriptIntID;
            LiteFileName = source.LiteFileName;
            LetterGUID = source.LetterGUID;
            LetterTemplateGUID = source.LetterTemplateGUID;
            ExternalObjectId = source.ExternalObjectId;
            WaterMarkVoucher = source.WaterMarkVoucher;

            AccountantForm = source.AccountantForm;
            ClientForm = source.ClientForm;
            GovernmentForm = source.GovernmentForm;
            K1Form = source.K1Form;
            FullGovtForm = source.FullGovtForm;
            AccountantWP = source.AccountantWP;
            ClientWP = source.ClientWP;
            GovernmentWP = source.GovernmentWP;
            K1WP = source.K1WP;
            PrepPrintWP = source.PrepPrintWP;
            AcctPrintProperty = source.AcctPrintProperty;
            ClientPrintProperty = source.ClientPrintProperty;
            GovtPrintProperty = source.GovtPrintProperty;
            K1PrintProperty = source.K1PrintProperty;

            AccountantCopyOrderNumber = source.AccountantCopyOrderNumber;
            ClientCopyOrderNumber = source.ClientCopyOrderNumber;
            GovernmentCopyOrderNumber = source.GovernmentCopyOrderNumber;
            GovtEfileCopyOrderNumber = source.GovtEfileCopyOrderNumber;
            K1CopyOrderNumber = source.K1CopyOrderNumber;
            K1PackageOrderNumber = source.K1PackageOrderNumber;
            PrepareCopyOrderNumber = source.PrepareCopyOrderNumber;
            FedCityStateOrderNumber = source.FedCityStateOrderNumber;

            PrintCategories = source.PrintCategories;
            PrintSubCategories = source.PrintSubCategories;
            PrintGroups = source.PrintGroups;
            FormIssueStmtType = source.FormIssueStmtType;
            IsFedAttachmentForm = source.IsFedAttachmentForm;
            IsK1Form = source.IsK1Form;
            IsK3Form = source.IsK3Form;
            IsBetweenStartAndEndK1S = source.IsBetweenStartAndEndK1S;
            IsWPFlagResetByModForte = source.IsWPFlagResetByModForte;
            IsOverflowingToItSelf = source.IsOverflowingToItSelf;
            OverflowParentFormName = source.OverflowParentFormName;
            ParentForm = source.ParentForm;
            PartnerID = source.PartnerID;
            PartnerName = source.PartnerName;
            TopBottomBothLine = source.TopBottomBothLine;
            SuppressLn65NPageNumber = source.SuppressLn65NPageNumber;
            PageNumber = source.PageNumber;
            LaserPages = source.LaserPages;
            UserAttachedPdfInfo = source.UserAttachedPdfInfo;

            StatementInfo = source.StatementInfo == null ? null : new StatementInfo(source.StatementInfo);
            StatementNumber = source.StatementNumber;
            StatementNumberList = source.StatementNumberList == null ? null : new List<int>(source.StatementNumberList);
            ListStatementInfo = source.ListStatementInfo == null ? null : source.ListStatementInfo.ConvertAll(info => new StatementInfo(info));
        }

        #region Identity

        public string Name { get; set; }

        public string MenuName { get; set; }

        public string LongMenuName { get; set; }

        public ushort FormNumber { get; set; }

        public PrintFormType FormType { get; set; }

        /// <summary>For a special form: the report it stands for.</summary>
        public SpecialFormType SpecialFormType { get; set; }

        /// <summary>Unit code ("FD" federal, a state or city code).</summary>
        public string UnitCode { get; set; }

        /// <summary>Unit whose GSet (print set) the form prints under, when not its own unit.</summary>
        public string UnitGSet { get; set; }

        /// <summary>Tax unit of a letter, as the correspondence service knows it.</summary>
        public string TaxUnit { get; set; }

        public uint CurrentEntity { get; set; }

        public int CurrentSheet { get; set; }

        /// <summary>Entity sequence group of the form (a letter groups entities for statements).</summary>
        public string EntityGroupSeq { get; set; }

        /// <summary>Instance id of a federal attachment among its overflow sheets.</summary>
        public int SubScriptIntID { get; set; }

        public string LiteFileName { get; set; }

        public string LetterGUID { get; set; }

        public string LetterTemplateGUID { get; set; }

        /// <summary>Id (a GUID string) of the external object the form prints.</summary>
        public string ExternalObjectId { get; set; }

        public bool WaterMarkVoucher { get; set; }

        #endregion

        #region Print flags per copy

        /// <summary>Print flag of the accountant's copy ("Y", "N", "Z"...).</summary>
        public string AccountantForm { get; set; }

        public string ClientForm { get; set; }

        public string GovernmentForm { get; set; }

        public string K1Form { get; set; }

        /// <summary>Print flag of the full e-file government copy.</summary>
        public string FullGovtForm { get; set; }

        /// <summary>Work-paper flag of the accountant's copy: set when statements flush behind the form.</summary>
        public string AccountantWP { get; set; }

        public string ClientWP { get; set; }

        public string GovernmentWP { get; set; }

        public string K1WP { get; set; }

        /// <summary>Work-paper flag of the prepared copy.</summary>
        public string PrepPrintWP { get; set; }

        public PrintFormProperty AcctPrintProperty { get; set; }

        public PrintFormProperty ClientPrintProperty { get; set; }

        public PrintFormProperty GovtPrintProperty { get; set; }

        public PrintFormProperty K1PrintProperty { get; set; }

        #endregion

        #region Order per copy (0 = not in the copy)

        public int AccountantCopyOrderNumber { get; set; }

        public int ClientCopyOrderNumber { get; set; }

        public int GovernmentCopyOrderNumber { get; set; }

        public int GovtEfileCopyOrderNumber { get; set; }

        public int K1CopyOrderNumber { get; set; }

        public int K1PackageOrderNumber { get; set; }

        public int PrepareCopyOrderNumber { get; set; }

        public int FedCityStateOrderNumber { get; set; }

        #endregion

        #region Categories, K-1, overflow

        /// <summary>Print categories, e.g. "K1P", "EST", "EXC".</summary>
        public string PrintCategories { get; set; }

        public string PrintSubCategories { get; set; }

        public string PrintGroups { get; set; }

        public IssueStatementType FormIssueStmtType { get; set; }

        public bool IsFedAttachmentForm { get; set; }

        public bool IsK1Form { get; set; }

        public bool IsK3Form { get; set; }

        /// <summary>True for forms between the K-1 start and end forms of the return.</summary>
        public bool IsBetweenStartAndEndK1S { get; set; }

        public bool IsWPFlagResetByModForte { get; set; }

        public bool IsOverflowingToItSelf { get; set; }

        /// <summary>For an overflow sheet: the name of the form it continues.</summary>
        public string OverflowParentFormName { get; set; }

        /// <summary>For a statement form: the form whose statements it prints.</summary>
        public PrintForm ParentForm { get; set; }

        public string PartnerID { get; set; }

        public string PartnerName { get; set; }

        #endregion

        #region Rendering

        /// <summary>Where the form's control lines go: "T" top only, "B" bottom, "N" none; empty follows the return.</summary>
        public string TopBottomBothLine { get; set; }

        public bool SuppressLn65NPageNumber { get; set; }

        /// <summary>Page number of the first page; -99 marks a form that is not numbered.</summary>
        public int PageNumber { get; set; }

        public List<LaserPage> LaserPages { get; set; }

        public UserAttachedPdfInfo UserAttachedPdfInfo { get; set; }

        #endregion

        #region Statements

        public StatementInfo StatementInfo { get; set; }

        /// <summary>For a statement form: the lowest statement number it prints.</summary>
        public int StatementNumber { get; set; }

        public List<int> StatementNumberList { get; set; }

        /// <summary>For a statement form: the statements it prints.</summary>
        public List<StatementInfo> ListStatementInfo { get; set; }

        #endregion

        /// <summary>
        /// The unit whose GSet applies to the form: its unit GSet when it has one, else its own
        /// unit code.
        /// </summary>
        public string GetUnitGSetCode()
        {
            return string.IsNullOrWhiteSpace(UnitGSet) ? UnitCode : UnitGSet.Trim();
        }
    }
}
