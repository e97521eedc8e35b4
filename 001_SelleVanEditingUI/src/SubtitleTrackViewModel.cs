/*
 * Backs a subtitle track on the timeline: it adds blank subtitles by double-click or command,
 * closes gaps, imports and exports subtitle files, and generates subtitles from timeline audio by
 * speech recognition. Speech recognition runs in this order: pick a source audio track, hide every
 * other audio track and the subtitle track, export the timeline audio to a temporary file, send it
 * to the recognizer with a progress dialog, then restore visibility and insert the returned
 * entries as one undo step. Import and recognition both build all new items first and insert them
 * in a single history unit. Each track edit is wrapped in History.Start/Commit so it becomes one
 * undo step.
 */
using SelleVan.Common;
using SelleVan.Editing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SelleVan.NVResources;
using static SelleVan.Common.AMCMethods;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Menu commands shared across the editing view are registered under this instance's hash code
    /// and removed with the same key in Dispose, so the two must stay paired.
    /// </summary>
    public class SubtitleTrackViewModel : TrackViewModel
    {
        /// <summary>
        /// Each command is created lazily by its property getter and then reused; the import,
        /// speech and export ones are built during construction when the getters are read for
        /// registration.
        /// </summary>
        DelegateCommand<object> _addSubtitleCommand;
        DelegateCommand<object> _importSubtitleFileCommand;
        DelegateCommand<object> _speechRecognitionCommand;
        DelegateCommand<object> _exportSubtitleFileCommand;

        /// <summary>
        /// Converted to frames at the track's frame rate before use, so the frame count of a blank
        /// subtitle depends on that rate.
        /// </summary>
        static readonly long BlankSubtitleDuration = 30000000; //3 seconds in 100nsec

        /// <summary>
        /// Added to every recognized begin and end time before conversion, shifting each subtitle
        /// 180 ms later; for example 1000 ms becomes 1180 ms, or 11,800,000 ticks.
        /// </summary>
        const long RecognitionTimestampCompensationMs = 180;

        public SubtitleTrackViewModel(SubtitleTrack track, TreeViewItemViewModel parent)
            : base(track, parent)
        {
            // Reading the command properties here creates the commands, so
            // _exportSubtitleFileCommand already exists by the time the collection-changed handler
            // can run.
            _vModelTrackType = TrackViewModelType.SubtitleTrack;
            // The editing view's subtitle menu reaches the subtitle track through these.
            GeneralCommands.ImportSubtitleFileCommand.RegisterOnlyCommand(GetHashCode(), IImportSubtitleFileCommand);
            GeneralCommands.SpeechRecognitionCommand.RegisterOnlyCommand(GetHashCode(), ISpeechRecognitionCommand);
            GeneralCommands.ExportSubtitleFileCommand.RegisterOnlyCommand(GetHashCode(), IExportSubtitleFileCommand);
            // Paired with the removal in Dispose; without it the track model would keep this view
            // model alive and keep calling it.
            track.ReadOnlyItems.CollectionChanged += Subtitles_CollectionChanged;
        }

        /// <summary>
        /// Export is offered while the track holds subtitles: its menu item asks again on every
        /// change of the track's items.
        /// </summary>
        private void Subtitles_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Makes the export command re-evaluate HasSubtitles, so the menu item turns on after
            // the first subtitle is added and off after the last is removed.
            _exportSubtitleFileCommand.RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            // Unregistration uses the same GetHashCode key as the constructor; any change to one
            // side must be mirrored on the other.
            if (disposing)
            {
                GeneralCommands.ImportSubtitleFileCommand.UnregisterCommand(GetHashCode());
                GeneralCommands.SpeechRecognitionCommand.UnregisterCommand(GetHashCode());
                GeneralCommands.ExportSubtitleFileCommand.UnregisterCommand(GetHashCode());
                _model.ReadOnlyItems.CollectionChanged -= Subtitles_CollectionChanged;
            }
            base.Dispose(disposing);
        }

        bool _isShowSubtitleTrackTip;
        /// <summary>
        /// Bindable flag; PropertyChanged is raised only on a real change, so setting the same
        /// value twice notifies once.
        /// </summary>
        public bool IsShowSubtitleTrackTip
        {
            get
            {
                return _isShowSubtitleTrackTip;
            }

            set
            {
                if (_isShowSubtitleTrackTip == value)
                    return;

                _isShowSubtitleTrackTip = value;
                OnPropertyChanged("IsShowSubtitleTrackTip");
            }
        }

        /// <summary>
        /// Finds the empty span around GapPosition from the visual children: the latest item end
        /// before it and the earliest item start after it. For items at [0,100) and [300,400) with
        /// GapPosition 200, the gap is 100 to 300 and 200 units are removed; a playhead at 350 then
        /// moves to 150, one at 250 moves to 100.
        /// </summary>
        protected override void DeleteAndCloseGap()
        {
            SubtitleTrack track = _model as SubtitleTrack;
            if (track == null)
                return;

            // gapStart stays 0 when no item ends before the position, so the gap can reach back to
            // the track's start.
            long gapStart = 0;
            long gapEnd = long.MaxValue;

            //find the enclosing gap
            foreach (TreeViewItemViewModel item in Children)
            {
                VisualItemViewModel vi = item as VisualItemViewModel;
                if (vi != null)
                {
                    long startTime = vi.StartTime;
                    long endTime = vi.StartTime + vi.Duration;
                    // An item that covers GapPosition matches neither branch and so does not bound
                    // the gap.
                    if (startTime > GapPosition && startTime < gapEnd)
                    {
                        gapEnd = startTime;
                    }
                    else if (endTime < GapPosition && endTime > gapStart)
                    {
                        gapStart = endTime;
                    }
                }
            }

            // No item starts after the position, so there is no following content to pull back and
            // nothing is removed.
            if (gapEnd == long.MaxValue)
                return;

            TimelineViewModel vmTimline = FindParent<TimelineViewModel>();
            if (vmTimline == null)
                return;

            History.Start("Undo_Unit_TrackDeleteGap", EditingViewSolution.OnTimelineChanged);
            // ShiftRemove takes a start and a length, so the length is the gap's width rather than
            // its end.
            track.ShiftRemove(gapStart, gapEnd - gapStart);
            History.Commit();

            //update cursor information
            if (vmTimline.CurrentTime > gapEnd)
            {
                vmTimline.CurrentTime -= gapEnd - gapStart;
            }
            else if (vmTimline.CurrentTime > gapStart)
            {
                vmTimline.CurrentTime = gapStart;
            }
        }

        /// <summary>
        /// The double-click handler is attached to each loaded content element and detached again
        /// on unload, so a reloaded element does not receive it twice.
        /// </summary>
        protected override void OnContentTrackloaded(object sender)
        {
            base.OnContentTrackloaded(sender);
            FrameworkElement contentTrack = sender as FrameworkElement;
            if (contentTrack != null)
                contentTrack.MouseLeftButtonDown += SubtitleContentTrack_MouseLeftButtonDown;
        }

        protected override void OnContentTrackUnloaded(object sender)
        {
            FrameworkElement contentTrack = sender as FrameworkElement;
            if (contentTrack != null)
                contentTrack.MouseLeftButtonDown -= SubtitleContentTrack_MouseLeftButtonDown;
            // The handler is removed before the base unload runs, matching the reverse of the
            // order used in OnContentTrackloaded.
            base.OnContentTrackUnloaded(sender);
        }

        void SubtitleContentTrack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click on an unlocked track adds a subtitle; single clicks pass through
            // to other handlers.
            if (e.ClickCount != 2 || IsLocked)
                return;

            FrameworkElement contentTrack = sender as FrameworkElement;
            TimelineViewModel vmTimeline = FindParent<TimelineViewModel>();
            if (contentTrack == null || vmTimeline == null)
                return;

            // The click's x position inside the content element is turned into timeline time at
            // the current zoom.
            double clickX = e.GetPosition(contentTrack).X;
            long clickTime = TimeLineConstant.ConvertUIWidthToTime(vmTimeline.Zoom, clickX);

            // Item spans are half-open, so a click exactly at an item's end counts as free space
            // and a click at its start does not.
            bool clickOnExisting = Children.OfType<VisualItemViewModel>()
                .Any(item => clickTime >= item.StartTime && clickTime < item.StartTime + item.Duration);
            if (clickOnExisting)
                return;

            AddBlankSubtitleAt(clickTime);
            // Marked handled only when a subtitle was added, so clicks on existing items still
            // reach other handlers.
            e.Handled = true;
        }

        /// <summary>
        /// Adds a blank subtitle at GapPosition rather than at the playhead.
        /// </summary>
        public ICommand IAddSubtitleCommand
        {
            get
            {
                if (_addSubtitleCommand == null)
                {
                    _addSubtitleCommand = new DelegateCommand<object>(delegate (object param)
                        {
                            AddBlankSubtitleAt(GapPosition);
                        });
                }

                return _addSubtitleCommand;
            }
        }

        public ICommand IImportSubtitleFileCommand
        {
            get
            {
                if (_importSubtitleFileCommand == null)
                {
                    _importSubtitleFileCommand = new DelegateCommand<object>(delegate (object param)
                        {
                            ImportSubtitleFile();
                        });
                }

                return _importSubtitleFileCommand;
            }
        }

        /// <summary>
        /// Enabled only while some timeline track carries audio with items, as reported by
        /// CanStartSpeechRecognition.
        /// </summary>
        public ICommand ISpeechRecognitionCommand
        {
            get
            {
                if (_speechRecognitionCommand == null)
                {
                    _speechRecognitionCommand = new DelegateCommand<object>(
                        delegate (object param)
                        {
                            StartSpeechRecognition();
                        },
                        delegate (object param)
                        {
                            return CanStartSpeechRecognition();
                        });
                }

                return _speechRecognitionCommand;
            }
        }

        /// <summary>
        /// Computed from the license state on every read.
        /// </summary>
        public bool IsSpeechRecognitionUpgradeIconVisible
        {
            get { return LicenseHelper.IsShowUpgradeIcon(Ellemex.License.LicenseLimitationId.NLR_CMD_SPEECH_RECOGNITION); }
        }

        internal bool CanStartSpeechRecognition()
        {
            return GetAudioTrackOptions().Count > 0;
        }

        /// <summary>
        /// A video track yields its attached audio track, an audio track yields itself, and any
        /// other track yields null.
        /// </summary>
        static AudioTrack GetPairedAudioTrack(Track track)
        {
            VideoTrack videoTrack = track as VideoTrack;
            if (videoTrack != null)
                return videoTrack.AudioTrack;
            return track as AudioTrack;
        }

        /// <summary>
        /// Lists each timeline track whose audio, its own or its video track's, has at least one
        /// item; an empty list means there is nothing to recognize. Returns an empty list when the
        /// model has no parent timeline.
        /// </summary>
        List<SpeechAudioTrackOption> GetAudioTrackOptions()
        {
            List<SpeechAudioTrackOption> options = new List<SpeechAudioTrackOption>();
            Timeline timeline = _model != null ? _model.FindParent<Timeline>() : null;
            if (timeline == null)
                return options;

            foreach (Track track in timeline.ReadOnlyTracks)
            {
                AudioTrack audioTrack = GetPairedAudioTrack(track);
                if (audioTrack != null && audioTrack.Items.Count > 0)
                {
                    options.Add(new SpeechAudioTrackOption
                    {
                        DisplayName = audioTrack.Name,
                        Track = audioTrack
                    });
                }
            }

            return options;
        }

        // Mute (hide items of) every audio track except the selected one so the
        // export contains only the subtitle-source audio. Returns the tracks hidden
        // here so they can be restored afterwards in RestoreAudioTracks.
        List<AudioTrack> MuteOtherAudioTracks(Timeline timeline, AudioTrack selectedTrack)
        {
            List<AudioTrack> muted = new List<AudioTrack>();
            foreach (Track track in timeline.ReadOnlyTracks)
            {
                AudioTrack at = GetPairedAudioTrack(track);
                if (at != null && at != selectedTrack && at.IsItemsVisible)
                {
                    at.IsItemsVisible = false;
                    muted.Add(at);
                }
            }
            return muted;
        }

        void RestoreAudioTracks(List<AudioTrack> mutedTracks)
        {
            foreach (AudioTrack at in mutedTracks)
            {
                at.IsItemsVisible = true;
            }
        }

        /// <summary>
        /// Uses the audio track's length counting hidden items, capped by the parent video track's
        /// length when there is one; the result is used as a frame count by the caller. Returns 0
        /// for a null track, which makes BeginRecognition stop.
        /// </summary>
        static long GetSpeechRecognitionDurationFrames(AudioTrack selectedAudioTrack)
        {
            if (selectedAudioTrack == null)
            {
                return 0;
            }

            long duration = selectedAudioTrack.DurationWithInvisibleItems;
            VideoTrack videoTrack = selectedAudioTrack.Parent as VideoTrack;
            if (videoTrack != null)
            {
                duration = Math.Min(duration, videoTrack.DurationWithInvisibleItems);
            }

            return duration;
        }

        /// <summary>
        /// Runs the checks and dialogs in order: pause playback, require audio, require a positive
        /// license limit, require the disclaimer, show the recognition dialog, then confirm
        /// replacing existing subtitles. Any refusal returns before recognition starts.
        /// </summary>
        internal void StartSpeechRecognition()
        {
            SubtitleTrack subtitleTrack = _model as SubtitleTrack;
            if (subtitleTrack == null)
                return;

            PausePlayback();

            List<SpeechAudioTrackOption> audioTrackOptions = GetAudioTrackOptions();
            if (audioTrackOptions.Count == 0)
                return;

            if (LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.NLR_CMD_SPEECH_RECOGNITION, true, true) <= 0)
            {
                return;
            }

            // The disclaimer's acceptance is saved to configuration, so it is shown only until the
            // user agrees once.
            if (!EditingSolution.Configuration.ConfirmDialog.SpeechRecognitionDisclaimerAgreed)
            {
                SpeechRecognitionDisclaimerDlg disclaimerDlg = new SpeechRecognitionDisclaimerDlg();
                if (disclaimerDlg.ShowDialog() != true)
                {
                    return;
                }
                EditingSolution.Configuration.ConfirmDialog.SpeechRecognitionDisclaimerAgreed = true;
                EditingSolution.Configuration.Save();
            }

            SpeechRecognitionDlg dlg = new SpeechRecognitionDlg(audioTrackOptions);
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Start speech to text dialog", "Start speech to text", "Timeline editing");
            if (dlg.ShowDialog() != true)
            {
                return;
            }

            // Recorded here so existing text items are removed later in the same undo step that
            // inserts the new ones.
            bool clearExisting = subtitleTrack.Items.OfType<TextItem>().Any();
            if (clearExisting)
            {
                SpeechMessageDlg replaceConfirm = new SpeechMessageDlg(
                    Strings.GetString("EditingUI.SpeechRecognitionAlreadyHasSubtitlesTitle"),
                    Strings.GetString("EditingUI.SpeechRecognitionAlreadyHasSubtitles"),//"This subtitle track already contains subtitles. Do you want to delete them and generate new subtitles?"
                    SpeechMessageIcon.Warning,
                    Strings.GetString("EditingUI.DialogYes"),
                    Strings.GetString("EditingUI.DialogNo"));
                if (replaceConfirm.ShowDialog() != true)
                    return;
            }

            // Translations are only sent when translation is enabled in the dialog.
            string language = dlg.SelectedLanguage != null ? dlg.SelectedLanguage.Code : "auto";
            string translateLanguage = dlg.IsTranslationEnabled && dlg.SelectedTranslateLanguage != null
                ? dlg.SelectedTranslateLanguage.Code : null;
            BeginRecognition(subtitleTrack, dlg.SelectedAudioTrack, language, translateLanguage,
                dlg.IsTranslationEnabled, clearExisting);
        }

        /// <summary>
        /// Async void, so callers return as soon as the first await is reached; all failures are
        /// reported to the user from inside this method. Visibility changes are undone in the
        /// finally block whichever way the try exits, including the early return from the retry
        /// dialog.
        /// </summary>
        async void BeginRecognition(SubtitleTrack track, SpeechAudioTrackOption audioOption, string language,
            string translateLanguage, bool enableTranslation, bool clearExisting)
        {
            if (track == null || audioOption == null)
                return;

            // The sign-in token is fetched before any audio work; an invalid token stops here with
            // a sign-in message.
            SpeechRecognitionRunner.EnsureInitialized();

            SASLicenseCheck.Token token = await TokenHelper.GetTokenAsync();
            if (!TokenHelper.IsValid(token))
            {
                MessageBox.Show(WrapMessage(Strings.GetString("EditingUI.SpeechRecognitionSignInRequired")),//"Please sign in with your Ellemex account first."
                    Strings.GetString("EditingUI.SpeechRecognitionTitle"),//"Speech recognition"
                    MessageBoxButtons.OK, MessageBoxImage.Information);
                return;
            }

            Timeline timeline = track.FindParent<Timeline>();
            if (timeline == null)
                return;
            double frameRate = track.FrameRate;
            AudioTrack selectedAudioTrack = audioOption.Track as AudioTrack;
            long durationFrames = GetSpeechRecognitionDurationFrames(selectedAudioTrack);
            if (durationFrames <= 0)
                return;

            // Duration is sent in milliseconds: 100 ns ticks divided by 10,000, capped at
            // int.MaxValue. For example 600,000,000 ticks gives 60,000 ms.
            long durationRefTime = RefTime.FrameCountToDuration(durationFrames, frameRate);
            int durationMs = (int)Math.Min(int.MaxValue, durationRefTime / 10000);

            // The temporary folder is emptied before export and deleted afterwards, so each run
            // starts without files left from the previous one.
            string audioDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SelleVanSubtitle");
            string audioPath = System.IO.Path.Combine(audioDir, "subtitle.ogg");
            PrepareAudioDirectory(audioDir);

            SpeechRecognitionRunner runner = new SpeechRecognitionRunner();
            SpeechRecognitionResult result = null;

            List<AudioTrack> mutedTracks = new List<AudioTrack>();
            bool originalIsItemsVisible = track.IsItemsVisible;
            try
            {
                // Hiding the other audio tracks and the subtitle track's items makes the exported
                // audio contain only the chosen source.
                mutedTracks = MuteOtherAudioTracks(timeline, selectedAudioTrack);
                track.IsItemsVisible = false;

                // The first attempt exports audio and then uploads it; a failed export reports
                // Canceled when the user stopped it, and AudioExportFailed otherwise.
                // CancelTimelineAudioExport is passed so the dialog's cancel also stops an export
                // in progress.
                result = RunRecognitionWithProgress(runner, async () =>
                {
                    if (!await ExportTimelineAudioAsync(audioPath, runner))
                    {
                        return new SpeechRecognitionResult { Kind = _speechExportCanceled ? SpeechResultKind.Canceled : SpeechResultKind.AudioExportFailed };
                    }
                    return await runner.RunAsync(audioPath, audioDir, token.szToken, language, translateLanguage, 16000, durationMs);
                }, CancelTimelineAudioExport);

                // Only network failures offer a retry; RetryAsync reuses the runner's earlier
                // input rather than exporting audio again, and cancel here only stops the runner.
                while (result != null && result.Kind == SpeechResultKind.Network)
                {
                    SpeechMessageDlg retryDlg = new SpeechMessageDlg(
                        Strings.GetString("EditingUI.SpeechRecognitionNoInternetTitle"),//"Cannot connect to Internet"
                        Strings.GetString("EditingUI.SpeechRecognitionNoInternet"),//"Speech recognition requires internet. Please check your network and try again."
                        SpeechMessageIcon.Error,
                        Strings.GetString("EditingUI.SpeechRecognitionRetry"),
                        Strings.GetString("EditingUI.Cancel"));
                    if (retryDlg.ShowDialog() != true)
                        return;
                    result = RunRecognitionWithProgress(runner, () => runner.RetryAsync());
                }
            }
            finally
            {
                track.IsItemsVisible = originalIsItemsVisible;
                RestoreAudioTracks(mutedTracks);
                CleanupAudioDirectory(audioDir);
            }

            // A null result means the dialog was canceled before the attempt began.
            if (result == null || result.Kind == SpeechResultKind.Canceled)
                return;

            if (result.Kind == SpeechResultKind.Success)
            {
                // A successful call that returns no entries is shown as "no speech".
                if (result.Entries.Count == 0)
                {
                    ShowRecognitionError(SpeechResultKind.NoSpeech);
                    return;
                }
                ApplyRecognizedSubtitles(track, result.Entries, enableTranslation, clearExisting, durationRefTime, durationFrames);
            }
            else
            {
                ShowRecognitionError(result.Kind);
            }
        }

        /// <summary>
        /// Shows a modal progress dialog and runs the attempt from its SourceInitialized event
        /// after a 1.5 s delay; ShowDialog returns only when the attempt's continuation closes the
        /// dialog. Runner progress is marshalled to the dialog's dispatcher. Returns null when
        /// canceled before the attempt started.
        /// </summary>
        SpeechRecognitionResult RunRecognitionWithProgress(
            SpeechRecognitionRunner runner,
            Func<System.Threading.Tasks.Task<SpeechRecognitionResult>> attempt,
            Action onCancel = null)
        {
            ProgressEventViewModel<int> progressVM = new ProgressEventViewModel<int>(0, 100);
            progressVM.IsCancelEnabled = true;
            progressVM.IsIndeterminate = false;
            progressVM.Text = Strings.GetString("EditingUI.SpeechRecognitionProgress");

            SpeechProgressDlg progressDlg = new SpeechProgressDlg(progressVM, null);
            progressDlg.IsFinished = false;
            bool canceledEarly = false;

            progressVM.CancelCommand = new DelegateCommand<object>(delegate (object param)
            {
                // Once progress has started, cancelling asks for confirmation first; before that
                // it cancels at once.
                if (progressVM.Value > 0)
                {
                    if (MessageBox.Show(WrapMessage(Strings.GetString("EditingUI.SpeechRecognitionQuitConfirm")),//"Quitting will interrupt the speech recognition process. Are you sure you want to quit?"
                        Strings.GetString("EditingUI.SpeechRecognitionTitle"), MessageBoxButtons.Yes | MessageBoxButtons.No, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return;
                }
                // canceledEarly is read after the 1.5 s delay, so a cancel during that wait skips
                // the attempt entirely.
                canceledEarly = true;
                runner.Cancel();
                onCancel?.Invoke();
            }, delegate (object param) { return true; });

            EventHandler<int> progressHandler = delegate (object s, int p)
            {
                progressDlg.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() => progressVM.Value = p));
            };
            runner.ProgressChanged += progressHandler;

            SpeechRecognitionResult result = null;
            progressDlg.SourceInitialized += async delegate
            {
                await System.Threading.Tasks.Task.Delay(1500);
                if (!canceledEarly)
                {
                    result = await attempt();
                }
                // Closing is queued at ApplicationIdle so pending Background progress updates are
                // applied before the dialog goes away.
                progressDlg.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)(() =>
                {
                    progressDlg.IsFinished = true;
                    progressDlg.Close();
                }));
            };

            progressDlg.ShowDialog();
            // Unsubscribed after the modal loop ends, so the runner no longer updates this closed
            // dialog.
            runner.ProgressChanged -= progressHandler;
            return result;
        }

        /// <summary>
        /// Turns recognized entries into subtitle items: times get the compensation added, are
        /// clamped to the recognized duration, and are converted to frames. Items are built first;
        /// existing text items are removed and the new ones inserted inside one history unit, so a
        /// single undo restores the previous subtitles.
        /// </summary>
        void ApplyRecognizedSubtitles(SubtitleTrack track, List<SpeechSubtitleEntry> entries,
            bool enableTranslation, bool clearExisting, long recognitionDuration, long recognitionDurationFrames)
        {
            double frameRate = track.FrameRate;
            long maxFrame = recognitionDurationFrames;
            List<VisualItem> newItems = new List<VisualItem>();
            foreach (SpeechSubtitleEntry entry in entries)
            {
                // With translation on and a translation present, the subtitle shows the original
                // line above the translated one.
                string text = enableTranslation && !string.IsNullOrEmpty(entry.Translate)
                    ? entry.Subtitle + Environment.NewLine + entry.Translate
                    : entry.Subtitle;

                // Negative shifted times are clamped to 0 before scaling to ticks; endRef is also
                // capped at the recognized duration, so entries that start past the audio end are
                // dropped.
                long startRef = Math.Max(0, entry.BeginMs + RecognitionTimestampCompensationMs) * 10000;
                long endRef = Math.Max(0, entry.EndMs + RecognitionTimestampCompensationMs) * 10000;
                endRef = Math.Min(endRef, recognitionDuration);
                if (startRef >= endRef)
                    continue;
                long startFrame = RefTime.DurationToFrameCount(startRef, frameRate);
                long endFrame = Math.Min(maxFrame, RefTime.DurationToFrameCount(endRef, frameRate));
                // Entries starting at or after the last recognized frame are skipped.
                if (startFrame >= maxFrame)
                    continue;
                // An entry shorter than one frame gets exactly one frame, unless that would pass
                // maxFrame, in which case it is skipped by the next check.
                if (endFrame <= startFrame)
                {
                    endFrame = Math.Min(maxFrame, startFrame + 1);
                }
                if (endFrame <= startFrame)
                    continue;

                long durationFrames = endFrame - startFrame;
                TextItem item = CreateSubtitleItem(track, startFrame, durationFrames, frameRate, text);
                // When no subtitle asset is available, the method returns before the history step,
                // so none of the recognized entries are inserted.
                if (item == null)
                    return;

                // Stores the exact tick times alongside the frame-based position.
                track.SetSubtitleTimelineTime(item, startRef, endRef);
                newItems.Add(item);
            }

            if (newItems.Count == 0)
                return;

            History.Start(Strings.GetString("EditingUI.SpeechRecognitionTitle"), EditingViewSolution.OnTimelineChanged);
            if (clearExisting)
            {
                List<VisualItem> existing = track.Items.OfType<TextItem>().Cast<VisualItem>().ToList();
                if (existing.Count > 0)
                    track.Remove(existing, TrackOperateMode.Ripple, true);
            }
            track.Insert(newItems, -1, TrackOperateMode.Normal);
            History.Commit();
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Successfully create subtitles with speech to text",
                "Create S2T subtitle", "Timeline editing");
        }

        /// <summary>
        /// Maps each failure kind to its message; ServiceUnavailable and ApiDeprecated share one
        /// message, and kinds not listed fall through to the generic failure.
        /// </summary>
        void ShowRecognitionError(SpeechResultKind kind)
        {
            switch (kind)
            {
                case SpeechResultKind.NoSpeech:
                    ShowSpeechMessage("EditingUI.SpeechRecognitionNoSpeechTitle",//"No speech detected"
                        "EditingUI.SpeechRecognitionNoSpeech",//"No speech was detected in the timeline audio. Check that your timeline has audio that contains speech, then try again."
                        SpeechMessageIcon.Error);
                    break;
                case SpeechResultKind.LanguageDetectionFailed:
                    ShowSpeechMessage("EditingUI.SpeechRecognitionLanguageFailedTitle",//"Cannot detect language"
                        "EditingUI.SpeechRecognitionLanguageFailed",//"We can not detect the language from this timeline audio. Do you have speech that contains two or more languages? Please try again using a different audio file."
                        SpeechMessageIcon.Error);
                    break;
                case SpeechResultKind.Network:
                    ShowSpeechMessage("EditingUI.SpeechRecognitionNoInternetTitle",//"Cannot connect to Internet"
                        "EditingUI.SpeechRecognitionNoInternet",//"Speech recognition requires internet. Please check your network and try again."
                        SpeechMessageIcon.Error);
                    break;
                case SpeechResultKind.ServiceUnavailable:
                case SpeechResultKind.ApiDeprecated:
                    ShowSpeechMessage("EditingUI.SpeechRecognitionServiceUnavailableTitle",//"Service unavailable"
                        "EditingUI.SpeechRecognitionServiceUnavailable",//"Speech recognition is temporarily unavailable. Please try again later."
                        SpeechMessageIcon.Warning);
                    break;
                case SpeechResultKind.Unauthorized:
                    MessageBox.Show(WrapMessage(Strings.GetString("EditingUI.SpeechRecognitionSignInRequired")),//"Please sign in with your Ellemex account first."
                        Strings.GetString("EditingUI.SpeechRecognitionTitle"),//"Speech recognition"
                        MessageBoxButtons.OK, MessageBoxImage.Warning);
                    break;
                default:
                    MessageBox.Show(WrapMessage(Strings.GetString("EditingUI.SpeechRecognitionFailed")),//"Speech recognition failed. Please try again."
                        Strings.GetString("EditingUI.SpeechRecognitionTitle"),//"Speech recognition"
                        MessageBoxButtons.OK, MessageBoxImage.Warning);
                    break;
            }
        }

        /// <summary>
        /// Single-button message dialog; the null second button label leaves it with only OK.
        /// </summary>
        static void ShowSpeechMessage(string titleKey, string messageKey, SpeechMessageIcon icon)
        {
            SpeechMessageDlg dlg = new SpeechMessageDlg(
                Strings.GetString(titleKey),
                Strings.GetString(messageKey),
                icon,
                Strings.GetString("EditingUI.OK"),//"OK"
                null);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Drives the native audio export as Start, repeated Run polls every 200 ms until done,
        /// then End. Returns true only when every Run call succeeded, no cancel was requested and
        /// the output file exists. A failed Start returns at once without the End call.
        /// </summary>
        async System.Threading.Tasks.Task<bool> ExportTimelineAudioAsync(string audioPath, SpeechRecognitionRunner runner)
        {
            double progress = 0;
            bool done = false;
            // Reset per export so a cancel from an earlier run does not mark this one as canceled.
            _speechExportCanceled = false;

            // Save the current title so the audio exporter reads the current edit state.
            TitleLoadInfo titleInfo = new TitleLoadInfo();
            // The title is saved first so the exporter sees the current edit state, including the
            // hidden tracks.
            if (EditingSolution.Manager.Saver.SaveTitle(EditingSolution.Manager.CurrentTitleId, ref titleInfo, false))
            {
                ExpressFunc.SetTitleInfo(titleInfo, true);
            }

            if (!ExpressFunc.ExportSpeechAudio(audioPath, ExMediaDetectionOperation.Start, ref progress, ref done))
                return false;

            // Set only after Start succeeds; CancelTimelineAudioExport does nothing while it is
            // false.
            _speechExportRunning = true;

            bool running = true;
            while (!done)
            {
                await System.Threading.Tasks.Task.Delay(200);
                running = ExpressFunc.ExportSpeechAudio(audioPath, ExMediaDetectionOperation.Run, ref progress, ref done);
                if (!running)
                    break;
                // audio export progress contributes 0-33% of the overall progress
                runner.ReportProgress((int)(progress * 33 / 100));
            }

            _speechExportRunning = false;
            ExpressFunc.ExportSpeechAudio(audioPath, ExMediaDetectionOperation.End, ref progress, ref done);

            // _speechExportCanceled is also read by the attempt lambda to choose between Canceled
            // and AudioExportFailed.
            return running && !_speechExportCanceled && System.IO.File.Exists(audioPath);
        }

        bool _speechExportRunning;
        bool _speechExportCanceled;

        /// <summary>
        /// Called from the progress dialog's cancel; sends the native Cancel operation only while
        /// an export is polling.
        /// </summary>
        void CancelTimelineAudioExport()
        {
            if (_speechExportRunning)
            {
                _speechExportCanceled = true;
                double progress = 0;
                bool done = false;
                ExpressFunc.ExportSpeechAudio(string.Empty, ExMediaDetectionOperation.Cancel, ref progress, ref done);
            }
        }

        /// <summary>
        /// Message text is wrapped at 420 units wide so long localized messages do not stretch the
        /// box.
        /// </summary>
        static System.Windows.Controls.TextBlock WrapMessage(string text)
        {
            return new System.Windows.Controls.TextBlock
            {
                Text = text,
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 420
            };
        }

        /// <summary>
        /// Creates the folder or deletes its files; any IO error is ignored so recognition still
        /// proceeds.
        /// </summary>
        static void PrepareAudioDirectory(string audioDir)
        {
            try
            {
                if (!System.IO.Directory.Exists(audioDir))
                {
                    System.IO.Directory.CreateDirectory(audioDir);
                }
                else
                {
                    foreach (string f in System.IO.Directory.GetFiles(audioDir))
                    {
                        System.IO.File.Delete(f);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes the folder and its contents; errors are ignored so the finally block in
        /// BeginRecognition always finishes its other restores.
        /// </summary>
        static void CleanupAudioDirectory(string audioDir)
        {
            try
            {
                if (System.IO.Directory.Exists(audioDir))
                {
                    System.IO.Directory.Delete(audioDir, true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Enabled while the track has subtitles; Subtitles_CollectionChanged makes the UI query
        /// this again.
        /// </summary>
        public ICommand IExportSubtitleFileCommand
        {
            get
            {
                if (_exportSubtitleFileCommand == null)
                {
                    _exportSubtitleFileCommand = new DelegateCommand<object>(delegate (object param)
                        {
                            ExportSubtitleFile();
                        },
                        delegate (object param)
                        {
                            return HasSubtitles();
                        });
                }

                return _exportSubtitleFileCommand;
            }
        }

        /// <summary>
        /// Pauses main playback when the preview view and its playback exist; otherwise does
        /// nothing.
        /// </summary>
        static void PausePlayback()
        {
            if (EditingViewSolution.PreivewView != null && EditingViewSolution.PreivewView.MainPlayback != null)
            {
                EditingViewSolution.PreivewView.MainPlayback.Pause();
            }
        }

        /// <summary>
        /// Adds a sample-text subtitle of up to the blank duration, shortened so it ends where the
        /// next item starts. With a next item 40 frames later and a blank length of 90 frames, the
        /// new item gets 40; if an item starts exactly here, available is 0 and nothing is added.
        /// Negative start times are rejected.
        /// </summary>
        internal void AddBlankSubtitleAt(long startTime)
        {
            SubtitleTrack track = _model as SubtitleTrack;
            if (track == null || startTime < 0)
                return;

            double frameRate = track.FrameRate;
            long durationFrames = RefTime.DurationToFrameCount(BlankSubtitleDuration, frameRate);

            // Clamp to the already-free timeline: never let the subtitle overlap
            // the next existing subtitle
            VisualItem nextItem = track.Items.Where(i => i.StartTime >= startTime)
                .OrderBy(i => i.StartTime).FirstOrDefault();
            long available = nextItem != null ? nextItem.StartTime - startTime : durationFrames;
            long itemDuration = Math.Min(durationFrames, available);
            if (itemDuration <= 0)
                return;//no free space at this position (e.g. another subtitle starts here)

            TextItem subItem = CreateSubtitleItem(track, startTime, itemDuration, frameRate, Strings.EditingSubtitleSampleText);
            if (subItem == null)
                return;

            History.Start(Strings.EditingSubtitle, EditingViewSolution.OnTimelineChanged);
            track.Insert(subItem, TrackOperateMode.Normal);
            History.Commit();
        }

        /// <summary>
        /// Parses the chosen file and builds items in timed chunks behind a progress dialog, then
        /// inserts them as one undo step. A parse failure shows an invalid-format message and stops
        /// before any change.
        /// </summary>
        internal void ImportSubtitleFile()
        {
            SubtitleTrack track = _model as SubtitleTrack;
            TimelineViewModel vmTimeline = FindParent<TimelineViewModel>();
            if (track == null || vmTimeline == null)
                return;

            PausePlayback();

            System.Windows.Forms.OpenFileDialog fileDlg = new System.Windows.Forms.OpenFileDialog();
            fileDlg.Multiselect = false;
            fileDlg.Filter = Strings.GetString("EditingUI.SubtitleFileBrowserFilter"); //"Subtitle file (*.srt;*.txt)|*.srt;*.txt|Subtitle file (*.srt)|*.srt|Text file (*.txt)|*.txt|All files (*.*)|*.*";
            if (fileDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            List<SrtSubtitleEntry> entries;
            try
            {
                entries = SrtSubtitleParser.ParseFile(fileDlg.FileName);
            }
            catch (Exception)
            {
                MessageBox.Show(WrapMessage(Strings.GetString("EditingUI.SubtitleImportInvalidFormat")),//"This file is not a valid SRT subtitle file."
                    null, MessageBoxButtons.OK, MessageBoxImage.Warning);
                return;
            }

            // With the playhead at 0 no position dialog is shown and the subtitles start at the
            // timeline's beginning; otherwise the user chooses the playhead or the start.
            long insertStart = 0;
            if (vmTimeline.CurrentTime > 0)
            {
                InsertSubtitleDlg posDlg = new InsertSubtitleDlg();
                if (posDlg.ShowDialog() != true)
                    return;
                insertStart = posDlg.SelectedPosition == InsertSubtitlePosition.FromPlayhead ? vmTimeline.CurrentTime : 0;
            }

            double frameRate = track.FrameRate;
            ProgressEventViewModel<int> progressVM = new ProgressEventViewModel<int>(0, entries.Count);
            progressVM.IsCancelEnabled = false;
            progressVM.IsIndeterminate = false;
            progressVM.Text = Strings.GetString("EditingUI.SubtitleMenuImportFromFile");

            ProgressDlg progressDlg = new ProgressDlg(null);
            progressDlg.DataContext = progressVM;
            progressDlg.IsFinished = false;
            progressDlg.ProgressContext.Text = Strings.GetString("EditingUI.SubtitleMenuImportFromFile");
            progressDlg.ProgressContext.Visibility = Visibility.Visible;

            List<VisualItem> newItems = new List<VisualItem>();
            int entryIndex = 0;

            Action processChunk = null;
            processChunk = () =>
            {
                int chunkStart = Environment.TickCount;
                // Each dispatcher pass works for about 60 ms and then requeues itself at
                // Background priority, so the dialog keeps repainting during large imports.
                while (entryIndex < entries.Count && (Environment.TickCount - chunkStart) < 60)
                {
                    SrtSubtitleEntry entry = entries[entryIndex];
                    long startFrame = insertStart
                        + RefTime.DurationToFrameCount(entry.StartTime.Ticks, frameRate);
                    long endFrame = insertStart
                        + RefTime.DurationToFrameCount(entry.EndTime.Ticks, frameRate);
                    // An entry whose end is not after its start still gets one frame.
                    long duration = Math.Max(1, endFrame - startFrame);

                    TextItem subItem = CreateSubtitleItem(track, startFrame, duration, frameRate, entry.Text);
                    if (subItem != null)
                    {
                        // The frame offset is turned back into ticks and added to the file's
                        // times, so the stored exact times shift by the same amount as the frame
                        // position.
                        long insertStartTicks = RefTime.FrameCountToDuration(insertStart, frameRate);
                        track.SetSubtitleTimelineTime(subItem, insertStartTicks + entry.StartTime.Ticks, insertStartTicks + entry.EndTime.Ticks);
                    }
                    if (subItem == null)
                    {
                        // Failing to create an item ends the loop: entryIndex jumps to the end and
                        // the items built so far are still inserted.
                        entryIndex = entries.Count;
                        break;
                    }

                    newItems.Add(subItem);
                    entryIndex++;
                }

                progressVM.Value = Math.Min(entryIndex, entries.Count);

                if (entryIndex < entries.Count)
                {
                    progressDlg.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, processChunk);
                    return;
                }

                // A file with no entries makes no history entry; the dialog still closes.
                if (newItems.Count > 0)
                {
                    History.Start(Strings.GetString("EditingUI.SubtitleMenuImportFromFile"), EditingViewSolution.OnTimelineChanged);
                    track.Insert(newItems, -1, TrackOperateMode.Normal);
                    History.Commit();
                    GAnalyticsHelper.Instance.TrackEvent("Level 2", "Successfully import a subtitle file", "Import subtitle", "Timeline editing");
                }

                progressDlg.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)(() =>
                {
                    progressDlg.IsFinished = true;
                    progressDlg.Close();
                }));
            };

            // Processing starts only after the dialog window exists, so its dispatcher is running
            // the modal loop that processes the queued chunks.
            progressDlg.SourceInitialized += delegate
            {
                progressDlg.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, processChunk);
            };

            progressDlg.ShowDialog();
        }

        internal bool HasSubtitles()
        {
            SubtitleTrack track = _model as SubtitleTrack;
            return track != null && track.HasSubtitles();
        }

        /// <summary>
        /// The text format is written here from the track's entries, while the SRT format is
        /// written by the editor's own export. A failed editor export throws so both paths reach
        /// the same failure message.
        /// </summary>
        internal void ExportSubtitleFile()
        {
            SubtitleTrack track = _model as SubtitleTrack;
            List<SrtSubtitleEntry> entries = track != null ? track.BuildSrtEntries() : null;
            // Nothing to export: returns without showing any dialog.
            if (entries == null || entries.Count == 0)
                return;

            System.Windows.Forms.SaveFileDialog saveDlg = new System.Windows.Forms.SaveFileDialog();
            saveDlg.Filter = Strings.GetString("EditingUI.SubtitleExportFileFilter");//"SubRip subtitle (*.srt)|*.srt|Text file (*.txt)|*.txt|All files (*.*)|*.*"
            saveDlg.FileName = "subtitle";
            if (saveDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            // The second filter entry (Text file) selects plain text; any other choice writes SRT,
            // through the editor's export of the current movie's subtitles.
            string content = saveDlg.FilterIndex == 2
                ? SrtSubtitleParser.FormatText(entries)
                : null;

            try
            {
                if (content != null)
                    System.IO.File.WriteAllText(saveDlg.FileName, content, new System.Text.UTF8Encoding(true));
                else if (!EditingViewSolution.ExportCurrentSubtitleToSrtFile(saveDlg.FileName))
                    throw new System.IO.IOException();
                MessageBox.Show(WrapMessage(Strings.GetString("EditingUI.SubtitleExportSucceeded")),//"Subtitles exported successfully."
                    null, MessageBoxButtons.OK, MessageBoxImage.Information);
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Successfully export a subtitle file", "Export subtitle", "Timeline editing");
            }
            catch (Exception)
            {
                MessageBox.Show(WrapMessage(Strings.GetString("EditingUI.SubtitleExportFailed")),//"Failed to export subtitles."
                    null, MessageBoxButtons.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Returns null when the subtitle effect asset cannot be found; callers treat that as
        /// "stop". The item shares the track's undo history, and the text goes into its first text
        /// property when one exists.
        /// </summary>
        static TextItem CreateSubtitleItem(SubtitleTrack track, long startTime, long duration, double frameRate, string text)
        {
            SelleVan.Assets.Interface.AssetId assetId =
                SelleVan.Assets.Interface.LibraryHelper.GetEffectAssetId(AssetsManager.EffectGuids.Subtitle, -1);
            if (assetId == null)
                return null;

            TextItem item = new TextItem(assetId, AssetsManager.EffectGuids.Subtitle, startTime, duration, frameRate);
            item.UndoHistory = track.UndoHistory;

            FXPropertyText textProperty = item.TextEffectProperty.Properties.OfType<FXPropertyText>().FirstOrDefault();
            if (textProperty != null)
            {
                textProperty.Value = text;
            }
            return item;
        }
    }
}
