using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// A file that was renamed or moved, with the owner id the caller gave for it.
    /// </summary>
    internal class MovedFileInfo : IMovedFileInfo
    {
        public MovedFileInfo(IMediaPath oldPath, IMediaPath newPath, object ownerId)
        {
            OldPath = oldPath;
            NewPath = newPath;
            OwnerId = ownerId;
        }

        public IMediaPath OldPath { get; private set; }

        public IMediaPath NewPath { get; private set; }

        public object OwnerId { get; private set; }
    }
}
