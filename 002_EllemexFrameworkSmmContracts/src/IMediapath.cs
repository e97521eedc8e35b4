using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// Base interface for a MediaPath
	/// </summary>
	[Guid("0C00FACA-A27A-4219-B7C0-DB8B08C2259A")]
	[ComVisible(true)]
	public interface IMediaPath
	{
		/// <summary>
		/// Volume plus PathOnVolume together identify the file; the same PathOnVolume on another
		/// volume is a different path.
		/// </summary>
		IVolumeDescriptor Volume { get; }
		string PathOnVolume { get; }

		/// <summary>
		/// These split PathOnVolume; for a directory path BaseName is the directory's own name.
		/// </summary>
		string DirectoryName { get; }
		string BaseName { get; }
		bool IsDirectory { get; }

		/// <summary>
		/// checks if Path is Existing on disk. For alternative getters see IMediaPathFactory.Instance.GetExistingX()
		/// </summary>
		bool IsExisting();

		/// <summary>
		/// returns true when given mediapath is ancestor (e.g. root directory) of this given first level child
		/// </summary>
		bool IsAncestorOf(IMediaPath child);

		/// <summary>
		/// LastWriteTime-Attribut of the file; 
		/// if the file does not exist, the special value DateTime.MinValue is returned
		/// </summary>
		DateTime TryGetLastWriteTimeUtc();

		/// <summary>
		/// appends a directory or a file to current path. 
		/// Exception raised if currently contained path is not a directory.
		/// </summary>
		void Append(string relativePathOnVolume, bool isDirectory);

		/// <summary>
		/// returns a Uri containing the path and will give you a network path for MediaPaths on a network volume or a FileUri.
		/// As a Uri cannot represent a MediaPath on a disconnected network device.
		/// When called on a volume mediapath returns null, because there is no Uri for these kind of MediaPaths.
		/// </summary>
		Uri FindUri();

		/// <summary>
		/// returns a Uri containing the path and will give you the real file name from the file system.
		/// As getting the real file name is expensive, it is better to use the FindUri method whenever possible. 
		/// </summary>
		Uri FindUriRealFileName();

		/// <summary>
		/// returns a string containing the path in the form that is stored in the IVolumeDescriptor, e.g. \\Server\share\PathOnVolume, 
		/// network will be resolved if volume is network volume
		/// </summary>
		string FindPathToVolume();

		/// <summary>
		/// to compare media paths with each other and give you the matching score respectively.
		/// E.g. to find out if a path is found via network or directly, if you know it (e. g. for incremental updating)
		/// </summary>
		MatchingScore CompareTo(IMediaPath other);
	}
}
