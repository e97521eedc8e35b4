/*
 * Declares the COM-visible contract for reading, storing, renaming, moving and deleting per-file
 * metadata addressed by IMediaPath, with change tracking through two long indexes. Collections
 * cross the boundary as non-generic IEnumerable and IDictionary, so the compiler does not check
 * element types and callers and implementers must agree on them. Change queries take a start and
 * an end of the same long type as LastChangeMetadataIndex and LastChangePathMapperIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ellemex.Framework.SmmContracts.FaceRecognitionStorage;
using Ellemex.Framework.SmmContracts.MediaLibrary;
using Ellemex.Framework.SmmContracts.PlaybackView;
#pragma warning disable 1591


namespace Ellemex.Framework.SmmContracts.Com
{
    /// <summary>
    /// The fixed Guid gives the interface a stable COM identity, and existing COM clients bind to
    /// that value.
    /// </summary>
    [Guid("3EC20EAD-F57E-40E6-BD69-0036690CA131")]
    [ComVisible(true)]
    [SmmEquivalentComInterface]
    public interface IGlobalMetadataProvider
    {
        IObjectMetadata GetMetadata(IMediaPath mediaPath, IEnumerable keySet, DateTime lastChangeTime, GmdsUpdate mode);

        IEnumerable GetManyMetadata(IEnumerable mediaPaths, IEnumerable keySet, IEnumerable lastChangeTimes, GmdsUpdate mode);

        IObjectMetadata GetMetadataForOfflineFile(IMediaPath mediaPath, IEnumerable keySet);

        void ForceGmdsUpdate();

        long StoreMetadata(IMediaPath mediaPath, IPropertyContainer propertiesToStore, DateTime lastChangeTime);

        long StoreMetadataForOfflineFile(MediaObjectId mediaObjectId, IPropertyContainer propertiesToStore);

        long Rename(IMediaPath oldPath, IMediaPath newPath);

        long Move(IMediaPath oldPath, IMediaPath newPath);

        long Delete(IMediaPath mediaPath);

        IEnumerable DeleteRange(IEnumerable mediaPaths);

        bool LicenseHasChanged();


        long LastChangeMetadataIndex { get; }

        /// <summary>
        /// start and end share the long type of LastChangeMetadataIndex, so a caller can read that
        /// property to bound the range it asks for.
        /// </summary>
        IDictionary GetChangedMetadata(long start, long end, IEnumerable keySet, IEnumerable parameters);

        IEnumerable GetChangedObjectIds(long start, long end);

        IEnumerable GetMovedMediaFiles(long start, long end, IEnumerable parameters);

        long LastChangePathMapperIndex { get; }

        string GetConfiguration(string key);

        void SetConfiguration(string key, string value);

        long DeleteMetadataProperties(MediaObjectId mediaObjectId, IEnumerable propertiesToDelete, DateTime lastChangeTime, GmdpStoreOptions options);
    }
}
