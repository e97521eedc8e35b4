/*
 * Test-facing metadata contract that resolves object ids, reads or extracts metadata for a path
 * and key set, and writes single values back. Each read takes a last change time alongside the
 * path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Ellemex.Framework.SmmContracts
{
	public interface ITestGlobalMetadataProvider
	{
		void Cleanup();

		MediaObjectId GetObjectId(IMediaPath path);

		/// <summary>
		/// Both reads share this parameter list and differ only by name.
		/// </summary>
		IObjectMetadata ExtractMetadata(IMediaPath mediaPath, IEnumerable<IPropertyKey> keySet, DateTime lastChangeTime);
		IObjectMetadata GetMetadataDoNotExtract(IMediaPath mediaPath, IEnumerable<IPropertyKey> keySet, DateTime lastChangeTime);

		/// <summary>
		/// Tries to get/extract metadata, and returns information about this process.
		/// </summary>
		/// <param name="course">Information about the course of metadata retrieval.</param>
		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#")]
		IObjectMetadata GetMetadataWithCourseInfo(IMediaPath mediaPath, IEnumerable<IPropertyKey> keySet, DateTime lastChangeTime, out GmdpCourse course, GmdsUpdate mode = GmdsUpdate.Immediate);
		/// <summary>
		/// Leaving mode unset uses GmdsUpdate.Immediate, as GetMetadataWithCourseInfo does.
		/// </summary>
		void WriteToGmds(IMediaPath mediaPath, IPropertyKey key, Object data, DateTime lastChangeTime, GmdsUpdate mode = GmdsUpdate.Immediate);

		/// <summary>
		/// The region is given as left, top, width and height.
		/// </summary>
		MediaObjectId CreateFace(IMediaPath mediaPath, Int32 left, Int32 top, Int32 width, Int32 height);
	}
}
