/*
 * Assembles the MEF type catalog for the services and hands out one process-wide composition
 * container. Callers may replace default implementations, add contracts or replace the
 * configuration-export type, but only before the container exists. Container creation and teardown
 * share a static lock with these calls. Building the catalog takes the defaults that are not
 * overridden, the custom types and the configuration type, and stores the app id and policy
 * parameters in static exports. The container is cached until Shutdown disposes it.
 * TryFindException searches an exception chain and composition errors for a type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics.CodeAnalysis;

namespace Ellemex.Framework.SmmAppConfig
{
    public class SmmDependencyBuilder
    {
        /// <summary>
        /// Per instance, while the container is static: customizations on one builder count only if
        /// that same instance goes on to create the container.
        /// </summary>
        private Dictionary<Type, Type> customTypeList = new Dictionary<Type, Type>();
        private Type configTypeOverwrite;
        /// <summary>
        /// Shared by every builder instance. A non-null value blocks all further customization.
        /// </summary>
        private static volatile CompositionContainer container;

        /// <summary>
        /// Only the values enter the catalog; the keys are used only to skip a default whose
        /// contract has a custom mapping. InternalParameters maps to itself so that its static
        /// exports are included.
        /// </summary>
        internal static Dictionary<Type, Type> defaultTypes = new Dictionary<Type, Type>
            {
                {typeof(SmmContracts.IObjectIdPathMapper), typeof(ObjectIdPathMapper.PathMapper)},
                {typeof(SmmContracts.ISimpleIpc), typeof(SmmBasics.SimpleIpc)},
                {typeof(SmmContracts.IGlobalMetadataStore), typeof(GlobalMetadataStore.GlobalMetadataStoreCore)},
                {typeof(SmmContracts.IGlobalMetadataProvider), typeof(GlobalMetadataProvider.MetadataProvider)},
                {typeof(SmmContracts.IGlobalThumbnailProvider), typeof(GlobalThumbnailProvider.ThumbnailProvider)},
                {typeof(SmmContracts.IGlobalStreamThumbnailProvider), typeof(GlobalThumbnailProvider.ThumbnailStreamProvider)},
                {typeof(SmmContracts.ISharedIndexedFolderSettings), typeof(SharedIndexedFolderSettingsN11Common)},
                {typeof(InternalParameters), typeof(InternalParameters)}
            };

        /// <summary>
        /// MEF exports these static properties under named contracts so parts can import the app id
        /// and policy parameters. They are assigned before the catalog is returned.
        /// </summary>
        private static class InternalParameters
        {
            [Export("SmmConfiguration.PolicyParameters")]
            public static SmmContracts.PolicyParameters PolicyParameters { get; set; }

            [Export("SmmConfiguration.EllemexApplicationId")]
            public static int AppId { get; set; }
        }

        public void OverrideDefaultDependency(Type contract, Type implementation)
        {
            lock (containerLock)
            {
                if (container != null)
                {
                    throw new InvalidOperationException("You can use this only before calling CreateCompositionContainer.");
                }
                // A later call for the same contract replaces the earlier implementation.
                customTypeList[contract] = implementation;
            }
        }

        public void AddDependency(Type contract, Type implementation)
        {
            lock (containerLock)
            {
                if (container != null)
                {
                    throw new InvalidOperationException("You can use this only before calling CreateCompositionContainer.");
                }
                // Writes to the same dictionary as OverrideDefaultDependency. A contract that has
                // no default is simply added.
                customTypeList[contract] = implementation;
            }
        }

        public void OverrideDefaultConfig(Type typeWithConfigExports)
        {
            lock (containerLock)
            {
                if (container != null)
                {
                    throw new InvalidOperationException("You can use this only before calling CreateCompositionContainer.");
                }
                // Only the last type set is used; it replaces ConfigurationValues entirely.
                configTypeOverwrite = typeWithConfigExports;
            }
        }

        public ComposablePartCatalog BuildSmmDependencies(int appId, SmmContracts.PolicyParameters policyParameters)
        {
            lock (containerLock)
            {
                if (container != null)
                {
                    throw new InvalidOperationException("You can use this only before calling CreateCompositionContainer.");
                }
                // Order is defaults, then custom types, then configuration. For example, with
                // ISimpleIpc mapped to X, SimpleIpc is skipped and X is added in the custom step.
                var typeList = new List<Type>();

                AddDefaultTypes(typeList);

                AddCustomTypes(typeList);

                AddConfiguration(typeList);

                // These are statics, so each build overwrites the values seen by every part that
                // imports them.
                SmmDependencyBuilder.InternalParameters.PolicyParameters = policyParameters;
                InternalParameters.AppId = appId;

                return new TypeCatalog(typeList);
            }
        }

        private void AddDefaultTypes(List<Type> typeList)
        {
            foreach (KeyValuePair<Type, Type> pair in defaultTypes)
            {
                if (!customTypeList.ContainsKey(pair.Key))
                {
                    typeList.Add(pair.Value);
                }
            }
        }

        private void AddCustomTypes(List<Type> typeList)
        {
            foreach (KeyValuePair<Type, Type> pair in customTypeList)
            {
                typeList.Add(pair.Value);
            }
        }

        private void AddConfiguration(List<Type> typeList)
        {
            if (configTypeOverwrite != null)
            {
                typeList.Add(configTypeOverwrite);
            }
            else
            {
                typeList.Add(typeof(ConfigurationValues));
            }
        }

        /// <summary>
        /// Both arguments default to 0 and the enum's default, and both are ignored when a
        /// container already exists.
        /// </summary>
        public CompositionContainer CreateCompositionContainer(int ellemexApplicationId = default(int), SmmContracts.PolicyParameters policyParameters = default(SmmContracts.PolicyParameters))
        {
            lock (containerLock)
            {
                if (container == null)
                {
                    // BuildSmmDependencies takes the same lock again. This works because lock is
                    // reentrant on the same thread, and its null check passes since the container
                    // is still unset.
                    container = new CompositionContainer(BuildSmmDependencies(ellemexApplicationId, policyParameters));
                }
            }
            return container;
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public void Shutdown()
        {
            lock (containerLock)
            {
                if (container != null)
                {
                    container.Dispose();
                    container = null;
                }
            }
        }

        /// <summary>
        /// Checks for an exact type match first, then a subclass match when acceptDerivedTypes is
        /// set, and otherwise recurses into InnerException. A null exception yields null.
        /// </summary>
        public static Exception TryFindException(Exception exception, Type searchedType, bool acceptDerivedTypes)
        {
            Exception retVal = null;
            if (exception != null)
            {
                if (exception.GetType() == searchedType)
                {
                    retVal = exception;
                }
                else if (acceptDerivedTypes && exception.GetType().IsSubclassOf(searchedType))
                {
                    retVal = exception;
                }
                else if (exception.InnerException != null)
                {
                    retVal = SmmDependencyBuilder.TryFindException(exception.InnerException, searchedType,
                                                                   acceptDerivedTypes);
                }
            }
            // If nothing matched and this is a CompositionException, each error's exception is
            // searched in order and the first match is returned.
            var compEx = exception as CompositionException;
            if (retVal == null && compEx != null)
            {
                foreach (var error in compEx.Errors)
                {
                    retVal = SmmDependencyBuilder.TryFindException(error.Exception, searchedType, acceptDerivedTypes);
                    if (retVal != null)
                    {
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Static, so all builder instances serialize on one lock, matching the single static
        /// container.
        /// </summary>
        private static object containerLock = new object();
    }
}
