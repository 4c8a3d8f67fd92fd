/*
 * Opens local machine registry keys through advapi32 with an optional 32-bit or 64-bit view flag.
 * It can either test that a key exists or list the key's direct subkey names. Both methods make
 * the same open call on the predefined local machine handle and drop the view flag on very old
 * Windows versions. Opened keys are SafeNativeMethods handles that are closed on disposal.
 */
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace MELRILIX.Print.Printing.Classes.WordEditor
{
    /// <summary>
    /// These are wrappers around native method calls. The user of these functions
    /// are responsible to assert the correct permissions.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal class UnsafeNativeMethods
    {
        // HKEY_LOCAL_MACHINE and HKEY_CURRENT_USER predefined handles
        internal static SafeNativeMethods LocalMachineKey = new SafeNativeMethods(new System.IntPtr(-2147483646), false);
        /// <summary>
        /// Both predefined handles are wrapped without ownership, so disposing them never closes
        /// the root keys.
        /// </summary>
        internal static SafeNativeMethods CurrentUserKey = new SafeNativeMethods(new System.IntPtr(-2147483647), false);

        public static bool CheckLocalMachineKey(string name, RegWow64Options options)
        {
            System.Version v = System.Environment.OSVersion.Version;
            // When the major version is 5 or lower and the minor version is 0, the view flag is
            // cleared before it is combined into the access mask.
            if (v.Major <= 5 && v.Minor == 0) // ignore redirectors on win2k and lower
                options = RegWow64Options.None;
            SafeNativeMethods key;

            // Read access and the view flag are ORed into one access mask; a zero return means the
            // key opened.
            if (RegOpenKeyEx(LocalMachineKey,
                            name,
                            0,
                            (int)RegistryRights.ReadKey | (int)options,
                            out key) == 0)
            {
                // The key is needed only to prove it exists, so it is closed straight away.
                key.Dispose();
                return true;
            }
            else
            {
                return false;
            }
        }

        public static string[] GetLocalMachineSubKeyNames(string path, RegWow64Options options)
        {
            System.Version v = System.Environment.OSVersion.Version;
            if (v.Major <= 5 && v.Minor == 0) // ignore redirectors on win2k and lower
                options = RegWow64Options.None;
            List<string> names = new List<string>();
            SafeNativeMethods key;
            if (RegOpenKeyEx(LocalMachineKey,
                             path,
                             0,
                             (int)RegistryRights.ReadKey | (int)options,
                             out key) == 0)
            {
                using (key)
                {
                    StringBuilder keyName = new StringBuilder(BufferMaxLength);
                    int i = 0;
                    // Indexes are enumerated from 0 until RegEnumKey returns non-zero, which also
                    // ends the loop on any error. For example, a key with three subkeys yields
                    // indexes 0 to 2 and stops at 3.
                    while (RegEnumKey(key, i, keyName, keyName.Capacity) == 0)
                    {
                        names.Add(keyName.ToString());
                        ++i;
                    }
                }
            }
            // A key that cannot be opened yields an empty array, not null.
            return names.ToArray();
        }

        public enum RegWow64Options
        {
            None = 0x0000,
            KEY_WOW64_64KEY = 0x0100,
            KEY_WOW64_32KEY = 0x0200,
        }

        public enum RegistryRights
        {
            ReadKey = 0x20019,
            WriteKey = 0x20006,
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int RegOpenKeyEx(SafeNativeMethods hKey, string lpSubKey, int ulOptions, int samDesired, out SafeNativeMethods hkResult);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegEnumKey(SafeNativeMethods hBaseKey, int index, StringBuilder nameBuffer, int bufferLength);

        private const int BufferMaxLength = 1024;
    }

}
