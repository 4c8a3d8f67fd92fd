namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// One billed form of the client invoice and memo bill: the print form it stands for, its
    /// pricing catalog codes (package, bill form type, add-on, special handling, each as printed
    /// letters), its fees and how often it occurs.
    /// </summary>
    public class BigTableData
    {
        public string ForteFormName { get; set; }

        public PrintFormType ForteFormType { get; set; }

        public ushort FormNumber { get; set; }

        public string FormName { get; set; }

        /// <summary>The description the invoice prints.</summary>
        public string FormDescription { get; set; }

        /// <summary>The name the memo bill prints.</summary>
        public string ShortFormName { get; set; }

        public string UnitCode { get; set; }

        /// <summary>"A" free or "B" full package; empty for none.</summary>
        public string Package { get; set; }

        /// <summary>"M" federal main form, empty for other federal forms, "S"/"E" state, "C"/"D"/"F" city forms.</summary>
        public string BillFormType { get; set; }

        public string AddOnOption { get; set; }

        public string SpecialHandling { get; set; }

        /// <summary>"D" when the invoice lists the form.</summary>
        public string DisplayOnInvoice { get; set; }

        public double Fee1 { get; set; }

        public double Fee2 { get; set; }

        public double CustomFee { get; set; }

        public int Quantity { get; set; }

        public bool ExcludeFromMemoBill { get; set; }

        /// <summary>A client-letter (C/M) or special form, priced from the C/M catalog.</summary>
        public bool IsCmOrSpecialForm { get; set; }
    }
}
