using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// Interface to represent an object created by MediaObjectId.
	/// 
	/// The idea is to get COM compatibility, because you cannot pass an MediaObjectId created/converted 
	/// from an int32 as the result of an out variable.
	/// 
	/// This interface will be implemented by the unmanaged code. The idea is to have it as small as 
	/// possible, that is why it should never contain an actual ID - because we might not need it .. therefore,
	/// MediaObjectId -> ThumbnailId/SourceId conversions will (delightfully) always fail.
	/// 
	/// But we can always extend that interface, because no one creates unmanaged MediaObjectIds but implements 
	/// MediaObjectId 
	/// </summary>
	[ComVisible(true)]
	[Guid("7A25140D-1A55-4E9F-83CC-3E022DD06EAC")]
	public interface IMediaObjectId : System.IEquatable<IMediaObjectId>
	{
		/// <summary>
		/// Members are read-only so an unmanaged implementation can stay minimal; equality goes
		/// through IEquatable rather than reference identity.
		/// </summary>
		string BaseName { get; }
		long FolderId { get; }
		bool IsNewWifiDevice { get; }
		/// <summary>
		/// A hash, not a unique id: two different objects may share the same value.
		/// </summary>
		long LongHash { get; }
		string ToString();
		bool IsEllemexConnectFileId { get; }
	}
}
