namespace MELRILIX.Print.Printing.Classes.WordEditor
{
    /// <summary>
    /// List of MSWordApp types
    /// </summary>
    public enum MSWordAppType
    {
        /// <summary>
        /// Represents not installed MSWordApp
        /// </summary>
        NotInstalled = 0,
        /// <summary>
        /// Represents corrupted MSWordApp
        /// </summary>
        Corrupted = 1,
        /// <summary>
        /// Represents that other than supported version of MSWordApp is installed
        /// </summary>
        OtherVersion = 2,
        /// <summary>
        /// Represents that Word 2003 is installed
        /// </summary>
        Word2003Version = 3,
        /// <summary>
        /// Represents that Word 2007 is installed
        /// </summary>
        Word2007Version = 4,
        /// <summary>
        /// Represents that Word 2010 is installed
        /// </summary>
        Word2010Version = 5,
        /// <summary>
        /// Represents that Word 2013 is installed
        /// </summary>
        Word2013Version = 6,
        /// <summary>
        /// Represents that Word 2016 is installed
        /// </summary>
        Word2016Version = 7,
     }
}
