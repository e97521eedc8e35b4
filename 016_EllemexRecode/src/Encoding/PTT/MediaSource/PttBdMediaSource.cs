/*
 * Wraps a Blu-ray disc as a media source, built as a tree of title, multi-angle title, angle and
 * stream items mirroring the transcoder's configurator tree. The constructor builds that tree
 * recursively, sums title and angle durations, takes the first media title as the main title, and
 * reads the disc type and thumbnail from item metadata. UpdateEstimatedSize later totals
 * compressed size over titles and trimmed duration over enabled titles and angles. IsAudioOnly
 * pushes audio-only options to configurators and toggles video streams, while the Enabled flags
 * set during construction decide which title or angle starts selected.
 */
namespace Ellemex.Recode.Encoding.PTT.MediaSource
{
    using Ellemex.Recode.CommonContracts;
    using Ellemex.Recode.CommonContracts.Encoding;
    using Ellemex.Recode.Encoding.PTT.MediaSource.Helper;
    using Ellemex.Recode.Helper;
    using Ellemex.Recode.Resources;
    using NMCoFoundationLib;
    using NMTTranscoderLib;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;

    /// <summary>
    ///  BD Media source implementation
    /// </summary>
    internal class PttBdMediaSource : PttBdItem, IMediaSource
    {
        /// <summary>
        /// While true, UpdateEstimatedSize returns at once; the constructor holds it true only
        /// around AddChildren, so no size is computed against a partly built tree.
        /// </summary>
        private bool _skipUpdateEstimatedSize = false;
        private bool _isAudioOnly;
        protected bool _isDisposed;

        public PttBdMediaSource(INMTranscoder transcoder, INMTVideoBD videoBD, string sourcePath)
            : base(transcoder.GetRootItemConfigurator(), null, null, 0)
        {
            this.VideoBD = videoBD;
            this.Transcoder = transcoder;
            this.SourcePath = sourcePath;

            this._skipUpdateEstimatedSize = true;
            this.AddChildren(this, this.PttConfigurator);
            // Cleared immediately after the tree is built, so every later call computes normally.
            this._skipUpdateEstimatedSize = false;

            // Counts every title and angle whether enabled or not; for example, titles of 60 and
            // 30 minutes give a Duration of 90 minutes.
            this.Duration = this.GetDurationItems().Sum(o => o.Duration);

            // If MediaTitles(false) yields nothing, or its first item is not an IStreamContainer,
            // construction fails with a bare exception.
            this.MainTitle = this.MediaTitles(false).FirstOrDefault() as IStreamContainer;
            if (null == this.MainTitle)
            {
                throw new Exception();
            }

            INMCFConstStringVariantDictionary itemMetaInfo = this.PttConfigurator.GetItemMetaInformation();
            if (null != itemMetaInfo)
            {
                // Format detection on the source path runs only when item meta information exists;
                // an application type of DVD-VR marks the disc as BD-RE, anything else as plain
                // BD.
                AppFormatCOM.Interop.AppFormatDetectorClass detector = new AppFormatCOM.Interop.AppFormatDetectorClass();
                AppFormatCOM.Interop.AppFormat format = detector.Detect(sourcePath);

                this.SourceType = (AppFormatCOM.Interop.AppTypes.APP_TYPE_DVDVR == format.ApplicationType)
                    ? MediaSourceType.DiscBdRE
                    : MediaSourceType.DiscBd;

                // Missing or undecodable thumbnail data is swallowed, so the source still
                // constructs, just without a thumbnail.
                try
                {
                    // Update thumbnail
                    byte[] data = itemMetaInfo.GetValue("BdItem.MetaData.Thumbnail") as byte[];
                    if (data != null)
                    {
                        MemoryStream memoryStream = new MemoryStream(data);
                        if (memoryStream != null) this.Thumbnail = new Bitmap(memoryStream);
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                this.SourceType = MediaSourceType.File;
            }

            // sourcePath must form an absolute URI, such as a rooted path, or the Uri constructor
            // throws.
            this.Uri = new Uri(sourcePath);

            this.FixItemNames(this);

            // PostConstruct is called only after the child tree, names, source type, main title
            // and URI are all set.
            PostConstruct();
        }

        /// <summary>
        /// Matches PttBdTitle and PttBdAngle at any depth; a PttBdMultiangleTitle is not itself
        /// counted, so its angles contribute instead.
        /// </summary>
        private IEnumerable<PttItem> GetDurationItems()
        {
            return this.Descendants()
                .Where(o => o is PttBdTitle || o is PttBdAngle)
                .Select(o => o as PttItem);
        }

        #region Interface IMediaSource

        /// <summary>
        ///  Gets the Ellemex Transcoder instance
        /// </summary>
        public INMTranscoder Transcoder { get; private set; }

        /// <summary>
        ///  Gets the source path
        /// </summary>
        public string SourcePath { get; private set; }

        /// <summary>
        /// Gets the estimated file size
        /// </summary>
        public long CompressedSize
        {
            get;
            protected set;
        }

        /// <summary>
        ///  Gets the target duration of the Media source
        /// </summary>
        public TimeSpan TargetDuration { get; private set; }

        /// <summary>
        ///  Gets the disc bd based source
        /// </summary>
        public INMTVideoBD VideoBD { get; private set; }

        /// <summary>
        /// Titles and multi-angle titles share one counter, so a title, a multi-angle title, then a
        /// title are numbered 1, 2 and 3 using localized labels. Angle numbers restart at 1 inside
        /// each multi-angle title, and other children keep their names.
        /// </summary>
        void FixItemNames(PttBdItem item) 
        {
            int titleIndex = 1;
            foreach (IItem child in item.ImmediateChildren())
            {
                if (child is PttBdTitle)
                {
                    child.Name = String.Format("{0} {1}", StringLoader.Load("idsDvdJobTitle"), titleIndex++);
                }
                else if (child is PttBdMultiangleTitle)
                {
                    child.Name = String.Format("{0} {1} {2}", StringLoader.Load("idsMultiangle"), StringLoader.Load("idsDvdJobTitle"), titleIndex++);
                    int angleNumber = 1;
                    foreach (IItem subChild in child.ImmediateChildren())
                    {
                        if (subChild is PttBdAngle)
                        {
                            subChild.Name = String.Format("{0} {1}", StringLoader.Load("idsAngle"), angleNumber++);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds depth first: the BD type metadata of each child configurator picks the item
        /// class, and entries of the BD root type or an unknown type create nothing and are not
        /// recursed into. previousItem hands each new item the sibling created just before it at
        /// this level.
        /// </summary>
        void AddChildren(PttBdItem item, INMTranscoderItemConfigurator configurator)
        {
            if (item == null)
            {
                return;
            }

            PttItem previousItem = null;
            int audioStreamCounter = 0;

            int itemCount = configurator.GetChildItemCount();
            for (int index = 0; index < itemCount; index++)
            {
                PttBdItem newItem = null;
                string childItemId = configurator.GetChildItemId(index);
                INMTranscoderItemConfigurator childConfigurator = configurator.GetChildItemConfigurator(childItemId);

                var type = MetadataHelper.GetMetaInfoStringValue(childConfigurator, TranscoderItemMetaInfoParameter.ItemMetaInfo.BD.Type);

                switch (type)
                {
                    case TranscoderItemMetaInfoParameter.ItemMetaInfo.BD.TypeBd: break;
                    case TranscoderItemMetaInfoParameter.ItemMetaInfo.BD.TypeStreamAudio:
                        // Audio streams get their own counter instead of the configurator index,
                        // so the second audio stream gets 1 even when a video stream sits between
                        // them.
                        newItem = new PttBdAudioStream(childConfigurator, item, previousItem, audioStreamCounter++);
                        newItem.Enabled = item.Enabled;
                        break;
                    case TranscoderItemMetaInfoParameter.ItemMetaInfo.BD.TypeStreamVideo:
                        newItem = new PttBdVideoStream(childConfigurator, item, previousItem, index);
                        newItem.Enabled = item.Enabled;
                        break;
                    case TranscoderItemMetaInfoParameter.ItemMetaInfo.BD.TypeTitle:
                        newItem = new PttBdTitle(childConfigurator, item, previousItem, index);
                        // Only the title at configurator index 0 starts enabled; streams copy
                        // their parent's Enabled value when created.
                        newItem.Enabled = (index == 0);
                        break;
                    case TranscoderItemMetaInfoParameter.ItemMetaInfo.BD.TypeTitleMultiAngle:
                        newItem = new PttBdMultiangleTitle(childConfigurator, item, previousItem, index);
                        newItem.Enabled = (newItem.InternalIndex == 0);
                        break;
                    case TranscoderItemMetaInfoParameter.ItemMetaInfo.BD.TypeAngle:
                        newItem = new PttBdAngle(childConfigurator, item, previousItem, index);
                        // Enabled only for the first child of a parent whose InternalIndex is 0,
                        // so just the first angle of that multi-angle title starts selected.
                        newItem.Enabled = ((index == 0) && (item.InternalIndex == 0));
                        break;
                }

                if (newItem != null)
                {
                    // Enabled is already set and PostConstruct has run before recursion, so the
                    // child streams created next copy the final Enabled value.
                    newItem.PostConstruct();
                    this.AddChildren(newItem, newItem.PttConfigurator);
                    previousItem = newItem;

                    if (newItem is PttBdTitle || newItem is PttBdAngle)
                    {
                        // Streams are reindexed only after the title or angle has received all its
                        // children.
                        newItem.ImmediateChildren().ReindexStreams();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the source type of the Media source implementation
        /// </summary>
        public MediaSourceType SourceType { get; protected set; }

        /// <summary>
        /// Gets or sets the source uri
        /// </summary>
        public Uri Uri { get; set; }

        public Bitmap Thumbnail { get; set; }

        /// <summary>
        /// Updates the estimated file size
        /// </summary>
        public void UpdateEstimatedSize()
        {
            if (_skipUpdateEstimatedSize)
            {
                return;
            }

            // Rebuilt from zero on each call; every PttBdTitle descendant adds its CompressedSize,
            // and each is told whether it is disabled.
            this.CompressedSize = 0;

            var titles = this.Descendants().Where(a => a is PttBdTitle).Select(a => a as PttBdTitle);
            foreach (PttBdTitle title in titles)
            {
                title.UpdateEstimatedSize(!title.Enabled);
                this.CompressedSize += title.CompressedSize;
            }

            // Only enabled titles and angles count, after trimming; an enabled 60-minute title
            // trimmed to 45 minutes plus a disabled title gives 45 minutes.
            TargetDuration = TimeSpan.Zero;
            foreach (PttItem item in this.GetDurationItems())
            {
                if (!item.Enabled) continue;

                // trimming
                TargetDuration += item.Trim.GetTrimmedDuration(item.Duration);
            }

            // Both notifications fire after the two values are fully recomputed.
            ReportPropertyChanged("TargetDuration");
            ReportPropertyChanged("CompressedSize");
        }

        /// <summary>
        /// A null container does nothing; a title whose entry is not a PttEncoder, or has no
        /// profile, keeps its current profile.
        /// </summary>
        public void SetEncoderProfile(IEncoderContainer encoderContainer)
        {
            if (null != encoderContainer)
            {
                foreach (PttItem title in this.MediaTitles(true))
                {
                    PttEncoder encoder = encoderContainer[title] as PttEncoder;
                    if (null != encoder && null != encoder.Profile)
                    {
                        title.SetProfile(encoder.Profile);
                    }
                }
            }
        }

        /// <summary>
        /// Should this bd be handled as audio only?
        /// </summary>
        public bool IsAudioOnly
        {
            get { return _isAudioOnly; }
            set
            {
                // Configurator options are pushed only when turning audio-only on; the video
                // stream flags below follow the value either way.
                _isAudioOnly = value;

                // new settings should be set
                if (_isAudioOnly)
                {
                    foreach (INMTranscoderItemConfigurator subConfigurator in this.PttConfigurator.Descendants())
                    {
                        try
                        {
                            // Each configurator is tried separately, so one that throws does not
                            // stop the rest.
                            subConfigurator.GetItemOptions().SetAudioOnly(true);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // video streams should not be in processing plan
                IEnumerable<IItem> descendants = this.Descendants();
                // Only video streams under an enabled parent are toggled, so streams of unselected
                // titles stay disabled; ToArray takes a snapshot before any flag changes.
                foreach (IVideoStream videoStream in descendants
                    .Where(i => i is IVideoStream && i.Parent.Enabled)
                    .ToArray())
                {
                    videoStream.Enabled = !_isAudioOnly;
                }
            }
        }

        /// <summary>
        /// Returns the main media title
        /// </summary>
        public IStreamContainer MainTitle { get; private set; }

        #endregion Interface IMediaSource

        #region IDisposable Member

        /// <summary>
        /// SuppressFinalize follows the standard dispose pattern once resources are released.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// A repeated call returns early; the Transcoder reference is dropped only when managed
        /// release is requested.
        /// </summary>
        protected virtual void Dispose(bool releaseManagedResources)
        {
            if (_isDisposed)
            {
                return;
            }

            if (releaseManagedResources)
            {
                if (this.Transcoder != null)
                {
                    this.Transcoder = null;
                }
            }

            _isDisposed = true;
        }
    }
}
