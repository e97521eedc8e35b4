using System;
using System.Diagnostics.CodeAnalysis;
#pragma warning disable 1591

namespace Ellemex.Framework.SmmContracts.MediaLibrary
{
    /// <summary>
    /// Full metadata view of one media item. Except for the Set methods and the
    /// SourceUpdating/SourceUpdated pair, all members are read-only.
    /// </summary>
    public interface IMediaItem : IMediaItemBase
    {
        /// <summary>
        ///   returns an the id of the MediaObject
        /// </summary>
        MediaObjectId ObjectId { get; }

        /// <summary>
        ///   returns the current display name for a media item
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        ///   returns the artist of the media item
        /// </summary>
        string Artist { get; }

        /// <summary>
        ///   returns the album artist of the media item
        /// </summary>
        string AlbumArtist { get; }

        /// <summary>
        ///   returns the title of the media item
        /// </summary>
        string Title { get; }

        /// <summary>
        ///   returns the album name of the media item
        /// </summary>
        string Album { get; }

        /// <summary>
        ///   returns the genre of the media item
        /// </summary>
        string Genre { get; }

        /// <summary>
        ///   returns the duration of the media item. Use for all media items this method, for all and no one else
        /// </summary>
        TimeSpan Duration { get; }

        /// <summary>
        ///   returns the track number of the media item
        /// </summary>
        int TrackNumber { get; }

        /// <summary>
        ///   returns the production year of the media item
        /// </summary>
        int ProductionYear { get; }

        /// <summary>
        ///   returns the width of the media item. If this is not valid for an media item (e.g. tracks), then the width value
        ///   will be 0.
        /// </summary>
        int Width { get; }

        /// <summary>
        ///   returns the height of the media item. If this is not valid for an media item (e.g. tracks), then the height value
        ///   will be 0
        /// </summary>
        int Height { get; }

        /// <summary>
        ///   returns the file creation time of the media item
        /// </summary>
        DateTime FileCreationTime { get; }

        /// <summary>
        ///   returns the file modification time of the media item
        /// </summary>
        DateTime FileModificationTime { get; }

        /// <summary>
        ///   returns the item creation time of the media item
        /// </summary>
        DateTime ItemCreationTime { get; }

        /// <summary>
        ///   returns the item import time of the media item
        /// </summary>
        DateTime ItemImportTime { get; }

        /// <summary>
        ///   returns the file size in bytes of the media item
        /// </summary>
        Int64 FileSize { get; }

        /// <summary>
        ///   returns the mime type of the media item. You can use this parameter to check for a certain source.
        /// </summary>
        string MimeType { get; }

        /// <summary>
        ///   returns the event name of the media item. This is a PC/MomentOn specific meta info to group media items to an
        ///   event.
        /// </summary>
        string EventName { get; }

        /// <summary>
        ///   returns the mark flag of the media item. SmartSmm work with a mark flag to indicate if an item should be marked as
        ///   "hot".
        /// </summary>
        bool IsMarked { get; }

        /// <summary>
        ///   returns the delete flag of the media item. SmartSmm work with a delete flag to show if an item is deleted. A
        ///   deleted item won't show up.
        /// </summary>
        bool IsDeleted { get; }

        /// <summary>
        ///   returns the In-Library flag of the media item. SmartSmm work with a In-Library flag to show if an item is part of
        ///   the library. Items that are not part of the library won't show up.
        /// </summary>
        bool IsInLibrary { get; }

        /// <summary>
        ///   returns the aspect ratio of the media item
        /// </summary>
        float AspectRatio { get; }

        /// <summary>
        ///   returns the disk number of the media item
        /// </summary>
        int DiskNumber { get; }

        /// <summary>
        ///   returns the rating of the media item
        /// </summary>
        int Rating { get; }

        /// <summary>
        ///   returns the latitude of the media item
        /// </summary>
        double Latitude { get; }

        /// <summary>
        ///   returns the longitude of the media item
        /// </summary>
        double Longitude { get; }

        /// <summary>
        ///   returns the hidden flag of the media item. SmartSmm work with a hidden flag to show if an item is hidden. A
        ///   hidden item won't show up in default views.
        /// </summary>
        bool IsHidden { get; }

        /// <summary>
        ///   returns the error flag of the media item. SmartSmm work with a error flag to show if an item is broken. A broken
        ///   item won't show up in default views.
        /// </summary>
        ErrorState ErrorState { get; }

        /// <summary>
        ///   returns true if the file of the media item is currently offline
        /// </summary>
        bool IsFileOffline { get; }

        /// <summary>
        ///   returns the file name of the the media item. Normally this will be the same as DisplayName in most cases for an
        ///   branded OEM SmartSMM implementation. Use this method if you need the file name additionally to the DisplayName
        /// </summary>
        string FileName { get; }

        /// <summary>
        ///   returns the extension for this IMediaItem. The extension has no preceeding dot (e.g. "jpg" and not ".jpg").
        /// </summary>
        string Extension { get; }

        /// <summary>
        ///   Use this method to check if a media item has to be removed from playback or not.
        /// </summary>
        bool IsFileRemoved { get; }

        /// <summary>
        ///   Use this method to mark an media item. SmartSMM will fire the property changed event if this method is called,
        ///   regardeless if any change on the property is present or not
        /// </summary>
        /// <param name="value"> Mark value to set </param>
        void SetIsMarked(bool value);

        /// <summary>
        ///   Use this method to hide an media item. SmartSMM will fire the property changed event if this method is called,
        ///   regardeless if any change on the property is present or not
        /// </summary>
        /// <param name="value"> Hidden value to set </param>
        void SetIsHidden(bool value);

        /// <summary>
        ///   Use this method to set/reset an error state on an media item. SmartSMM will fire the property changed event if
        ///   this method is called, regardeless if any change on the property is present or not
        /// </summary>
        /// <param name="value"> Error state value to set. </param>
        void SetErrorState(ErrorState value);


        /// <summary>
        ///   This Method should be called by the client before updating the DataSource of an media item where any information
        ///   of the item is going to change. For example no operation is taken when the media item is used to move files on
        ///   the storage. After updateing the media item the application has to signal that the data source has finished
        ///   updating of the media item by calling SourceUpdated.
        /// </summary>
        void SourceUpdating();


        /// <summary>
        ///   For information about this method refer to the Method SourceUpdating()
        /// </summary>
        void SourceUpdated(SourceUpdatedOptions options);

        /// <summary>
        ///   returns the post processing rotation in degree that should be applied to the media item. If rotation returns
        ///   another value than 0, the media item has to be rotated
        /// </summary>
        int PostProcessingRotation { get; }


        /// <summary>
        /// Sets the rotation that PostProcessingRotation returns. A value of 0 means the item is
        /// not rotated.
        /// </summary>
        void SetPostProcessingRotation(int value);
    }
}
