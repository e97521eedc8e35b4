using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// An interface to allow an object to be stored in a IPropertyContainer
	/// </summary>
	[Guid("B0C4E3F2-DFBA-4205-AE03-A952166803AA")]
	[ComVisible(true)]
	public interface IPropertyContainerStorable
	{
		/// <summary>
		/// Will be called to convert the object to a IPropertyContainer
		/// </summary>
		/// <param name="container">The container to convert to, it does not need to be reset</param>
		void ToPropertyContainer(IPropertyContainer container);

		/// <summary>
		/// Will be called to initialize the object with the given data
		/// </summary>
		/// <param name="container">The container to initialize from</param>
		void FromPropertyContainer(IPropertyContainer container);

		/// <summary>
		/// An id for the SharedDataStore
		/// </summary>
		SharedObjectId Id { get; }

		/// <summary>
		/// A SimpleIpcMessage to send when the object was updated and was written to the SharedDataStore
		/// </summary>
		SimpleIpcMessage ChangeMessageId { get; }
	}
}
