using System;
using System.Runtime.Serialization;
using Ellemex.Framework.SmmBasics;

namespace Ellemex.Framework.GlobalMetadataStore
{
    /// <summary>
    /// A failure of the metadata database, with the code that tells the caller what to do.
    /// </summary>
    [Serializable]
    public class GlobalMetadataStoreException : SmmException
    {
        public GlobalMetadataStoreException() : base() { }

        public GlobalMetadataStoreException(string message) : base(message) { }

        public GlobalMetadataStoreException(string message, Exception innerException) : base(message, innerException) { }

        public GlobalMetadataStoreException(string message, DBErrorCode errorCode, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }

        protected GlobalMetadataStoreException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// What the failure means for the caller.
        /// </summary>
        public DBErrorCode ErrorCode { get; private set; }
    }
}
