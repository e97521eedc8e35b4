namespace MITETOR.WebCommunity.Export.Model.Interfaces
{
    /// <summary>
    /// Builds the export's director, its link to the host and its media item factory.
    /// </summary>
    public interface IExportFactory
    {
        ICommunityExportDirector CreateDirector();
        ICommunityExportCommunicator CreateCommunicator();
        IExportMediaItemFactory CreateMediaItemFactory();
    }
}
