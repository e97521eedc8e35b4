/*
 * Test-facing thumbnail contract that returns thumbnail paths for a source given either as a
 * MediaObjectId or as an IMediaPath. Requested sizes come either as one ThumbnailSize or as a set.
 * Overloads with a ref GtnpCourse hand the caller's course value in and back out. Pixel sizes and
 * per-size property keys are also exposed.
 */
using System;
using System.Collections.Generic;

namespace Ellemex.Framework.SmmContracts
{
	public interface ITestGlobalThumbnailProvider
	{
		IEnumerable<IMediaPath> GetThumbnailsWithCourseInfo(
			MediaObjectId sourceId,
			IEnumerable<ThumbnailSize> sizes,
			DateTime fileModificationTime,
			GmdsUpdate updateMode,
			ThumbnailExtraction extractionMode,
			ref GtnpCourse course);

		/// <summary>
		/// Single-size form of the id-based query above.
		/// </summary>
		IMediaPath GetThumbnailWithCourseInfo(
			MediaObjectId sourceId,
			ThumbnailSize size,
			DateTime fileModificationTime,
			GmdsUpdate updateMode,
			ThumbnailExtraction extractionMode,
			ref GtnpCourse course);

		IMediaPath GetThumbnailWithCourseInfo(
			IMediaPath sourceFile,
			ThumbnailSize size,
			DateTime fileModificationTime,
			ThumbnailExtraction thumbnailExtractionMode,
			ref GtnpCourse course);

		IMediaPath GetThumbnail(
			IMediaPath	sourceFile,
			ThumbnailSize size,
			DateTime fileModificationTime,
			GmdsUpdate updateMode,
			ThumbnailExtraction thumbnailExtractionMode);

		/// <summary>
		/// Same as the overload above minus the GmdsUpdate argument.
		/// </summary>
		IMediaPath GetThumbnail(
			IMediaPath	sourceFile,
			ThumbnailSize size,
			DateTime fileModificationTime,
			ThumbnailExtraction	thumbnailExtractionMode);

		/// <summary>
		/// Takes sizes as an array, unlike the IEnumerable in the id-based overload.
		/// </summary>
		IEnumerable<IMediaPath> GetThumbnailsForMediaPath(
			IMediaPath	sourceFile,
			ThumbnailSize [] sizes,
			DateTime	fileModificationTime,
			GmdsUpdate	updateMode,
			ThumbnailExtraction	thumbnailExtractionMode,
			ref	GtnpCourse	course);

		Int32 ThumbnailSmallPixel { get; }
		Int32 ThumbnailLargePixel { get; }
		/// <summary>
		/// Maps a ThumbnailSize to the IPropertyKey used for that size.
		/// </summary>
		IPropertyKey GetThumbnailPropertyKey(ThumbnailSize size);
	}
}
