using System;
using System.Runtime.InteropServices;
using MITETOR.WebCommunity.Core.Interfaces;

namespace MITETOR.WebCommunity.Core.Model.Web
{
    /// <summary>
    /// Asks the web plug-in whether it needs an update, and performs it.
    /// </summary>
    public class WebUpdateManager : IWebUpdateManager
    {
        public WebUpdateManager(IWebInstancePool webInstancePool)
        {
            WebInstancePool = webInstancePool;
        }

        private IWebInstancePool WebInstancePool { get; set; }

        /// <summary>
        /// A COM failure reads as no update available.
        /// </summary>
        public bool IsUpdateAvailable
        {
            get
            {
                try
                {
                    return WebInstancePool.MITETORWebUpdate.IsUpdateAvailable;
                }
                catch (ExternalException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Throws ApplicationException when the update fails, so the caller does not report it as
        /// done.
        /// </summary>
        public void Update()
        {
            try
            {
                if (!WebInstancePool.MITETORWebUpdate.Update())
                {
                    throw new ApplicationException("Update failed.");
                }
            }
            catch (ExternalException ex)
            {
                throw new ApplicationException("Update failed.", ex);
            }
        }
    }
}
