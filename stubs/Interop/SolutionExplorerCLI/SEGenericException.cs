// Stand-in for the installation explorer's error: raised when installation information is not available.
using System;

namespace SolutionExplorerCLI
{
    public class SEGenericException : Exception
    {
        public SEGenericException(string message)
            : base(message)
        {
        }
    }
}
