/*
 * Splits a local path into its root, held as a VolumeDescriptor, and the rest of the path with
 * trailing separators trimmed. FindPathToVolume joins the two again, and the existence checks,
 * timestamps, names, Uri and ToString all work from that joined path. Comparisons test the volume
 * first, then the path on the volume without regard to case, then the file or directory kind.
 */
using System;
using System.IO;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// A path of the local file system, split into its volume (the path root) and the path on the
    /// volume.
    /// </summary>
    [Serializable]
    public class MediaPath : IMediaPath
    {
        private VolumeDescriptor volume;
        private string pathOnVolume;
        private bool isDirectory;

        public MediaPath(string fullPath, bool isDirectory)
        {
            if (String.IsNullOrEmpty(fullPath))
            {
                throw new ArgumentException("The path is empty.", "fullPath");
            }

            // GetFullPath resolves a relative path against the current directory, so the root is
            // always known.
            string full = Path.GetFullPath(fullPath);
            string root = Path.GetPathRoot(full);
            volume = new VolumeDescriptor(root);
            // For "C:\Music\Rock\", the root "C:\" is 3 characters long, which leaves
            // "Music\Rock\" and then "Music\Rock" after trimming. For a bare root the path on the
            // volume is empty.
            pathOnVolume = full.Substring(root.Length).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            this.isDirectory = isDirectory;
        }

        public IVolumeDescriptor Volume
        {
            get { return volume; }
        }

        public string PathOnVolume
        {
            get { return pathOnVolume; }
        }

        public string DirectoryName
        {
            // For a volume root, GetDirectoryName returns null.
            get { return Path.GetDirectoryName(FindPathToVolume()); }
        }

        public string BaseName
        {
            get { return Path.GetFileName(FindPathToVolume()); }
        }

        public bool IsDirectory
        {
            get { return isDirectory; }
        }

        public bool IsExisting()
        {
            // Only the recorded kind is checked, so a file at a path marked as a directory gives
            // false.
            return isDirectory ? Directory.Exists(FindPathToVolume()) : File.Exists(FindPathToVolume());
        }

        /// <summary>
        /// True when this is a directory and the child lies below it.
        /// </summary>
        public bool IsAncestorOf(IMediaPath child)
        {
            if (child == null || !isDirectory || volume.CompareTo(child.Volume) != MatchingScore.Full)
            {
                return false;
            }

            // The trailing separator keeps "Music" from matching "Musical\x". An empty path on the
            // volume (the root) gives an empty prefix, so any deeper path on the same volume
            // matches. The length test leaves out the path itself.
            string prefix = pathOnVolume.Length == 0 ? string.Empty : pathOnVolume + Path.DirectorySeparatorChar;
            return child.PathOnVolume.Length > prefix.Length &&
                child.PathOnVolume.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        public DateTime TryGetLastWriteTimeUtc()
        {
            string path = FindPathToVolume();
            if (isDirectory ? !Directory.Exists(path) : !File.Exists(path))
            {
                // DateTime.MinValue stands for an item that does not exist.
                return DateTime.MinValue;
            }

            return isDirectory ? Directory.GetLastWriteTimeUtc(path) : File.GetLastWriteTimeUtc(path);
        }

        /// <exception cref="InvalidOperationException">This path is no directory.</exception>
        public void Append(string relativePathOnVolume, bool isDirectory)
        {
            if (!this.isDirectory)
            {
                throw new InvalidOperationException("Cannot append to a file path.");
            }

            // Leading separators are trimmed because Path.Combine drops its first argument when
            // the second is rooted. So "Music" plus "\Rock\" becomes "Music\Rock". The instance
            // changes in place and takes the kind given by the caller.
            pathOnVolume = Path.Combine(pathOnVolume, relativePathOnVolume.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            this.isDirectory = isDirectory;
        }

        public Uri FindUri()
        {
            return new Uri(FindPathToVolume());
        }

        public Uri FindUriRealFileName()
        {
            // Gives the same Uri as FindUri.
            return FindUri();
        }

        public string FindPathToVolume()
        {
            return Path.Combine(volume.Serialize(), pathOnVolume);
        }

        /// <summary>
        /// Full for the same path on the same volume, SureMismatch otherwise.
        /// </summary>
        public MatchingScore CompareTo(IMediaPath other)
        {
            if (other == null)
            {
                return MatchingScore.Undefined;
            }

            // All three must match. No partial score is ever returned.
            if (volume.CompareTo(other.Volume) == MatchingScore.Full &&
                String.Equals(pathOnVolume, other.PathOnVolume, StringComparison.OrdinalIgnoreCase) &&
                isDirectory == other.IsDirectory)
            {
                return MatchingScore.Full;
            }

            return MatchingScore.SureMismatch;
        }

        public override string ToString()
        {
            return FindPathToVolume();
        }
    }
}
