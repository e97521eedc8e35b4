// Stand-in for the Ellemex framework's exception type: an exception the framework raises on a failed start or exit.
using System;

namespace Ellemex.Framework.Wpf
{
    public class FrameworkException : Exception
    {
        public FrameworkException(string message) : base(message)
        {
        }
    }
}
