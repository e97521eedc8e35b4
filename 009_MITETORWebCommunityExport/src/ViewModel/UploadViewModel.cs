/*
 * Drives the upload of a list of media items to the current web community and publishes its
 * progress both as bound properties and as notifications. When the view loads, any items the
 * validator reports as not ready are announced for transcoding, and the upload waits for the
 * TranscodingDone notification; otherwise it starts at once. PrepareAndPerformUpload gives the
 * total size to the transfer calculator and runs UploadUsingStream on a thread pool thread. That
 * method turns each item into a transfer stream, listens to the stream's events and records a
 * result code on the item. Changes to the item counter, and the final step, are sent back to the
 * UI thread through MainThread, and that final step is skipped once the upload was cancelled,
 * because CancelUpload posts the finish notification itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MITETOR.StringResources;
using MITETOR.Utils.Client.Abstract;
using MITETOR.Utils.Client.NotificationCenter;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;
using MITETOR.WebCommunity.Core.Converter;
using MITETOR.WebCommunity.Core.Exceptions;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;
using MITETOR.Utils.Client.Tools;
using System.Threading;
using System.Linq;
using System.IO;
using System.Net.NetworkInformation;

namespace MITETOR.WebCommunity.Export.ViewModel
{
    public class UploadViewModel : ViewModelBase, IUploadViewModel
    {
        /// <summary>
        /// One-based number of the item being uploaded. It is 0 before the upload starts and goes
        /// up after each item that reaches the upload, so it reads 4 once three items have gone
        /// through.
        /// </summary>
        private int _currentItemNo;
        private ICommand _cancelCommand;

        /// <summary>
        /// Set by the stream event handlers while an item uploads, so that ReportUploadedBytes
        /// knows whether the bytes were already counted. It is reset after each item.
        /// </summary>
        private bool _transferNotificationsReceived;
        /// <summary>
        /// The stream of the item that is uploading right now. CancelUpload, running on the UI
        /// thread, reaches it through this field. It is null between items.
        /// </summary>
        private ITransferStream _currentTransferStream;

        private ITransferCalculator TransferCalculator { get; set; }
        private IWebExportProxy WebExportProxy { get; set; }
        private IStreamProvider StreamProvider { get; set; }
        private Model.Interfaces.IMediaItemValidator MediaItemValidator { get; set; }

        private bool UploadCanceled { get; set; }
        /// <summary>
        /// Zero-based form of the item counter. It is -1 before the upload starts and equals the
        /// item count after the last counted item.
        /// </summary>
        private int CurrentItemIndex { get { return _currentItemNo - 1; } }

        public UploadViewModel(IWebExportProxy webExportProxy,
                               IStreamProvider streamProvider,
                               IList<IMediaItem> mediaItems,
                               ITransferCalculator transferCalculator,
                               Model.Interfaces.IMediaItemValidator mediaItemValidator)
        {
            TransferCalculator = transferCalculator;
            WebExportProxy = webExportProxy;
            StreamProvider = streamProvider;
            MediaItemValidator = mediaItemValidator;

            MediaItems = mediaItems;
            _transferNotificationsReceived = false;
        }
            
        ~UploadViewModel()
        {
            NotificationCenter.StopObserving(this);
        }
        public IList<IMediaItem> MediaItems { get; private set; }
        public IDictionary<UploadProperty, string> GeneralProperties { get; set; }

        private INotificationCenter _notificationCenter;
        public INotificationCenter NotificationCenter
        {
            get
            {
                return MITETOR.Utils.Client.NotificationCenter.NotificationCenter.SafeGet(_notificationCenter);
            }
            set
            {
                MITETOR.Utils.Client.NotificationCenter.NotificationCenter.SafeSet(ref _notificationCenter, value);

                // Setting the notification center at once registers the TranscodingDone and
                // cancel-request handlers. It therefore has to be set before the view loads, or
                // the transcoding path never resumes the upload.
                RegisterAsObserver();
            }
        }

        public string NotifierId
        {
            get
            {
                return "MITETOR.WebCommunity.Export.UploadViewModel";
            }
        }

        public string ObserverId
        {
            get
            {
                return NotifierId;
            }
        }

        private void RegisterAsObserver()
        {
            // When transcoding finishes, the whole upload starts again from item one.
            NotificationCenter.Observe(this, Model.Notifications.TranscodingDone, null, (name, sender, data) => {

                PrepareAndPerformUpload();
            });

            NotificationCenter.Observe(this, Model.Notifications.CancelRequestReceived, null, (name, sender, data) => {

                // A cancel request that arrives as a notification runs the same command as the
                // Cancel button, and so it also shows the results.
                CancelCommand.Execute(null);
            });
        }

        private void SendUploadProgressUpdatedNotification()
        {
            if (NotificationCenter.IsNull())
                return;

            // The notification data carries both the raw values and ready-formatted texts, so
            // observers can display the texts or build their own.
            Dictionary<string, object> userInfo = new Dictionary<string, object>();
            userInfo["CurrentItemNo"] = CurrentItemNo;
            userInfo["CurrentTitle"] = CurrentTitle;
            userInfo["PercentageSent"] = PercentageSent;
            userInfo["CommunityName"] = CommunityName;
            userInfo["TimeLeft"] = TimeLeft;
            userInfo["TotalItemCount"] = TotalItemCount;
            userInfo["TransferRate"] = TransferRate;

            TransferRateConverter converter = new TransferRateConverter();
            // The rate becomes text through TransferRateConverter, with the kbps rate type as the
            // converter parameter, before it is placed in the Speed entry.
            string transferRate = converter.Convert(TransferRate, typeof(string), Strings.IDS_TRANSFERRATETYPE_KBPS, null) as string;

            //Ladda upp till X 
            userInfo["UploadingTo"] = string.Format(Strings.IDS_EXPORT_UPLOADTOX, CommunityName);

            //Aktuell titel: X
            userInfo["TitleLabel"] = string.Format(Strings.IDS_EXPORT_CURRENTITEMTITLE, CurrentTitle);

            //Laddar upp fil X av antal filer: N
            userInfo["ItemXofNisUploading"] = string.Format(Strings.IDS_EXPORT_UPLOADINGFILENOFM, CurrentItemNo, TotalItemCount);

            //Filstorlek - 200 bytes
            userInfo["FileSize"] = string.Format(Strings.IDS_FILESIZE, FileSize, Strings.IDS_BYTES);

            //Överföringshastighet - 20 kbps
            userInfo["Speed"] = string.Format(Strings.IDS_TRANSFERRATE, transferRate, Strings.IDS_KBPS);

            //Tid kvar - 30 sek
            userInfo["RemainingTime"] = string.Format(Strings.IDS_REMAININGTIME, TimeLeft, Strings.IDS_SEC);

            NotificationCenter.Post(this, Model.Notifications.UploadProgessUpdated, userInfo);
        }

        private void PostUploadFinishedNotification()
        {
            // After announcing that the upload finished, the view model stops observing, so later
            // TranscodingDone or cancel notifications have no effect.
            NotificationCenter.Post(this, Model.Notifications.UploadDidFinish, null, true);
            NotificationCenter.StopObserving(this);
        }

        #region IViewModel Members
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // If any item needs transcoding, the upload is put off until the TranscodingDone
            // handler calls PrepareAndPerformUpload.
            if (WillTranscodingTakePlace())
                return;

            PrepareAndPerformUpload();
        }

        public override void ViewDidClose()
        {
            // Closing the view cancels the upload, which marks items still at UPLOAD as cancelled
            // and posts the finish notification. It does not run DoWhenDone.
            CancelUpload();
        }
        #endregion

        #region IUploadViewModel Members
        public BitmapFrame Thumbnail
        {
            get
            {
                // The index is clamped into the list so a thumbnail exists before the first item
                // and after the last. Index -1 gives item 0, and an index equal to the count gives
                // the last item.
                int index = CurrentItemIndex;
                if (index == -1)
                    index = 0;

                if (index >= MediaItems.Count)
                    index = MediaItems.Count - 1;

                return (MediaItems[index]).Thumbnail;
            }
        }

        public long FileSize
        {
            get
            {
                // Clamped the same way as Thumbnail, so the size of the first or last item is
                // reported outside the upload.
                int index = CurrentItemIndex;
                if (index == -1)
                    index = 0;

                if (index >= MediaItems.Count)
                    index = MediaItems.Count - 1;

                return (MediaItems[index]).Size;
            }
        }

        public int CurrentItemNo
        {
            get
            {
                return _currentItemNo;
            }
            private set
            {
                // Changing the item number refreshes every property derived from the current item
                // or from the calculator, so bound views show the new item's values together.
                if (_currentItemNo == value)
                    return;

                _currentItemNo = value;
                OnPropertyChanged("CurrentItemNo");
                OnPropertyChanged("CurrentTitle");
                OnPropertyChanged("Thumbnail");
                OnPropertyChanged("FileSize");
                OnPropertyChanged("TransferRate");
                OnPropertyChanged("TimeLeft");
                OnPropertyChanged("PercentageSent");
            }
        }

        public int TotalItemCount
        {
            get { return MediaItems.Count; }
        }

        public string CommunityName
        {
            get
            {
                return WebExportProxy.CurrentCommunity.FriendlyName;
            }
        }

        public string CurrentTitle
        {
            get
            {
                // An empty title is shown before the upload starts and once the counter has passed
                // the last item.
                if (CurrentItemIndex == -1 || CurrentItemIndex >= MediaItems.Count)
                    return "";

                return MediaItems[CurrentItemIndex].Title;
            }
        }

        public double TransferRate
        {
            get
            {
                return TransferCalculator.TransferRate;
            }
        }

        public int PercentageSent
        {
            get
            {
                return TransferCalculator.PercentageTransfered;
            }
            // Values assigned here are ignored; the percentage always comes from the transfer
            // calculator.
            set
            {
            }
        }

        /// <summary>
        /// Seconds left
        /// </summary>
        public long TimeLeft
        {
            get
            {
                return TransferCalculator.TimeLeft;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand(param => {

                        // The upload is marked cancelled before the results are shown. The
                        // worker's final step then sees UploadCanceled and does not show them a
                        // second time.
                        CancelUpload();
                        ShowUploadResults();
                        
                    }, param => true);
                }
                return _cancelCommand;
            }
        }

        /// <summary>
        /// Set by the window view model that owns this view model before the upload view is
        /// created. ShowUploadResults executes it without checking it first.
        /// </summary>
        public ICommand DoWhenDone { get; set; }
        #endregion

        private void PrepareAndPerformUpload()
        {
            // The counter is reset to the first item on the calling thread before the worker is
            // queued.
            CurrentItemNo = 1;

            long totalUploadSize = 0;
            // Adds up the bytes of all items. For example, items of 200 and 300 bytes give 500,
            // which goes to the calculator before any progress is reported.
            foreach (IMediaItem item in MediaItems)
            {
                totalUploadSize += item.Size;
            }

            TransferCalculator.Start(totalUploadSize);
            // Cleared before the worker starts, so a cancel left over from an earlier run does not
            // stop this one.
            UploadCanceled = false;

            ThreadPool.QueueUserWorkItem(x =>
            {
                // UploadWillStart is posted from the worker thread, just before the first item.
                NotificationCenter.Post(this, Model.Notifications.UploadWillStart, null, true);
                try
                {
                    UploadUsingStream();
                }
                catch (System.Exception)
                {
                    // Ends the upload without ending the process. Errors of the upload call itself
                    // were already reported through HandleError in the loop.
                }

                // Finishing is marshalled to the UI thread because it replaces the view. After a
                // cancel it is skipped, since the cancel has already finished the upload.
                base.MainThread.BeginInvoke(DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        if (UploadCanceled)
                            return;

                        PostUploadFinishedNotification();
                        ShowUploadResults();
                    })
                );
            });
        }

        private bool WillTranscodingTakePlace()
        {
            // An item counts as needing transcoding when the validator says it is not ready for
            // upload. The ids of all such items go out together in one MediaItemsNeedTranscoding
            // notification.
            List<IMediaItem> mediaItemsWithProcess = new List<IMediaItem>(MediaItems).FindAll(item => !MediaItemValidator.IsReadyForUpload(item));
            if (mediaItemsWithProcess.Count > 0)
            {
                Dictionary<string, object> userInfo = new Dictionary<string, object>();
                userInfo[Model.NotificationDataKeys.MediaItemIDsKey] = mediaItemsWithProcess.Select(item => item.Id).ToList();
                NotificationCenter.Post(this, Model.Notifications.MediaItemsNeedTranscoding, userInfo);

                return true;
            }

            return false;
        }


#pragma warning disable 0414
        private void UploadWithoutStream()
        {
            IWebUploadManager uploadManager = WebExportProxy.UploadManager;

            int currentItemNo = 1;
            foreach (IMediaItem mediaItem in MediaItems)
            {
                //Upload canceled
                if (UploadCanceled)
                    break;

                try
                {
                    IDictionary<UploadProperty, string> labeledProperties = GeneratePropertiesDictionary(mediaItem);
                    uploadManager.Upload(WebExportProxy.CurrentCommunity,
                                         mediaItem.URI,
                                         labeledProperties);
                    mediaItem.Result = ResultType.DONE;
                }
                catch (ApplicationException) //Upload was canceled
                {
                    if (!UploadCanceled)
                    {
                        mediaItem.Result = ResultType.UPLOAD_UNKNOWN_ERROR;
                    }
                    else
                    {
                        mediaItem.Result = ResultType.UPLOAD_CANCLED_BY_USER;
                    }
                }
                catch (System.Exception ex)
                {
                    HandleError(Strings.IDS_ERROR, ex, false);
                    throw;
                }

                ReportUploadedBytes(mediaItem.Size);

                currentItemNo++;
                base.MainThread.BeginInvoke(DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        CurrentItemNo = currentItemNo;
                    })
                );
            }
        }
#pragma warning restore 0414

        /// <summary>
        /// Runs on the worker thread and uploads the items one at a time, checking UploadCanceled
        /// before each one. Every item that gets a stream ends with a result code. An exception
        /// type not handled here is reported, then rethrown, which ends the loop.
        /// </summary>
        private void UploadUsingStream()
        {
            IWebUploadManager uploadManager = WebExportProxy.UploadManager;

            int currentItemNo = 1;
            foreach (IMediaItem mediaItem in MediaItems)
            {
                //Upload canceled
                if (UploadCanceled)
                    break;

                // A null stream means the item could not be converted. A TOO_BIG result already on
                // the item is kept instead of being replaced by FAILED_CONVERT.
                _currentTransferStream = StreamProvider.ConvertToStream(mediaItem);
                if (_currentTransferStream == null)
                {
                    if (mediaItem.Result != ResultType.TOO_BIG)
                        mediaItem.Result = ResultType.FAILED_CONVERT;

                    // Skipping here also leaves the item counter and the byte count unchanged for
                    // this item.
                    continue;
                }

                // Progress handlers stay attached only while this item uploads; the finally block
                // detaches them.
                Subscribe(_currentTransferStream);
                try
                {
                    try
                    {
                        IDictionary<UploadProperty, string> labeledProperties = GeneratePropertiesDictionary(mediaItem);
                        uploadManager.Upload(WebExportProxy.CurrentCommunity,
                                             _currentTransferStream,
                                             mediaItem.URI,
                                             labeledProperties);

                        mediaItem.Result = ResultType.DONE;
                    }
                    catch (ServerResponseErrorException ex)
                    {
                        // The server's message is kept on the item so the details view can show it
                        // instead of a generic result text.
                        mediaItem.ErrorDescription = ex.Message;
                        mediaItem.Result = ResultType.WTS_ERROR;
                    }
                    catch (ApplicationException) //Upload was canceled
                    {
                        // An ApplicationException counts as a cancel only when UploadCanceled is
                        // set; otherwise it is recorded as an unknown error.
                        if (!UploadCanceled)
                        {
                            mediaItem.Result = ResultType.UPLOAD_UNKNOWN_ERROR;
                        }
                        else
                        {
                            mediaItem.Result = ResultType.UPLOAD_CANCLED_BY_USER;
                        }
                    }
                    catch(IOException)
                    {
                        // An IOException raised during the upload is recorded as FAILED_CONVERT.
                        mediaItem.Result = ResultType.FAILED_CONVERT;
                    }
                    catch (System.Exception ex)
                    {
                        // Any other exception is reported and rethrown. PrepareAndPerformUpload
                        // catches it and still runs the final step.
                        HandleError(Strings.IDS_ERROR, ex, false);
                        throw;
                    }
                }
                finally
                {
                    if (_currentTransferStream != null)
                    {
                        Unsubscribe(_currentTransferStream);
                    }
                    // Cleared so that a cancel arriving between items finds no stream to stop.
                    _currentTransferStream = null;
                }

                // Runs for every item that reached the upload, whatever its result, so the
                // calculator's count keeps moving.
                ReportUploadedBytes(mediaItem.Size);

                currentItemNo++;
                // The counter is set on the UI thread because its setter raises property change
                // notifications for bound views.
                base.MainThread.BeginInvoke(DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        CurrentItemNo = currentItemNo;
                    })
                );
            }
        }

        /// <summary>
        /// Keeps bytes from being counted twice. If the stream already reported its bytes through
        /// events, the item's size is not added again. Otherwise the whole size is reported at
        /// once, for example 500 bytes for a 500-byte item. The flag is then reset for the next
        /// item.
        /// </summary>
        private void ReportUploadedBytes(long uploadedBytes)
        {
            //If the stram has reported progress we don't need this.
            if (!_transferNotificationsReceived)
            {
                TransferCalculator.ReportTransferedBytes(uploadedBytes);
            }

            _transferNotificationsReceived = false;
        }

        private IDictionary<UploadProperty, string> GeneratePropertiesDictionary(IMediaItem item)
        {
            Dictionary<UploadProperty, string> properties = new Dictionary<UploadProperty, string>();
            // The item's own title and description are set first, so general properties with the
            // same key overwrite them.
            properties[UploadProperty.Title] = item.Title;
            properties[UploadProperty.Description] = item.Description;

            if (GeneralProperties != null)
            {
                foreach (UploadProperty key in GeneralProperties.Keys)
                {
                    properties[key] = GeneralProperties[key];
                }
            }
            return properties;
        }

        private void ShowUploadResults()
        {
            DoWhenDone.Execute(null);
        }

        private void CancelUpload()
        {
            // Set first, so the worker loop stops before its next item and the worker's final step
            // skips its own finish.
            UploadCanceled = true;

            if (_currentTransferStream != null)
            {
                // The handlers are detached before the stream is blocked through CanDoTransfer, so
                // it sends no more progress to this view model.
                Unsubscribe(_currentTransferStream);
                _currentTransferStream.CanDoTransfer = (obj) => false;
            }

            foreach (IMediaItem item in MediaItems)
            {
                // Only items still at UPLOAD are marked as cancelled; items that are done or have
                // failed keep their result.
                if (item.Result == ResultType.UPLOAD)
                {
                    item.Result = ResultType.UPLOAD_CANCLED_BY_USER;
                }
            }

            PostUploadFinishedNotification();
        }

        private void Subscribe(ITransferStream stream)
        {
            stream.OnTransferStarted += OnTransferStarted;
			stream.OnTransferProgress += OnStreamProgress;
        }

        private void Unsubscribe(ITransferStream stream)
        {
			stream.OnTransferStarted -= OnTransferStarted;
			stream.OnTransferProgress -= OnStreamProgress;
        }

        private void OnStreamProgress(System.Object sender, TransferEventArgs args)
        {
            // Marks that the bytes came through events, so ReportUploadedBytes does not add the
            // item size again.
            _transferNotificationsReceived = true;
            TransferCalculator.ReportTransferedBytes(args.BytesRead);

            // Posts progress on whatever thread raised the stream event; only the property changes
            // below are moved to the UI thread.
            SendUploadProgressUpdatedNotification();

            base.MainThread.BeginInvoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    //Must update now when we have done changes
                    OnPropertyChanged("TransferRate");
                    OnPropertyChanged("TimeLeft");
                    OnPropertyChanged("PercentageSent");
                })
            );
        }

        private void OnTransferStarted()
        {
            // A started transfer alone blocks the whole-size report for this item, even if no
            // progress event follows.
            _transferNotificationsReceived = true;
        }
    }
}
