namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Enumeration of header footer block type.
    /// </summary>
    public enum HFBLOCKTYPE
    {
        /// <summary>
        /// Non header, footer block type.
        /// </summary>
        NONE,
        
        /// <summary>
        /// Header block type.
        /// </summary>
        HEADER,
        
        /// <summary>
        /// Footer block type.
        /// </summary>
        FOOTER
    }
}
