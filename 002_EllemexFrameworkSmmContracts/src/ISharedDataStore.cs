using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// A shared data store that can be used to store and retrieve data between processes.
	/// </summary>
	[Guid("C3DFFA5B-8FE6-4314-ADB0-B2A63116AE59")]
	[ComVisible(true)]
	public interface ISharedDataStore : IDisposable
	{
		/// <summary>
		/// Retrieve data from a SharedDataStore
		/// </summary>
		/// <param name="sharedObjectId">The id of the object that determines the ipc-channel used</param>
		/// <returns>The data</returns>
		IPropertyContainer Retrieve(SharedObjectId sharedObjectId);

		/// <summary>
		/// Store the data
		/// </summary>
		/// <param name="sharedObjectId">The id of the object that determines the ipc-channel used</param>
		/// <param name="data">The data to store</param>
		void Store(SharedObjectId sharedObjectId, IPropertyContainer data);

		/// <summary>
		/// Delete the data in the store
		/// </summary>
		/// <param name="sharedObjectId">The id of the object that determines the ipc-channel used</param>
		void Delete(SharedObjectId sharedObjectId);

		/// <summary>
		/// Try to get the DataVersion from a PropertyContainer
		/// </summary>
		/// <param name="data">The container</param>
		/// <param name="dataVersion">On true - the dataversion, on false - zero</param>
		/// <returns>True if the DataVersion was found, otherwise false</returns>
		bool TryGetDataVersion(IPropertyContainer data, out int dataVersion);

		/// <summary>
		/// Set the DataVersion in a PropertyContainer
		/// </summary>
		/// <param name="data">The container</param>
		/// <param name="dataVersion">The dataversion</param>
		void SetDataVersion(IPropertyContainer data, int dataVersion);

		/// <summary>
		/// Get the number of the version for this implementation of the shared data store. Can be used to distinguish between a sharedMemory-based implementation and a custom one.
		/// </summary>
		short Version { get; }
	}
}
