using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// Creates <see cref="MediaPath"/>s of the local file system.
    /// </summary>
    public class MediaPathFactory : IMediaPathFactory
    {
        public IMediaPath CreateFromFullPath(string fullPath, bool isDirectory)
        {
            return new MediaPath(fullPath, isDirectory);
        }
    }
}
