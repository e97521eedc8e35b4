/*
 * Holds the timeline's dependency properties and their callbacks, the selection, the insert line,
 * the marks and the chapter and rhythm commands. The selection is kept twice: as _selectItems, and
 * as the IsSelected flags on the data models, which AddSelector, RemoveSelector and
 * ClearAllSelectors keep in step. Commands come as Can/Do pairs; each edit is wrapped in
 * UndoHistory.Start and Commit so it forms one undo unit. The rhythm commands act only when
 * exactly one audio item is selected, and the fitting commands hand the work to _musicFit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The rest of the expert timeline: its dependency properties, the selection, the insert line,
    /// mark in/out, chapter markers, rhythm markers and fitting music and slideshow to each other.
    /// </summary>
    public partial class TimelineViewModel
    {
        #region Dependency properties

        /// <summary>
        /// Defaults to 1 and passes through OnCoerceZoom before being stored.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(TimelineViewModel),
            new UIPropertyMetadata(1d, OnZoomChanged, OnCoerceZoom));

        public static readonly DependencyProperty ZoomBarValueProperty = DependencyProperty.Register("ZoomBarValue", typeof(double), typeof(TimelineViewModel),
            new UIPropertyMetadata(0d, OnZoomBarValueChanged));

        /// <summary>
        /// The lower bound UpdateZoomBarValue applies to ZoomBarValue.
        /// </summary>
        public static readonly DependencyProperty MinZoomProperty = DependencyProperty.Register("MinZoom", typeof(double), typeof(TimelineViewModel),
            new UIPropertyMetadata(-10d, OnMinZoomValueChanged));

        public static readonly DependencyProperty CurrentTimeProperty = DependencyProperty.Register("CurrentTime", typeof(long), typeof(TimelineViewModel),
            new UIPropertyMetadata(0L, OnCurrentTimeChanged));

        /// <summary>
        /// The model follows the time cursor; a user seek (not playback moving the cursor) is told to
        /// the movie's time display.
        /// </summary>
        private static void OnCurrentTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The order matters. The model is synced first, the seek is announced next, and the
            // chapter state is refreshed last because the chapter commands depend on the cursor
            // position.
            TimelineViewModel vm = (TimelineViewModel)d;
            vm.SyncCurrentTime((long)e.NewValue);
            if (!vm._playingSeek)
            {
                EditingSolution.GetEvent<MovieTimeShowChangedEvent>().Publish(new MovieTimeShowChangedEventArgs((long)e.OldValue, (long)e.NewValue));
            }
            vm.UpdateChapterMarkerStatus();
        }

        #endregion

        /// <summary>
        /// While this is true, cursor changes are not published as MovieTimeShowChangedEvent.
        /// </summary>
        private bool _playingSeek;
        /// <summary>
        /// IsPlaying reads this field; the marker edit commands are refused while it is Playing.
        /// </summary>
        private PlaybackState _playbackState = PlaybackState.Stopped;
        private bool _isInsertLineVisible;
        private double _insertOffset;
        private bool _showProgressiveBackgroundRenderingIndicator;

        #region Selection

        public ObservableCollection<VisualItemViewModel> SelectItems
        {
            get { return _selectItems; }
        }

        internal bool IsOneSelected
        {
            get { return _selectItems.Count == 1; }
        }

        /// <summary>
        /// Selects the item alone; null clears the selection.
        /// </summary>
        public void SetSelector(VisualItemViewModel item)
        {
            // A null item is ignored by AddSelector, so SetSelector(null) leaves the selection
            // empty.
            ClearAllSelectors();
            AddSelector(item);
            UpdateSelectionCommands();
        }

        public void SetSelectors(IEnumerable<VisualItemViewModel> items)
        {
            ClearAllSelectors();
            AddSelectors(items);
        }

        public void AddSelectors(IEnumerable<VisualItemViewModel> items)
        {
            // AddSelector does not refresh the commands itself, so they are refreshed once after
            // the loop rather than once per item.
            foreach (VisualItemViewModel item in items)
            {
                AddSelector(item);
            }
            UpdateSelectionCommands();
        }

        public void AddSelector(VisualItemViewModel item)
        {
            // Duplicates are ignored. An item without a DataModel still enters the selection but
            // has no flag to set.
            if (item == null || _selectItems.Contains(item))
            {
                return;
            }
            if (item.DataModel != null)
            {
                item.DataModel.IsSelected = true;
            }
            // A caller that uses AddSelector directly must call UpdateSelectionCommands
            // afterwards, as SetSelector and AddSelectors do.
            _selectItems.Add(item);
        }

        public void RemoveSelector(VisualItemViewModel item)
        {
            // Remove gives false when the item was not selected. In that case nothing changes and
            // the commands are not refreshed.
            if (item != null && _selectItems.Remove(item))
            {
                if (item.DataModel != null)
                {
                    item.DataModel.IsSelected = false;
                }
                UpdateSelectionCommands();
            }
        }

        public void ClearAllSelectors()
        {
            foreach (VisualItemViewModel item in _selectItems.ToList())
            {
                if (item.DataModel != null)
                {
                    item.DataModel.IsSelected = false;
                }
            }
            _selectItems.Clear();
            UpdateSelectionCommands();
        }

        public void SelectAllItems()
        {
            // Only items that have a DataModel are selected.
            SetSelectors(GetAllItems().Where(item => item.DataModel != null).ToList());
        }

        /// <summary>
        /// The commands that work on the selection are asked again whether they can run.
        /// </summary>
        public void UpdateSelectionCommands()
        {
            // WPF asks every command's CanExecute again, and the SelectItems notification makes
            // bindings read the collection property again.
            CommandManager.InvalidateRequerySuggested();
            OnPropertyChanged("SelectItems");
        }

        #endregion

        #region Insert line

        public bool IsInsertLineVisible
        {
            get { return _isInsertLineVisible; }
            set
            {
                if (_isInsertLineVisible != value)
                {
                    _isInsertLineVisible = value;
                    OnPropertyChanged("IsInsertLineVisible");
                }
            }
        }

        /// <summary>
        /// The time where a dragged item would be inserted.
        /// </summary>
        public double InsertOffset
        {
            get { return _insertOffset; }
            set
            {
                if (_insertOffset != value)
                {
                    _insertOffset = value;
                    OnPropertyChanged("InsertOffset");
                }
            }
        }

        #endregion

        public bool ShowProgressiveBackgroundRenderingIndicator
        {
            get { return _showProgressiveBackgroundRenderingIndicator; }
            set
            {
                if (_showProgressiveBackgroundRenderingIndicator != value)
                {
                    _showProgressiveBackgroundRenderingIndicator = value;
                    OnPropertyChanged("ShowProgressiveBackgroundRenderingIndicator");
                }
            }
        }

        /// <summary>
        /// The zoom bar shows the zoom as a power of two (see OnZoomBarValueChanged).
        /// </summary>
        public void UpdateZoomBarValue()
        {
            // Example: Zoom 8 gives 3. Zoom 1/2048 gives -11, which is clamped to -10 by the
            // default MinZoom. Zoom 0 gives negative infinity, which also falls to MinZoom.
            double value = Math.Log(Zoom, 2);
            ZoomBarValue = Math.Max(MinZoom, value);
        }

        #region Mark in and out, workspace

        public void SetCurrentTimeAsMarkIn()
        {
            UndoHistory.Start("UndoUnit_SetMarkIn");
            MarkIn = CurrentTime;
            // Keeps MarkOut from lying before MarkIn, while a negative (unset) MarkOut is left
            // alone. Example: with MarkOut 300, setting MarkIn to 500 moves MarkOut to 500.
            if (MarkOut >= 0 && MarkOut < MarkIn)
            {
                MarkOut = MarkIn;
            }
            UndoHistory.Commit();
        }

        public void SetCurrentTimeAsMarkOut()
        {
            UndoHistory.Start("UndoUnit_SetMarkOut");
            MarkOut = CurrentTime;
            // Example: with MarkIn 800, setting MarkOut at 500 moves MarkIn to 500. A negative
            // MarkIn is never larger, so an unset MarkIn stays unset.
            if (MarkIn > MarkOut)
            {
                MarkIn = MarkOut;
            }
            UndoHistory.Commit();
        }

        /// <summary>
        /// Switches the workspace (the range between mark in and mark out) on or off.
        /// </summary>
        public void SetWorkSpace()
        {
            // This is a plain toggle, and the change notice is raised here explicitly.
            IsWorkSpaceEnabled = !IsWorkSpaceEnabled;
            OnPropertyChanged("IsWorkSpaceEnabled");
        }

        #endregion

        #region Chapter markers

        private ChapterMarkerViewModel ChapterMarkerAtCurrentTime
        {
            // Matches only a marker whose position equals the cursor exactly.
            get { return _chapterMarkers.FirstOrDefault(m => m.Position == CurrentTime); }
        }

        private bool IsPlaying
        {
            get { return _playbackState == PlaybackState.Playing; }
        }

        /// <summary>
        /// The chapter marker last right-clicked on the time bar (TimeBarEventHelper) is the selected
        /// one, which Remove and Rename act on; the chapter commands depend on the time cursor and on
        /// playback: they are asked again.
        /// </summary>
        public void UpdateChapterMarkerStatus()
        {
            // With no helper, no marker counts as clicked, so every marker is deselected.
            ChapterMarkerViewModel clicked = _tbHelper == null ? null : _tbHelper.ClickedChapterMarker;
            foreach (ChapterMarkerViewModel marker in _chapterMarkers)
            {
                // After this loop at most one marker is selected, because only one reference can
                // equal the clicked marker.
                marker.IsItemSelected = marker == clicked;
            }
            CommandManager.InvalidateRequerySuggested();
        }

        public bool CanAddChapterMarker()
        {
            // Refused during playback, at or past the end of the movie, and when a marker already
            // sits exactly at the cursor.
            return !IsPlaying && CurrentTime < Duration && ChapterMarkerAtCurrentTime == null;
        }

        public void AddChapterMarker()
        {
            if (!CanAddChapterMarker())
            {
                return;
            }
            // The licence gates chapter markers as it gates clip markers
            // (VisualItemViewModel.AddClipMarker): refused, nothing is added.
            if (LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.Marker, false, true) <= 0)
            {
                return;
            }
            UndoHistory.Start("UndoUnit_AddChapter");
            // The name is the localized prefix plus the chapter count plus one. Example: with two
            // chapters the new one ends in 3. After a removal, names can repeat.
            chapterManager.Add(CurrentTime, Strings.EditingChapter + " " + (chapterManager.ReadOnlyItems.Count + 1));
            UndoHistory.Commit();
        }

        private IEnumerable<ChapterMarkerViewModel> SelectedChapterMarkers
        {
            get { return _chapterMarkers.Where(m => m.IsItemSelected); }
        }

        public bool CanRemoveChapterMarker()
        {
            return !IsPlaying && SelectedChapterMarkers.Any();
        }

        public void RemoveChapterMarker()
        {
            // SelectedChapterMarkers is a lazy query; ToList fixes the set before any chapter is
            // removed.
            List<ChapterMarkerViewModel> selected = SelectedChapterMarkers.ToList();
            if (selected.Count == 0)
            {
                return;
            }
            UndoHistory.Start("UndoUnit_RemoveChapter");
            foreach (ChapterMarkerViewModel marker in selected)
            {
                // Each marker is looked up again in the chapter manager by its position.
                chapterManager.Remove(chapterManager.GetChapterAt(marker.Position));
            }
            UndoHistory.Commit();
        }

        public bool CanRemoveCurrentTimeChapterMarker()
        {
            return !IsPlaying && ChapterMarkerAtCurrentTime != null;
        }

        public void RemoveCurrentTimeMarker()
        {
            // Looks up the chapter by the cursor time, not through the chapter marker view models.
            Chapter chapter = chapterManager.GetChapterAt(CurrentTime);
            if (chapter == null)
            {
                return;
            }
            UndoHistory.Start("UndoUnit_RemoveChapter");
            chapterManager.Remove(chapter);
            UndoHistory.Commit();
        }

        public bool CanClearAllChapterMarker()
        {
            return !IsPlaying && chapterManager.ReadOnlyItems.Count > 0;
        }

        public void ClearAllMarkers()
        {
            // On an empty list no undo unit is opened.
            if (chapterManager.ReadOnlyItems.Count == 0)
            {
                return;
            }
            UndoHistory.Start("UndoUnit_ClearChapters");
            chapterManager.Clear();
            UndoHistory.Commit();
        }

        public bool CanGoToNextChapterMarker()
        {
            // Uses a strict comparison, so a marker at the cursor itself does not count, and
            // repeated calls step forward.
            return chapterManager.ReadOnlyItems.Any(c => c.Position > CurrentTime);
        }

        public void GoToNextChapterMarker()
        {
            Chapter next = chapterManager.ReadOnlyItems.FirstOrDefault(c => c.Position > CurrentTime);
            if (next != null)
            {
                CurrentTime = next.Position;
            }
        }

        public bool CanGoToPrevChapterMarker()
        {
            return chapterManager.ReadOnlyItems.Any(c => c.Position < CurrentTime);
        }

        public void GoToPrevChapterMarker()
        {
            // Strictly before the cursor, so standing on a marker moves to the one before it.
            Chapter previous = chapterManager.ReadOnlyItems.LastOrDefault(c => c.Position < CurrentTime);
            if (previous != null)
            {
                CurrentTime = previous.Position;
            }
        }

        public bool CanRenameChapterMarker()
        {
            // Renaming needs exactly one selected marker.
            return !IsPlaying && SelectedChapterMarkers.Count() == 1;
        }

        /// <summary>
        /// Puts the selected chapter marker into editing, where its name is typed.
        /// </summary>
        public void RenameChapterMarker()
        {
            ChapterMarkerViewModel marker = SelectedChapterMarkers.FirstOrDefault();
            if (marker != null)
            {
                // Passing true puts the marker into its editing state.
                marker.ChangeChapterMarkerStatus(true);
            }
        }

        #endregion

        #region Rhythm markers and fitting

        private AudioItemViewModel SelectedAudioItem
        {
            // Null unless exactly one item is selected and that item is an audio item.
            get { return IsOneSelected ? _selectItems[0] as AudioItemViewModel : null; }
        }

        public bool CanRemoveAllBeatRhythmMarkers()
        {
            AudioItemViewModel audio = SelectedAudioItem;
            return audio != null && audio.CanRemoveAllBeatMarkers();
        }

        public void RemoveAllBeatRhythmMarkers()
        {
            AudioItemViewModel audio = SelectedAudioItem;
            if (audio != null)
            {
                audio.RemoveAllBeatMarkers();
            }
        }

        public bool CanReadjustToRhythm()
        {
            AudioItemViewModel audio = SelectedAudioItem;
            return audio != null && audio.CanRemoveAllBeatMarkers();
        }

        public void ReadjustToRhythm()
        {
            AudioItemViewModel audio = SelectedAudioItem;
            if (audio != null)
            {
                audio.ReadjustToBeatMarkers();
            }
        }

        public bool CanAddNewRhythmMarker()
        {
            AudioItemViewModel audio = SelectedAudioItem;
            // Null is passed as the command parameter, both here and in AddNewRhythmMarker.
            return audio != null && audio.CanCreateBeatMarkCommandExecute(null);
        }

        public void AddNewRhythmMarker()
        {
            AudioItemViewModel audio = SelectedAudioItem;
            if (audio != null)
            {
                audio.CreateBeatMarkCommandExecute(null);
            }
        }

        public bool IsCanFitSlideshowToMusic()
        {
            // The check is given the timeline's Children; the fitting calls themselves take no
            // argument.
            return _musicFit.IsCanFitSlideshowToMusic(Children);
        }

        public void FitSlideshowToMusic()
        {
            _musicFit.FitSlideshowToMusic();
        }

        public bool IsCanFitMusicToProject()
        {
            return _musicFit.IsCanFitMusicToProject(Children);
        }

        public void FitMusicToProject()
        {
            _musicFit.FitMusicToProject();
        }

        #endregion
    }
}
