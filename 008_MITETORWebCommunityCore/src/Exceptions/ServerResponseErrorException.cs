using System;

namespace MITETOR.WebCommunity.Core.Exceptions
{
    /// <summary>
    /// The community server refused a request; the message is the server's own.
    /// </summary>
    public class ServerResponseErrorException : ApplicationException
    {
        public ServerResponseErrorException(string message) : base(message)
        {
        }
    }
}
