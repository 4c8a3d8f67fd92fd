namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Selection state of a print item (a tri-state check box). The tree helpers name the states
    /// in two ways; the names are aliases.
    /// </summary>
    public enum CHKState
    {
        UnChecked = 0,
        UnCheck = UnChecked,
        UNCHECKED = UnChecked,

        /// <summary>No enabled child is selected.</summary>
        IAllNotSelected = UnChecked,

        Checked = 1,

        /// <summary>Every enabled child is selected.</summary>
        IAllEnaledSelected = Checked,

        /// <summary>Some children are selected and some are not.</summary>
        IAllIndeterminate = 2
    }

    /// <summary>
    /// How a form issues its statements. The statement numbering and the statement collation name
    /// the same kinds differently; those names are aliases.
    /// </summary>
    public enum IssueStatementType
    {
        None = 0,

        /// <summary>Federal attachment statements.</summary>
        Fed,
        FedAttach = Fed,

        /// <summary>Federal statement form ("FD") the prepare step checks for repeats.</summary>
        STMT = Fed,

        /// <summary>Statements issued for the whole return, named by the GSet.</summary>
        Global,
        ByF1040Locator = Global,

        /// <summary>Statements of several units; federal and state forms may mix.</summary>
        Multiple,
        FedState = Multiple,

        ByUnit,
        ByForm,
        IssueStatement,
        Review,
        Organizer,
        ESignAwarenessStatement,
        PaidBox2,
        PreparerInformationForm
    }

    /// <summary>Whether a statement (or statement form) is set to print in a copy.</summary>
    public enum PrintFormProperty
    {
        Neither = 0,
        Checked
    }

    /// <summary>The module-built report a special form stands for.</summary>
    public enum SpecialFormType
    {
        None = 0,
        ExtraReport,
        FederalElectionTransmittal,
        IncomeReportTransmittal,
        TransmittalInstructions,
        SpecialFormC
    }
}
