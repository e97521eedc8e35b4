/*
 * Makes a slideshow of image clips and the background music track end together, either by
 * repeating or trimming the music to the longest other track, or by stretching or shrinking the
 * images to the music's length. The two IsCan methods scan the track list, treating the
 * second-to-last entry as music and the last as narration, and store the tracks they pick in
 * fields that the Fit methods read, so the matching check has to run first. Slideshow fitting
 * gathers image items and frame counts, builds one signed trim offset per image, and
 * DoFitSlideshow or DoFitSlideshowAndCut applies the offsets and packs the images from zero. Past
 * their early returns, the public Fit methods wrap their changes in one undo history step and
 * rebuild the fades on the music clips.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    class AdvSlideshowMusicFit
    {
        /// <summary>
        /// Seconds, not frames: the shrinking branch multiplies it by FrameRate and rounds up, so
        /// at 29.97 fps each image's floor is Ceiling(59.94) = 60 frames.
        /// </summary>
        const double MIN_FIT_SLIDESHOW_PICTURE_DURATION = 2; // 2sec
        /// <summary>
        /// Frame floor for FitSlideshowReduceDuration's second pass, which may go below the
        /// two-second floor but never below one frame.
        /// </summary>
        const long MIN_DURATION = 1;

        /// <summary>
        /// Set by IsCanFitSlideshowToMusic or IsCanFitMusicToProject; the Fit methods use whatever
        /// the latest of those calls left here.
        /// </summary>
        VideoTrackViewModel _doFitVideoTrack;
        AudioTrackViewModel _doFitMusicTrack;
        TrackViewModel _doFitProjectTrack;
        TrackViewModel _doFitNarrationTrack;

        /// <summary>
        /// Parallel lists by image index: the image items in track order, their durations as the
        /// fit reduces them, and the signed trim per image, positive to lengthen and negative to
        /// shorten.
        /// </summary>
        List<VisualItem> _imageList;
        List<long> _imageFrameCount;
        IList<long> _offsetList;

        /// <summary>
        /// Clip durations in this class are frame counts, so seconds are converted by multiplying
        /// by this rate.
        /// </summary>
        double FrameRate
        {
            get
            {
                return EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
            }
        }

        /// <summary>
        /// Fit music to project duration
        /// </summary>
        public void FitMusicToProject()
        {
            EditingViewSolution.Current.History.Start("Fit audio to slideshow", EditingViewSolution.OnTimelineChanged);

            // Fit MusicTrack To Project
            FitMusicTrackToProject(_doFitMusicTrack);

            EditingViewSolution.Current.History.Commit();
        }

        /// <summary>
        /// Fit slideshow to music
        /// </summary>
        public void FitSlideshowToMusic()
        {
            // Init fit slideshow to music data
            InitFitSlideshowToMusicData();

            // Target length for the slideshow; InitFitSlideshowToMusicData above needs
            // _doFitVideoTrack from IsCanFitSlideshowToMusic.
            long musicDuration = _doFitMusicTrack.Duration;

            // With no images there is nothing to fit, and this return also keeps the divisions by
            // _imageList.Count from dividing by zero.
            if (_imageList.Count == 0)
            {
                return;
            }

            // Both early returns come before History.Start, so an aborted fit leaves no undo step.
            if (_doFitMusicTrack.DataModel.ReadOnlyItems.Count <= 0)
            {
                return;
            }

            EditingViewSolution.Current.History.Start("Fit slideshow to music", EditingViewSolution.OnTimelineChanged);

            // Get image total duration
            long imageTotalDuration = 0;
            foreach (var imageItem in _imageList)
            {
                imageTotalDuration += imageItem.Duration;
            }

            // Emptied on every run because each branch appends exactly one offset per image, and
            // DoFitSlideshow returns before changing anything when the count differs.
            if (_offsetList == null)
            {
                _offsetList = new List<long>();
            }

            _offsetList.Clear();

            long deltaDuration = musicDuration - imageTotalDuration;
            // A positive difference is spread evenly, with the remainder going one frame each to
            // the first images: music 100 and images totalling 70 over 4 images gives delta 30,
            // changeUnit 7, impScale 2, so offsets 8, 8, 7, 7.
            long changeUnit = deltaDuration / _imageList.Count;
            long impScale = deltaDuration % _imageList.Count;
            if (deltaDuration >= 0)
            {
                // The first narration clip is pinned to the image it starts in, as an interval
                // from that image's start, so it can keep its place relative to that picture after
                // the images move.
                int insertedImageIndex = -1;
                long interval = -1;
                long insertedNarrationStartTime = -1;

                if (_doFitNarrationTrack != null &&
                    _doFitNarrationTrack.DataModel.ReadOnlyItems.Count > 0)
                {
                    insertedNarrationStartTime = _doFitNarrationTrack.DataModel.ReadOnlyItems[0].StartTime;
                    // Narration at or before the first image is pinned to image 0 with a zero or
                    // negative interval; narration at or after the last image's end is pinned to
                    // the last image.
                    if (insertedNarrationStartTime <= _imageList[0].StartTime)
                    {
                        insertedImageIndex = 0;
                    }
                    else if (insertedNarrationStartTime >= _imageList[_imageList.Count - 1].StartTime + _imageList[_imageList.Count - 1].Duration)
                    {
                        insertedImageIndex = _imageList.Count - 1;
                    }
                    else
                    {
                        // Otherwise the image whose range [StartTime, StartTime + Duration) holds
                        // the start; narration in a gap matches none, so the index stays -1 and
                        // narration is not moved.
                        for (int i = 0; i < _imageList.Count; i++)
                        {
                            if (insertedNarrationStartTime >= _imageList[i].StartTime &&
                                insertedNarrationStartTime < _imageList[i].StartTime + _imageList[i].Duration)
                            {
                                insertedImageIndex = i;
                                break;
                            }
                        }
                    }

                    if (insertedImageIndex >= 0)
                    {
                        interval = insertedNarrationStartTime - _imageList[insertedImageIndex].StartTime;
                    }
                }

                for (int i = 0; i < _imageList.Count; i++)
                {
                    long offsetChange = changeUnit;
                    if (impScale > 0)
                    {
                        offsetChange += 1;
                        impScale--;
                    }

                    _offsetList.Add(offsetChange);
                }

                DoFitSlideshow();

                // Narration at 150 inside image 2 that started at 100 gives interval 50; if image
                // 2 now starts at 120, the new start is 170, startTimeOffset is -20, and every
                // narration clip moves 20 later, keeping their spacing.
                if (insertedImageIndex >= 0)
                {
                    long insertedStartTime = _imageList[insertedImageIndex].StartTime + interval;
                    // A negative interval from narration placed before the first image is clamped
                    // to the timeline origin.
                    if (insertedStartTime < 0)
                    {
                        insertedStartTime = 0;
                    }
                    long startTimeOffset = insertedNarrationStartTime - insertedStartTime;
                    foreach (var narration in _doFitNarrationTrack.DataModel.ReadOnlyItems)
                    {
                        narration.StartTime -= startTimeOffset;
                    }
                }
            }
            else
            {
                // In current timeline = fps
                long MinDuration = (long)Math.Ceiling(FrameRate * MIN_FIT_SLIDESHOW_PICTURE_DURATION);
                // Frames removable without pushing any image below the floor: floor 60 with images
                // of 100, 50 and 80 gives 40 + 0 + 20 = 60.
                long totalDurationSubMinimumDuration = 0;
                foreach (var clipFrameCount in _imageFrameCount)
                {
                    if (clipFrameCount > MinDuration)
                    {
                        totalDurationSubMinimumDuration += clipFrameCount - MinDuration;
                    }
                }

                // deltaDuration is negative here, so its absolute value is the number of frames to
                // remove; if the floor does not allow that many, the user chooses. A cancelled
                // dialog leaves the images alone, but the music fades are still rebuilt and
                // committed.
                if (Math.Abs(totalDurationSubMinimumDuration) < Math.Abs(deltaDuration))
                {
                    var dlg = new FitSlideshowToMusicSelectionDlg();
                    bool? dlgRes = dlg.ShowDialog();
                    if (dlgRes == true)
                    {
                        // CutOff trims images to the floor and drops those past the music's end;
                        // ReduceDuration goes below the floor; FitMusic fits the music instead,
                        // using the project track set by IsCanFitMusicToProject.
                        switch (dlg.Mode)
                        {
                            case FitSlideshowMode.CutOff: FitSlideshowCutClips(MinDuration); break;
                            case FitSlideshowMode.ReduceDuration: FitSlideshowReduceDuration(deltaDuration, MinDuration); break;
                            case FitSlideshowMode.FitMusic: FitMusicToProject(); break;
                            default: break;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < _imageList.Count; i++)
                    {
                        _offsetList.Add(0);
                    }

                    int imgIndex = 0;
                    // Takes one frame at a time from images still above the floor, cycling in
                    // order; the check above ensures enough frames exist. Delta -3, floor 60 and
                    // images of 61, 100, 60 take from images 0, 1, 1, giving offsets -1, -2, 0.
                    while (deltaDuration < 0)
                    {
                        int index = imgIndex % _imageFrameCount.Count;
                        if (_imageFrameCount[index] > MinDuration)
                        {
                            _imageFrameCount[index] -= 1;
                            deltaDuration += 1;
                            _offsetList[index] -= 1;
                        }
                        imgIndex++;
                    }

                    DoFitSlideshow();
                }
            }

            // Remove FadeIn FadeOut Transition in music track
            foreach (AudioItemViewModel old in _doFitMusicTrack.Children)
            {
                old.RemoveTransition(old.FadeInTransition);
                old.RemoveTransition(old.FadeOutTransition);
            }

            // Add FadeIn FadeOut Transition in slideshow to music track
            for (int i = 0; i < _doFitMusicTrack.Children.Count; i++)
            {
                // A clip gets a fade-in unless another clip ends exactly where it starts, in which
                // case it gets a cross-fade; it gets a fade-out unless another clip starts exactly
                // where it ends.
                AudioItemViewModel music = _doFitMusicTrack.Children[i] as AudioItemViewModel;
                if (music.PreviousItem == null || (music.PreviousItem.StartTime + music.PreviousItem.Duration) != music.StartTime)
                {
                    AddFadeInTransition(music);
                }
                else
                {
                    AddFadeCrossTransition(music);
                }

                if (music.NextItem == null || music.NextItem.StartTime != (music.StartTime + music.Duration))
                {
                    AddFadeOutTransition(music);
                }
            }

            EditingViewSolution.Current.History.Commit();
        }

        /// <summary>
        /// Is can do fit music to project
        /// </summary>
        /// <param name="allTracks"></param>
        /// <returns></returns>
        public bool IsCanFitMusicToProject(ObservableCollection<TreeViewItemViewModel> allTracks)
        {
            // The project track is the longest track with nonzero duration, skipping the music at
            // Count - 2; ties keep the earlier index. The last entry, narration, can be chosen.
            int projectTrackIndex = -1;
            long maxProjectTrackDuration = -1;
            for (int i = 0; i < allTracks.Count; i++)
            {
                if (i == allTracks.Count - 2)
                {
                    continue;
                }

                TrackViewModel track = allTracks[i] as TrackViewModel;
                if (track != null)
                {
                    if ((track.Duration != 0) &&
                        (track.Duration > maxProjectTrackDuration))
                    {
                        maxProjectTrackDuration = track.Duration;
                        projectTrackIndex = i;
                    }
                }
            }

            if (projectTrackIndex < 0)
            {
                return false;
            }

            _doFitProjectTrack = allTracks[projectTrackIndex] as TrackViewModel;
            // Null when the entry at Count - 2 is not an audio track, which fails the check.
            _doFitMusicTrack = allTracks[allTracks.Count - 2] as AudioTrackViewModel;
            if (_doFitMusicTrack == null || _doFitProjectTrack == null)
            {
                return false;
            }

            // An empty music track never qualifies; one of equal length still does if HasGap finds
            // a gap or a late first clip.
            if (_doFitMusicTrack.Duration != 0)
            {
                if (_doFitMusicTrack.Duration != _doFitProjectTrack.Duration)
                {
                    return true;
                }

                if (HasGap(_doFitMusicTrack))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Is can do fit slideshow to music
        /// </summary>
        /// <param name="allTracks"></param>
        /// <returns></returns>
        public bool IsCanFitSlideshowToMusic(ObservableCollection<TreeViewItemViewModel> allTracks)
        {
            // Needs music at Count - 2, no audio track with clips below it, and exactly one
            // non-empty video track, not at index 0, holding only images.
            AudioTrackViewModel musicTrack = allTracks[allTracks.Count - 2] as AudioTrackViewModel;
            if (musicTrack != null && musicTrack.Duration > 0)
            {
                int notEmptyCount = 0;
                int videoTrackIndex = -1;
                for (int i = allTracks.Count - 3; i >= 0; i--)
                {
                    if (allTracks[i] is AudioTrackViewModel &&
                        (allTracks[i] as AudioTrackViewModel).Children.Count > 0)
                    {
                        return false;
                    }

                    if (allTracks[i] is VideoTrackViewModel &&
                        allTracks[i].Children.Count > 0)
                    {
                        if (notEmptyCount > 0)
                        {
                            return false;
                        }
                        videoTrackIndex = i;
                        notEmptyCount++;
                    }
                }

                if (notEmptyCount == 1 &&
                    videoTrackIndex > 0)
                {
                    VideoTrackViewModel videoTrack = allTracks[videoTrackIndex] as VideoTrackViewModel;
                    foreach (var item in videoTrack.Children)
                    {
                        if ((item is ImageItemViewModel) == false)
                        {
                            return false;
                        }
                    }

                    // As in IsCanFitMusicToProject, equal lengths still qualify when the video
                    // track has a gap.
                    bool bIsCanDo = false;
                    if (videoTrack.Duration != musicTrack.Duration)
                    {
                        bIsCanDo = true;
                    }
                    else if (HasGap(videoTrack))
                    {
                        bIsCanDo = true;
                    }

                    if (bIsCanDo)
                    {
                        _doFitVideoTrack = videoTrack;
                        _doFitMusicTrack = musicTrack;
                        // Fields are set only on success; narration is the last entry when it is a
                        // TrackViewModel.
                        _doFitNarrationTrack = allTracks[allTracks.Count - 1] as TrackViewModel;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Images longer than the floor are cut to it (100 frames with floor 60 gives offset -40);
        /// shorter ones keep offset 0. Then only images within the music's length are kept.
        /// </summary>
        private void FitSlideshowCutClips(long minImageDuration)
        {
            for (int i = 0; i < _imageList.Count; i++)
            {
                if (_imageFrameCount[i] <= minImageDuration)
                {
                    _offsetList.Add(0);
                    continue;
                }

                _offsetList.Add(minImageDuration - _imageFrameCount[i]);
                _imageFrameCount[i] = minImageDuration;
            }

            DoFitSlideshowAndCut(_doFitMusicTrack.Duration);
        }

        private void DoFitSlideshow()
        {
            if (_imageList.Count <= 0 ||
                _offsetList.Count != _imageList.Count)
            {
                return;
            }

            // The track is emptied and rebuilt from _imageList only; IsCanFitSlideshowToMusic has
            // required every child to be an image.
            _doFitVideoTrack.RemoveAll();

            for (int i = _imageList.Count - 1; i >= 0; i--)
            {
                if (_offsetList[i] != 0)
                {
                    _imageList[i].Trim(false, _offsetList[i], false);
                }
            }

            // Packs images end to end from zero, closing gaps: durations 60, 80, 50 give starts 0,
            // 60, 140.
            _imageList[0].StartTime = 0;
            for (int i = 1; i < _imageList.Count; i++)
            {
                _imageList[i].StartTime = _imageList[i - 1].StartTime + _imageList[i - 1].Duration;
            }

            _doFitVideoTrack.InsertItems(_imageList,
                0,
                TrackOperateMode.Insert,
                DragStatus.Move);
        }

        /// <summary>
        /// Same trimming and packing as DoFitSlideshow, then only images within targetDuration are
        /// reinserted.
        /// </summary>
        private void DoFitSlideshowAndCut(long targetDuration)
        {
            if (_imageList.Count <= 0 ||
                _offsetList.Count != _imageList.Count)
            {
                return;
            }

            _doFitVideoTrack.RemoveAll();

            for (int i = _imageList.Count - 1; i >= 0; i--)
            {
                if (_offsetList[i] != 0)
                {
                    _imageList[i].Trim(false, _offsetList[i], false);
                }
            }

            _imageList[0].StartTime = 0;
            for (int i = 1; i < _imageList.Count; i++)
            {
                _imageList[i].StartTime = _imageList[i - 1].StartTime + _imageList[i - 1].Duration;
            }

            List<VisualItem> res = new List<VisualItem>();
            long totalDuration = 0;
            // The first image whose running total passes the target is trimmed by the overshoot
            // and kept, later ones dropped: target 150 with three 60-frame images gives totals 60,
            // 120, 180, so the third shrinks by 30 to 30 frames.
            for (int i = 0; i < _imageList.Count; i++)
            {
                totalDuration += _imageList[i].Duration;
                if (totalDuration <= targetDuration)
                {
                    res.Add(_imageList[i]);
                }
                else
                {
                    _imageList[i].Trim(false, targetDuration - totalDuration, false);
                    res.Add(_imageList[i]);
                    break;
                }
            }

            _doFitVideoTrack.InsertItems(res,
                0,
                TrackOperateMode.Insert,
                DragStatus.Move);
        }

        /// <summary>
        /// Only ItemType.Image items are collected, in track order, so both lists share indices.
        /// </summary>
        private void InitFitSlideshowToMusicData()
        {
            if (_imageList == null)
            {
                _imageList = new List<VisualItem>();
            }
            _imageList.Clear();

            if (_imageFrameCount == null)
            {
                _imageFrameCount = new List<long>();
            }
            _imageFrameCount.Clear();

            foreach (var item in _doFitVideoTrack.DataModel.ReadOnlyItems)
            {
                if (item.ItemType == ItemType.Image)
                {
                    _imageList.Add(item as ImageItem);
                    _imageFrameCount.Add((item as ImageItem).Duration);
                }
            }
        }

        /// <summary>
        /// First cuts images to the floor as FitSlideshowCutClips does, adding each removed amount
        /// back onto the negative delta, then removes the rest one frame at a time down to
        /// MIN_DURATION. Delta -150, floor 60, two 100-frame images: delta -70 after the first
        /// pass, then 35 from each, leaving 25 frames and offsets -75, -75.
        /// </summary>
        private void FitSlideshowReduceDuration(long deltaDuration, long minImageDuration)
        {
            for (int i = 0; i < _imageList.Count; i++)
            {
                if (_imageFrameCount[i] <= minImageDuration)
                {
                    _offsetList.Add(0);
                    continue;
                }

                _offsetList.Add(minImageDuration - _imageFrameCount[i]);

                deltaDuration += (_imageFrameCount[i] - minImageDuration);

                _imageFrameCount[i] = minImageDuration;
            }

            int imgIndex = 0;
            while (deltaDuration < 0)
            {
                int index = imgIndex % _imageFrameCount.Count;
                if (_imageFrameCount[index] > MIN_DURATION)
                {
                    _imageFrameCount[index] -= 1;
                    deltaDuration += 1;
                    _offsetList[index] -= 1;
                }
                imgIndex++;
            }

            DoFitSlideshow();
        }

        /// <summary>
        /// Packs music clips from zero, then matches the project track's length: a single seamless
        /// clip is trimmed by the difference, other layouts repeat clips or cut the end. Fades are
        /// rebuilt afterwards.
        /// </summary>
        private void FitMusicTrackToProject(AudioTrackViewModel track)
        {
            if (track != null)
            {
                // Remove FadeIn FadeOut Transition
                foreach (AudioItemViewModel old in track.Children)
                {
                    old.RemoveTransition(old.FadeInTransition);
                    old.RemoveTransition(old.FadeOutTransition);
                }

                // Reset ordering clips
                long curStartTime = 0;
                foreach (TreeViewItemViewModel itemVM in track.Children)
                {
                    AudioItemViewModel item = itemVM as AudioItemViewModel;
                    item.StartTime = curStartTime;
                    curStartTime += item.Duration;
                }

                if (track.Children.Count == 1 &&
                    ((AudioItemViewModel)track.Children[0]).IsSeamless)
                {
                    AudioItemViewModel firstClip = (AudioItemViewModel)track.Children[0];
                    // The signed difference lengthens or shortens the clip: project 300 and clip
                    // 250 gives +50.
                    firstClip.Trim(false, _doFitProjectTrack.Duration - firstClip.Duration);
                }
                else
                {
                    int curIndex = 0;
                    // Extend Last Clip
                    while (track.Duration < _doFitProjectTrack.Duration)
                    {
                        // Clones are appended to the same list, so curIndex moves into them and
                        // the sequence repeats: A(40) and B(30) against 150 grow 70 → 110 → 140 →
                        // 180, and the loop below brings it back to 150.
                        VisualItem item = track.DataModel.ReadOnlyItems[curIndex].Clone() as VisualItem;
                        item.StartTime = track.Duration;

                        track.DataModel.Insert(item, TrackOperateMode.Insert);

                        curIndex++;
                    }

                    // Shorten Last Clip
                    while (track.Duration > _doFitProjectTrack.Duration)
                    {
                        // Each pass cuts the last item at the project duration and removes the
                        // track's last item, repeating while the track is still longer.
                        track.DataModel.Cut(track.DataModel.ReadOnlyItems.Last(), _doFitProjectTrack.Duration);
                        track.DataModel.Remove(track.DataModel.ReadOnlyItems.Last(), TrackOperateMode.Insert, true);
                    }
                }


                // Add FadeIn FadeOut Transition
                for (int i = 0; i < track.Children.Count; i++)
                {
                    AudioItemViewModel music = track.Children[i] as AudioItemViewModel;

                    // With clips packed, the first gets a fade-in, each later one a cross-fade,
                    // and the last also a fade-out; a lone clip gets both fades.
                    if (i == 0)
                    {
                        AddFadeInTransition(music);
                        if (i == track.Children.Count - 1)
                        {
                            AddFadeOutTransition(music);
                        }
                    }
                    else if (i != track.Children.Count - 1)
                    {
                        AddFadeCrossTransition(music);
                    }
                    else
                    {
                        AddFadeCrossTransition(music);
                        AddFadeOutTransition(music);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the clip's own fade-in when allowed; otherwise the default fade for the frame rate
        /// is placed at the clip's start and halved to half the clip when it is longer: a 60-frame
        /// fade on a 40-frame clip becomes 20.
        /// </summary>
        private void AddFadeInTransition(AudioItemViewModel music)
        {
            if (music.IsCanDoFadeIn())
            {
                music.DoFadeIn();
            }
            else
            {
                TransitionItem t = TimelineHelper.CreateFadeInTransition(FrameRate);
                if (t.Duration > music.Duration)
                {
                    t.Duration = music.Duration / 2;
                }
                t.StartTime = music.StartTime;

                music.AddTransition(t, TransitionType.FadeIn);
            }
        }

        /// <summary>
        /// Placed to end at the clip's end: start 100, length 200 and a 60-frame fade start at 240.
        /// </summary>
        private void AddFadeOutTransition(AudioItemViewModel music)
        {
            if (music.IsCanDoFadeOut())
            {
                music.DoFadeOut();
            }
            else
            {
                TransitionItem t = TimelineHelper.CreateFadeOutTransition(FrameRate);
                if (t.Duration > music.Duration)
                {
                    t.Duration = music.Duration / 2;
                }

                t.StartTime = music.StartTime + music.Duration - t.Duration;

                music.AddTransition(t, TransitionType.FadeOut);
            }
        }

        /// <summary>
        /// Centred on the clip's start boundary: a 30-frame cross-fade on a clip at 200 spans 185
        /// to 215.
        /// </summary>
        private void AddFadeCrossTransition(AudioItemViewModel music)
        {
            TransitionItem t = TimelineHelper.CreateCrossFadeTransition(FrameRate);
            if (t.Duration > music.Duration)
            {
                t.Duration = music.Duration / 2;
            }

            t.StartTime = music.StartTime - t.Duration / 2;

            music.AddTransition(t, TransitionType.FadeCross);
        }

        /// <summary>
        /// Check is there any blank space in the track
        /// StartTime no 0 is also regards as an empty.
        /// </summary>
        /// <param name="trackVM"></param>
        /// <returns></returns>
        private bool HasGap(TrackViewModel trackVM)
        {
            // An empty track has no gap; a first item not at zero or any adjacent pair that
            // doesn't touch counts as one, and pairs with a null item are skipped.
            if (trackVM.DataModel.ReadOnlyItems.Count <= 0)
            {
                return false;
            }

            if (trackVM.DataModel.ReadOnlyItems[0].StartTime != 0)
            {
                return true;
            }

            for (int i = 0; i < trackVM.DataModel.ReadOnlyItems.Count - 1; i++)
            {
                VisualItem prev = trackVM.DataModel.ReadOnlyItems[i];
                VisualItem next = trackVM.DataModel.ReadOnlyItems[i + 1];
                if (prev != null && next != null &&
                    prev.StartTime + prev.Duration != next.StartTime)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
