// Stand-in for the installed application's name adapter: the installation information is absent, so asking for the name fails.
using System;

namespace SolutionExplorerCLI
{
    public class CEllemexApplicationAdapter
    {
        public string GetApplicationName()
        {
            throw new SEGenericException("The application name is not available.");
        }
    }
}
