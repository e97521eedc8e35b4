using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// Maps paths to stable object ids so that renames and moves keep the id and record an
	/// IMediaObjectIdChange instead.
	/// </summary>
	[Guid("BECD068B-07FB-4063-8177-66127BD9F3D9")]
	[ComVisible(true)]
	public interface IObjectIdPathMapper
	{
		/// <summary>
		/// The normalized, Windows and escaped base-name overloads must all resolve to the same id
		/// for the same file.
		/// </summary>
		MediaObjectId GetObjectId(IMediaPath mediaPath);
		MediaObjectId GetObjectIdFromWindowsBaseName(long folderId,
			string unnormalizedBaseName);
		MediaObjectId GetObjectIdFromBaseName(long folderId,
			string baseName, bool isBaseNameEscaped);

		/// <summary>
		/// Channel used to tell other processes about mapping changes.
		/// </summary>
		ISimpleIpc SimpleIpc { get; }

		/// <summary>
		/// q: why using yield? 
		/// a: because it is a reasonable assumption that it is only used for inserting into a db (which is a loop), 
		/// so it makes no sense to call to this method without iteration over the result until the end
		/// 
		/// Using the enumerator interface overcomes a massive performance problem with large sets: Copying the entire result list.
		/// </summary>
		[ComVisible(false)] // No need to make this available to COM clients
		IEnumerable<MediaObjectId> GetObjectIds(IEnumerable<IMediaPath> mediaPathCollection);
		/// <summary>
		/// Returns the old and new id pair so that callers can update their own stored references.
		/// </summary>
		IMediaObjectIdChange Rename(IMediaPath oldMediaPath, IMediaPath newMediaPath);
		IMediaObjectIdChange Move(IMediaPath oldMediaPath, IMediaPath newMediaPath);
		void RenameFolder(IMediaPath oldPath, IMediaPath newPath);
		void MoveFolder(IMediaPath oldPath, IMediaPath newPath);
		void DeleteFolder(IMediaPath path);
		IMediaPath GetPathToObject(MediaObjectId mediaObjectId);
		/// <summary>
		/// Increases with each recorded change; pass ranges of it to GetChangesBetweenIndexes to
		/// read changes incrementally.
		/// </summary>
		long LastChangeIndex { get; }

		/// <summary>
		/// q: why using yield? 
		/// a: because it is a reasonable assumption that it is only used for inserting into a db (which is a loop), 
		/// so it makes no sense to call to this method without iteration over the result until the end
		/// 
		/// Using the enumerator interface overcomes a massive performance problem with large sets: Copying the entire result list.
		/// </summary>
		[ComVisible(false)] // No need to make this available to COM clients
		IEnumerable<IMediaObjectIdChange> GetChangesBetweenIndexes(long firstIndex, long lastIndex);

		/// <summary>
		/// Removes every mapping below the given volume path.
		/// </summary>
		void DeleteVolume(IMediaPath mediaPathVolume);

		/// <summary>
		/// Untyped variants of GetObjectIds and GetChangesBetweenIndexes for COM, which cannot see
		/// generic IEnumerable members.
		/// </summary>
		IEnumerable ComGetObjectIds(IEnumerable mediaPathCollection);
		IEnumerable ComGetChangesBetweenIndexes(long firstIndex, long lastIndex);
	}
}
