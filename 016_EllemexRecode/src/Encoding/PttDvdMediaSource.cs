/*
 * Roots the DVD item tree. The constructor takes the transcoder's root item configurator, names
 * the disc after the last folder of its path, and builds one title for each child item the DVD
 * reader reports, linking each title to the one before it. The main title, the categories and the
 * target duration are searched in the tree every time they are read, so they follow the current
 * tree. At this level UpdateEstimatedSize only recomputes the target duration, and
 * SetEncoderProfile does nothing.
 */
using System;
using System.Drawing;
using System.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// A DVD read by the transcoder's DVD reader: the root of its titles and menus.
    /// </summary>
    public class PttDvdMediaSource : PttDvdItem, IDvdMediaSource
    {
        protected bool _isDisposed;

        public PttDvdMediaSource(NMTVideoDvd videoDvd, INMTranscoder transcoder, string sourcePath)
            : base(transcoder.GetRootItemConfigurator(), null, null)
        {
            VideoDvd = videoDvd;
            Transcoder = transcoder;
            SourcePath = sourcePath;
            // Trailing separators are trimmed first so that GetFileName returns the last folder
            // name: the path C:/Movies/Film/ gives Film.
            Name = System.IO.Path.GetFileName(sourcePath.TrimEnd('\\', '/'));
            // The full path becomes the unique id, replacing the id the base constructor read from
            // the DVD meta information.
            UniqueId = sourcePath;
            AddTitles();
        }

        /// <summary>
        /// One title for each item the DVD reader gives below the disc.
        /// </summary>
        private void AddTitles()
        {
            PttItem previous = null;
            // PttConfigurator is checked on every pass, so a missing root configurator gives a
            // disc with no titles.
            for (int index = 0; PttConfigurator != null && index < PttConfigurator.GetChildItemCount(); index++)
            {
                previous = new PttDvdTitle(PttConfigurator.GetChildItemConfigurator(PttConfigurator.GetChildItemId(index)), this, previous);
            }
        }

        public NMTVideoDvd VideoDvd { get; private set; }
        public INMTranscoder Transcoder { get; private set; }
        public string SourcePath { get; private set; }

        public MediaSourceType SourceType
        {
            get { return MediaSourceType.DVD; }
        }

        public Uri Uri
        {
            // new Uri throws for a path that is not absolute.
            get { return new Uri(SourcePath); }
        }

        public Bitmap Thumbnail
        {
            get { return null; }
        }

        public bool IsAudioOnly { get; set; }

        public long CompressedSize { get; protected set; }

        public TimeSpan TargetDuration { get; protected set; }

        public IStreamContainer MainTitle
        {
            get { return this.Descendants().OfType<IStreamContainer>().FirstOrDefault(); }
        }

        public IDvdCategory Menus
        {
            // Categories are looked for among direct children only; each of the three returns null
            // when no child has that type.
            get { return Children.OfType<IDvdCategory>().FirstOrDefault(c => c.Type == DvdCategoryType.Menus); }
        }

        public IDvdCategory MainMovies
        {
            get { return Children.OfType<IDvdCategory>().FirstOrDefault(c => c.Type == DvdCategoryType.MainMovies); }
        }

        public IDvdCategory Extras
        {
            get { return Children.OfType<IDvdCategory>().FirstOrDefault(c => c.Type == DvdCategoryType.Extras); }
        }

        public virtual void UpdateEstimatedSize()
        {
            UpdateTargetDuration();
        }

        /// <summary>
        /// The target duration is the length of the enabled titles.
        /// </summary>
        protected void UpdateTargetDuration()
        {
            // The durations of enabled containers anywhere below the disc are summed as
            // milliseconds. With none enabled, the target duration is zero.
            long duration = this.Descendants().OfType<IStreamContainer>().Where(t => t.Enabled).Sum(t => t.Duration);
            TargetDuration = TimeSpan.FromMilliseconds(duration);
            ReportPropertyChanged("TargetDuration");
        }

        public virtual void SetEncoderProfile(IEncoderContainer encoderContainer)
        {
        }

        /// <summary>
        /// Because of new, this hides the base Dispose, so a call through a PttDvdItem or PttItem
        /// reference does not reach this method.
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool releaseManagedResources)
        {
            _isDisposed = true;
        }
    }
}
