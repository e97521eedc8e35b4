using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// After a lot of changes, it got a little messy. To access a property value, you need a property key.
	/// In the past, these have been the enum values of PropertyKeyList, but now they are IPropertyKey instances. To 
	/// make it available in COM, this is necessary. To have these properties extractable by Exfs (which is COM-based BTW),
	/// this is necessary, too. The predefined keys, are defined in PredefinedKeys.cs. Furthermore, these are the 'actual'
	/// implementations of IPropertyKey.
	/// 
	/// The value of these enums do not have to be unique on key/property level. For instance, 
	/// Author_AudioAuthor and PropertyKeyList.StreamNumber have the same value.
	/// </summary>
	[Guid("4E61DA0B-D266-43C0-B97E-31026ED86748")]
	[ComVisible(true)]
	public interface IPropertyKey : IEquatable<IPropertyKey>
	{
		/// <summary>
		/// Key values need not be unique across keys, so compare IPropertyKey instances by Equals,
		/// not by Key alone.
		/// </summary>
		PredefinedPropertyKey Key { get; }
		string PropertyName { get; }
		/// <summary>
		/// Tells which extraction pass delivers this property.
		/// </summary>
		ExtractionLevel ExtractionLevel { get; }
		/// <summary>
		/// Kept for looking up keys stored under their former identifiers.
		/// </summary>
		string LegacyId { get; }
	}
}
