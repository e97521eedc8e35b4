/*
 * Base exception that PathMapperException and ThumbnailProviderException derive from; each
 * constructor only passes its arguments on to Exception.
 */
using System;
namespace Ellemex.Framework.SmmBasics
{
	[Serializable]
	public class SmmException : Exception
	{
		public SmmException() : base() { }

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "msg")]
		public SmmException(string msg) : base(msg) { }

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "msg")]
		public SmmException(string msg, Exception ex) : base(msg, ex) { }

		/// <summary>
		/// Both derived exceptions call this from their own serialization constructors, so they
		/// depend on its signature.
		/// </summary>
		protected SmmException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
	}
}
