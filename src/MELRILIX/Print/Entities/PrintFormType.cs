namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// How a print form is produced. Two naming generations of the module use this enum (the
    /// legacy XPS pipeline and the Lite/TPL pipeline, plus the tax engine's form categories); where
    /// they name the same kind of form, the names are aliases of one value, so what one file sets
    /// another reads.
    /// </summary>
    public enum PrintFormType
    {
        /// <summary>A laser form bound to return data. The default of a new print form.</summary>
        Laser = 0,

        /// <summary>Legacy name of <see cref="Laser"/> (PrintDocument, form downloads, statement counting).</summary>
        Form = Laser,

        /// <summary>TPL name of <see cref="Laser"/>: the laser mask and the bound data are cached apart.</summary>
        LaserForm = Laser,

        /// <summary>ELF name of <see cref="Laser"/>: a form found in the title table.</summary>
        DEFAULT = Laser,

        /// <summary>Input form of the return: counted for statements, then printed as a laser form.</summary>
        Input = Laser,

        /// <summary>Published form of the return: numbered for statements, then printed as a laser form.</summary>
        Published = Laser,

        /// <summary>Fiduciary collation name of <see cref="Laser"/>: the main form whose statements it attaches.</summary>
        MainForm = Laser,

        /// <summary>Organizer form.</summary>
        Organizer,

        OrganizerForm = Organizer,

        ORGANIZER = Organizer,

        /// <summary>Statement form built by the collation from the statements of its parent forms.</summary>
        Statement,

        StatementForm = Statement,

        /// <summary>Issue-statement form; the prepare step drops repeated federal ones.</summary>
        ISSUESTMT = Statement,

        /// <summary>Correspondence letter from the correspondence service.</summary>
        Correspondence,

        Letter = Correspondence,

        CORRLETTER = Correspondence,

        /// <summary>Tax notice letter; keyed by template and tax unit like every letter.</summary>
        TaxNotice = Correspondence,

        /// <summary>Special form: a report built by the module (diagnostics, transmittals, invoice...).</summary>
        Special,

        /// <summary>The "Invoice Amount" special form the prepare step inserts; it renders no page.</summary>
        INVOICEAMT = Special,

        /// <summary>Data-entry (interview) form, printed by the data-entry listing.</summary>
        Interview,

        InterviewScreenForm = Interview,

        /// <summary>PDF the user attached to the return.</summary>
        UserAttachedPdf,

        UserAttachPDF = UserAttachedPdf,

        PDFPackage = UserAttachedPdf,

        /// <summary>External object (a stored document) printed as it is.</summary>
        ExternalObject,

        /// <summary>Bar code sheets; they advance the page count by their total pages.</summary>
        BarCodeSheets,

        MULTIBARCODE = BarCodeSheets,

        /// <summary>ELF form not found in the title table; dropped unless it turns out to be a letter.</summary>
        NOTFOUND,

        /// <summary>Constructed form (not published); collated with published forms but not numbered.</summary>
        BPConstructed,

        /// <summary>Preparer-input form: gets its statement numbers only after numbering.</summary>
        PreparerInput = BPConstructed,

        VirtualWorkForm,
        K1WP,
        Levy,
        Worksheets,
        ProformaForm,
        PdfOnlyForm,
        VoucherForm,
        BusinessLetter,
        CumuilativeUsePriorYearReport,
        VerificationForm,
        FormCode1040,
        Sheet,
        TopSheet,
        OceLaser,
        Cover
    }
}
