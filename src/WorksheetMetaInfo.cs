/*
 * Plain property bag holding two string values and one flag.
 */
namespace MELRILIX.Print.Printing.Classes
{
    class WorksheetMetaInfo
    {
        public string WSName { get; set; }

        public string SectionName { get; set; }

        public bool FieldOnChildWS { get; set; }
    }
}
