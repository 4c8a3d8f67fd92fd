using System.Collections.Generic;
using System.Linq;
using MELRILIX.Tax.CorrespondenceManager.Client.CorrespondenceGenerationClient.CorrespondencePrintService;

namespace MELRILIX.Print.CMIntegration
{
    /// <summary>
    /// Calls the correspondence print service: the letter types a tax system has, and a return's
    /// generated letter for printing. Maps tax system short codes to the return form numbers the
    /// service names tax systems by.
    /// </summary>
    public static class CorrespondenceHelper
    {
        private static readonly Dictionary<string, string> TaxSystemNumbers = new Dictionary<string, string>
        {
            { "C", "1120" },
            { "F", "1041" },
            { "I", "1040" },
            { "K", "5500" },
            { "P", "1065" },
            { "S", "1120S" },
            { "X", "990" },
            { "Y", "706" }
        };

        /// <summary>The return form number of a tax system ("I" gives "1040"); an unknown code is returned as it is.</summary>
        public static string GetTaxSystemNumber(string shortCode)
        {
            string number;
            return shortCode != null && TaxSystemNumbers.TryGetValue(shortCode, out number) ? number : shortCode;
        }

        /// <summary>The letter types configured for the tax system and year; null when there are none.</summary>
        public static List<LetterTypeElement> GetLetterTypes(string shortCode, int taxYear)
        {
            using (CorrespondencePrintServiceClient client = new CorrespondencePrintServiceClient())
            {
                LetterTypeElement[] letterTypes = client.GetLetterTypes(shortCode, taxYear);
                return letterTypes == null || letterTypes.Length == 0 ? null : letterTypes.ToList();
            }
        }

        /// <summary>The return's letter of the template for the unit, in the given format.</summary>
        public static PrintNotificationResponse GetCachedLetterForPrint(ReturnInfo returnInfo, string letterTemplateGuid, string taxUnit, LetterFormat letterFormat, string letterName, bool isLargePrint)
        {
            using (CorrespondencePrintServiceClient client = new CorrespondencePrintServiceClient())
            {
                return client.GetCachedLetterForPrint(returnInfo, letterTemplateGuid, taxUnit, letterFormat, letterName, isLargePrint);
            }
        }
    }
}
