// Stand-in for the Ellemex framework's desktop window manager helper: asks dwmapi whether desktop composition is on.
using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.Wpf.UI
{
    public static class DwmHelper
    {
        /// <summary>True when desktop composition is on; false where dwmapi is absent.</summary>
        public static bool IsCompositionEnabled
        {
            get
            {
                try
                {
                    bool enabled;
                    return DwmIsCompositionEnabled(out enabled) == 0 && enabled;
                }
                catch (DllNotFoundException)
                {
                    return false;
                }
                catch (EntryPointNotFoundException)
                {
                    return false;
                }
            }
        }

        [DllImport("dwmapi.dll")]
        private static extern int DwmIsCompositionEnabled([MarshalAs(UnmanagedType.Bool)] out bool enabled);
    }
}
