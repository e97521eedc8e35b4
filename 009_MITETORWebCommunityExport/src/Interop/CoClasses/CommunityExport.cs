/*
 * Serves as the COM-visible entry point for exporting media files to web communities. Show and
 * ShowDialog create a communicator and a director from the export factory when first needed. They
 * then check and convert the caller's items, register them with the communicator and have the
 * director compose the view. The communicator's callbacks are raised again as this object's
 * events, so the COM client learns of upload start, progress, end, transcoding needs and closing.
 * Until a Show call creates the director or communicator, Hide, Close, Cancel and
 * UpdateTranscodedMediaItemsAndUpload do nothing, Activate returns false and ObtainTransferResults
 * returns an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using MITETOR.WebCommunity.Core.Exceptions;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model;
using MITETOR.WebCommunity.Export.Interop.Interfaces;
using MITETOR.WebCommunity.Export.Model;
using MITETOR.WebCommunity.Export.Model.Interfaces;

namespace MITETOR.WebCommunity.Export.Interop.CoClasses
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("98fba6f7-f792-4112-8b53-9b7a4e167d2a")]
    [ComVisible(true)]
    public class CommunityExport : ICommunityExport
    {
        private IExportFactory _exportFactory;
        private IExportMediaItemFactory _mediaItemFactory;

        /// <summary>
        /// Built with a new CoreFactory on first read when nothing has been assigned; the setter
        /// lets another factory be used if it is assigned before the first Show.
        /// </summary>
        private IExportFactory ExportFactory
        {
            get
            {
                if(_exportFactory == null)
                {
                    _exportFactory = new ExportFactory(new CoreFactory());
                }

                return _exportFactory;
            }
            set { _exportFactory = value; }
        }

        private ICommunityExportDirector Director { get; set; }

        private ICommunityExportCommunicator Communicator { get; set; }

        /// <summary>
        /// Events a COM client subscribes to. Each is raised from a communicator callback wired in
        /// InitializeCommunicator, and CommunityExportDidClose is also raised when showing fails
        /// with a server or network error.
        /// </summary>
        public event Action CommunityExportDidClose;
        public event Action UploadWillStart;
        public event Action UploadDidFinish;

        public event Action<IUploadProgressInfo> UploadProgressCallback;
        public event Action<IFileMediaItem[]> MediaItemsNeedTranscoding;


        /// <summary>
        /// Built once from ExportFactory. It is a separate instance from the media item factory
        /// given to the communicator, because CreateMediaItemFactory returns a new one on every
        /// call.
        /// </summary>
        private IExportMediaItemFactory MediaItemFactory
        {
            get
            {
                if(_mediaItemFactory == null)
                {
                    _mediaItemFactory = ExportFactory.CreateMediaItemFactory();
                }

                return _mediaItemFactory;
            }
            set { _mediaItemFactory = value; }
        }

        public System.Windows.Window Owner
        {
            get; set;
        }


        public void Hide()
        {
            if(Director != null)
                Director.HideView();
        }

        public bool Activate()
        {
            if(Director != null)
                return Director.ActivateView();

            return false;
        }

        public void Close()
        {
            if(Director != null)
                Director.CloseView();
        }

        public void Cancel()
        {
            if (Communicator != null)
                Communicator.CancelUpload();
        }

        public void Show(IFileMediaItem[] mediaItems)
        {
            ShowExportView(mediaItems, false);
        }

        public void ShowDialog(IFileMediaItem[] mediaItems)
        {
            ShowExportView(mediaItems, true);
        }

        /// <summary>
        /// Copies the director's results into an array for COM callers; before any Show it returns
        /// an empty array, not null.
        /// </summary>
        public ITransferResultItem[] ObtainTransferResults()
        {
            if (Director != null)
                return Director.RetrieveResults().ToArray();
            else
                return new ITransferResultItem[0];
        }

        public void UpdateTranscodedMediaItemsAndUpload()
        {
            if(Communicator != null)
                Communicator.UpdateTranscodedMediaItemsAndUpload();
        }



        private void FireCommunityExportDidClose()
        {
            // Raising only when the delegate is non-null keeps an event with no subscribers from
            // throwing.
            if(CommunityExportDidClose != null)
            {
                CommunityExportDidClose();
            }
        }

        private void FireUploadWillStart()
        {
            if (UploadWillStart != null)
            {
                UploadWillStart();
            }
        }

        private void FireUploadDidFinish()
        {
            if (UploadDidFinish != null)
            {
                UploadDidFinish();
            }
        }

        private void FireUploadProgressCallback(IUploadProgressInfo progressInfo)
        {
            if (UploadProgressCallback != null)
            {
                UploadProgressCallback(progressInfo);
            }
        }

        private void FireMediaItemsNeedTranscoding(IFileMediaItem[] mediaItems)
        {
            if (MediaItemsNeedTranscoding != null)
            {
                MediaItemsNeedTranscoding(mediaItems);
            }
        }

        private void ValidateMediaItems( IFileMediaItem[] mediaItems)
        {
            if (mediaItems == null) throw new ArgumentNullException("mediaItems", "IFileMediaItem can't be null");
            // Only the array itself is checked here; null entries inside it pass and are dropped
            // during conversion.
            if (mediaItems.Length == 0)
                throw new ArgumentException("IFileMediaItem array can't be empty", "mediaItems");
        }


        private IList<IMediaItem> ConvertToInternalMediaItems( IFileMediaItem[] fileMediaItems)
        {
            // The factory returns null for null entries and these are removed. Three inputs with
            // one null register two items, and an array of only nulls yields an empty list.
            var mediaItems = fileMediaItems.Select(item => MediaItemFactory.CreateMediaItem(item)).ToList();
            mediaItems.RemoveAll(item => item == null);
            return mediaItems;
        }

        private void ShowExportView(IFileMediaItem[] mediaItems, bool showModal)
        {
            try
            {
                // The communicator is set up before the director, so its callbacks stay wired even
                // if director creation then fails its connection or update check.
                InitializeCommunicator();
                InitializeDirector();

                // Validation runs only after both objects exist; its ArgumentException is not
                // caught below and reaches the caller.
                ValidateMediaItems(mediaItems);
                var convertedMediaItems = ConvertToInternalMediaItems(mediaItems);
                Communicator.RegisterMediaItems(convertedMediaItems);
                Director.ComposeView(showModal, Owner, convertedMediaItems);
            }
            catch (CommunityServerNotAvailableException)
            {
                // A WebException thrown by the export factory on a failed connection or update
                // check ends up here, along with an unreachable server. Either way the export ends
                // by reporting closure instead of throwing.
                FireCommunityExportDidClose();
            }
            catch (System.Net.WebException)
            {
                FireCommunityExportDidClose();
            }
        }
        private void InitializeDirector()
        {
            if(Director == null)
                Director = ExportFactory.CreateDirector();

        }

        private void InitializeCommunicator()
        {
            // Handlers are attached only when the communicator is first created, so repeated Show
            // calls reuse it without adding duplicate subscriptions.
            if(Communicator == null)
            {
                Communicator = ExportFactory.CreateCommunicator();
                Communicator.DoWhenDone += () => FireCommunityExportDidClose();
                Communicator.DoBeforeUpload += () => FireUploadWillStart();
                Communicator.DoAfterUpload += () => FireUploadDidFinish();
                Communicator.DoWhenUploadProgressIsAvailable += (progressInfo) => FireUploadProgressCallback(progressInfo);
                Communicator.DoIfMediaItemsNeedTranscoding +=(mediaItems) => FireMediaItemsNeedTranscoding(mediaItems);
            }
        }
    }
}
