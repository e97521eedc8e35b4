namespace MITETOR.WebCommunity.Export.Model.Interfaces
{
    public interface IExportFactory
    {
        ICommunityExportDirector CreateDirector();
        ICommunityExportCommunicator CreateCommunicator();
        IExportMediaItemFactory CreateMediaItemFactory();
    }
}
