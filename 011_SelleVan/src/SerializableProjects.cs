namespace SelleVan
{
    /// <summary>
    /// The saved form of the recent-projects list (Projects.xml): the project paths, newest first.
    /// </summary>
    public class SerializableProjects
    {
        public string[] FullPaths { get; set; }
    }
}
