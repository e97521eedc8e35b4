// Stand-in for the editing engine's EditingLoadedEventArgs: a movie finished loading, with its error and the files that failed.

using System;
using System.Collections.Generic;

namespace SelleVan.Editing
{
    public class EditingLoadedEventArgs : EventArgs
    {
        public EditingLoadedEventArgs(LoadError error, IList<string> failedFiles)
        {
            Error = error;
            FailedFiles = failedFiles;
        }

        public LoadError Error { get; private set; }

        public IList<string> FailedFiles { get; private set; }
    }
}
