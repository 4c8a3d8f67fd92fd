using MELRILIX.Print.Common.Classes;

namespace MELRILIX.Print.Entities
{
    /// <summary>The print type and the copies selected for a practice print, as PracticeValidation reads them from the settings.</summary>
    public class PracticePrintOption
    {
        public PrintType CurrentPrintType { get; set; }

        public bool IsAccountantCopySelected { get; set; }

        public bool IsGovernmentCopySelected { get; set; }

        public bool IsClientCopySelected { get; set; }
    }
}
