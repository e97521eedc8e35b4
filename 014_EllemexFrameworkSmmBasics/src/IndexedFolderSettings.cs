using System.Collections.Generic;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// The settings of the folders a program indexes. A program derives its own settings and sets
    /// their defaults in <see cref="Initialize"/>.
    /// </summary>
    public abstract class IndexedFolderSettings
    {
        protected IndexedFolderSettings()
        {
            Folders = new List<IEnumerable<MediaObjectId>>();
        }

        /// <summary>
        /// The shared object that holds these settings.
        /// </summary>
        public SharedObjectId Id { get; protected set; }

        /// <summary>
        /// The message broadcast when these settings change.
        /// </summary>
        public SimpleIpcMessage ChangeMessageId { get; protected set; }

        public bool IncludeWindowsLibrary { get; set; }

        public bool IndexSmallFiles { get; set; }

        /// <summary>
        /// The indexed folders; each entry is a set of folder object ids added together.
        /// </summary>
        public IList<IEnumerable<MediaObjectId>> Folders { get; private set; }

        /// <summary>
        /// Returns a new, not yet initialized instance of the same settings.
        /// </summary>
        public abstract IndexedFolderSettings Create();

        /// <summary>
        /// Sets the default values.
        /// </summary>
        public abstract void Initialize();
    }
}
