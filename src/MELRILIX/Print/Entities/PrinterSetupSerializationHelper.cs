using System.Configuration;
using System.IO;
using System.Printing;

namespace MELRILIX.Print.Entities
{
    /// <summary>
    /// Reads the printer setups the user saved, from the folder the appSettings entry
    /// "PrinterSetupFolder" names (by default "PrinterSetup" under the local application data
    /// folder): per setup type, "&lt;type&gt;.printer" holds the chosen device and
    /// "&lt;type&gt;_&lt;device&gt;.xml" the device's print ticket.
    /// </summary>
    public static class PrinterSetupSerializationHelper
    {
        /// <summary>appSettings key of the printer setup folder.</summary>
        public const string SetupFolderSetting = "PrinterSetupFolder";

        public static string SetupFolder
        {
            get
            {
                string configured = ConfigurationManager.AppSettings[SetupFolderSetting];
                return string.IsNullOrWhiteSpace(configured)
                    ? Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "PrinterSetup")
                    : configured;
            }
        }

        /// <summary>The device saved for correspondence printing; empty when none is saved.</summary>
        public static string GetCorrespondencePrinter()
        {
            string file = Path.Combine(SetupFolder, PrinterSetupType.Correspondence + ".printer");
            return File.Exists(file) ? File.ReadAllText(file).Trim() : string.Empty;
        }

        /// <summary>The print ticket saved for the device and setup type; null (the device's defaults) when none is saved.</summary>
        public static PrintTicket LoadPrintTicket(string printDevice, PrinterSetupType setupType)
        {
            string file = GetTicketFile(printDevice, setupType);
            if (!File.Exists(file))
            {
                return null;
            }

            using (FileStream stream = File.OpenRead(file))
            {
                return new PrintTicket(stream);
            }
        }

        /// <summary>The file a device's print ticket is saved in; characters not allowed in file names become '_'.</summary>
        private static string GetTicketFile(string printDevice, PrinterSetupType setupType)
        {
            string device = printDevice ?? string.Empty;
            foreach (char invalid in Path.GetInvalidFileNameChars())
            {
                device = device.Replace(invalid, '_');
            }

            return Path.Combine(SetupFolder, setupType + "_" + device + ".xml");
        }
    }
}
