/*
 * Declares the native SHGetFolderPath import used to resolve shell special folders by CSIDL.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using Ellemex.Framework.Toolkit.ShellLib;

namespace Ellemex.Framework.SmmAppConfig
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Returns an HRESULT. On success the Unicode path is written into the caller's
        /// StringBuilder, which must be large enough.
        /// </summary>
        [DllImport("shfolder.dll", CharSet = CharSet.Unicode)]
        [SuppressMessage("Microsoft.Usage", "CA2205:UseManagedEquivalentsOfWin32Api", Justification="Does not provide enough functionality!")]
        public static extern int SHGetFolderPath(IntPtr owner, ShellApi.CSIDL folder, IntPtr token, int flags, StringBuilder path);
    }
}
