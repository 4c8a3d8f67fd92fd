using System;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// The statements a form produces: the form they belong to, their count and number range, and
    /// for each copy type whether they print and where the main form ends.
    /// </summary>
    [Serializable]
    public class StatementInfo : ICloneable
    {
        public StatementInfo()
        {
            CreateStatement = true;
        }

        /// <summary>Copies every value of <paramref name="source"/>.</summary>
        public StatementInfo(StatementInfo source)
        {
            FormName = source.FormName;
            FormNumber = source.FormNumber;
            Entity = source.Entity;
            Sheet = source.Sheet;
            UnitCode = source.UnitCode;
            GSet = source.GSet;
            FormIssueStmtType = source.FormIssueStmtType;
            IsAOverFlow = source.IsAOverFlow;
            OverflowInfoFieldName = source.OverflowInfoFieldName;
            IsK1Form = source.IsK1Form;
            K1PartnerId = source.K1PartnerId;
            K1PartnerName = source.K1PartnerName;
            StatementCount = source.StatementCount;
            StartStatementNumber = source.StartStatementNumber;
            EndStatementNumber = source.EndStatementNumber;
            CreateStatement = source.CreateStatement;
            SetStatementReference = source.SetStatementReference;
            PrintFlag = source.PrintFlag;
            AcctPFProperty = source.AcctPFProperty;
            GovtPFProperty = source.GovtPFProperty;
            ClientPFProperty = source.ClientPFProperty;
            K1PrintProperty = source.K1PrintProperty;
            IsMainFormEndAcctCopy = source.IsMainFormEndAcctCopy;
            IsMainFormEndGvtCopy = source.IsMainFormEndGvtCopy;
            IsMainFormEndClientCopy = source.IsMainFormEndClientCopy;
            IsFormEndPerOccK1Copy = source.IsFormEndPerOccK1Copy;
        }

        /// <summary>Copies <paramref name="source"/> with the print flag of the copy being collated.</summary>
        public StatementInfo(StatementInfo source, string printFlag)
            : this(source)
        {
            PrintFlag = printFlag;
        }

        /// <summary>Name of the form the statements belong to (the parent's name for an overflow sheet).</summary>
        public string FormName { get; set; }

        public int FormNumber { get; set; }

        public uint Entity { get; set; }

        public int Sheet { get; set; }

        public string UnitCode { get; set; }

        /// <summary>Unit whose GSet the statements print under.</summary>
        public string GSet { get; set; }

        public IssueStatementType FormIssueStmtType { get; set; }

        public bool IsAOverFlow { get; set; }

        public string OverflowInfoFieldName { get; set; }

        public bool IsK1Form { get; set; }

        public string K1PartnerId { get; set; }

        public string K1PartnerName { get; set; }

        public int StatementCount { get; set; }

        public int StartStatementNumber { get; set; }

        public int EndStatementNumber { get; set; }

        /// <summary>False when the statements are only referenced, not printed.</summary>
        public bool CreateStatement { get; set; }

        public bool SetStatementReference { get; set; }

        /// <summary>The form's print flag for the copy being collated ("Y", "N", ...).</summary>
        public string PrintFlag { get; set; }

        public PrintFormProperty AcctPFProperty { get; set; }

        public PrintFormProperty GovtPFProperty { get; set; }

        public PrintFormProperty ClientPFProperty { get; set; }

        public PrintFormProperty K1PrintProperty { get; set; }

        public bool IsMainFormEndAcctCopy { get; set; }

        public bool IsMainFormEndGvtCopy { get; set; }

        public bool IsMainFormEndClientCopy { get; set; }

        public bool IsFormEndPerOccK1Copy { get; set; }

        public object Clone()
        {
            return new StatementInfo(this);
        }
    }
}
