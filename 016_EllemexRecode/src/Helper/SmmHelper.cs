using System;
using Ellemex.Framework.SmmAppConfig;
using Ellemex.Framework.SmmContracts;
using Ellemex.License;
using ComMetadataProvider = Ellemex.Framework.SmmContracts.Com.IGlobalMetadataProvider;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Holds the program's access to the media metadata services: the global metadata provider
    /// the SMM application configuration (SmmAppConfigFactory) makes. When the services can't be
    /// set up, the provider is null and no file metadata can be read.
    /// </summary>
    public class SmmHelper
    {
        private static SmmHelper _instance;
        private static readonly object _lock = new object();
        private readonly SmmAppConfigFactory _factory;

        private SmmHelper()
        {
            try
            {
                _factory = new SmmAppConfigFactory();
                _factory.Init((int)EllemexApplicationId.Recode, PolicyParameters.None);
                GlobalMetadataProvider = _factory.GetMetadataProvider();
            }
            catch (Exception ex)
            {
                Locator.Instance.SimpleLogger.WriteException(ex);
                GlobalMetadataProvider = null;
            }
        }

        /// <summary>
        /// The metadata provider (null when the metadata services are not available).
        /// </summary>
        public ComMetadataProvider GlobalMetadataProvider { get; private set; }

        public static SmmHelper GetInstance()
        {
            lock (_lock)
            {
                return _instance ?? (_instance = new SmmHelper());
            }
        }

        /// <summary>
        /// Shuts the metadata services down at exit.
        /// </summary>
        public static void DestroyInstance()
        {
            lock (_lock)
            {
                if (_instance != null && _instance._factory != null)
                {
                    try
                    {
                        _instance._factory.Shutdown();
                    }
                    catch (Exception ex)
                    {
                        Locator.Instance.SimpleLogger.WriteException(ex);
                    }
                }
                _instance = null;
            }
        }
    }
}
