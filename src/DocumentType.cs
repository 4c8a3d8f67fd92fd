/*
 * Two document kinds with fixed values: Diag is 0 and Trans is 1.
 */
namespace MELRILIX.Print.Printing.Classes
{
    public enum DocumentType
    {
        Diag = 0,
        Trans = 1
    }
}
