namespace MELRILIX.Print.Common.Classes
{
    /// <summary>
    /// The kind of print job. Blank forms print no return; the publishers call them by three names.
    /// </summary>
    public enum PrintType
    {
        ALL = 0,
        Preview,
        Regular,
        QuickPrint,
        EntireReturn,
        ElectronicReturn,
        PDF,
        TC,

        /// <summary>Blank forms (blank organizer): no return behind them.</summary>
        BlankForms,
        BlankOrganizer = BlankForms,
        PRINTED_NORMAL_DOC = BlankForms
    }

    /// <summary>Result of printing one copy.</summary>
    public enum PrintStatus
    {
        Success = 0,
        Draft,
        Failed
    }

    /// <summary>Print-set copy kinds; their names are the published document types.</summary>
    public enum CopyTypes
    {
        Unlimited = 0,
        FirstCopy,
        FirstPage,
        AdditionalPage
    }
}
