/*
 * A COM-visible entry point that builds the MEF composition container through SmmDependencyBuilder
 * on Init and resolves each service from it. Each getter first checks that Init ran and then asks
 * the container for the exported value. Three getters convert the contract service to its Com
 * interface with as, so a part that does not implement it yields null. Shutdown disposes the
 * builder's shared container and clears the field, so Init must run again before further use.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Runtime.InteropServices;
using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmAppConfig
{
    [ComVisible(true)]
    [Guid("E478F117-D6CA-43F8-9EE4-E5AA929D9CD5"), CLSCompliant(false)]
    public class SmmAppConfigFactory : ISmmAppConfigFactory
    {
        private CompositionContainer mefContainer;

        public void Init(int ellemexApplicationId, PolicyParameters policyParameters)
        {
            var builder = new SmmDependencyBuilder();
            // The builder keeps one static container. A second Init, even from another factory,
            // receives that existing container and its new id and parameters are ignored.
            mefContainer = builder.CreateCompositionContainer(ellemexApplicationId, policyParameters);
        }

        public void ComInit(int ellemexApplicationId, int policyParameters)
        {
            // The int is cast directly to the enum with no range check.
            Init(ellemexApplicationId, (PolicyParameters)policyParameters);
        }

        public ISimpleIpc GetSimpleIpc()
        {
            EnsureContainerIsCreated();
            return mefContainer.GetExportedValue<ISimpleIpc>();
        }

        public SmmContracts.Com.IGlobalMetadataProvider GetMetadataProvider()
        {
            EnsureContainerIsCreated();
            // The lookup uses the SmmContracts contract; the Com interface is obtained by a cast,
            // so a mismatch returns null rather than throwing.
            return mefContainer.GetExportedValue<IGlobalMetadataProvider>() as SmmContracts.Com.IGlobalMetadataProvider;
        }

        public SmmContracts.Com.IGlobalMetadataStore GetMetadataStore()
        {
            EnsureContainerIsCreated();
            return mefContainer.GetExportedValue<IGlobalMetadataStore>() as SmmContracts.Com.IGlobalMetadataStore;
        }

        public IObjectIdPathMapper GetObjectIdPathMapper()
        {
            EnsureContainerIsCreated();
            return mefContainer.GetExportedValue<IObjectIdPathMapper>();
        }

        public ISharedIndexedFolderSettings GetSharedIndexedFolderSettings()
        {
            EnsureContainerIsCreated();
            return mefContainer.GetExportedValue<ISharedIndexedFolderSettings>();
        }

        public SmmContracts.Com.IGlobalStreamThumbnailProvider GetStreamThumbnailProvider()
        {
            EnsureContainerIsCreated();
            return mefContainer.GetExportedValue<IGlobalStreamThumbnailProvider>() as SmmContracts.Com.IGlobalStreamThumbnailProvider;
        }

        public void Shutdown()
        {
            // A new builder suffices because the container is static. Disposing it affects every
            // factory and caller holding it.
            var builder = new SmmDependencyBuilder();
            builder.Shutdown();
            mefContainer = null;
        }

        /// <summary>
        /// Every getter depends on this check; a null field means Init never ran or Shutdown
        /// already cleared it.
        /// </summary>
        private void EnsureContainerIsCreated()
        {
            if (mefContainer == null)
            {
                throw new SmmException("You must call Init before using SmmAppConfigFactory.");
            }
        }
    }
}
