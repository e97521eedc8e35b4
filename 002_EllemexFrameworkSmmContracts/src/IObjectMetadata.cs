using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// META2-Thing
	/// contains general- and streammetadata
	/// CAUTION: The metadata container is framed, i.e. the metadata is NOT stored, when the
	/// framework object is destroyed, but possible initializers, like the MediaPath are deleted
	/// In addition, each Container must be internally UNIQUE, i.e. ObjectMetadata guarantees
	/// that not more than ONE generalMetadataContainer is used, not more than ONE StreamMetadataContainer
	/// and that these containers cannot be changed externally
	/// </summary>
	[Guid("6CA0ADD1-06E4-4B08-A399-FE5C250FD0B6")]
	[ComVisible(true)]

	public interface IObjectMetadata
	{
		/// <summary>
		/// container for general metadatainfo.
		/// This container is deleted together with the Objectsmetadata
		/// </summary>
		IPropertyContainer GeneralMetadata { get; }

		/// <summary>
		/// Carry the count of own streams
		/// </summary>
		int StreamCount { get; }

		/// <summary>
		/// container for streammetadatainfo.
		/// This container is deleted together with the Objectsmetadata
		/// </summary>
		IPropertyContainer GetStreamMetadata(int streamNumber);

		/// <summary>
		/// Returns whether meadata for streams is filled.
		/// </summary>
		bool HasStreamMetadata();

		/// <summary>
		/// appends an streamMetadata to the internal list of streams
		/// </summary>
		void AppendStream(IPropertyContainer container);

		/// <summary>
		/// Insert a stream Metadata at index position in internal list. Index 0 is also allowed and 
		/// if SreamCount == 0, this method behaves like AppendStream. If the Index is greater than
		/// IStreamCount, then empty IPropertyContainer are automatically appended to adjust Streamcount to
		/// the requested index.
		/// </summary>
		void InsertStream(IPropertyContainer streamContainer, int index);

		/// <summary>
		/// Removes the stream at the given index
		/// </summary>
		void RemoveStream(int index);

		/// <summary>
		/// the objectmetadata is maintained by different modules. If a key is only changed by one (Exf), the other modules should not
		/// delete the value. To removing the property a method called RemoveOtherProperties is offered.
		/// <param name="keysToLeave">When empty, all properties are deleted</param>
		/// </summary>
		void RemoveOtherProperties(IEnumerable<IPropertyKey> keysToLeave);

		/// <summary>
		/// database information about the object
		/// </summary>
		IMediaObjectDatabaseInfo DatabaseInfo { get; }

		/// <summary>
		/// information about the object extraction
		/// </summary>
		IMediaObjectExtractionInfo ExtractionInfo { get; }

		/// <summary>
		/// Combine the other container into itself. Existings metadata values will be overwritten. Properties, which do
		/// not exist in the other property containers will not be removed.
		/// </summary>
		void Combine(IObjectMetadata second);

		/// <summary>
		/// Combines stream metadata from both containers by prefering streams from my metadata instead
		/// from the second contianer. If no streams available, stream from the second container are copied.
		/// </summary>
		void CombinePreferMyStreamMetadata(IObjectMetadata second);

		/// <summary>
		/// Clones the object metadata. Optionally copies only the requested meadata.
		/// </summary>
		[ComVisible(false)]
		IObjectMetadata Clone(IEnumerable<IPropertyKey> keysToCopy = null, bool cloneExtractionAndDatabaseInfo = true);

		/// <summary>
		/// Copies the database info properties from the given one.
		/// </summary>
		void AdoptDatabaseInfo(IMediaObjectDatabaseInfo databaseInfo);

		/// <summary>
		/// Returns on whether this object contains no metadata.
		/// </summary>
		bool IsEmpty { get; }

		/// <summary>
		/// Returns whether the key exists in this container.
		/// </summary>
		bool HasProperty(IPropertyKey key);

		/// <summary>
		/// Rewrites all time properties to have a second timestamp by converting
		/// time property values to their string representation and back.
		/// </summary>
		void CheckFileTimes();
	}
}
