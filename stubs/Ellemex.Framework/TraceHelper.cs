// Stand-in for the Ellemex framework toolkit's trace helper: names the calling method for trace messages.
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Ellemex.Framework.Toolkit
{
    public static class TraceHelper
    {
        /// <summary>
        /// "Type.Method" of the code that reads this property.
        /// </summary>
        public static string CurrentCallFrame
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var method = new StackFrame(1).GetMethod();
                return method == null ? string.Empty : method.DeclaringType + "." + method.Name;
            }
        }
    }
}
