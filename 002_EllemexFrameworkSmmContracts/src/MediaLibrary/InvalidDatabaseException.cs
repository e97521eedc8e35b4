/*
 * Declares a serializable exception derived from MediaLibraryException, so handlers catching
 * MediaLibraryException also receive it; each constructor only forwards to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Ellemex.Framework.SmmContracts.MediaLibrary
{
    [Serializable]
    public class InvalidDatabaseException : MediaLibraryException
    {
        public InvalidDatabaseException()
        {
        }

        public InvalidDatabaseException(String message)
            : base(message)
        {
        }

        public InvalidDatabaseException(String message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets the runtime rebuild the exception during deserialization.
        /// </summary>
        protected InvalidDatabaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
