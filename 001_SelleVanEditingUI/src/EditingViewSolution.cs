/*
 * Gives the editing UI one static entry point to the current edit item, its linked other-mode
 * movie and its views. The mode-dependent properties are resolved again on every read from the
 * editing manager's current item and title, so they follow a mode switch without any caching.
 * Subtitle helpers read the first subtitle track of an expert-mode timeline and can write it out
 * as an SRT file. The internal notification methods push edits into the main playback, and effect
 * changes also hand the changed regions to background rendering.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Editing.Interface;
using SelleVan.Movie;
using SelleVan.Movie.Interface;
using SelleVan.Preview.Interface;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.EditingUI
{
    public static class EditingViewSolution
    {
        public static EditingViewManager Manager
        {
            get { return _manager; }
        }

        public static EditViewModel EditViewModel
        {
            get { return _manager.EditViewModel; }
        }

        public static IEditItem Current
        {
            get { return EditingSolution.Manager.CurrentItem; }
        }

        public static MovieMode CurrentMovieMode
        {
            get
            {
                // With no current item the mode reads as Easy, so callers can ask for the mode
                // without checking for an item first.
                return Current == null ? MovieMode.Easy : Current.Movie.MovieMode;
            }
        }

        public static IEditItem CurrenLink
        {
            get
            {
                // Returns the title's movie for the mode opposite to its ActiveMode: EasyMovie
                // when ActiveMode is Expert, AdvMovie otherwise, and null when there is no current
                // title.
                return EditingSolution.Manager.CurrentTitle == null ? null : (EditingSolution.Manager.CurrentTitle.ActiveMode == MovieMode.Expert ? EditingSolution.Manager.CurrentTitle.EasyMovie : EditingSolution.Manager.CurrentTitle.AdvMovie);
            }
        }

        public static IMovieView MovieView
        {
            get
            {
                if (Current == null)
                {
                    return null;
                }
                if (EditViewModel == null)
                {
                    return null;
                }
                // The result is null when there is no current item or no view model; in Easy mode
                // it is the easy model, otherwise the timeline view cast to IMovieView.
                return CurrentMovieMode == MovieMode.Easy ? EditViewModel.CurrentEasyModel : (IMovieView)EditViewModel.CurrentTimeline;
            }
        }

        public static IPreviewView PreivewView
        {
            get
            {
                if (EditViewModel == null)
                {
                    return null;
                }
                return EditViewModel.PreviewViewModel;
            }
        }

        #region Subtitles (NET-39720)
        /// <summary>
        /// A track can be found only for an expert-mode item whose movie is a Timeline, and only
        /// the first SubtitleTrack among its tracks is used.
        /// </summary>
        private static SubtitleTrack GetCurrentSubtitleTrack()
        {
            if (CurrentMovieMode != MovieMode.Expert)
            {
                return null;
            }

            Timeline timeline = Current != null ? Current.Movie as Timeline : null;
            if (timeline == null)
            {
                return null;
            }

            return timeline.ReadOnlyTracks.OfType<SubtitleTrack>().FirstOrDefault();
        }

        public static bool HasCurrentSubtitles()
        {
            SubtitleTrack track = GetCurrentSubtitleTrack();
            return track != null && track.HasSubtitles();
        }

        /// <summary>
        /// Returns false when there is no subtitle track, when no entries are built, or when the
        /// write throws; exceptions are caught so the caller sees only the bool result.
        /// </summary>
        public static bool ExportCurrentSubtitleToSrtFile(string filePath)
        {
            SubtitleTrack track = GetCurrentSubtitleTrack();
            if (track == null)
            {
                return false;
            }

            var entries = track.BuildSrtEntries();
            if (entries == null || entries.Count == 0)
            {
                return false;
            }

            try
            {
                // UTF8Encoding(true) writes a byte order mark at the start of the file.
                File.WriteAllText(filePath, SrtSubtitleParser.FormatSrt(entries), new UTF8Encoding(true));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Refreshes the wizard tools first. In easy view it then rebuilds the tracks, seeks only
        /// to the last queued position and clears the queue; for example, a queue of 10, 25, 40
        /// seeks to 40. Playback is updated without a flush.
        /// </summary>
        internal static void OnTimelineChanged()
        {
            if (EditViewModel != null)
            {
                EditViewModel.UpdateWizardToolStatus();
                if (EditViewModel.IsEasyModeView && EditViewModel.CurrentEasyModel != null)
                {
                    EditViewModel.CurrentEasyModel.UpdateTracks();
                    if (EditViewModel.CurrentEasyModel.NeedToSeekPosList.Count > 0)
                    {
                        EditViewModel.CurrentEasyModel.SeekToPosition(EditViewModel.CurrentEasyModel.NeedToSeekPosList[EditViewModel.CurrentEasyModel.NeedToSeekPosList.Count - 1]);
                        EditViewModel.CurrentEasyModel.NeedToSeekPosList.Clear();
                    }
                }
                PreivewView.MainPlayback.UpdateCurrentTimeline(bFlush: false);
            }
        }

        /// <summary>
        /// Runs the same sequence as OnTimelineChanged, but also asks playback to rebuild the
        /// timeline.
        /// </summary>
        internal static void OnTimelineChangedWithRebuild()
        {
            if (EditViewModel != null)
            {
                EditViewModel.UpdateWizardToolStatus();
                if (EditViewModel.IsEasyModeView && EditViewModel.CurrentEasyModel != null)
                {
                    EditViewModel.CurrentEasyModel.UpdateTracks();
                    if (EditViewModel.CurrentEasyModel.NeedToSeekPosList.Count > 0)
                    {
                        EditViewModel.CurrentEasyModel.SeekToPosition(EditViewModel.CurrentEasyModel.NeedToSeekPosList[EditViewModel.CurrentEasyModel.NeedToSeekPosList.Count - 1]);
                        EditViewModel.CurrentEasyModel.NeedToSeekPosList.Clear();
                    }
                }
                PreivewView.MainPlayback.UpdateCurrentTimeline(bFlush: false, bRebuildTimeline: true);
            }
        }

        internal static void OnSpeedPropertiesChanged()
        {
            PreivewView.MainPlayback.UpdateCurrentTimeline(bFlush: false);
            // After playback is updated, publishes a time-show change that carries MovieView's
            // current time; this needs a current item, since MovieView returns null without one.
            EditingSolution.GetEvent<MovieTimeShowChangedEvent>().Publish(new MovieTimeShowChangedEventArgs(-1L, MovieView.TimeShow.CurrentTime));
        }

        internal static void OnTimelineFlush()
        {
            PreivewView.MainPlayback.Refresh();
        }

        internal static void OnTrackVisibleChanged()
        {
            // Unlike OnTimelineChanged, this update asks for a flush.
            PreivewView.MainPlayback.UpdateCurrentTimeline(bFlush: true);
        }

        internal static void OnEffectPropertiesChanged(TimelineRange range)
        {
            PreivewView.MainPlayback.Refresh();
            if (PreivewView.BGRendering != null)
            {
                // The range is held in frames, so its start and duration are converted at the
                // current item's frame rate before being passed to background rendering; this
                // requires a current item.
                long startTimeInTicks = RefTime.FrameCountToDuration(range.StartTime, Current.Setting.FrameRate.DoubleValue);
                long durationTime = RefTime.FrameCountToDuration(range.Duration, Current.Setting.FrameRate.DoubleValue);
                PreivewView.BGRendering.UpdateBRRegion(startTimeInTicks, durationTime);
            }
        }

        internal static void OnEffectPropertiesChanged(IList<TimelineRange> ranges)
        {
            // Works like the single-range overload but makes one background update per range; an
            // empty list only refreshes playback.
            PreivewView.MainPlayback.Refresh();
            if (PreivewView.BGRendering != null)
            {
                foreach (TimelineRange range in ranges)
                {
                    long startTimeInTicks = RefTime.FrameCountToDuration(range.StartTime, Current.Setting.FrameRate.DoubleValue);
                    long durationTime = RefTime.FrameCountToDuration(range.Duration, Current.Setting.FrameRate.DoubleValue);
                    PreivewView.BGRendering.UpdateBRRegion(startTimeInTicks, durationTime);
                }
            }
        }
        
        /// <summary>
        /// Created once by the static initializer, so Manager always returns this same instance.
        /// </summary>
        private static EditingViewManager _manager = new EditingViewManager();
    }
}
