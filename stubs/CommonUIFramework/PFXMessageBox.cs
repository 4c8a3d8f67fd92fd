// Stands in for the shell's message box: no window here, so it prints the text to standard output and
// answers what the appSettings entry "PFXMessageBoxAnswer" gives ("Yes" or "No"; by default No).
using System;
using System.Configuration;

namespace MELRILIX.CommonUIFramework.Controls
{
    public enum PFXMessageBoxType
    {
        YesNo
    }

    public enum PFXMessageBoxResult
    {
        Yes,
        No
    }

    public static class PFXMessageBox
    {
        /// <summary>appSettings key of the answer every message box gives.</summary>
        public const string AnswerSetting = "PFXMessageBoxAnswer";

        public static PFXMessageBoxResult Show(PFXMessageBoxType type, string caption, string message, bool showHelp)
        {
            PFXMessageBoxResult answer;
            if (!Enum.TryParse(ConfigurationManager.AppSettings[AnswerSetting], true, out answer))
            {
                answer = PFXMessageBoxResult.No;
            }

            Console.WriteLine("[" + caption + "] " + message.Replace("\n", " ").Trim() + " -> " + answer);
            return answer;
        }
    }
}
