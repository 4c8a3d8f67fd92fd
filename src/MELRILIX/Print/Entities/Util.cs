using System;
using System.Configuration;
using System.Text;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Tax unit numbers and codes, and the host switches the print code asks about.
    /// </summary>
    public static class Util
    {
        /// <summary>appSettings key: "true" when printing runs on the print server (no user interface).</summary>
        public const string ServerSideSetting = "IsServerSide";

        /// <summary>appSettings key: "false" stops correspondence letters being converted with Aspose.</summary>
        public const string UseAsposeSetting = "UseAspose";

        /// <summary>Digits of a unit number: blank, 0-9, A-Z (base 37).</summary>
        private const string UnitAlphabet = " 0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// The number of a unit code: its three characters (blank-padded) read as a base-37 number,
        /// blank 0, digits 1-10, letters 11-36. "FD" is 16 * 1369 + 14 * 37 = 22422.
        /// </summary>
        public static ushort Unit2Num(string unitCode)
        {
            string padded = unitCode.Trim().ToUpperInvariant().PadRight(3);
            int number = 0;
            for (int i = 0; i < 3; i++)
            {
                number = number * 37 + UnitAlphabet.IndexOf(padded[i]);
            }

            return (ushort)number;
        }

        /// <summary>The unit code of a unit number (the inverse of <see cref="Unit2Num"/>).</summary>
        public static string Num2Unit(this ushort unitNumber)
        {
            StringBuilder code = new StringBuilder(3);
            int number = unitNumber;
            for (int i = 0; i < 3; i++)
            {
                code.Insert(0, UnitAlphabet[number % 37]);
                number /= 37;
            }

            return code.ToString().Trim();
        }

        public static bool IsServerSide()
        {
            bool serverSide;
            return bool.TryParse(ConfigurationManager.AppSettings[ServerSideSetting], out serverSide) && serverSide;
        }

        /// <summary>True unless the appSettings entry "UseAspose" is "false".</summary>
        public static bool UseAspose()
        {
            return !string.Equals(ConfigurationManager.AppSettings[UseAsposeSetting], "false", StringComparison.OrdinalIgnoreCase);
        }
    }
}
