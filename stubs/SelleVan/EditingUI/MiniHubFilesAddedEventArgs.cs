// Stand-in for the media hub's files-added event data: the paths of the files the user added in the hub (the hub is absent here: none are ever made).
using System;
using System.Collections.ObjectModel;

namespace SelleVan.EditingUI
{
    public class MiniHubFilesAddedEventArgs : EventArgs
    {
        public ReadOnlyCollection<string> Files { get; private set; }
    }
}
