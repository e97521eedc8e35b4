using System;
using System.Runtime.Serialization;

namespace Ellemex.Framework.SmmBasics
{
	/// <summary>This exception is used by the PathMapper.</summary>
	[Serializable]
	public class PathMapperException : SmmException
	{
		///<summary>Constructor (for serializable classes)</summary>
		public PathMapperException()
			: base() { }

		///<summary>Constructor (for serializable classes)</summary>
		///<param name="message">Message string.</param>
		public PathMapperException(string message)
			: base(message) { }

		///<summary>Constructor (for serializable classes)</summary> 
		///<param name="message">Message string.</param>
		///<param name="innerException">Exception object: inner exception.</param>
		public PathMapperException(string message, Exception innerException)
			: base(message, innerException) { }

		///<summary>Constructor (for serializable classes)</summary> 
		///<param name="info">Serialization information.</param>
		///<param name="context">Streaming context.</param>
		protected PathMapperException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}
}
