// Placeholder (area I, deleted at merge): the laser page entry the generic writer reads.
namespace MELRILIX.Print.PrintPrepare
{
    public class LaserPage
    {
        public string Name { get; set; }
    }
}
