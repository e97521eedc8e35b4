/*
 * Pairs a media object's old and new MediaObjectId with a timestamp, exposed to COM.
 */
using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	[Guid("82E09182-E797-47F5-AA21-10D81BA2A918")]
	[ComVisible(true)]
	public interface IMediaObjectIdChange
	{
		MediaObjectId OldValue { get; set; }
		MediaObjectId NewValue { get; set; }
		DateTime Timestamp { get; set; }
	}
}
