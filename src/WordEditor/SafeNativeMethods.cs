/*
 * Wraps a native registry key handle so that releasing it closes the key through RegCloseKey, and
 * also declares the shell FindExecutable call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using Microsoft.Win32.SafeHandles;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Runtime.InteropServices;

namespace MELRILIX.Print.Printing.Classes.WordEditor
{
    /// <summary>
    /// Critical: This code elevates to call into unmanaged functions.
    /// TreatAsSafe: Checked that all string and buffers accurately captured
    ///    and no overrun is possible.  
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical(SecurityCriticalScope.Everything)]
    internal sealed class SafeNativeMethods : SafeHandleZeroOrMinusOneIsInvalid
    {
        [SuppressUnmanagedCodeSecurity]
        [DllImport("advapi32.dll"), ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
        private static extern int RegCloseKey(IntPtr hKey);


        /// <summary>
        /// Used when the marshaller creates the handle for an out parameter, as in RegOpenKeyEx;
        /// such a handle is owned and is closed on release.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        internal SafeNativeMethods() : base(true) { }

        /// <summary>
        /// With ownsHandle false, this wrapper never releases the handle; this is how the
        /// predefined root keys are wrapped.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
        internal SafeNativeMethods(IntPtr preexistingHandle, bool ownsHandle)
            : base(ownsHandle) // retain responsibility for freeing this HANDLE
        {
            base.SetHandle(preexistingHandle);
        }

        protected override bool ReleaseHandle()
        {
            // RegCloseKey returns zero on success; any other code makes ReleaseHandle report
            // failure.
            if (RegCloseKey(handle) == 0)
                return true;
            else
                return false;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr FindExecutable(string lpFile, string lpDirectory, [Out] StringBuilder lpResult);
    }
}
