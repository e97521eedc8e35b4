using System.Collections.Generic;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// The known communities and the one currently chosen.
    /// </summary>
    public interface IWebProxy
    {
        ICommunity CurrentCommunity { get; }
        IList<ICommunity> Communities { get; }
        void SetAsCurrentCommunity(string id);
    }
}
