// Stand-in for the installation explorer's record of one installed application: its version and folder.
namespace SolutionExplorerCLI
{
    public class ApplicationInstallationInfo
    {
        public string AppVersion { get; set; }
        public string InstallationPath { get; set; }
    }
}
