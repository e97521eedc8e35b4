/*
 * Internal kinds of media object id, all negative.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// Suppressed because no member is zero.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
	internal enum MediaObjectIdType
	{
		Face = -1,
		Person = -2,
		Group = -3,
		EllemexConnectFileId = -7
	}
}
