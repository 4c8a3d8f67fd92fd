// Stand-in for the tax service entities: the codes of a pricing catalog record. Where the module's files use two
// names for one code (the invoice's one-letter helpers and the invoice data), the names are aliases of one value.
namespace MELRILIX.Pfx.Tax.Entities
{
    /// <summary>Bill form type of a catalogued form; InvoiceEnumHelper prints it as one letter.</summary>
    public enum PricingCatalogFormType
    {
        /// <summary>Federal main form ("M").</summary>
        main,

        /// <summary>Federal form or schedule (no letter).</summary>
        mainCA,
        Federal = mainCA,

        /// <summary>State main form ("S").</summary>
        small,
        StateForms = small,

        /// <summary>State form or schedule ("E").</summary>
        smallCA2,
        StateFormSchedules = smallCA2,

        /// <summary>Further state and city forms ("F").</summary>
        formGroup,
        StateForeignForms = formGroup,

        /// <summary>City or county return ("C").</summary>
        fed4868,
        CountyForms = fed4868,

        /// <summary>City schedule ("D").</summary>
        fed2688,
        CitySchedules = fed2688,

        fed7004,
        others
    }

    /// <summary>Package a form belongs to: "A" free, "B" full.</summary>
    public enum PriceCatelogCode1
    {
        none,
        free,
        full
    }

    /// <summary>Add-on column of a form: "A" state add-on, "B" reduce, "T" mini/midi/maxi package item.</summary>
    public enum PriceCatelogAddOnItem
    {
        none,
        add,
        StateAddon = add,
        reduce,
        nothing,
        MiniMidiMaxi = nothing
    }

    /// <summary>How a form is charged: "C" clearance, "X" special, "P" prospect, "S" sub80, "1" once per return.</summary>
    public enum PriceCatelogSpecialHandling
    {
        none,
        clearance,
        special,
        If3520AOrCorp = special,
        prospect,
        sub80,
        special1,
        OncePerReturn = special1,
        PerPartner
    }
}
