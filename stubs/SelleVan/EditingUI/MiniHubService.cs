// Stand-in for the editor's media hub service (the small media browser window the native core opens): the hub is absent, so it never closes or adds files and raises neither event.
using System;

namespace SelleVan.EditingUI
{
    public class MiniHubService
    {
        private static readonly MiniHubService _instance = new MiniHubService();

        public static MiniHubService Instance
        {
            get { return _instance; }
        }

        public event EventHandler Closed;

        public event EventHandler<MiniHubFilesAddedEventArgs> FilesAdded;
    }
}
