using System;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    ///     Flags that describe how data is formatted.
    /// </summary>
    [Flags]
    public enum DataFormator
    {
        /// <summary>
        ///     Commas.
        /// </summary>
        Commas = 1,
        /// <summary>
        ///     Pennies.
        /// </summary>
        Pennies =  2,
        /// <summary>
        ///     NegBracket using bracket in negative number. Example: -120 = (120).
        /// </summary>
        NegBracket = 4,
        /// <summary>
        ///     Uppercase.
        /// </summary>
        UpperCase = 8,
        /// <summary>
        ///     None.   
        /// </summary>
        None = 0
    }
}
