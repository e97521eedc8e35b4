using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// Keyed store of typed values; reading a key with a getter of a different type than the one it
	/// was stored with is not supported by the contract.
	/// </summary>
	[Guid("46C2A84E-20A1-44CC-A986-65E0D4C9A17C")]
	[ComVisible(true)]
	public interface IPropertyContainer
	{
		/// <summary>
		/// Stores a property
		/// <param name="propertyKey">the property key under which this list of strings is to be stored</param> 
		/// <param name="value">the value to set to</param> 
		/// </summary>
		void SetObject(IPropertyKey propertyKey, object value);

		/// <summary>
		/// Stores a property
		/// <param name="propertyKey">the property key under which this list of strings is to be stored</param> 
		/// <param name="value">the value to set to</param> 
		/// </summary>
		void SetString(IPropertyKey propertyKey, string value);

		/// <summary>
		/// Stores a property
		/// <param name="propertyKey">the property key under which this list of strings is to be stored</param> 
		/// <param name="value">the value to set to</param> 
		/// </summary>
		void SetInt32(IPropertyKey propertyKey, int value);

		/// <summary>
		/// Stores a property
		/// <param name="propertyKey">the property key under which this list of strings is to be stored</param> 
		/// <param name="value">the value to set to</param> 
		/// </summary>
		void SetBoolean(IPropertyKey propertyKey, bool value);

		/// <summary>
		/// Stores a property
		/// <param name="propertyKey">the property key under which this list of strings is to be stored</param> 
		/// <param name="value">the value to set to</param> 
		/// </summary>
		void SetDouble(IPropertyKey propertyKey, double value);

		/// <summary>
		/// Stores a property
		/// <param name="propertyKey">the property key under which this list of strings is to be stored</param> 
		/// <param name="value">the value to set to</param> 
		/// </summary>
		void SetInt64(IPropertyKey propertyKey, long value);

		/// <summary>
		/// Stores a property
		/// <param name="propertyKey">the property key under which this list of strings is to be stored</param> 
		/// <param name="time">the value to set to</param> 
		/// <param name="toUtc">whether to convert the specified time to UTC (default: true). 
		/// The corresponding GetTimestamp method will convert the stored time to local time.</param>
		/// </summary>
		void SetTimestamp(IPropertyKey propertyKey, DateTime time, bool toUtc = true);

		/// <summary>
		/// Stores a property
		/// <param name="propertyKey">the property key under which this list of strings is to be stored</param> 
		/// <param name="dimension">the value to set to</param> 
		/// </summary>
		void SetDimension(IPropertyKey propertyKey, Dimension dimension);

		/// <summary>
		/// Stores a property
		/// <param name="propertyKey">the property key under which this list of strings is to be stored</param> 
		/// <param name="value">the value to set to</param> 
		/// </summary>
		void SetBytes(IPropertyKey propertyKey, Byte[] value);

		/// <summary>
		/// Gets a property
		/// <param name="propertyKey">the property key to get</param>
		/// </summary>
		object GetGenericObject(IPropertyKey propertyKey);

		/// <summary>
		/// Tries to get a property or return null if not exists.
		/// <param name="propertyKey">the property key to get</param>
		/// </summary>
		object TryGetObject(IPropertyKey propertyKey);

		/// <summary>
		/// Gets a property
		/// <param name="propertyKey">the property key to get</param>
		/// </summary>
		string GetString(IPropertyKey propertyKey);

		/// <summary>
		/// Gets a property
		/// <param name="propertyKey">the property key to get</param>
		/// </summary>
		int GetInt32(IPropertyKey propertyKey);

		/// <summary>
		/// Gets a property
		/// <param name="propertyKey">the property key to get</param>
		/// </summary>
		bool GetBoolean(IPropertyKey propertyKey);

		/// <summary>
		/// Gets a property
		/// <param name="propertyKey">the property key to get</param>
		/// </summary>
		double GetDouble(IPropertyKey propertyKey);

		/// <summary>
		/// Gets a property
		/// <param name="propertyKey">the property key to get</param>
		/// </summary>
		long GetInt64(IPropertyKey propertyKey);

		/// <summary>
		/// Gets a property
		/// <param name="propertyKey">the property key to get</param>
		/// </summary>
		DateTime GetTimestamp(IPropertyKey propertyKey);

		/// <summary>
		/// Gets a property
		/// <param name="propertyKey">the property key to get</param>
		/// </summary>
		Dimension GetDimension(IPropertyKey propertyKey);

		/// <summary>
		/// Gets a property
		/// <param name="propertyKey">the property key to get</param>
		/// </summary>
		Byte[] GetBytes(IPropertyKey propertyKey);

		/// <summary>
		/// Returns whether the given key exists in this property container.
		/// </summary>
		/// <param name="propertyKey">The key to check for</param>
		/// <returns>True, if the key exists. False otherwise.</returns>
		/// <exception cref="ArgumentNullException">If the parameter is null</exception>
		bool HasProperty(IPropertyKey propertyKey);

		/// <summary>
		/// Removes the property with the given key from the dictionary. True, if it has existed before,
		/// false otherwise
		/// <param name="propertyKey">Pr</param>
		/// </summary>
		bool Remove(IPropertyKey propertyKey);

		/// <summary>
		/// All properties are deleted, which are not found in the given key list. If the list is empty,
		/// all properties are removed.
		/// </summary>
		[ComVisible(false)]
		void RemoveOtherProperties(IEnumerable<IPropertyKey> keysToLeave);

		/// <summary>
		/// Merges the properties of another property container with the ones of this container. Existing entries
		/// will be overwritten. A new property container instance is returned containing the merged properties.
		/// </summary>
		/// <param name="second">The right hand side property container for merging</param>
		/// <returns>The property container with the merged properties</returns>
		IPropertyContainer Union(IPropertyContainer second);

		/// <summary>
		/// Returns true, if no properties available
		/// </summary>
		bool IsEmpty { get; }

		/// <summary>
		/// Returns the data type for the given property key
		/// </summary>
		/// <param name="propertyKey">The property key.</param>
		/// <returns>Property (.NET) type</returns>
		[ComVisible(false)]
		Type GetTypeInfo(IPropertyKey propertyKey);

		/// <summary>
		/// List of all keys, that have values in this PropertyContainer.
		/// </summary>
		[ComVisible(false)]
		IEnumerable<IPropertyKey> PropertyList { get; }

		// -----------------------------------------------------
		// StringList
		// -----------------------------------------------------

		/// <summary>
		/// Store a the strings.
		/// </summary>
		/// <param name="propertyKey">the property key under which this list of strings is to be stored</param>
		/// <param name="strings">The list of strings to store</param>
		[ComVisible(false)]
		void SetStringList(IPropertyKey propertyKey, IEnumerable<String> strings);

		/// <summary>
		/// Returns the list of strings stored under the given key.
		/// </summary>
		/// <param name="propertyKey">The property key.</param>
		/// <returns>The stored values</returns>
		[ComVisible(false)]
		IEnumerable<String> GetStringList(IPropertyKey propertyKey);

		/// <summary>
		/// Returns a clone of the PropertyContainer.
		/// </summary>
		/// <param name="keysToCopy">If provided, only these properties are cloned.</param>
		[ComVisible(false)]
		IPropertyContainer Clone(IEnumerable<IPropertyKey> keysToCopy = null);

		#region COM Helper
		/// <summary>
		/// Non-generic versions of the members marked ComVisible(false) above; keep the two sets in
		/// step when changing either.
		/// </summary>
		IEnumerable ComPropertyList { get; }
		/// <summary>
		/// Elements are expected to be strings, mirroring SetStringList.
		/// </summary>
		void ComSetStringList(IPropertyKey propertyKey, IEnumerable strings);
		IEnumerable ComGetStringList(IPropertyKey propertyKey);
		#endregion
	}
}
