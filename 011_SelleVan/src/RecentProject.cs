namespace SelleVan
{
    /// <summary>
    /// A project file in the recent-projects list.
    /// </summary>
    public class RecentProject : IRecentProject
    {
        public RecentProject(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; set; }
    }
}
