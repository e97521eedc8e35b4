/*
 * COM-visible bundle of one thumbnail request: source id, sizes, modification time, update and
 * extraction modes, and course.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	[Guid("EBFA43E4-8AF4-45F6-9C85-BCB744BFFE28")]
	[ComVisible(true)]
	public interface IThumbnailQuery
	{
		IMediaObjectId SourceId { get; set; }
		/// <summary>
		/// Non-generic IEnumerable so COM clients can set and read the sizes.
		/// </summary>
		IEnumerable ComSizes	{ set; get;	}
		ThumbnailSize FirstSize { get; }
		System.DateTime FileModificationTimeUtc { get; set; }
		GmdsUpdate UpdateMode { get; set; }
		ThumbnailExtraction ExtractionMode { get; set; }
		GtnpCourse	Course { set; get; }
		string ToString();
	}
}
