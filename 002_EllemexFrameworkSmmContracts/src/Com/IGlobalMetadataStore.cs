/*
 * Declares the COM-visible, disposable store beneath metadata lookups, keyed by MediaObjectId
 * rather than by path. It reads metadata singly, for a range of queries or for offline files, and
 * writes it with Store or StoreRange. It removes metadata, remaps object ids through ApplyChange
 * and ApplyChanges, and pairs LastChangeIndex with GetChangedObjectIds for change queries. Being
 * IDisposable, it must be disposed by whoever obtains it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Ellemex.Framework.SmmContracts.FaceRecognitionStorage;
using Ellemex.Framework.SmmContracts.PlaybackView;
#pragma warning disable 1591


namespace Ellemex.Framework.SmmContracts.Com
{
    [Guid("87CE5662-BF3B-48DB-A261-125F6DC71D17")]
    [ComVisible(true)]
    [SmmEquivalentComInterface]
    public interface IGlobalMetadataStore : IDisposable
    {
        IObjectMetadata GetMetadata(MediaObjectId objectId, DateTime fileChangeTime, IEnumerable keySet);

        IObjectMetadata GetMetadataForOfflineFile(MediaObjectId objectId, IEnumerable keySet);

        IDictionary GetMetadataForRange(IEnumerable queryInfos, IEnumerable keySet);

        IEnumerable GetKeys(MediaObjectId objectId);


        long LastChangeIndex { get; }

        IEnumerable GetChangedObjectIds(long start, long end);


        IObjectMetadata CreateEmptyObjectMetadata();

        IMediaObjectId CreateEllemexConnectMediaObjectId(string ellemexConnectFileId);

        long Store(MediaObjectId objectId, IObjectMetadata metadata);

        /// <summary>
        /// The attribute records the typed dictionary, MediaObjectId to IObjectMetadata, that the
        /// non-generic IDictionary parameter carries.
        /// </summary>
        [SmmEquivalentNetParameter("objectMetadataSet", typeof (IDictionary<MediaObjectId, IObjectMetadata>))]
        void StoreRange(IDictionary objectMetadataSet);

        long DeleteMetadata(MediaObjectId objectId, IObjectMetadata metadata);

        long Delete(MediaObjectId objectId);

        IEnumerable DeleteRange(IEnumerable objectIds);

        string Version { get; }

        Guid Identifier { get; }


        /// <summary>
        /// Like Store, Delete and DeleteMetadata, this returns a long, the same type as
        /// LastChangeIndex.
        /// </summary>
        long ApplyChange(MediaObjectId oldObjectId, MediaObjectId newObjectId);

        IEnumerable ApplyChanges(IEnumerable changeSet);


        IMediaPath GetStorageFile(MediaObjectId mediaObjectId, IPropertyKey propertyKey);

        void SetFileChanged(MediaObjectId mediaObjectId, IPropertyKey propertyKey, DateTime fileModificationDate,
            PropertySource source);

        IMediaPath GetFile(MediaObjectId mediaObjectId, IPropertyKey propertyKey, DateTime fileModificationDate);

        /// <summary>
        /// A C# optional default is compiled into each calling site, so callers that omit threshold
        /// pass 600 until they are rebuilt.
        /// </summary>
        IGlobalMetadataStoreWriter GetGmdsWriter(int threshold = 600);


        bool LicenseHasChanged();

        string GetConfiguration(string key);

        void SetConfiguration(string key, string value);
    }
}
