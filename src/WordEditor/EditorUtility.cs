/*
 * Detects which Word version is installed by looking in the local machine registry for Office
 * version keys, newest first. GetWordAppType asks FoundOfficeVersion about the 16.0, 15.0 and 14.0
 * keys in turn. FoundOfficeVersion counts a key as present only when it exists and carries a
 * Bitness value, checking the 64-bit registry view first and then the 32-bit one.
 */
using System.Xml.Serialization;

namespace MELRILIX.Print.Printing.Classes.WordEditor
{
    public static class EditorUtility
    {
        /// <summary>
        /// Gets this computer's Microsoft Word application type
        /// </summary>
        /// <returns>The application type or <code>MSWordAppType.NotInstalled</code> if the app is not found</returns>
        public static MSWordAppType GetWordAppType()
        {
            // Checks stop at the first match. For example, with only the 15.0 key present, 16.0
            // fails in both views and Word2013Version is returned.
            if (FoundOfficeVersion("Software\\Microsoft\\Office\\16.0\\Outlook"))
            {
                return MSWordAppType.Word2016Version;
            }
            if (FoundOfficeVersion("Software\\Microsoft\\Office\\15.0\\Outlook"))
            {
                return MSWordAppType.Word2013Version;
            }
            if (FoundOfficeVersion("Software\\Microsoft\\Office\\14.0\\Outlook"))
            {
                return MSWordAppType.Word2010Version;
            }
            return MSWordAppType.NotInstalled;
        }

        private static bool FoundOfficeVersion(string officeVersionKey)
        {
            bool foundWord = false;
            //check the registry for 64 bit OS
            var localMachineRegistryKey64Bit = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
            try
            {
                var key = localMachineRegistryKey64Bit.OpenSubKey(officeVersionKey);

                if (key != null)
                {
                    // A key that exists without a Bitness value does not count as installed.
                    if (key.GetValue("Bitness") != null)
                        foundWord = true;
                    key.Close();
                }
            }
            finally
            {
                // The base key is disposed in finally, so it is released even when opening the
                // subkey throws.
                localMachineRegistryKey64Bit.Dispose();
            }

            // The 32-bit view is searched only when the 64-bit view found nothing.
            if (!foundWord)
            {
                //check again in case this is a 32 bit OS
                var localMachineRegistryKey32Bit = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                try
                {
                    var key = localMachineRegistryKey32Bit.OpenSubKey(officeVersionKey);

                    if (key != null)
                    {
                        if (key.GetValue("Bitness") != null)
                            foundWord = true;
                        key.Close();
                    }
                }
                finally
                {
                    localMachineRegistryKey32Bit.Dispose();
                }
            }
            return foundWord;
        }
    }
}
