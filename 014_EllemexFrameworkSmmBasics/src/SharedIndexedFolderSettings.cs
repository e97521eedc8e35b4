/*
 * Wraps an IndexedFolderSettings as a read-only ISharedIndexedFolderSettings. The constructor
 * rejects null and calls Initialize once. Each property then reads through to the wrapped object
 * when it is asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// Hands out the indexed-folder settings of a program; the settings get their defaults on
    /// construction.
    /// </summary>
    public class SharedIndexedFolderSettings : ISharedIndexedFolderSettings
    {
        private readonly IndexedFolderSettings settings;

        public SharedIndexedFolderSettings(IndexedFolderSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            this.settings = settings;
            // Initialize runs on the caller's own object, so that instance is changed as well.
            this.settings.Initialize();
        }

        public SharedObjectId Id
        {
            get { return settings.Id; }
        }

        public bool IncludeWindowsLibrary
        {
            get { return settings.IncludeWindowsLibrary; }
        }

        public bool IndexSmallFiles
        {
            get { return settings.IndexSmallFiles; }
        }

        public IEnumerable<MediaObjectId> Folders
        {
            // Each element of Folders is itself a sequence of ids. They are flattened in order
            // into a new list on every read, so a list already handed out does not gain ids added
            // later.
            get { return settings.Folders.SelectMany(f => f).ToList(); }
        }
    }
}
