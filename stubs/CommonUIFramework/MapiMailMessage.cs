// Stands in for the shell's MAPI mail message, which hands the message to the user's mail program: there is
// none here, so SendMail writes the message into a new folder under the outbox the appSettings entry
// "MailOutbox" names (by default "MailOutbox" under the temp folder): message.txt with the recipients and
// attachment names, and a copy of each attachment.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace MELRILIX.CommonUIFramework.Controls
{
    public class MapiMailMessage : IDisposable
    {
        /// <summary>appSettings key of the outbox folder.</summary>
        public const string OutboxSetting = "MailOutbox";

        public MapiMailMessage()
        {
            Recipients = new List<string>();
            Files = new List<string>();
        }

        public List<string> Recipients { get; private set; }

        /// <summary>Paths of the files to attach.</summary>
        public List<string> Files { get; private set; }

        public static string Outbox
        {
            get
            {
                string configured = ConfigurationManager.AppSettings[OutboxSetting];
                return string.IsNullOrWhiteSpace(configured) ? Path.Combine(Path.GetTempPath(), "MailOutbox") : configured;
            }
        }

        /// <summary>Writes the message; returns its folder. A missing attachment fails the send.</summary>
        public string SendMail()
        {
            string folder = Path.Combine(Outbox, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(folder);
            foreach (string file in Files)
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            }

            File.WriteAllLines(Path.Combine(folder, "message.txt"), new[]
            {
                "To: " + string.Join("; ", Recipients),
                "Attachments: " + string.Join("; ", Files.Select(Path.GetFileName))
            });
            return folder;
        }

        public void Dispose()
        {
        }
    }
}
