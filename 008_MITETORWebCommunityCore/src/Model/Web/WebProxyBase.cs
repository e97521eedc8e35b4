/*
 * Holds the list of known communities and the current one, which is chosen by id and stays null
 * until SetAsCurrentCommunity succeeds.
 */
using MITETOR.WebCommunity.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MITETOR.WebCommunity.Core.Model.Web
{
    public class WebProxyBase : IWebProxy
    {
        #region Constructors

        public WebProxyBase(IList<ICommunity> communities)
        {
            Communities = communities;
        }

        #endregion Constructors
        #region Properties

        public ICommunity CurrentCommunity { get; private set; }

        public virtual IList<ICommunity> Communities { get; protected set; }

        #endregion Properties

        #region SetAsCurrentCommunity

        public void SetAsCurrentCommunity(string id)
        {
            // Ids are compared by exact, case-sensitive string equality. With duplicate ids the
            // first in list order wins. An unknown id throws ArgumentException and leaves the
            // previous current community unchanged.
            var list = Communities.Where(item => item.Id == id).ToArray();
            if (list.Count() > 0)
            {
                CurrentCommunity = list.First();
            }
            else
            {
                throw new ArgumentException("There is no known community with given Id.");
            }
        }

        #endregion SetAsCurrentCommunity
    }
}
