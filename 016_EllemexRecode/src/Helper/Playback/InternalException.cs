using System;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// A required interface of the player is missing.
    /// </summary>
    public class InternalException : Exception
    {
        public InternalException(string message)
            : base(message)
        {
        }
    }
}
