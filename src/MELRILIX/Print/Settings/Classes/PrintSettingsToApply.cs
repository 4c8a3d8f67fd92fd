using System;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Settings.Classes
{
    /// <summary>Print settings that come from the return itself.</summary>
    public static class PrintSettingsToApply
    {
        /// <summary>Miscellaneous return option that turns masking of printed identifiers on.</summary>
        public const string MaskingOption = "PrintMasking";

        /// <summary>
        /// True when the return's output is masked: its option "PrintMasking" is "Y" (in
        /// either case), or its print control asks for EINs to be masked.
        /// </summary>
        public static bool IsMaskingApplicable(IReturn taxReturn)
        {
            string option = taxReturn.MiscellaneousOptions == null ? null : taxReturn.MiscellaneousOptions.GetValue(MaskingOption);
            bool optionOn = string.Equals(option, "Y", StringComparison.OrdinalIgnoreCase);
            return optionOn || (taxReturn.SysVars != null && taxReturn.SysVars.PrintControl_Masking_EIN);
        }
    }
}
