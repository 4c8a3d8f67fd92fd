using System;
using System.Globalization;
using MELRILIX.Tax.Library.Rating;
using MELRILIX.Tax.Library.Shared;

namespace MELRILIX.Print.Printing.Classes
{
    public partial class ReportingDataFormatterHelper
    {
        /// <summary>
        /// Formats a number as legacy rating does, by the session's SysVars: thousands separators
        /// (_commas), cents when the field has no decimals of its own (_pennies), negatives in
        /// brackets instead of a minus sign (_negParents). A percentage ends in "%".
        /// </summary>
        private static string FormatNumericData(SystemVariable sysVars, object value, ushort nDec, bool percentage)
        {
            double number;
            if (value is DoubleField)
            {
                number = ((DoubleField)value)._value;
            }
            else if (value is IntField)
            {
                number = ((IntField)value).Value;
            }
            else
            {
                number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }

            int decimals = nDec > 0 ? nDec : (sysVars._pennies > 0 ? 2 : 0);
            string text = Math.Round(Math.Abs(number), decimals, MidpointRounding.AwayFromZero).ToString((sysVars._commas > 0 ? "N" : "F") + decimals, CultureInfo.InvariantCulture);
            if (percentage)
            {
                text += "%";
            }

            if (number < 0)
            {
                text = sysVars._negParents > 0 ? "(" + text + ")" : "-" + text;
            }

            return text;
        }
    }
}
