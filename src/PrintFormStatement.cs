using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;

using MELRILIX.Print.Entities;
using MELRILIX.Tax.Library.Shared;


namespace MELRILIX.Print.Printing.Classes
{
    public class PrintFormStatement : IFormStatementCollationController, IDisposable
    {
        //Cache of forms that contain statements
        private List<StatementInfo> _lstFormHasStatement = null;
        //Cache of K-1 forms that contain statements
        private List<StatementInfo> _lstK1FormHasStatement = null;
        //Cache of printable forms
        private List<PrintForm> _lstPrintableFormCopy = null;
        //Collection of all printable forms from the official list
        private List<IPrintForm> _lstPrintableForm = null;
        //Collection of FSC root PrintForms
        private List<IPrintForm> _lstFSCRootPrintForm = null;
        //indicates if all forms refer to brand F Unit. Used for government copy collation only.
        private bool _FullGovt = false;
        //forms will be named in behind this form
        private bool _behindForm = false;
        //copy type
        private CopyTypeOptions _copyType = CopyTypeOptions.TaxDC;
        //storing the printed form order
        private int _printFormOrder = 0;
        //indicator that states if it is necessary to update the prinatble form list
        bool _updateRequire = false;
        //tax return object
        private IReturn _returnObject = null;
        //tax year
        private int _taxYear = 0;
        //footer line for printing
        private string _FooterLine = string.Empty;

        public PrintFormStatement(IReturn returnObject, List<IPrintForm> lstPForm, bool oneStatement, bool behindForm)
        {
            _returnObject = returnObject;
            _taxYear = returnObject.GetTaxSystem().TaxSystemInfo.Year;

            _lstPrintableForm = lstPForm;
            _lstFSCRootPrintForm = null;

            OneStatement = oneStatement;
            _behindForm = behindForm;

            _lstPrintableFormCopy = new List<PrintForm>();
            // A separate list over the same form objects. Sorting it leaves the shared list's
            // order alone, but order changes are seen by both. The cast throws if an entry is not
            // a PrintForm.
            _lstPrintableFormCopy.AddRange(_lstPrintableForm.Cast<PrintForm>().ToList());
        }

        //statement directory cache
        private Dictionary<String, List<PrintForm>> m_getStatBucket = new Dictionary<string, List<PrintForm>>();

        //current forms directory cache
        private Dictionary<String, PrintForm> m_crtStatBucket = new Dictionary<string, PrintForm>();

        #region properties

        /// <summary>
        /// Statement will be placed behind form if is true.
        /// </summary>
        public bool BehindForm { get { return _behindForm; } }

        /// <summary>
        /// The copy type which is going to be collated.
        /// </summary>
        public CopyTypeOptions CopyType
        {
            get { return _copyType; }
            set { _copyType = value; }
        }

        /// <summary>
        /// The order number assgined to the statement forms when collating.
        /// </summary>
        public int PrintFormOrder
        {
            get { return _printFormOrder; }
            set { _printFormOrder = value; }
        }

        /// <summary>
        /// A boolean value to indicates the requirement to update the printable form list
        /// </summary>
        public bool UpdateRequire { get { return _updateRequire; } }

        /// <summary>
        /// The list that stores all the forms that contain statements.
        /// </summary>
        protected List<StatementInfo> LstFormHasStatement
        {
            get { return _lstFormHasStatement; }
            set { _lstFormHasStatement = value; }
        }

        /// <summary>
        /// The list that stores all the K-1 forms that contain statements.
        /// </summary>
        protected List<StatementInfo> LstK1FormHasStatement
        {
            get { return _lstK1FormHasStatement; }
            set { _lstK1FormHasStatement = value; }
        }

        /// <summary>
        /// A cached list of the forms to be printed.
        /// </summary>
        protected List<PrintForm> LstPrintableFormCopy
        {
            get { return _lstPrintableFormCopy; }
            set { _lstPrintableFormCopy = value; }
        }

        /// <summary>
        /// Copy of the print form collection, this list is obtained from the constructor.
        /// </summary>
        protected List<IPrintForm> LstPrintableForm
        {
            get { return _lstPrintableForm; }
            set { _lstPrintableForm = value; }
        }

        /// <summary>
        /// Determines whether the all the statements are placed in only one statement form.
        /// </summary>
        protected bool OneStatement { get; set; }
        #endregion

        #region Private and Protected Methods

        /// <summary>
        /// Gets the copy type order Property.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <returns></returns>
        protected PropertyInfo GetPrintFormType(CopyTypeOptions copyType)
        {
            Type printFormType = typeof(PrintForm);
            return printFormType.GetProperty(PrintFormHelper.GetCopyTypeOrder(copyType));
        }

        /// <summary>
        /// Gets the print form property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        protected PropertyInfo GetPrintFormProperty(string propertyName)
        {
            Type printFormType = typeof(PrintForm);
            return printFormType.GetProperty(propertyName);
        }

        /// <summary>
        /// Initializes the collation data.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <param name="unit">The unit.</param>
        /// <param name="printGroup">The print group.</param>
        /// <param name="isFedAttachment">if set to <c>true</c> [is fed attachment].</param>
        protected void InitCollation(CopyTypeOptions copyType, out string unit, out string printGroup, out bool isFedAttachment)
        {
            PrintForm pForm = null;
            IOrderedEnumerable<PrintForm> orderedList = null;
            // The first form is the one with the lowest positive order number for the copy type.
            // FullEfile uses the government order unless the return has brand F units. The prepare
            // copy, and any case with no match, gets empty strings and false.
            switch (copyType)
            {
                case CopyTypeOptions.TaxDC:
                case CopyTypeOptions.NTFDC:
                    orderedList = _lstPrintableFormCopy.Where(form => form.AccountantCopyOrderNumber > 0).OrderBy(form => form.AccountantCopyOrderNumber);
                    if (orderedList != null && orderedList.Count() > 0)
                    {
                        pForm = orderedList.First();
                    }
                    break;
                case CopyTypeOptions.GovDC:
                    orderedList = _lstPrintableFormCopy.Where(form => form.GovernmentCopyOrderNumber > 0).OrderBy(form => form.GovernmentCopyOrderNumber);
                    if (orderedList != null && orderedList.Count() > 0)
                    {
                        pForm = orderedList.First();
                    }
                    break;
                case CopyTypeOptions.FullEfile:
                    if (!_returnObject.HasBrandFUnits())
                    {
                        orderedList = _lstPrintableFormCopy.Where(form => form.GovernmentCopyOrderNumber > 0).OrderBy(form => form.GovernmentCopyOrderNumber);
                        if (orderedList != null && orderedList.Count() > 0)
                        {
                            pForm = orderedList.First();
                        }
                    }
                    else
                    {
                        orderedList = _lstPrintableFormCopy.Where(form => form.GovtEfileCopyOrderNumber > 0).OrderBy(form => form.GovtEfileCopyOrderNumber);
                        if (orderedList != null && orderedList.Count() > 0)
                        {
                            pForm = orderedList.First();
                        }
                    }
                    break;
                case CopyTypeOptions.ClientCopy:
                    orderedList = _lstPrintableFormCopy.Where(form => form.ClientCopyOrderNumber > 0).OrderBy(form => form.ClientCopyOrderNumber);
                    if (orderedList != null && orderedList.Count() > 0)
                    {
                        pForm = orderedList.First();
                    }
                    break;
                case CopyTypeOptions.K1DC:
                    orderedList = _lstPrintableFormCopy.Where(form => form.K1CopyOrderNumber > 0).OrderBy(form => form.K1CopyOrderNumber);
                    if (orderedList != null && orderedList.Count() > 0)
                    {
                        pForm = orderedList.First();
                    }
                    break;
                case CopyTypeOptions.K1PDC:
                    orderedList = _lstPrintableFormCopy.Where(form => form.K1PackageOrderNumber > 0).OrderBy(form => form.K1PackageOrderNumber);
                    if (orderedList != null && orderedList.Count() > 0)
                    {
                        pForm = orderedList.First();
                    }
                    break;
            }
            if (pForm != null)
            {
                unit = pForm.UnitCode;
                printGroup = pForm.PrintGroups;
                isFedAttachment = pForm.IsFedAttachmentForm;
            }
            else
            {
                unit = string.Empty;
                printGroup = string.Empty;
                isFedAttachment = false;
            }
        }

        /// <summary>
        /// Determine if it is necessary to reset the statements by unit code
        /// </summary>
        /// <param name="pForm">The current form.</param>
        /// <returns></returns>
        protected bool RequireResetByUnitCode(PrintForm pForm, ref string lastUnitCode)
        {
            // Only published, constructed and virtual work forms can reset. Global issue forms
            // never do.
            bool reset = false;
            if (pForm.FormType == PrintFormType.Published || PrintFormType.BPConstructed == pForm.FormType 
                || PrintFormType.VirtualWorkForm == pForm.FormType)
            {
                string strCurrentUnitCode = GetCurrentUnitCode(pForm, lastUnitCode);
                // This compares the form's own unit code with the last one, not the unit
                // GetCurrentUnitCode returns.
                if(pForm.FormIssueStmtType != IssueStatementType.Global && pForm.UnitCode != lastUnitCode)
                {
                    reset = true;
                }
                lastUnitCode = strCurrentUnitCode;
            }
            return reset;
        }

        /// <summary>
        /// Gets the current unit code.
        /// </summary>
        /// <param name="pForm">The p form.</param>
        /// <param name="strCurUnit">Name of the STR cur unit.</param>
        /// <returns></returns>
        protected string GetCurrentUnitCode(PrintForm pForm, string strCurUnit)
        {
            string strUnit;
            // Fed-attachment Fed forms and Global forms keep the running unit, so they do not
            // start a new unit group. Virtual work forms keep it too.
            if (pForm.FormType == PrintFormType.Published || pForm.FormType == PrintFormType.BPConstructed)
            {
                if (pForm.IsFedAttachmentForm && pForm.FormIssueStmtType == IssueStatementType.Fed)
                {
                    strUnit = strCurUnit;
                }
                else
                    if (pForm.FormIssueStmtType == IssueStatementType.Global)
                    {
                        strUnit = strCurUnit;
                    }
                    else
                    {
                        strUnit = pForm.UnitCode;
                    }
            }
            else
            {
                strUnit = strCurUnit;
            }
            return strUnit;
        }

        /// <summary>
        /// Determines whether the tag form is the end of form according the property in statement info for the specified copy type.
        /// </summary>
        /// <param name="statementInfo">The statement information.</param>
        /// <param name="copyType">Type of the copy.</param>
        /// <returns></returns>
        protected virtual bool IsFormEndByCopyType(PrintForm targetPForm, CopyTypeOptions copyType)
        {
            // The K-1 package and prepare copies never count as a form end.
            bool result = false;
            if (targetPForm.StatementInfo != null)
            {
                if (copyType == CopyTypeOptions.TaxDC || copyType == CopyTypeOptions.NTFDC)
                {
                    result = targetPForm.StatementInfo.IsMainFormEndAcctCopy;
                }
                else if (copyType == CopyTypeOptions.GovDC || CopyTypeOptions.FullEfile == copyType)
                {
                    result = targetPForm.StatementInfo.IsMainFormEndGvtCopy;
                }
                else if (copyType == CopyTypeOptions.ClientCopy)
                {
                    result = targetPForm.StatementInfo.IsMainFormEndClientCopy;
                }
                else if (copyType == CopyTypeOptions.K1DC)
                {
                    result = targetPForm.StatementInfo.IsFormEndPerOccK1Copy;
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the target Print Form to the update list.
        /// </summary>
        /// <param name="listUpdatedForms">The list updated forms.</param>
        /// <param name="targetPForm">The target p form.</param>
        protected void AddForm2UpdateList(List<PrintForm> listUpdatedForms, PrintForm targetPForm, PropertyInfo formOrderProperty)
        {
            // The counter is incremented first, so the first form of a pass gets order 1.
            _printFormOrder++;
            formOrderProperty.SetValue(targetPForm, _printFormOrder, null);
            listUpdatedForms.Add(targetPForm);
        }

        /// <summary>
        /// Assigns the statement form number according to the specified statement info list, and gets all the statement a print form manage.
        /// </summary>
        /// <param name="statementFormList">The statement form list.</param>
        /// <param name="listStatementNumbers">The list statement numbers.</param>
        /// <returns></returns>
        private string AssignStatementFormNumber(List<StatementInfo> statementFormList, List<int> listStatementNumbers)
        {
            // A null or empty list gives an empty string and adds nothing.
            if ((statementFormList == null) || (statementFormList.Count == 0))
                return string.Empty;

            bool blnAllFormsAreChecked = false;

            if (GetPrintSetPropertyByStatementInfoList(statementFormList, _copyType) == PrintFormProperty.Checked)
            {
                blnAllFormsAreChecked = true;
            }

            int count = statementFormList.Count;

            StringBuilder sb = new StringBuilder();
            // With ranges 1–2 and 5–5 this yields "1, 2, 5", and 1, 2 and 5 are added to the list.
            // The separator is left off only before the last list entry's end number.
            for (int i = 0; i < count; i++)
            {
                // Statements Checked for this copy are skipped, unless every statement is Checked,
                // in which case all are numbered.
                if (GetStatementInfoProperty(GetPrintSetPropertyNameByCopyType(_copyType), statementFormList[i]) != PrintFormProperty.Checked || blnAllFormsAreChecked)
                {
                    #region Statement Range
                    for (int j = statementFormList[i].StartStatementNumber; j <= statementFormList[i].EndStatementNumber; j++)
                    {
                        sb.Append(j.ToString());
                        listStatementNumbers.Add(j);
                        if (i <= count && j < statementFormList[count - 1].EndStatementNumber)
                        {
                            sb.Append(", ");
                        }
                    }
                    #endregion
                }
            }
            string strStatementNumber = sb.ToString();
            sb = null;
            return strStatementNumber;
        }

        /// <summary>
        /// The comparison depends on order, element by element, so both lists must be sorted the
        /// same way. Pending lists are sorted by start number before lookup.
        /// </summary>
        private bool AreStatementParentFormsEqual(List<StatementInfo> list1, List<StatementInfo> list2)
        {
            if (list1.Count != list2.Count)
            {
                return false;
            }

            for(int i =0; i < list1.Count; i++)
            {
                if(list1.ElementAt(i).FormNumber != list2.ElementAt(i).FormNumber)
                {
                    return false;
                }

                if(list1.ElementAt(i).Entity != list2.ElementAt(i).Entity)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Determines whether the specified print form is a flush in the specified copy type, that means the statement 
        /// should be continued printed behind the specified print form.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <param name="pForm">The p form.</param>
        /// <returns></returns>
        protected virtual bool FlushStatementByCopyType(CopyTypeOptions copyType, PrintForm pForm)
        {
            bool flushStatement = false;

            // Only published and constructed forms can carry a WP flag. A flag counts when it is
            // non-blank and not "N". The K-1 package copy never flushes here.
            if (pForm.FormType == PrintFormType.BPConstructed || pForm.FormType == PrintFormType.Published)
            {
                switch (copyType)
                {
                    case CopyTypeOptions.TaxDC:
                    case CopyTypeOptions.NTFDC:
                        {
                            if (!string.IsNullOrEmpty(pForm.AccountantWP) && pForm.AccountantWP != "N" && !string.IsNullOrEmpty(pForm.AccountantWP.Trim()))
                            {
                                flushStatement = true;
                            }
                            break;
                        }
                    case CopyTypeOptions.ClientCopy:
                        {
                            if (!string.IsNullOrEmpty(pForm.ClientWP) && pForm.ClientWP != "N" && !string.IsNullOrEmpty(pForm.ClientWP.Trim()))
                            {
                                flushStatement = true;
                            }
                            break;
                        }
                    case CopyTypeOptions.GovDC:
                    case CopyTypeOptions.FullEfile:
                        {
                            if (!string.IsNullOrEmpty(pForm.GovernmentWP) && pForm.GovernmentWP != "N" && !string.IsNullOrEmpty(pForm.GovernmentWP.Trim()))
                            {
                                flushStatement = true;
                            }
                            break;
                        }
                    case CopyTypeOptions.K1DC:
                        {
                            flushStatement = !string.IsNullOrWhiteSpace(pForm.K1WP) && pForm.K1WP != "N";
                            break;
                        }
                    case CopyTypeOptions.PrepareCopy:
                        {
                            if (!string.IsNullOrEmpty(pForm.PrepPrintWP) && pForm.PrepPrintWP != "N" && !string.IsNullOrEmpty(pForm.PrepPrintWP.Trim()))
                            {
                                flushStatement = true;
                            }
                            break;
                        }
                }
            }
            return flushStatement;
        }

        /// <summary>
        /// Creates the statement form using the specified print form, statement info list, and copy type 
        /// with fed attachment and unit code to make the statement match to corresponding parent forms.
        /// </summary>
        /// <param name="pForm">The p form.</param>
        /// <param name="statementFormList">The statement form list.</param>
        /// <param name="isFedAttachment">if set to <c>true</c> [is fed attachment].</param>
        /// <param name="UnitCode">The unit code.</param>
        /// <param name="statementStartIdx">Start index of the statement.</param>
        /// <param name="copyType">Type of the copy.</param>
        /// <returns></returns>
        protected virtual PrintForm CreateStatementForm(PrintForm pForm, List<StatementInfo> statementFormList, bool isFedAttachment, string UnitCode, int statementStartIdx, CopyTypeOptions copyType)
        {
            // K-1 forms whose WP flag was reset return no statement form.
            if (pForm != null && pForm.IsK1Form == true && pForm.IsWPFlagResetByModForte == true)
                return null;

            PrintForm statementForm = new PrintForm();
            statementForm.ListStatementInfo = new List<StatementInfo>();
            statementForm.StatementNumberList = new List<int>();
            statementForm.StatementInfo = new StatementInfo();

            if (statementForm != null)
            {
                string strStatementNumber = AssignStatementFormNumber(statementFormList, statementForm.StatementNumberList);

                // Naming follows the first statement's issue type. A fed-attachment Fed statement
                // is labelled "FD", Multiple uses its unit code, and Global and the rest use GSet.
                if (isFedAttachment && pForm != null && IssueStatementType.Fed == statementFormList[0].FormIssueStmtType)
                {
                    statementForm.LongMenuName = string.Format("{0} Statement(s) {1}", "FD", strStatementNumber);
                    statementForm.MenuName = statementForm.Name = string.Format("{0} Stmts {1}", "FD", strStatementNumber);
                    statementForm.UnitCode = "FD";
                    statementForm.FormIssueStmtType = IssueStatementType.Fed;
                }
                else if (pForm != null && IssueStatementType.Multiple == statementFormList[0].FormIssueStmtType)
                {
                    statementForm.LongMenuName = string.Format("{0} Statement(s) {1}", statementFormList[0].UnitCode, strStatementNumber);
                    statementForm.MenuName = statementForm.Name = string.Format("{0} Stmts {1}", statementFormList[0].UnitCode, strStatementNumber);
                    statementForm.UnitCode = statementFormList[0].UnitCode;
                }
                else if (pForm != null && IssueStatementType.Global == statementFormList[0].FormIssueStmtType)
                {
                    statementForm.LongMenuName = string.Format("{0} Statement(s) {1}", statementFormList[0].GSet, strStatementNumber);
                    statementForm.MenuName = statementForm.Name = string.Format("{0} Stmts {1}", statementFormList[0].GSet, strStatementNumber);
                    statementForm.UnitCode = statementFormList[0].GSet;
                    statementForm.FormIssueStmtType = IssueStatementType.Global;
                }
                else
                {
                    statementForm.LongMenuName = string.Format("{0} Statement(s) {1}", statementFormList[0].GSet, strStatementNumber);
                    statementForm.MenuName = statementForm.Name = string.Format("{0} Stmts {1}", statementFormList[0].GSet, strStatementNumber);
                    statementForm.UnitCode = statementFormList[0].GSet;
                }

                statementForm.FormType = PrintFormType.StatementForm;
                statementForm.StatementInfo.StatementCount = 0;
                // StatementNumber holds the lowest start number so later collations can match this
                // form again.
                statementForm.StatementNumber = statementStartIdx;
                statementForm.AccountantForm = "N";
                statementForm.ClientForm = "N";
                statementForm.GovernmentForm = "N";
                statementForm.K1Form = "N";
                // Statement forms carry form number 0, so their cache key cannot collide with a
                // real form number.
                statementForm.FormNumber = 0;
                if(pForm != null)
                {
                    statementForm.IsK3Form = pForm.IsK3Form;
                }
                else
                {
                    statementForm.IsK3Form = false;
                }
                statementForm.AcctPrintProperty = GetPrintSetPropertyByStatementInfoList(statementFormList, CopyTypeOptions.TaxDC);
                statementForm.GovtPrintProperty = GetPrintSetPropertyByStatementInfoList(statementFormList, CopyTypeOptions.GovDC);
                statementForm.ClientPrintProperty = GetPrintSetPropertyByStatementInfoList(statementFormList, CopyTypeOptions.ClientCopy);
                statementForm.K1PrintProperty = GetPrintSetPropertyByStatementInfoList(statementFormList, CopyTypeOptions.K1DC);
                statementForm.FormIssueStmtType = statementFormList[0].FormIssueStmtType;

                // A statement with an overflow field name is used directly as the form's
                // StatementInfo, replacing the empty one set above.
                if (!string.IsNullOrWhiteSpace(statementFormList[0].OverflowInfoFieldName))
                {
                    statementForm.StatementInfo = statementFormList[0];
                }

                //For some statement overflow result, the locate form must be found.
                foreach (StatementInfo sttInfo in statementFormList)
                {
                    PrintForm curPForm = null;

                    // This finds the form occurrence that owns each statement, using the key
                    // written by UpdateLocalStatementCache. Occurrences missing from the cache add
                    // nothing.
                    string strKey = string.Format("{0}.{1}.{2}.{3}", sttInfo.FormNumber, sttInfo.UnitCode, sttInfo.Entity, sttInfo.Sheet);
                    m_crtStatBucket.TryGetValue(strKey, out curPForm);

                    if (curPForm != null)
                    {
                        if (statementForm.ParentForm == null)
                        {
                            // The first statement with a cached owner becomes the parent. Later
                            // owners only add their categories, groups and partner data.
                            statementForm.ParentForm = curPForm;
                        }
                        // Categories and groups are joined with ", ". A value already contained as
                        // a substring is not added again.
                        if (!string.IsNullOrEmpty(curPForm.PrintCategories) && !statementForm.PrintCategories.Contains(curPForm.PrintCategories))
                        {
                            if (string.IsNullOrEmpty(statementForm.PrintCategories))
                            {
                                statementForm.PrintCategories = curPForm.PrintCategories;
                            }
                            else
                            {
                                statementForm.PrintCategories = statementForm.PrintCategories + ", " + curPForm.PrintCategories;
                            }
                        }
                        if (!string.IsNullOrEmpty(curPForm.PrintGroups) && !statementForm.PrintGroups.Contains(curPForm.PrintGroups))
                        {
                            if (string.IsNullOrEmpty(statementForm.PrintGroups))
                            {
                                statementForm.PrintGroups = curPForm.PrintGroups;
                            }
                            else
                            {
                                statementForm.PrintGroups = statementForm.PrintGroups + ", " + curPForm.PrintGroups;
                            }
                        }

                        if (CopyTypeOptions.PrepareCopy != copyType)
                        {
                            if (String.IsNullOrWhiteSpace(statementForm.PartnerID))
                            {
                                // For the K-1 copy, the partner stored on the statement takes
                                // precedence. The form's partner is the fallback, because the
                                // form's own partner fields may be cleared after prepare-all.
                                string partnerID =
                                    copyType == CopyTypeOptions.K1DC
                                        ? sttInfo.K1PartnerId
                                        : curPForm.PartnerID;

                                statementForm.PartnerID = (!String.IsNullOrWhiteSpace(partnerID))
                                    ? partnerID
                                    : curPForm.PartnerID;
                            }

                            if (String.IsNullOrWhiteSpace(statementForm.PartnerName))
                            {
                                string partnerName =
                                    copyType == CopyTypeOptions.K1DC
                                        ? sttInfo.K1PartnerName
                                        : curPForm.PartnerName;

                                statementForm.PartnerName = (String.IsNullOrWhiteSpace(partnerName))
                                    ? curPForm.PartnerName
                                    : partnerName;
                            }
                        }
                    }
                }
                
                // When no owner was cached, the passed form becomes the parent. At the end-of-list
                // flush that is null.
                if (statementForm.ParentForm == null)
                {
                    statementForm.ParentForm = pForm;
                }

                string strPrintFlagFromStatementInfo = GetPrintFlagFromStatementInfoList(statementFormList);
                // The print flag from the statements is copied only for the accountant, client,
                // government and K-1 copies. Every other copy keeps "N" in these fields.
                switch (copyType)
                {
                    case CopyTypeOptions.TaxDC:
                        statementForm.AccountantForm = strPrintFlagFromStatementInfo;
                        break;
                    case CopyTypeOptions.ClientCopy:
                        statementForm.ClientForm = strPrintFlagFromStatementInfo;
                        break;
                    case CopyTypeOptions.GovDC:
                        statementForm.GovernmentForm = strPrintFlagFromStatementInfo;
                        break;
                    case CopyTypeOptions.K1DC:
                        statementForm.K1Form = strPrintFlagFromStatementInfo;
                        break;
                }

                // Only statements not Checked for the copy being collated go into
                // ListStatementInfo. Each one is a new StatementInfo, so setting IsK1Form does not
                // touch the pending list's object.
                foreach (StatementInfo statementInfoInList in statementFormList)
                {
                    if (GetStatementInfoProperty(GetPrintSetPropertyNameByCopyType(_copyType), statementInfoInList) != PrintFormProperty.Checked)
                    {
                        StatementInfo newStatementInfo = new StatementInfo(statementInfoInList);
                        if (_copyType == CopyTypeOptions.K1DC)
                        {
                            newStatementInfo.IsK1Form = true;
                        }

                        statementForm.ListStatementInfo.Add(newStatementInfo);
                    }
                }
                
                PrintFormHelper.UpdateK1FormLongMenuName(statementForm, _taxYear);
            }

            return statementForm;
        }

        /// <summary>
        /// Gets the print flag applied to the list of statement infor which can print.
        /// It will return N when all of them are N, 
        /// and will return the print flag of the first one otherwise.
        /// </summary>
        /// <param name="statementFormList">The statement form list.</param>
        /// <returns></returns>
        protected string GetPrintFlagFromStatementInfoList(List<StatementInfo>statementFormList)
        {
            // A list where every flag is "N", in any case, gives "N". Otherwise the first entry's
            // flag is used even when that entry is "N".
            if (statementFormList.Where(stmt => stmt.PrintFlag.ToUpper() == "N").Count() == statementFormList.Count())
            {
                return "N";
            }

            return statementFormList[0].PrintFlag;
        }

        /// <summary>
        /// Gets the name  of the part that stores the print set properties in the StatementInfo object
        /// according to the specified copy type.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <returns></returns>
        protected string GetPrintSetPropertyNameByCopyType(CopyTypeOptions copyType)
        {
            // The prepare and K-1 package copies map to no name, so their statements are never
            // treated as Checked.
            string strPrtStatInfo = string.Empty;
            switch (copyType)
            {
                case CopyTypeOptions.TaxDC:
                case CopyTypeOptions.NTFDC:
                    strPrtStatInfo = "AcctPFProperty";
                    break;

                case CopyTypeOptions.GovDC:
                case CopyTypeOptions.FullEfile:
                    strPrtStatInfo = "GovtPFProperty";
                    break;

                case CopyTypeOptions.ClientCopy:
                    strPrtStatInfo = "ClientPFProperty";
                    break;
                case CopyTypeOptions.K1DC:
                    strPrtStatInfo = "K1PrintProperty";
                    break;
            }
            return strPrtStatInfo;
        }

        /// <summary>
        /// Gets property of the specified statement info according to the specified property name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="stmtInfo">The statement info.</param>
        /// <returns></returns>
        protected PrintFormProperty GetStatementInfoProperty(string propertyName, StatementInfo stmtInfo)
        {
            PrintFormProperty prop = PrintFormProperty.Neither;
            if (!string.IsNullOrEmpty(propertyName))
            {
                // Reflection on StatementInfo. Names come only from
                // GetPrintSetPropertyNameByCopyType. An empty name, as for the prepare and K-1
                // package copies, gives Neither.
                prop = (PrintFormProperty)typeof(StatementInfo).GetProperty(propertyName).GetValue(stmtInfo, null);
            }
            return prop;
        }

        /// <summary>
        /// Gets the property resulting from the statements of the list.
        /// It is Checked when all the statements are checked for the copy type.
        /// Otherwise is Neither.
        /// </summary>
        /// <param name="statementFormList">The statement form list.</param>
        /// <param name="copyType">Type of the copy.</param>
        /// <returns></returns>
        protected PrintFormProperty GetPrintSetPropertyByStatementInfoList(List<StatementInfo> statementFormList, CopyTypeOptions copyType)
        {
            PrintFormProperty printFormProp = PrintFormProperty.Neither;
            // An empty list counts as all Checked, because zero matches equals zero entries.
            if (statementFormList.Where(stmt => GetStatementInfoProperty(GetPrintSetPropertyNameByCopyType(copyType), stmt) == PrintFormProperty.Checked).Count()
                == statementFormList.Count())
            {
                printFormProp = PrintFormProperty.Checked;
            }
            return printFormProp;
        }

        /// <summary>
        /// Gets the statement form which has been created before.
        /// Therefore, the overflows can be added to the same statement form, even the overflow and the parent form are printed in differnet group.
        /// </summary>
        /// <param name="pCurPrintForm">The p current print form.</param>
        /// <param name="lstFormHasStatement">The LST form has statement.</param>
        /// <param name="UnitCode">The unit code.</param>
        /// <returns></returns>
        protected PrintForm GetStatementForm(PrintForm pCurPrintForm, List<StatementInfo> lstFormHasStatement, string UnitCode)
        {
            // An empty pending list never matches, because element 0 is needed below.
            if (lstFormHasStatement.Count == 0)
            {
                return null;
            }

            PrintForm result = null;

            if (pCurPrintForm != null)
            {
                // This key must be built the same way as in UpdateLocalStatementCache, or reuse
                // lookups will never hit. Within a bucket, a match needs the same parent forms in
                // the same order and the same first statement number.
                string Key = string.Format("{0}.{1}.{2}.{3}", pCurPrintForm.UnitCode, pCurPrintForm.UnitGSet,
                                                        pCurPrintForm.IsFedAttachmentForm, pCurPrintForm.FormIssueStmtType.GetType().GetEnumName(pCurPrintForm.FormIssueStmtType));

                List<PrintForm> statementsBucket = null;
                if (m_getStatBucket.TryGetValue(Key, out statementsBucket))
                {
                    result = statementsBucket.Find(delegate (PrintForm form)
                                                    {
                                                        return AreStatementParentFormsEqual(form.ListStatementInfo, lstFormHasStatement) 
                                                                && form.StatementNumber == lstFormHasStatement[0].StartStatementNumber;
                                                    });
                }
            }
            else
            {
                // With no current form (the end-of-list flush), the search runs over the whole
                // printable list by unit code instead of the bucket cache.
                result = _lstPrintableForm.Cast<PrintForm>().ToList().Find(delegate(PrintForm form)
                                     {
                                         return form.FormType == PrintFormType.StatementForm && form.UnitCode == UnitCode
                                                && AreStatementParentFormsEqual(form.ListStatementInfo, lstFormHasStatement)
                                                && form.StatementNumber == lstFormHasStatement[0].StartStatementNumber;
                                     });
            }
            return result;
        }

        /// <summary>
        /// Updates the local name cache
        /// </summary>
        /// <param name="form"></param>
        protected virtual void UpdateLocalStatementCache(PrintForm form)
        {
            if (form.FormType == PrintFormType.StatementForm)
            {
                // Statement forms are grouped by unit, unit GSet, fed-attachment status and issue
                // type, so GetStatementForm searches only a small bucket.
                string Key = string.Format("{0}.{1}.{2}.{3}", form.UnitCode, form.UnitGSet,
                                        form.IsFedAttachmentForm, form.FormIssueStmtType.GetType().GetEnumName(form.FormIssueStmtType));
                List<PrintForm> statementsBucket = null;
                if (!m_getStatBucket.TryGetValue(Key, out statementsBucket))
                {
                    statementsBucket = new List<PrintForm>();
                    m_getStatBucket[Key] = statementsBucket;
                }
                statementsBucket.Add(form);                            
            }

            // This key uses form number, unit, entity and sheet, the same shape as the lookup in
            // CreateStatementForm. The first form registered for a key wins, and later duplicates
            // are ignored.
            string crKey = string.Format("{0}.{1}.{2}.{3}", form.FormNumber, form.UnitCode, form.CurrentEntity, form.CurrentSheet);
            if (!m_crtStatBucket.ContainsKey(crKey))
            {
                m_crtStatBucket[crKey] = form;
            }
        }

        /// <summary>
        /// Adds the statement to printable form list.
        /// </summary>
        /// <param name="curPrintForm">The current print form.</param>
        /// <param name="listFormHasStatement">The list form has statement.</param>
        /// <param name="listUpdatedForms">The list updated forms.</param>
        /// <param name="isFedAttachmentForm">if set to <c>true</c> [is fed attachment form].</param>
        /// <param name="currentUnit">The current unit.</param>
        protected virtual void AddStatement2PrintableFormList(IPrintForm curPrintForm, List<StatementInfo> listFormHasStatement, List<PrintForm> listUpdatedForms, bool isFedAttachmentForm, string currentUnit)
        {
            if (listFormHasStatement.Count > 0)
            {
                // Sorting by StartStatementNumber makes element 0 the lowest statement. Its start
                // number becomes the form's StatementNumber and part of the match key in
                // GetStatementForm.
                StatementInfoComparer comparer = new StatementInfoComparer(typeof(StatementInfo).GetProperty("StartStatementNumber"));
                listFormHasStatement.Sort(comparer);

                bool isNewForm = false;
                PropertyInfo pPrintFormProperty = GetPrintFormProperty(PrintFormHelper.GetPrintFormPropertyNameByCopyType(_copyType));
                PropertyInfo pOrderProperty = GetPrintFormProperty(PrintFormHelper.GetCopyTypeOrder(_copyType));
                PrintForm statementForm = GetStatementForm(curPrintForm as PrintForm, listFormHasStatement, currentUnit);
                if (statementForm == null)
                {
                    isNewForm = true;
                    statementForm = CreateStatementForm(curPrintForm as PrintForm, listFormHasStatement, isFedAttachmentForm, currentUnit, listFormHasStatement[0].StartStatementNumber, _copyType);
                    if (statementForm == null)
                        return;
                }

                // The statement takes the next number even when an existing statement form is
                // reused. This re-stamps its order for the current copy type.
                _printFormOrder++;
                pOrderProperty.SetValue(statementForm, _printFormOrder, null);
                // K-1 copy statements are put in the K1P category so a later K-1 pass does not
                // filter them out at the category check in Collate.
                if (_copyType == CopyTypeOptions.K1DC)
                    statementForm.PrintCategories = "K1P";

                // For the prepare copy, the print property holds the form's prepare order number
                // rather than a Y/N flag.
                if (_copyType == CopyTypeOptions.PrepareCopy)
                {
                    pPrintFormProperty.SetValue(statementForm, statementForm.PrepareCopyOrderNumber, null);
                }
                else
                {
                    // Other copy types mark the statement form as printing with "Y".
                    pPrintFormProperty.SetValue(statementForm, "Y", null);
                }
                
                listUpdatedForms.Add(statementForm);

                // Only newly created statement forms join the shared printable list and the
                // caches. A later collation then finds them through GetStatementForm and reuses
                // them instead of building duplicates.
                if (_updateRequire && isNewForm)
                {
                    OrderPFormListHelper.ReorderMainPrintFormList(statementForm, _copyType, _lstPrintableForm.Cast<IPrintForm>().ToList(), true);

                    _lstPrintableForm.Add(statementForm);
                    UpdateLocalStatementCache(statementForm);
                }
                // The list passed in is one of the pending fields, so clearing it resets what is
                // pending for the next group.
                listFormHasStatement.Clear();
            }
        }
       
        /// <summary>
        /// Adds the statement after the specified current print form.
        /// </summary>
        /// <param name="curPForm">The current p form.</param>
        /// <param name="listUpdatedForms">The list updated forms.</param>
        /// <param name="isFedAttachmentForm">if set to <c>true</c> [is fed attachment form].</param>
        /// <param name="currentUnit">The current unit.</param>
        protected void AddStatement(IPrintForm curPForm, List<PrintForm> listUpdatedForms, bool isFedAttachmentForm, string currentUnit)
        {
            AddStatement2PrintableFormList(curPForm, _lstFormHasStatement, listUpdatedForms, isFedAttachmentForm, currentUnit);
        }

        /// <summary>
        /// Adds the statement after the specified current print form.
        /// </summary>
        /// <param name="curPForm">The current p form.</param>
        /// <param name="listUpdatedForms">The list updated forms.</param>
        /// <param name="isFedAttachmentForm">if set to <c>true</c> [is fed attachment form].</param>
        /// <param name="currentUnit">The current unit.</param>
        protected void AddK1Statement(IPrintForm curPForm, List<PrintForm> listUpdatedForms, bool isFedAttachmentForm, string currentUnit)
        {
            //Reset WP flags removes all WP'd K-1, K-1 P's and K-3's that are Issue Statements. Modforte forms should not be on statements.
            PrintForm curPrintForm = curPForm as PrintForm;

            if (curPrintForm != null && curPrintForm.IsK1Form == true && curPrintForm.IsWPFlagResetByModForte == true)
                return;

            AddStatement2PrintableFormList(curPForm, _lstK1FormHasStatement, listUpdatedForms, isFedAttachmentForm, currentUnit);
        }

        /// <summary>
        /// Collates for the copy type.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <returns></returns>
        protected virtual List<PrintForm> Collate(CopyTypeOptions copyType)
        {
            // With nothing to collate the result is null, which the public Collate methods pass
            // on.
            if (_lstPrintableFormCopy == null || _lstPrintableFormCopy.Count() == 0)
            {
                return null;
            }

            List<PrintForm> listUpdatedForms = new List<PrintForm>();
            _lstFormHasStatement = new List<StatementInfo>();
            _lstK1FormHasStatement = new List<StatementInfo>();
            _copyType = copyType;
            // Sorting the copy list by this copy type's order visits forms in print order. Other
            // code reading _lstPrintableForm sees its own order unchanged.
            PrintFormComparer comparer = new PrintFormComparer(GetPrintFormType(copyType));
            _lstPrintableFormCopy.Sort(comparer);

            // initialization - update forms in creation sheet/entity
            foreach (IPrintForm pForm in _lstPrintableForm)
            {
                UpdateLocalStatementCache(pForm as PrintForm);
            }

            PropertyInfo pPrintFormProperty = GetPrintFormProperty(PrintFormHelper.GetPrintFormPropertyNameByCopyType(copyType));
            PropertyInfo pOrderProperty = GetPrintFormProperty(PrintFormHelper.GetCopyTypeOrder(copyType));
            string lastUnitCode = string.Empty;
            string printGroup = string.Empty;
            bool isFedAttachmentForm = false;
            // The first pass starts from the first ordered form's unit and fed-attachment state,
            // so that form does not cause a reset of its own.
            InitCollation(copyType, out lastUnitCode, out printGroup, out isFedAttachmentForm);

            for (int printIndex = 0; printIndex < _lstPrintableFormCopy.Count; printIndex++)
            {
                PrintForm pForm = _lstPrintableFormCopy[printIndex];

                // In FullEfile without the full government pass, virtual work forms are judged by
                // the NTFDC print property and all other forms by the FullEfile one.
                if (CopyTypeOptions.FullEfile == copyType && !_FullGovt)
                {
                    if (pForm.FormType == PrintFormType.VirtualWorkForm)
                    {
                        pPrintFormProperty = GetPrintFormProperty(PrintFormHelper.GetPrintFormPropertyNameByCopyType(CopyTypeOptions.NTFDC));
                    }
                    else
                    {
                        pPrintFormProperty = GetPrintFormProperty(PrintFormHelper.GetPrintFormPropertyNameByCopyType(copyType));
                    }
                }

                string strPPrintFlag = PrintFormHelper.GetPrintFlagByCopyType(copyType, pForm, pPrintFormProperty);
                int copyOrderNumber = (int)pOrderProperty.GetValue(pForm, null);
                bool bNeedPrint = false;
                if (strPPrintFlag != null && strPPrintFlag != "N")
                {
                    bNeedPrint = true;
                }

                // Existing statement forms are not processed as parents. They return only through
                // the flushes.
                if (pForm.FormType != PrintFormType.StatementForm)
                {
                    if(bNeedPrint)
                    {
                        UpdatePartnerIdPartnerName(pForm);
                        strPPrintFlag = strPPrintFlag.Trim();
                        // In the K-1 copy, only forms already in the K1P category are collated.
                        if (copyType != CopyTypeOptions.K1DC || pForm.PrintCategories.Contains("K1P"))
                        {
                            // Forms with no positive order number for this copy are skipped, even
                            // when flagged to print.
                            if (copyOrderNumber > 0)
                            {
                                // Pending statements are flushed before this form when the unit
                                // changes, when fed-attachment status changes on a non-Multiple
                                // form, or when a K-1 form shows up in a copy other than K-1 or
                                // prepare. Flushing here stops statements from one group attaching
                                // to the next group's form.
                                if (RequireResetByUnitCode(pForm, ref lastUnitCode)
                                        || (isFedAttachmentForm != pForm.IsFedAttachmentForm && pForm.FormIssueStmtType != IssueStatementType.Multiple)
                                        || (pForm.IsK1Form && copyType != CopyTypeOptions.K1DC && CopyTypeOptions.PrepareCopy != copyType)
                                    )
                                {
                                    if (pForm.IsK1Form == false)
                                        AddStatement(pForm, listUpdatedForms, isFedAttachmentForm, lastUnitCode);
                                    else
                                    {
                                        // The first K-1 form after a non-K-1 form flushes the
                                        // regular pending list. Later K-1 forms flush the K-1
                                        // list.
                                        if (printIndex > 0 && _lstPrintableFormCopy[printIndex - 1].IsK1Form == false)
                                            AddStatement(pForm, listUpdatedForms, isFedAttachmentForm, lastUnitCode);
                                        else
                                            AddK1Statement(pForm, listUpdatedForms, isFedAttachmentForm, lastUnitCode);
                                    }

                                    // The fed-attachment state changes only at a flush, so the
                                    // next comparison is against the group just closed.
                                    isFedAttachmentForm = pForm.IsFedAttachmentForm;
                                }

                                if (pForm.StatementInfo != null)
                                {
                                    if (pForm.StatementInfo.StatementCount > 0 || pForm.StatementInfo.SetStatementReference)
                                    {
                                        if (pForm.FormType == PrintFormType.Published)
                                        {
                                            StatementInfo stmtInfoObj = AssignStatementInfoNumber(pForm, strPPrintFlag, copyType);
                                            // adds the statements only if its forms
                                            // has been selected; otherwise, it does nothing, 

                                            if (pForm.StatementInfo.CreateStatement)
                                            {
                                                if (pForm.IsK1Form == false)
                                                {
                                                    //Added the additional check with the individual statementinfoObj, otherwise the old object 
                                                    //in the list will be replaced and along with it. its K1 flags will also be changed.
                                                    if (!_lstFormHasStatement.Contains(stmtInfoObj))
                                                        _lstFormHasStatement.Add(stmtInfoObj);
                                                }
                                                else
                                                {
                                                    if (pForm.IsWPFlagResetByModForte == false && !_lstK1FormHasStatement.Contains(stmtInfoObj))
                                                        _lstK1FormHasStatement.Add(stmtInfoObj);
                                                }
                                            }
                                        }//if published form
                                    }
                                }

                                // This is the normal flush point. The form takes its order number
                                // first, and the pending statements are added next with higher
                                // numbers, so after the final sort the statements print directly
                                // behind this form. Behind-form mode flushes after every form;
                                // otherwise a flush happens only at a form end or a WP flag for
                                // this copy type.
                                if (_behindForm || IsFormEndByCopyType(pForm, copyType) || FlushStatementByCopyType(copyType, pForm))
                                {
                                    // The flag "1" is left out of the update list but can still
                                    // trigger the statement flush below.
                                    if (!string.IsNullOrEmpty(strPPrintFlag) && !string.IsNullOrEmpty(strPPrintFlag.Trim()) &&
                                        !strPPrintFlag.Equals("N") && !strPPrintFlag.Equals("1"))
                                    {
                                        AddForm2UpdateList(listUpdatedForms, pForm, pOrderProperty);
                                    }
                                    if (pForm.IsK1Form == false && _lstFormHasStatement.Count > 0)
                                        AddStatement(pForm, listUpdatedForms, isFedAttachmentForm, lastUnitCode);
                                    else if (pForm.IsK1Form == true && _lstK1FormHasStatement.Count > 0)
                                        AddK1Statement(pForm, listUpdatedForms, isFedAttachmentForm, lastUnitCode);
                                }
                                else
                                {                                    
                                    // When the form neither ends a group nor carries a WP flag,
                                    // pending statements can still go behind an earlier parent.
                                    // That parent must already be in the update list, and the form
                                    // must overflow to itself.
                                    PrintForm parentForm = GetOverFlowParentFormByRule(copyType, pForm, listUpdatedForms);
                                    if (parentForm != null)
                                    {
                                        if (parentForm.IsK1Form == false && _lstFormHasStatement.Count > 0)
                                            AddStatement(parentForm, listUpdatedForms, isFedAttachmentForm, lastUnitCode);
                                        else if (parentForm.IsK1Form == true && _lstK1FormHasStatement.Count > 0)
                                            AddK1Statement(parentForm, listUpdatedForms, isFedAttachmentForm, lastUnitCode);
                                    }

                                    if (!string.IsNullOrEmpty(strPPrintFlag) && !string.IsNullOrEmpty(strPPrintFlag.Trim()) &&
                                        !strPPrintFlag.Equals("N") && !strPPrintFlag.Equals("1"))
                                    {
                                        AddForm2UpdateList(listUpdatedForms, pForm, pOrderProperty);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Statements still pending after the last form get a null parent, so
            // CreateStatementForm uses the first matching occurrence or none. The regular list
            // is flushed first, then the K-1 list.
            if (_lstFormHasStatement.Count > 0)
                AddStatement(null, listUpdatedForms, isFedAttachmentForm, lastUnitCode);
            if (_lstK1FormHasStatement.Count > 0)
                AddK1Statement(null, listUpdatedForms, isFedAttachmentForm, lastUnitCode);

            // Sorts printinng forms in the specified collating order.
            listUpdatedForms.Sort(new PrintFormComparer(pOrderProperty));

            if (_lstFormHasStatement != null)
            {
                _lstFormHasStatement.Clear();
                _lstFormHasStatement = null;
            }

            if (_lstK1FormHasStatement != null)
            {
                _lstK1FormHasStatement.Clear();
                _lstK1FormHasStatement = null;
            }

            return listUpdatedForms;
        }

        #region K1 and K1P Forms Only
        /// <summary>
        /// This method will update(set) the 'K1PartnerId' and 'K1PartnerName'
        ///  properties of the StatementInfo object, since the 'PartnerID' and 'PartnerName' 
        ///  properties of the PrintFrom class are wiped out ater prepare all
        /// </summary>
        /// <param name="form"></param>
        private void UpdatePartnerIdPartnerName(PrintForm form)
        {
            if (form == null)
            {
                return;
            }
            // Only K-1 forms and forms between the K-1 start and end markers keep their partner on
            // the statement.
            if (!form.IsK1Form && !form.IsBetweenStartAndEndK1S)
            {
                return;
            }
            if (form.StatementInfo == null)
            {
                return;
            }

            // The 'PartnerID' and 'PartnerName' properties of the PrintFrom class are wiped out ater prepare all
            // setting the 'K1PartnerId' and 'K1PartnerName' properties of the StatementInfo object
            form.StatementInfo.K1PartnerId = form.PartnerID;
            form.StatementInfo.K1PartnerName = form.PartnerName;
        }
        #endregion

        /// <summary>
        /// Gets the parent forms for the overflowed forms in the specified copy type and print form.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <param name="printForm">The print form.</param>
        /// <param name="listUpdatedForms">The list updated forms.</param>
        /// <returns></returns>
        private PrintForm GetOverFlowParentFormByRule(CopyTypeOptions copyType, PrintForm printForm, List<PrintForm> listUpdatedForms)
        {
            // A parent is found only for self-overflowing forms whose parent has the same name and
            // unit and is already in the update list. It is used only if that parent flushes for
            // this copy.
            PrintForm parentForm = listUpdatedForms.Find(item => item.Name == printForm.OverflowParentFormName && item.UnitCode == printForm.UnitCode && printForm.IsOverflowingToItSelf);
            if (parentForm != null && FlushStatementByCopyType(copyType, parentForm))
            {
                return parentForm;
            }

            return null;
        }

        /// <summary>
        ///  Assigns all the statements form number to the specified printform.
        /// </summary>
        /// <param name="printForm">The print form.</param>
        /// <param name="printFlag">The print flag.</param>
        /// <param name="copyType">Type of the copy.</param>
        /// <returns></returns>
        protected StatementInfo AssignStatementInfoNumber(PrintForm printForm, string printFlag, CopyTypeOptions copyType)
        {
            int endStatementNumber = 0;
            printForm.StatementNumberList = new List<int>();
            // K-3 forms are excluded from the range lookup except in the K-1 and K-1 package
            // copies.
            bool excludeK3Forms = !(copyType == CopyTypeOptions.K1DC || copyType == CopyTypeOptions.K1PDC);
             
            //Real name update is necessary for issue statement or multiple forms.
            //For a issue statement or multiple forms, the form ocurrences may be
            //stored in a differnt unit code. Stays in such cases, looking for form
            //PF record is necessary
            if (printForm.FormIssueStmtType == IssueStatementType.Global)
            {   
                var crtEntitySheetFrom = _lstPrintableForm.Find(delegate(IPrintForm form)
                {
                    return ((PrintForm)form).FormIssueStmtType == IssueStatementType.None && ((PrintForm)form).CurrentEntity == printForm.CurrentEntity && ((PrintForm)form).CurrentSheet == printForm.CurrentSheet && ((PrintForm)form).Name == printForm.Name 
                                    && ((PrintForm)form).UnitCode == printForm.UnitCode && (!excludeK3Forms || (excludeK3Forms && !((PrintForm)form).IsK3Form));
                });
                if (crtEntitySheetFrom == null && _lstFSCRootPrintForm != null) //didn't find in printable form list, go find it in fsc list.
                {
                    crtEntitySheetFrom = _lstFSCRootPrintForm.Find(delegate(IPrintForm form)
                    {
                        return ((PrintForm)form).FormIssueStmtType == IssueStatementType.None && ((PrintForm)form).CurrentEntity == printForm.CurrentEntity && ((PrintForm)form).CurrentSheet == printForm.CurrentSheet && ((PrintForm)form).Name == printForm.Name 
                                    && ((PrintForm)form).UnitCode == printForm.UnitCode && (!excludeK3Forms || (excludeK3Forms && !((PrintForm)form).IsK3Form));
                    });
                }

                if (crtEntitySheetFrom != null)
                {
                    printForm.StatementInfo.StartStatementNumber = ((PrintForm)crtEntitySheetFrom).StatementInfo.StartStatementNumber;
                    printForm.StatementInfo.EndStatementNumber = ((PrintForm)crtEntitySheetFrom).StatementInfo.EndStatementNumber;
                }
            }
            else if (printForm.FormIssueStmtType == IssueStatementType.Fed)
            {
                var crtEntitySheetFrom = _lstPrintableForm.Find(delegate(IPrintForm form)
                {
                    return ((PrintForm)form).FormIssueStmtType == IssueStatementType.None && ((PrintForm)form).CurrentEntity == printForm.CurrentEntity && ((PrintForm)form).CurrentSheet == printForm.CurrentSheet 
                                    && ((PrintForm)form).Name == printForm.Name && ((PrintForm)form).UnitCode == "FD" && (!excludeK3Forms || (excludeK3Forms && !((PrintForm)form).IsK3Form));
                });
                if (crtEntitySheetFrom == null && _lstFSCRootPrintForm != null) //didn't find in printable form list, go find it in fsc list.
                {
                    crtEntitySheetFrom = _lstFSCRootPrintForm.Find(delegate (IPrintForm form) 
                    {
                        return ((PrintForm)form).FormIssueStmtType == IssueStatementType.None && ((PrintForm)form).CurrentEntity == printForm.CurrentEntity && ((PrintForm)form).CurrentSheet == printForm.CurrentSheet 
                                    && ((PrintForm)form).Name == printForm.Name && ((PrintForm)form).UnitCode == "FD" && (!excludeK3Forms || (excludeK3Forms && !((PrintForm)form).IsK3Form));
                    });
                }

                if (crtEntitySheetFrom != null)
                {
                    printForm.StatementInfo.StartStatementNumber = ((PrintForm)crtEntitySheetFrom).StatementInfo.StartStatementNumber;
                    printForm.StatementInfo.EndStatementNumber = ((PrintForm)crtEntitySheetFrom).StatementInfo.EndStatementNumber;
                }
            }

            int statrtStatementNumber = 0;
            statrtStatementNumber = printForm.StatementInfo.StartStatementNumber;
            endStatementNumber = printForm.StatementInfo.EndStatementNumber;

            //Updating the K1PartnerId and K1PartnerName properties of the 
            //StatementInfo object from the PartnerID and PartnerName properties 
            //of the print form class, because the PartnerID and PartnerName properties 
            //of the PrintFrom class are wiped out ater prepare all here.
            printForm.StatementInfo.K1PartnerId = printForm.PartnerID;
            printForm.StatementInfo.K1PartnerName = printForm.PartnerName;            
            // The pending list gets a copy with the copy type's print flag, so the form's own
            // StatementInfo is not tied to this collation.
            StatementInfo stmtInfo = new StatementInfo(printForm.StatementInfo, printFlag);
            // The number list covers start through end inclusive. If the end is below the start,
            // it stays empty.
            for (int i = statrtStatementNumber; i <= endStatementNumber; i++)
            {
                printForm.StatementNumberList.Add(i);
            }

            return stmtInfo;
        }

        /// <summary>
        /// Collates the printable form list for the accountant copy.
        /// </summary>
        /// <param name="updateRequire">if set to <c>true</c> [update require].</param>
        /// <returns></returns>
        public List<IPrintForm> CollateAccountantCopy(bool updateRequire)
        {
            _updateRequire = updateRequire;
            // The order counter restarts for each copy type, so numbers from one copy never shift
            // another.
            _printFormOrder = 0;
            List<PrintForm> lstPPForm = Collate(CopyTypeOptions.TaxDC);

            return lstPPForm == null ? null : lstPPForm.Cast<IPrintForm>().ToList();
        }

        /// <summary>
        /// Collates the printable form list for the government copy.
        /// </summary>
        /// <param name="updateRequire">if set to <c>true</c> [update require].</param>
        /// <returns></returns>
        public List<IPrintForm> CollateGovernmentCopy(bool updateRequire)
        {
            _updateRequire = updateRequire;
            _printFormOrder = 0;
            // The FullEfile pass runs only for returns with brand F units. Its returned list is
            // not used; it runs for the order numbers and statement forms it writes onto the
            // shared forms.
            _FullGovt = false;
            List<PrintForm> lstPForm = Collate(CopyTypeOptions.GovDC);
            if (_returnObject.HasBrandFUnits())
            {
                _FullGovt = true;
                Collate(CopyTypeOptions.FullEfile);
            }
            
            return lstPForm == null ? null : lstPForm.Cast<IPrintForm>().ToList();
        }

        /// <summary>
        /// Collates the printable form list for the client copy.
        /// </summary>
        /// <param name="updateRequire">if set to <c>true</c> [update require].</param>
        /// <returns></returns>
        public List<IPrintForm> CollateClientCopy(bool updateRequire)
        {
            _updateRequire = updateRequire;
            _printFormOrder = 0;
            List<PrintForm> lstPForm = Collate(CopyTypeOptions.ClientCopy);

            return lstPForm == null ? null : lstPForm.Cast<IPrintForm>().ToList();
        }

        /// <summary>
        /// Collates the printable form list for the K-1 copy.
        /// </summary>
        /// <param name="updateRequire">if set to <c>true</c> [update require].</param>
        /// <returns></returns>
        public List<IPrintForm> CollateK1Copy(bool updateRequire)
        {
            _updateRequire = updateRequire;
            _printFormOrder = 0;
            List<PrintForm> lstPForm = Collate(CopyTypeOptions.K1DC);

            return lstPForm == null ? null : lstPForm.Cast<IPrintForm>().ToList();
        }

        /// <summary>
        /// Collates the printable form list for the K-1 Package copy.
        /// </summary>
        /// <param name="updateRequire">if set to <c>true</c> [update require].</param>
        /// <returns></returns>
        public List<IPrintForm> CollateK1Package(bool updateRequire)
        {
            _updateRequire = updateRequire;
            _printFormOrder = 0;
            List<PrintForm> lstPForm = Collate(CopyTypeOptions.K1PDC);

            return lstPForm == null ? null : lstPForm.Cast<IPrintForm>().ToList();
        }

        /// <summary>
        /// Collates the printable form list for the Fed-State-City copy.
        /// </summary>
        /// <param name="updateRequire">if set to <c>true</c> [update require].</param>
        /// <returns></returns>
        public List<IPrintForm> CollateFedStateCity(bool updateRequire, bool applyGovtCopy, List<IPrintForm> lstFSCRootPForm)
        {
            _updateRequire = updateRequire;
            _printFormOrder = 0;

            // The FSC root forms act as the fallback source for Global and Fed statement ranges in
            // AssignStatementInfoNumber.
            _lstFSCRootPrintForm = lstFSCRootPForm;

            // Applying the government copy switches to FullEfile only from tax year 2013 on.
            CopyTypeOptions copyType = applyGovtCopy && _taxYear >= 2013 
                                        ? CopyTypeOptions.FullEfile 
                                        : CopyTypeOptions.NTFDC;

            List<PrintForm> lstPForm = Collate(copyType);

            return lstPForm == null ? null : lstPForm.Cast<IPrintForm>().ToList();
        }

        /// <summary>
        /// Collates the printable form list for the prepare copy.
        /// </summary>
        /// <param name="updateRequire">if set to <c>true</c> [update require].</param>
        /// <returns></returns>
        public List<IPrintForm> CollatePrepareCopy(bool updateRequire)
        {
            _updateRequire = updateRequire;
            _printFormOrder = 0;
            List<PrintForm> lstPForm = Collate(CopyTypeOptions.PrepareCopy);

            return lstPForm == null ? null : lstPForm.Cast<IPrintForm>().ToList();
        }
        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the copy list is released. The shared printable list and the caches belong to
            // the caller or stay with this instance.
            if (disposing)
            {
                if (_lstPrintableFormCopy != null)
                {
                    _lstPrintableFormCopy.Clear();
                    _lstPrintableFormCopy = null;
                }
            }
        }

    }
}
