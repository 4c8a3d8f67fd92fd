using System.Configuration;
using System.IO;

namespace MELRILIX.Print.Printing.Classes
{
    public partial class PublishHelper
    {
        /// <summary>appSettings key of the publishing temp folder.</summary>
        public const string PublishingTempFolderSetting = "PublishingTempFolder";

        /// <summary>
        /// The folder that holds the publishing copies of printed files until they are sent: the
        /// appSettings entry "PublishingTempFolder", by default "Publishing" under the temp folder.
        /// </summary>
        private static string GetPublishingTempFolder()
        {
            string configured = ConfigurationManager.AppSettings[PublishingTempFolderSetting];
            return string.IsNullOrWhiteSpace(configured) ? Path.Combine(Path.GetTempPath(), "Publishing") : configured;
        }
    }
}
