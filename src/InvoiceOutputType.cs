using System.Linq;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Specifies the type of invoice to be printed.
    /// </summary>
    public enum InvoiceOutputType
    {
        /// <summary>
        /// Summary income, deduction and credit codes and amounts from the 
        /// declaration, to list items of return totals details as needed for 
        /// presentation to the client.
        /// </summary>
        ReturnAddonForm,

        /// <summary>
        /// Summary income, deduction and credit codes and amounts from an
        /// amendment, to list items of return Adjustment details as needed for
        /// presentation to the client.
        /// </summary>
        ReturnAddonAdjustment,

        /// <summary>
        /// Summary income, deduction and credit codes and amounts for an RCS 
        /// file, to list items of return totals details as needed for 
        /// presentation to the client.
        /// </summary>
        RcsAddonForm,

         /// <summary>
        /// Summary income, deduction and credit codes and amounts from an
        /// amendment in an RCS file, to list items of return Adjustment details as 
        /// needed for presentation to the client.
        /// </summary>
        RcsAddonAdjustment,

        /// <summary>
        /// Summary billing type counts (whether preparer billing or electronic file
        /// fees, or extension fees) for the return.
        /// </summary>
        RecordCharge,
        
        /// <summary>
        /// Summary form count from a declaration as primary, for an original 
        /// return only.
        /// </summary>
         Form,

        /// <summary>
        /// (unknown, taken from printer options, where invoice has to be printed
        /// for each form).
        /// </summary>
        AssetCharge,

        /// <summary>
        /// For KCS output: For each K1, the organizer's namID records suffixed by
        /// a generic "Custom Charge K-1 Organizer" record.
        /// </summary>
        K1Charge
    }
}
