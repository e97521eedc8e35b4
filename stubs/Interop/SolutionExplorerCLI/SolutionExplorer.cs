// Stand-in for the installation explorer: knows no installed application, so every look-up reports the information is absent.
namespace SolutionExplorerCLI
{
    public class SolutionExplorer
    {
        public ApplicationInstallationInfo this[int appId]
        {
            get { throw new SEGenericException("No installation information for application " + appId + "."); }
        }

        public bool IsInstalledApp(int appId)
        {
            return false;
        }
    }
}
