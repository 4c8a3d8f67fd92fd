using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MELRILIX.Print.Entities
{
    /// <summary>C-style formatting of the memo-bill template's amount columns.</summary>
    public static class InvoiceFormatHelper
    {
        private static readonly Regex Specifier = new Regex(@"%(?<left>-)?(?<width>\d+)?(?:\.(?<precision>\d+))?(?<type>[sduf%])");

        /// <summary>
        /// Formats the arguments as printf does for %s, %d, %u, %f and %%, with "-" to left-justify,
        /// a width and a precision (digits after the point, or the most characters of a string).
        /// Example: "%-6.3s|%5.2f" with "ABCDE", 2.5 gives "ABC   | 2.50".
        /// </summary>
        public static string sprintf(string format, params object[] args)
        {
            int next = 0;
            return Specifier.Replace(format ?? string.Empty, match =>
            {
                string type = match.Groups["type"].Value;
                if (type == "%")
                {
                    return "%";
                }

                object arg = next < args.Length ? args[next++] : null;
                int width = match.Groups["width"].Success ? int.Parse(match.Groups["width"].Value, CultureInfo.InvariantCulture) : 0;
                int? precision = match.Groups["precision"].Success ? int.Parse(match.Groups["precision"].Value, CultureInfo.InvariantCulture) : (int?)null;

                string text;
                switch (type)
                {
                    case "s":
                        text = Convert.ToString(arg, CultureInfo.InvariantCulture) ?? string.Empty;
                        if (precision.HasValue && text.Length > precision.Value)
                        {
                            text = text.Substring(0, precision.Value);
                        }
                        break;
                    case "f":
                        text = Convert.ToDouble(arg ?? 0, CultureInfo.InvariantCulture).ToString("F" + (precision ?? 6), CultureInfo.InvariantCulture);
                        break;
                    default:
                        text = Convert.ToInt64(arg ?? 0, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                        break;
                }

                return match.Groups["left"].Success ? text.PadRight(width) : text.PadLeft(width);
            });
        }
    }
}
