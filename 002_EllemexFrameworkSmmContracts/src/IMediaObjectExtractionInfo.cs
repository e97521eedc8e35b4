using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// Interface identity for COM clients; changing the Guid breaks every unmanaged caller built
	/// against it, so member order and signatures must stay as they are.
	/// </summary>
	[ComVisible(true)]
	[Guid("C8D7B931-854E-4807-99CD-FF81C1C0E02B")]
	public interface IMediaObjectExtractionInfo
	{
		/// <summary>
		/// Returns whether this property has been tried to extract, even if the extraction
		/// returned an empty result.
		/// <param name="key">Property to check for</param>
		/// </summary>
		bool GetHasPropertyBeenTriedToExtract(IPropertyKey key);

		/// <summary>
		/// Sets the property which has been tried to extract, even if the extraction has
		/// returned an empty result.
		/// <param name="key">Property to set</param>
		/// </summary>
		void SetHasPropertyBeenTriedToExtract(IPropertyKey key);

		/// <summary>
		/// Adds the properties which have been tried to extract in the other object,
		/// but does not set any new.
		/// </summary>
		/// <param name="other">The other object extraction info</param>
		void AddHasPropertyBeenTriedToExtract(IMediaObjectExtractionInfo other);

		/// <summary>
		/// Resets the has been tried properties to none.
		/// </summary>
		void ClearHasPropertyBeenTriedToExtract();

		/// <summary>
		/// Returns the source of a property
		/// <param name="key">Property to get the source of</param>
		/// </summary>
		PropertySource GetPropertySourceType(IPropertyKey key);

		/// <summary>
		/// Sets the source of a property
		/// <param name="key">The key of a property</param>
		/// <param name="sourceType">Type of the source used to extract this property</param>
		/// </summary>
		void SetPropertySourceType(IPropertyKey key, PropertySource sourceType);


		#region Properties
		/// <summary>
		/// These flags and the values below travel with the metadata and are copied along with it;
		/// they describe the extraction state, not the file contents.
		/// </summary>
		bool IsPoisoned { get; set; }
		bool IsLimitedByLicense { get; set; }
		bool IsUsedByOtherProcess { get; set; }
		bool IsStoring { get; set; }

		/// <summary>
		/// Compared with the file's current modification time to decide whether the stored
		/// extraction is still valid.
		/// </summary>
		DateTime FileModificationTime { get; set; }
		long Size { get; set; }
		#endregion
	}
}
