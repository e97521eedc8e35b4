using System.Collections.Generic;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// Implements interface to add metadata to target metadata object.
	/// </summary>
	public interface IMetadataAdder
	{
		/// <summary>
		/// Returns the keys, which can be used by this metadata adder impl.
		/// </summary>
		IEnumerable<IPropertyKey> Keys { get; }

		/// <summary>
		/// Adds metadata from the file identified with media path directly to given object, which is returned by
		/// the reference.
		/// </summary>
		/// <param name="mediaPath">The initialized media path to the 'file'</param>
		/// <param name="targetMetadata">The object, which is returned bye the reference</param>
		/// <param name="requestedKeys">The requested keys</param>
		void AddMetadata(IMediaPath mediaPath, IObjectMetadata targetMetadata, IEnumerable<IPropertyKey> requestedKeys);
	}
}
