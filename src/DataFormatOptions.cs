namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Bit values mirror DataFormator, so options combine by OR; for example Commas | NegBracket =
    /// 5. Keep both types aligned when adding a flag.
    /// </summary>
    public struct DataFormatOptions
    {
        /// <summary>
        /// Commas data format option.
        /// </summary>
        public const byte Commas = 1;

        /// <summary>
        /// Pennies data format option.
        /// </summary>
        public const byte Pennies = 2;

        /// <summary>
        /// Negative bracket data format option.
        /// </summary>
        public const byte NegBracket = 4;

        /// <summary>
        /// Uppercase data format option.
        /// </summary>
        public const byte UpperCase = 8;
    }
}
