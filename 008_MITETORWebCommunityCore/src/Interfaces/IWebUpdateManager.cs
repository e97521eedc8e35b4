namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// Tells whether the web plug-in needs an update and performs it.
    /// </summary>
    public interface IWebUpdateManager
    {
        bool IsUpdateAvailable { get; }
        void Update();
    }
}
