using System;
using System.Globalization;
using MELRILIX.Print.Settings.Classes;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Core
{
    /// <summary>
    /// The control line printed at the foot of a return's pages, and whether a form gets it. The
    /// return's system variable _prtCTLLines says where control lines go: 0 none, 1 top, 2 bottom,
    /// 3 top and bottom.
    /// </summary>
    public static class ControlLineHelper
    {
        /// <summary>
        /// True when the form's pages get the footer control line: the return puts control lines
        /// at the bottom (2 or 3), and the form's own setting does not keep them off the bottom
        /// ("T"/"TOP" top only, "N"/"NONE" none; empty or anything else follows the return).
        /// </summary>
        public static bool AssignFooterControlLine(double controlLines, string topBottomBothLine)
        {
            int lines = (int)controlLines;
            if (lines != 2 && lines != 3)
            {
                return false;
            }

            string formSetting = (topBottomBothLine ?? string.Empty).Trim().ToUpperInvariant();
            return formSetting != "T" && formSetting != "N";
        }

        /// <summary>
        /// The footer control line: the last two digits of the tax year with the product code, the
        /// client ID and the version, e.g. "23I:SMITH01:V1".
        /// </summary>
        public static string GetFooterControlLine(IReturn taxReturn)
        {
            ITaxSystemInfo taxSystem = taxReturn.ReturnInfo.TaxSystemInfo;
            return string.Format(CultureInfo.InvariantCulture, "{0:00}{1}:{2}:V{3}",
                taxSystem.Year % 100, taxSystem.ShortCode, taxReturn.ReturnInfo.GetClientID(), FileUtils.GetReturnVersion(taxReturn));
        }
    }
}
