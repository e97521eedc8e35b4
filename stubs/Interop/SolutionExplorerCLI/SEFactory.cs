// Stand-in for the installation explorer's factory: hands out an explorer that knows no installed application.
namespace SolutionExplorerCLI
{
    public static class SEFactory
    {
        public static SolutionExplorer CreateSolutionExplorerInstance(int appId)
        {
            return new SolutionExplorer();
        }
    }
}
