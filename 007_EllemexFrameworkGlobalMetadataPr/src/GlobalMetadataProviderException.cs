using System;
using System.Runtime.Serialization;
using Ellemex.Framework.SmmBasics;

namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// A request the metadata provider refuses, such as reading two keys of one legacy id together
    /// or storing one of two inseparable keys alone.
    /// </summary>
    [Serializable]
    public class GlobalMetadataProviderException : SmmException
    {
        public GlobalMetadataProviderException() : base() { }

        public GlobalMetadataProviderException(string message) : base(message) { }

        public GlobalMetadataProviderException(string message, Exception innerException) : base(message, innerException) { }

        protected GlobalMetadataProviderException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
