using System.ComponentModel.Composition;
using System.IO;
using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmAppConfig
{
    /// <summary>
    /// The default configuration the container hands to the SMM components: where their databases
    /// are. SmmDependencyBuilder.OverrideDefaultConfig replaces this type.
    /// </summary>
    public static class ConfigurationValues
    {
        [Export(SmmConfiguration.GmdsDatabasePath)]
        public static string GmdsDatabasePath
        {
            get { return Path.Combine(DefaultSettings.BaseDirectoryForSharedData, "smm_gmds.db"); }
        }

        [Export(SmmConfiguration.OipmDatabasePath)]
        public static string OipmDatabasePath
        {
            get { return Path.Combine(DefaultSettings.BaseDirectoryForSharedData, "smm_oipm.db"); }
        }
    }
}
