/*
 * A COM-visible contract for a factory that must be initialized with an application id and policy
 * parameters before it hands out shared services, and that is released again with Shutdown. Init
 * takes the typed policy parameters. ComInit takes them as an int for COM callers. Each Get method
 * resolves and returns a service object.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmAppConfig
{
    using Ellemex.Framework.SmmContracts;

    [ComVisible(true)]
    [Guid("0F94F79D-516F-49A1-A2CB-6F458DB24801"), CLSCompliant(false)]
    public interface ISmmAppConfigFactory
    {
        /// <summary>
        /// Hidden from COM, so COM clients initialize through ComInit instead.
        /// </summary>
        [ComVisible(false)]
        void Init(int ellemexApplicationId, PolicyParameters policyParameters);
        /// <summary>
        /// The policy parameters arrive as a plain int because the typed overload is not exposed to
        /// COM.
        /// </summary>
        void ComInit(int ellemexApplicationId, int policyParameters);

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Creates objects and are therefore not properties")]
        ISimpleIpc GetSimpleIpc();

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Creates objects and are therefore not properties")]
        SmmContracts.Com.IGlobalMetadataProvider GetMetadataProvider();

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Creates objects and are therefore not properties")]
        SmmContracts.Com.IGlobalMetadataStore GetMetadataStore();

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Creates objects and are therefore not properties")]
        IObjectIdPathMapper GetObjectIdPathMapper();

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Creates objects and are therefore not properties")]
        ISharedIndexedFolderSettings GetSharedIndexedFolderSettings();

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Creates objects and are therefore not properties")]
        SmmContracts.Com.IGlobalStreamThumbnailProvider GetStreamThumbnailProvider();

        /// <summary>
        /// Releases what Init set up; the getters need Init to be called again afterwards.
        /// </summary>
        void Shutdown();
    }
}
