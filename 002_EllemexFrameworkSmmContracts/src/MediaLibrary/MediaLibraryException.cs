/*
 * Declares the serializable base exception of the media-library namespace, with the usual four
 * constructors forwarding to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Ellemex.Framework.SmmContracts.MediaLibrary
{
    [Serializable]
    public class MediaLibraryException : Exception
    {
        public MediaLibraryException()
        {
        }

        public MediaLibraryException(String message)
            : base(message)
        {
        }

        public MediaLibraryException(String message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor that restores the exception's state when it is deserialized.
        /// </summary>
        protected MediaLibraryException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
