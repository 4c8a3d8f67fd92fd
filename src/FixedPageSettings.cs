/*
 * Holds layout values shared by the printed reports: page size in device-independent units (816 by
 * 1056, which is 8.5 by 11 inches at 96 per inch), line and column limits, font sizes, rule
 * characters and two monospaced font families created once at type load.
 */
namespace MELRILIX.Print.Printing.Classes
{
    using System.Windows;
    using System.Windows.Media;

    public static class FixedPageSettings
    {
        /// <summary>
        /// Top, Left and LinesAvailable are mutable statics shared by every caller.
        /// </summary>
        public static double Top;
        public static double Left;

        public const int MaxLines    = 52;
        public const int ClientInvoiceMaxLines = 57;
        public const int MaxColumns  = 80;
        public static int LinesAvailable;

        public const double CharWidth      = 38.0;
        public const double PageWidth      = 816.0;
        public const double PageHeight     = 1056.0;
        public const double FontSize_10    = 10.0;
        public const double FontSize_13    = 13.0;
        public const double FontSize_12    = 12.0;
        public const double FontSize_14    = 14.0;
        public const double FontSize_18    = 18.0;
        public const double Textblock_Width = 610.0;

        public const char DLINE = '~';
        public const char SLINE = '}';
        public const char WSPACE = ' ';

        /// <summary>
        /// Replaces every '#' in the file name with the fourth character of the year string; a year
        /// string shorter than four characters throws IndexOutOfRangeException.
        /// </summary>
        public static string ReplaceYearSpecificLaserMask(string laserMaskFilename, string year)
        {
            return laserMaskFilename.Replace('#', year[3]);
        }

        public static FontFamily Font_MELRILIXCourier10 = new FontFamily("MELRILIXCourier10");
        public static FontFamily Font_MELRILIXCourier12 = new FontFamily("MELRILIXCourier12");
    }
}
