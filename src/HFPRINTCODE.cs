namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Enumeration of header footer print code.
    /// </summary>
    public enum HFPRINTCODE
    {
        /// <summary>
        /// Non header, footer print code.
        /// </summary>
        NONE,
        
        /// <summary>
        /// All header, footer print code.
        /// </summary>
        ALL,

        /// <summary>
        /// First page header, footer print code.
        /// </summary>
        FIRST,
        
        /// <summary>
        /// Last page header, footer print code.
        /// </summary>
        LAST
    }
}
