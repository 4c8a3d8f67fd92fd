/*
 * Writer modes with fixed values: PrepareAndPrint is 0, PrepareOnly is 1 and PrintOnly is 2.
 */
namespace MELRILIX.Print.Printing.Classes
{
    public enum PrintObjectWriterMode 
    {
        PrepareAndPrint = 0 ,
        PrepareOnly = 1,
        PrintOnly =2
    }
}
