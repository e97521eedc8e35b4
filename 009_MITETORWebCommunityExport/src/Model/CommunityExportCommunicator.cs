/*
 * Connects the export host to the notification center. It keeps its own copy of the media items
 * being exported, turns upload, progress, transcoding and dialog-close notifications into public
 * events, and posts notifications when transcoding is done or a cancel is requested. Observers are
 * registered whenever NotificationCenter is assigned, which the constructor does.
 * RegisterMediaItems must be called before UpdateTranscodedMediaItemsAndUpload, and before any
 * transcoding or dialog-close notification arrives, because those paths read the item list. When
 * the dialog closes, the items are disposed and the list is emptied.
 */
using MITETOR.Utils.Client.NotificationCenter;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.WebCommunity.Export.Interop.CoClasses;
using MITETOR.WebCommunity.Export.Interop.Interfaces;
using MITETOR.WebCommunity.Export.Model.Interfaces;
using MITETOR.WebCommunity.Export.Model.Web;
using MITETOR.WebCommunity.Export.Interop.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MITETOR.WebCommunity.Export.Model
{
    public class CommunityExportCommunicator : ICommunityExportCommunicator
    {
        /// <summary>
        /// The same string is returned as both ObserverId and NotifierId, so the center sees this
        /// object under one identity whether it observes or posts.
        /// </summary>
        private static readonly string OBSERVER_ID = "MITETOR.WebCommunity.Export.CommunityExportCommunicator";

        private INotificationCenter _notificationCenter;

        private INotificationDataConverter NotifDataConverter
        {
            get;
            set;
        }

        private IWebInstancePool WebInstancePool
        {
            get;
            set;
        }
        private List<IMediaItem> MediaItems
        {
            get;
            set;
        }
        private IExportMediaItemFactory MediaItemFactory
        {
            get;
            set;
        }

        /// <summary>
        /// The center is assigned last so that the converter, factory and pool used by the
        /// notification handlers are already in place when observing starts.
        /// </summary>
        public CommunityExportCommunicator(INotificationCenter notificationCenter
                                                , INotificationDataConverter notifDataConverter
                                                , IExportMediaItemFactory mediaItemFactory
                                                , IWebInstancePool webInstancePool)
        {

            MediaItemFactory = mediaItemFactory;
            NotifDataConverter = notifDataConverter;
            WebInstancePool = webInstancePool;

            NotificationCenter = notificationCenter;
        }
        /// <summary>
        /// Removes this object's registrations from the center when it is finalized.
        /// </summary>
        ~CommunityExportCommunicator()
        {
            NotificationCenter.StopObserving(this);
        }

        /// <summary>
        /// Both accessors go through the center's SafeGet/SafeSet helpers, and each assignment
        /// registers the observers again on the center that was set.
        /// </summary>
        public INotificationCenter NotificationCenter
        {
            get
            {
                return MITETOR.Utils.Client.NotificationCenter.NotificationCenter.SafeGet(_notificationCenter);
            }
            set
            {
                MITETOR.Utils.Client.NotificationCenter.NotificationCenter.SafeSet(ref _notificationCenter, value);
                RegisterAsObserver();
            }
        }

        public string ObserverId
        {
            get { return OBSERVER_ID; }
        }

        public string NotifierId
        {
            get { return OBSERVER_ID; }
        }

        public event Action DoAfterUpload;
        public event Action DoBeforeUpload;
        public event Action<IFileMediaItem[]> DoIfMediaItemsNeedTranscoding;
        public event Action DoWhenDone;
        public event Action<IUploadProgressInfo> DoWhenUploadProgressIsAvailable;

        /// <summary>
        /// ToList makes a new list, so the Clear done when the dialog closes empties this copy
        /// rather than the caller's list; the items themselves are shared.
        /// </summary>
        public void RegisterMediaItems(IList<IMediaItem> mediaItems)
        {
            MediaItems = mediaItems.ToList();
        }

        /// <summary>
        /// For each item still flagged NeedsTranscoding, the flag is cleared and the factory
        /// updates the item; TranscodingDone is then posted so the waiting upload can continue.
        /// </summary>
        public void UpdateTranscodedMediaItemsAndUpload()
        {
            MediaItems.ForEach((IMediaItem item) =>
                                {
                                    if (!item.NeedsTranscoding) return;

                                    item.NeedsTranscoding = false;
                                    MediaItemFactory.UpdateMediaItem(item as Core.Model.Data.MediaItem);
                                });

            NotificationCenter.Post(this, Notifications.TranscodingDone);
        }

        public void CancelUpload()
        {
            NotificationCenter.Post(this, Notifications.CancelRequestReceived);
        }

        /// <summary>
        /// Each handler maps one notification to one public event, and an event with no subscribers
        /// is skipped.
        /// </summary>
        private void RegisterAsObserver()
        {
            NotificationCenter.Observe(this, Notifications.UploadWillStart, null,
                                        (string name, INotifier sender, IDictionary<string, object> data) =>
                                        {
                                            if (DoBeforeUpload != null)
                                                DoBeforeUpload();
                                        });

            NotificationCenter.Observe(this, Notifications.UploadDidFinish, null,
                (string name, INotifier sender, IDictionary<string, object> data) =>
                {
                    if (DoAfterUpload != null)
                        DoAfterUpload();
                });

            NotificationCenter.Observe(this, Notifications.DialogDidClose, null,
                (string name, INotifier sender, IDictionary<string, object> data) =>
                {
                    CommunityDialogsClosed();
                }
            );

            NotificationCenter.Observe(this, Notifications.UploadProgessUpdated, null,
                (string name, INotifier sender, IDictionary<string, object> data) =>
                {
                    // RawData and Strings are both converted from the same notification data
                    // dictionary.
                    UploadProgressInfo uploadInfo = new UploadProgressInfo();
                    uploadInfo.RawData = NotifDataConverter.ConvertNotificationData<UploadProgressRawData>(data);
                    uploadInfo.Strings = NotifDataConverter.ConvertNotificationData<UploadProgressStrings>(data);

                    if (DoWhenUploadProgressIsAvailable != null)
                        DoWhenUploadProgressIsAvailable(uploadInfo);
                });

            NotificationCenter.Observe(this, Notifications.MediaItemsNeedTranscoding, null,
                (string name, INotifier sender, IDictionary<string, object> data) =>
                {
                    // A notification without the ID list is ignored, and no event is raised.
                    if (!data.ContainsKey(NotificationDataKeys.MediaItemIDsKey)) return;

                    IFileMediaItem[] mediaItems = FindMediaItemsWhichNeedTranscoding(data[NotificationDataKeys.MediaItemIDsKey] as IList<string>);

                    if (DoIfMediaItemsNeedTranscoding != null)
                        DoIfMediaItemsNeedTranscoding(mediaItems);
                });
        }

        /// <summary>
        /// Registered items are matched by Id, so IDs with no registered item are dropped. The
        /// result follows the order of MediaItems, not the order of the ID list.
        /// </summary>
        private IFileMediaItem[] FindMediaItemsWhichNeedTranscoding(IList<string> mediaItemIDs)
        {
            List<IMediaItem> items = MediaItems.FindAll((IMediaItem item) => mediaItemIDs.Contains(item.Id));

            return items.Select((IMediaItem item) => MediaItemFactory.ConvertToFileMediaItem(item)).ToArray();
        }

        /// <summary>
        /// Ends an export session: the web instance pool is cleared, every registered item is
        /// disposed, the list is emptied, and then DoWhenDone is raised.
        /// </summary>
        private void CommunityDialogsClosed()
        {
            WebInstancePool.Clear();
            foreach (IMediaItem item in MediaItems)
            {
                (item as MediaItem).Dispose();
            }
            MediaItems.Clear();

            if (DoWhenDone != null)
                DoWhenDone();
        }
    }
}
