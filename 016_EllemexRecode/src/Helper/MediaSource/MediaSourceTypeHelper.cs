using System.IO;
using System.Linq;
using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.Helper.MediaSource
{
    /// <summary>
    /// Tells disc structures apart by their folders.
    /// </summary>
    public static class MediaSourceTypeHelper
    {
        /// <summary>
        /// A BDMV structure whose streams are .mts files (or that lies under an AVCHD folder) is
        /// AVCHD; any other BDMV structure is BD.
        /// </summary>
        public static MediaSourceType CheckIsAVCHDOrBD(string rootPath)
        {
            string streamFolder = Path.Combine(Path.Combine(rootPath, "BDMV"), "STREAM");
            if (Directory.Exists(streamFolder)
                && Directory.GetFiles(streamFolder).Any(f => string.Equals(Path.GetExtension(f), ".mts", System.StringComparison.OrdinalIgnoreCase)))
            {
                return MediaSourceType.AVCHD;
            }
            DirectoryInfo root = new DirectoryInfo(rootPath);
            if (string.Equals(root.Name, "AVCHD", System.StringComparison.OrdinalIgnoreCase))
            {
                return MediaSourceType.AVCHD;
            }
            return MediaSourceType.BD;
        }
    }
}
