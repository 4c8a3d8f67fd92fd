namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// The copy of the return being collated or printed. The entire-return jobs, the legacy
    /// pipeline, the statement collation, the fiduciary collation and the publishers each name the
    /// same copies differently; those names are aliases of one value.
    /// </summary>
    public enum CopyTypeOptions
    {
        /// <summary>No copy type: a print object other than the entire return.</summary>
        None = 0,

        /// <summary>Legacy name of <see cref="None"/>.</summary>
        OtherPrintObject = None,

        /// <summary>Accountant's copy.</summary>
        Accountant,

        AccountantCopy = Accountant,

        ReturnAccountantCopy = Accountant,

        /// <summary>Collation name of the accountant's copy.</summary>
        TaxDC = Accountant,

        /// <summary>Short name of the accountant's copy.</summary>
        ACP = Accountant,

        /// <summary>Government (filing) copy.</summary>
        Government,

        Governmental = Government,

        GovernmentCopy = Government,

        ReturnGovernmentCopy = Government,

        /// <summary>Collation name of the government copy.</summary>
        GovDC = Government,

        /// <summary>Short name of the government copy.</summary>
        GOV = Government,

        /// <summary>Client (taxpayer) copy.</summary>
        Client,

        ClientCopy = Client,

        ReturnClientCopy = Client,

        /// <summary>Short name of the client copy.</summary>
        KTP = Client,

        /// <summary>K-1 participant copy.</summary>
        K1,

        K1Participant = K1,

        K1PCopy = K1,

        ReturnK1Copy = K1,

        /// <summary>Collation name of the K-1 copy.</summary>
        K1DC = K1,

        /// <summary>Short name of the K-1 copy.</summary>
        K1P = K1,

        /// <summary>Prepared (preparer's) copy.</summary>
        Prepared,

        PrepareCopy = Prepared,

        ReturnPreparedCopy = Prepared,

        /// <summary>Master copy: every form of the return, prepared once and cut into the copies.</summary>
        Master,

        MasterCopy = Master,

        ReturnMasterCopy = Master,

        /// <summary>K-1 package copy (collated by K-1 package order).</summary>
        K1PDC,

        /// <summary>Full e-file government copy.</summary>
        FullEfile,

        /// <summary>Federal/state/city collation copy that is not the government copy.</summary>
        NTFDC,

        /// <summary>Federal/States/Cities print object.</summary>
        FederalStatesCities,

        /// <summary>Fiduciary levy copy.</summary>
        LevyCopy,

        /// <summary>Fiduciary e-filing copy.</summary>
        EFilingCopy,

        CompleteReturn,
        BinderKeep,
        BinderDistribution,
        WorkpaperSet,

        /// <summary>Print-set copy with its own display name.</summary>
        Standard,

        UnlimitedCopy,
        FirstCopy,
        FirstPage,
        AdditionalPage,
        FirstPage_Vertical,
        FirstPage_Horizontal
    }
}
