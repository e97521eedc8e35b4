/*
 * Carries a URI for folder subscribers to resolve; a handler fills in the matching folder and the
 * part of the URI it could not match.
 */
using System;

namespace Ellemex.Framework.Picker.ViewModels
{
    class FindFolderEventArgs : EventArgs
    {
        public Uri Uri { get; private set; }

        public string UnmatchedPart { get; set; }
        public FolderItemViewModel Folder { get; set; }

        public FindFolderEventArgs(Uri uri)
        {
            Uri = uri;
        }
    }
}
