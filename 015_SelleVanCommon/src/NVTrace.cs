using System;
using System.Diagnostics;

namespace SelleVan.Common
{
    /// <summary>
    /// Writes the editor's trace, error and exception messages to the trace listeners.
    /// </summary>
    public static class NVTrace
    {
        public static void TraceOutput(string message)
        {
            Trace.TraceInformation(message);
        }

        public static void TraceOutput(string format, params object[] args)
        {
            Trace.TraceInformation(format, args);
        }

        public static void ErrorOutput(string message)
        {
            Trace.TraceError(message);
        }

        public static void ErrorOutput(string format, params object[] args)
        {
            Trace.TraceError(format, args);
        }

        public static void ExceptionOutput(Exception ex)
        {
            if (ex != null)
            {
                Trace.TraceError(ex.ToString());
            }
        }
    }
}
