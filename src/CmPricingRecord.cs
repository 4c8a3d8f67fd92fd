namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// This class represents one line in the pricing catalog loaded for the 
    /// current software project and tax year.
    /// </summary>
    public class CmPricingRecord
    {
        /// <summary>
        /// Gets or sets the name of the form.
        /// </summary>
        /// <value>
        /// The name of the form.
        /// </value>
        public string FormName { get; set; }

        /// <summary>
        /// Gets or sets the form number.
        /// </summary>
        /// <value>
        /// The form number.
        /// </value>
        public ushort FormNumber { get; set; }

        /// <summary>
        /// Gets or sets the big table form number.
        /// </summary>
        /// <value>
        /// The big table form number.
        /// </value>
        public ushort BigTableFormNumber { get; set; }

        /// <summary>
        /// Gets or sets the price.
        /// </summary>
        /// <value>
        /// The price.
        /// </value>
        public double Price { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the xc1.
        /// </summary>
        /// <value>
        /// The XC1.
        /// </value>
        public string XC1 { get; set; }

        /// <summary>
        /// Gets or sets the xc3.
        /// </summary>
        /// <value>
        /// The XC3.
        /// </value>
        public string XC3 { get; set; }

        /// <summary>
        /// Gets or sets the xc4.
        /// </summary>
        /// <value>
        /// The XC4.
        /// </value>
        public string XC4 { get; set; }

        /// <summary>
        /// Gets or sets the xc5.
        /// </summary>
        /// <value>
        /// The XC5.
        /// </value>
        public string XC5 { get; set; }
    }
}
