/*
 * Builds a PracticePrintOption from the entire-return print settings, recording the current print
 * type and which of the accountant, government and client copies are selected.
 */
using GroupEntry = MELRILIX.Print.Entities.GroupEntry;
using PrintMethod = MELRILIX.Print.Entities.PrintMethod;
using PrintSetting = MELRILIX.Print.Entities.EntireReturnPrintSettings;
using PrintType = MELRILIX.Print.Common.Classes.PrintType;
using MELRILIX.Print.Common;
using MELRILIX.Print.Entities;
using MELRILIX.Print.Common.Classes;

namespace MELRILIX.Print.Printing.Classes
{
    public class PracticeValidation
    {
        /// <summary>
        /// Return the PracticePrint Option Selected
        /// </summary>
        public static PracticePrintOption ValidateForPracticeOption(PrintSetting printSetting, PrintType printType)
        {
            PracticePrintOption option = new PracticePrintOption();
            option.CurrentPrintType = printType;
            // With null settings, only the print type is set and the three copy flags are left as
            // constructed.
            if (printSetting != null)
            {
                // Each flag is only ever set to true here, never cleared.
                if (printSetting.AccountantCopy.IsCopyTypeSelected)
                    option.IsAccountantCopySelected = true;
                if (printSetting.GovernmentCopy.IsCopyTypeSelected)
                    option.IsGovernmentCopySelected = true;
                if (printSetting.ClientCopy.IsCopyTypeSelected)
                    option.IsClientCopySelected = true;
            }
            return option;
        }
    }
}
