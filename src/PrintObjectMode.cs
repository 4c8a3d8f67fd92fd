namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Represents print object mode 
    /// </summary>
    public enum PrintObjectMode
    {
        /// <summary>
        /// none mode
        /// </summary>
       None,
         
       /// <summary>
       /// batch QC mode
       /// </summary>
       BatchQC,

       /// <summary>
       /// entire return mode
       /// </summary>
      EntireReturn
    }
}
