using System;

namespace MITETOR.WebCommunity.Core.Exceptions
{
    /// <summary>
    /// The community servers can't be reached.
    /// </summary>
    public class CommunityServerNotAvailableException : ApplicationException
    {
        public CommunityServerNotAvailableException()
        {
        }

        public CommunityServerNotAvailableException(string message) : base(message)
        {
        }
    }
}
