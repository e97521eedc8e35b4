using System.Diagnostics;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Writes the editor's diagnostic messages to the trace listeners.
    /// </summary>
    public static class NVLogger
    {
        public static void Trace(string message)
        {
            System.Diagnostics.Trace.WriteLine(message, "SelleVan.EditingUI");
        }
    }
}
