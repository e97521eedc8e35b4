using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// the context given to metadataextractors. this is not refcounted and considered safe after the call has returned
	/// </summary>
	[Guid("6956252E-D065-42A7-9F4C-0993E202E136")]
	[ComVisible(true)]
	public interface IMetadataParameter
	{
		/// <summary>
		/// Valid only for the duration of the extractor call; do not keep references after
		/// returning.
		/// </summary>
		IMediaPath MediaPath { get; }
		DateTime FileChangeTime { get; }
		/// <summary>
		/// Untyped so a thumbnail source or null can be passed, matching IMovedFileInfo.OwnerId.
		/// </summary>
		object OwnerId { get; }
		MediaObjectId MediaObjectId { get; }
	}
}
