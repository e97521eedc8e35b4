// Stand-in for the media hub's files-added event data: the paths of the files the user added in the hub.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelleVan.EditingUI
{
    public class MiniHubFilesAddedEventArgs : EventArgs
    {
        private readonly ReadOnlyCollection<string> _files;

        public MiniHubFilesAddedEventArgs(IList<string> files)
        {
            _files = new ReadOnlyCollection<string>(files);
        }

        public ReadOnlyCollection<string> Files
        {
            get { return _files; }
        }
    }
}
