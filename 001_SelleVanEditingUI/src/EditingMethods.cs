/*
 * Exposes the editing UI's operations to outside callers through one singleton: playback, queries
 * and setting updates on the current timeline, dialogs, media import, and scans of serialized
 * project streams. Most methods hand their work to the WPF application dispatcher and copy the
 * lambda's outcome into a captured local that they then return. No state is kept here; each call
 * reads EditingViewSolution.Current, EditingViewSolution.Manager or EditingSolution.Manager
 * afresh. Project streams are deserialized with EditingProjectStream and walked track by track,
 * video item by video item, effect by effect. Two value converters map an InterpolateMethod to a
 * check box's bool and back, one for Bezier and one for Linear.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SelleVan.AssetsManager;
using SelleVan.Common;
using static SelleVan.Common.AMCMethods;
using SelleVan.Editing;
using SelleVan.MovieOption.Interface;
using SelleVan.NVResources;
using SelleVan.Editing.Interface;
using SelleVan.Editing.Serialization;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Singleton holding no fields, so every call works on whatever the shared editing solutions
    /// hold at that moment.
    /// </summary>
    public class EditingMethods : SingletonObject<EditingMethods>
    {
        /// <summary>
        /// The private constructor leaves creation to the SingletonObject base, reached through its
        /// Instance member in the same way MTProjectManager is reached below.
        /// </summary>
        private EditingMethods()
        {
        }

        /// <summary>
        /// True when the current movie is not a Timeline (the cast yields null) or its duration is
        /// zero or negative, so a timeline with no length counts as empty.
        /// </summary>
        public bool IsEmpty 
        {
            get
            {
                Timeline timeline = EditingViewSolution.Current.Movie as Timeline;
                return timeline == null || timeline.Duration <= 0;
            }
        }

        public void Play()
        {
            // Dispatcher.Invoke runs synchronously on the UI thread, so Play returns only after
            // the main playback control has been told to play; Pause below works the same way.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                EditingViewSolution.PreivewView.MainPlayback.Play();
            }));
        }

        public void Pause()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                EditingViewSolution.PreivewView.MainPlayback.Pause();
            }));
        }

        /// <summary>
        /// Returns whether the caller may go on. ProjectSettingChanged always asks the user.
        /// TLSettingNotCompatible asks only when a current solution exists and its setting does not
        /// fit the given options. With no current solution, or for any other query type, it returns
        /// true without asking.
        /// </summary>
        public bool TryPopupSettingChangedDlg(QueryType type, TitleOptions options)
        {
            switch (type)
            {
                case QueryType.ProjectSettingChanged:
                    return ContinueQueryHelper.GetQueryResult(type);
                case QueryType.TLSettingNotCompatible:
                    if (EditingViewSolution.Current != null)
                    {
                        // Example: if the current setting is compatible with the options, the
                        // answer is true and no query is shown.
                        if (TimelineSettingHelper.IsSettingCompatible(EditingViewSolution.Current.Setting, options))
                        {
                            return true;
                        }
                        else
                        {
                            return ContinueQueryHelper.GetQueryResult(type);
                        }
                    }
                    else
                    {
                        return true;
                    }
                default:
                    return true;
            }
        }

        /// <summary>
        /// Has two paths. With no project stream, the new options are applied to the current edit
        /// item and the method returns false. With a stream and a valid title id, the options are
        /// stored on the title, the item's setting is adapted and the title is saved, and the
        /// method returns true. A null info returns false at once.
        /// </summary>
        public bool NotifySettingChanged(TitleLoadInfo info) 
        {
            if (info == null)
            {
                return false;
            }

            // An absent or zero-length stream selects the path that updates the current edit item
            // instead of a saved title.
            if ((info.NVStream == null) || (info.NVStream.Length <= 0))
            {
                IEditItem editItem = EditingViewSolution.Current as IEditItem;
                if (editItem != null)
                {
                    // Builds the setting the current edit item would have under the new options,
                    // so it can be compared before anything is dispatched.
                    IMovieSetting newSetting = TimelineSettingHelper.GetNewEditSettings(editItem.Setting, info.Options);
                    // An unchanged setting means nothing is dispatched.
                    if (newSetting.IsSame(editItem.Setting))
                    {
                        return false;
                    }

                    System.Windows.Application.Current.Dispatcher.TryInvoke(DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        // In Preview status the setting goes to the whole movie; in any other
                        // status it goes to the one edit item.
                        if (EditingSolution.CurrentStatus == EditingStatus.Preview)
                        {
                            EditingSolution.Manager.SetMovieSetting(newSetting);
                        }
                        else 
                        {
                            EditingSolution.Manager.SetEditItemSetting(editItem, newSetting);
                        }
                    }));
                }
                // Returns false on this path even when an update was dispatched, so a caller
                // cannot tell from the result whether anything changed.
                return false;
            }
            if (EditingSolution.Manager.IsValidTitleId(info.TitleId))
            {
                EditTitle editTitle = EditingSolution.Manager.GetEditTitle(info.TitleId);
                if (editTitle != null)
                {
                    // The options are stored on the title before the dispatched update runs, so
                    // the title already carries them when its setting is replaced and saved.
                    editTitle.ProjectOption = info.Options;
                }

                System.Windows.Application.Current.Dispatcher.TryInvoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    IEditItem item = EditingSolution.Manager.GetEditingItemByTitleId(info.TitleId);
                    IMovieSetting newSetting = null;
                    // Null options or the NVPC_HDVideo movie type keep the item's current setting;
                    // any other type has the item's setting merged into a LimitedTLSetting built
                    // from the options and converted back to an A/V setting.
                    if (info.Options == null || info.Options.MovieType == OptionsMovieType.NVPC_HDVideo)
                    {
                        newSetting = item.Setting;
                    }
                    else //adapt to new setting
                    {
                        // The using block disposes the limited setting once the converted setting
                        // has been taken from it.
                        using (LimitedTLSetting limitedSetting = new LimitedTLSetting(info.Options))
                        {
                            limitedSetting.TryMergeMovieSettings(item.Setting);
                            newSetting = limitedSetting.ConvertToAVSettings();
                        }
                    }

                    EditingSolution.Manager.SetEditItemSetting(item, newSetting);
                    // Saving comes after the new setting is applied so the saved title reflects
                    // it; info is passed by ref, so SaveTitle may reassign the captured variable.
                    EditingSolution.Manager.Saver.SaveTitle(info.TitleId, ref info, false);
                }));
                return true;
            }
            else 
            {
                return false;
            }
        }

        /// <summary>
        /// bClear is passed straight to the timeline; a current movie that is not a Timeline
        /// reports no change.
        /// </summary>
        public bool IsChanged(bool bClear)
        {
            Timeline timeline = EditingViewSolution.Current.Movie as Timeline;
            if (timeline == null)
            {
                return false;
            }
            return timeline.IsChanged(bClear);
        }

		/// <summary>
		/// Determines whether A/V project contains any video item.
		/// </summary>
        public bool HasMainVideoItem()
        {
            Timeline timeline = EditingViewSolution.Current.Movie as Timeline;
            if (timeline == null)
            {
                return false;
            }
            // Returns false when the current movie is not a Timeline.
            return timeline.HasMainVideoItem();
        }

		/// <summary>
		/// Determines whether A/V project contains any other item (apart from video item).
		/// </summary>
		public bool HasOtherItems()
		{
			Timeline timeline = EditingViewSolution.Current.Movie as Timeline;
			if (timeline == null)
			{
				return false;
			}
			// Returns false when the current movie is not a Timeline.
			return timeline.HasOtherItems();
		}

		public void ClearAllChanged()
        {
            // Clears change tracking for everything the editing manager holds, not only the
            // current timeline.
            EditingSolution.Manager.ClearAllChange();
        }

        public void Remove(int titleId)
        {
			// BeginInvoke at ContextIdle queues the removal and returns at once, so the title
			// still exists when Remove returns and is removed once the dispatcher reaches idle
			// work.
			System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
			{
				EditingSolution.Manager.RemoveEditTitle(titleId);
			}));
		}

        public bool PopupMovieOptionsDlg(TitleOptions projectSettings, TitleOptions titleSettings)
        {
            // Stays false unless the dispatched action runs and the option helper reports success.
            bool isOK = false;
            System.Windows.Application.Current.Dispatcher.TryInvoke(DispatcherPriority.Normal, 
                new Action(() => 
                {
                    isOK = TimelineSettingHelper.MakeMovieOption(titleSettings, projectSettings);
                }));
            return isOK;
        }

        /// <summary>
        /// Returns false without dispatching when no edit item matches titleId. The title is saved
        /// only when the video was added, so a failed add leaves nothing saved.
        /// </summary>
        public bool AddVideoToTimeline(int titleId, string filePath, TitleLoadInfo info)
        {
            bool ret = false;
            IEditItem editItem = EditingSolution.Manager.GetEditingItemByTitleId(titleId);
            if (editItem != null)
            {
                System.Windows.Application.Current.Dispatcher.TryInvoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    ret = TimelineHelper.AddVideoToTimeline(editItem.Movie as Timeline, filePath);

                    if (ret)
                    {
                        EditingSolution.Manager.Saver.SaveTitle(titleId, ref info, false);
                    }

                }));
            }

            return ret;
        }
        /// <summary>
        /// Maps type to an import command parameter: 1 gives "AVCHD:" plus the chosen disc drive's
        /// letter, 2 gives "FOLDER", 3 gives "CAMCORDER", 4 gives "File"; any other type returns
        /// without importing.
        /// </summary>
        public void ImportAVCHD(int type, int diskid)
        {
            string param;
            if (type == 1)
            {
                // diskid indexes this list of disc drives. Example: with two drives, diskid 1
                // picks the second, and a letter of E gives "AVCHD:E".
                Collection<DeviceInfo> deviceList = ExpressFunc.GetDeviceNameList(ExEllemexDeviceType.AmCmExEllemexDeviceCDR,
                    "DISC");
                // A negative or too-large diskid is logged and the import is dropped.
                if (diskid < 0 || diskid >= deviceList.Count)
                {
                    NVTrace.ErrorOutput("Wrong diskid {0}", diskid);
                    return;
                }

                char driveLetter = deviceList[diskid].DriveLetter;
                param = "AVCHD:" + driveLetter;
            }
            else if (type == 2)
            {
                param = "FOLDER";
            }
            else if (type == 3)
            {
                param = "CAMCORDER";
            }
            else if (type == 4)
            {
                param = "File";
            }
            else 
            {
                return;
            }

            System.Windows.Application.Current.Dispatcher.TryInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // CanExecute is checked first so the command runs only when it accepts the
                // parameter; otherwise the request is silently ignored.
                if (AssetCommands.ImportAVCHDCommand.CanExecute(param))
                {
                    AssetCommands.ImportAVCHDCommand.Execute(param);
                }
            }));
        }


        public IList<string> GetFilesInTimeline(string neeStream)
        {
            // Delegates to TimelineHelper to list the file names referenced by the given project
            // stream.
            return TimelineHelper.GetFileNamesFromNeeStream(neeStream);
        }


        /// <summary>
        /// Shows the progress dialog
        /// </summary>
        /// <param name="isCancelEnabled">Enables/Disables the cancel button</param>
        /// <param name="isOptimizeEnabled">Enables/Disables the optimize option</param>
        public void ShowProgressDialog(bool isCancelEnabled, bool isOptimizeEnabled = false)
        {
            System.Windows.Application.Current.Dispatcher.TryInvoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    // Run through the dispatcher because the progress dialog belongs to the UI
                    // thread.
                    EditingViewSolution.Manager.ShowProgressDialog(isCancelEnabled, isOptimizeEnabled);
                }));
        }

        /// <summary>
        /// Shows the DotNetCustomMessageBox
        /// </summary>
        /// <param name="msgContent">message to display</param>
        /// <param name="yesButtonContent">Yes button's caption</param>
        /// <param name="noButtonContent">No button's caption</param>
        /// <param name="neverShowAgain">check box option</param>
        /// <param name="reverseYesNo">Is the yes at right</param>
        /// <returns>the result of the message box</returns>
        public bool ShowDotNetMessageBox(string msgContent = "", string yesButtonContent = "", string noButtonContent = "", int neverShowAgain = 0, bool reverseYesNo = false)
        {
            // Stays false unless the dispatched action runs and the message box returns true.
            bool dotnetResult = false;
            System.Windows.Application.Current.Dispatcher.TryInvoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    dotnetResult = EditingViewSolution.Manager.ShowDotNetMessageBox(msgContent, yesButtonContent, noButtonContent, neverShowAgain, reverseYesNo);
                }));
            return dotnetResult;
        }

        /// <summary>
        /// Interpret of the c-based MessageBox
        /// </summary>
        /// <returns>user option</returns>
        public int ShowMessageBox(string msg, string title, int mbType, int iconType, MBNeverShowAgainType nerverShowType, bool addIgnore)
        {
            // Stays 0 unless the dispatched action runs and stores the message box's result.
            int dotnetResult = 0;
            System.Windows.Application.Current.Dispatcher.TryInvoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    dotnetResult = EditingViewSolution.Manager.ShowMessageBox(msg, title, mbType, iconType, nerverShowType, addIgnore);
                }));
            return dotnetResult;
        }

        public void CloseProgressDialog()
        {
            System.Windows.Application.Current.Dispatcher.TryInvoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    // Closing goes through the dispatcher like showing does.
                    EditingViewSolution.Manager.CloseProgressDialog();
                }));
        }

        public bool CheckProgressDialogFinished()
        {
            // Unlike its neighbours, this query runs on the calling thread without going through
            // the dispatcher.
            return EditingViewSolution.Manager.CheckProgressDialogFinished();
        }

        public bool ShowCheckingDialog(string fileName)
        {
            bool canImport = false;
            System.Windows.Application.Current.Dispatcher.TryInvoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    // ImportUnsupportedAudioOption 1 accepts the file and 2 rejects it without
                    // asking; any other value shows the dialog and uses the user's choice.
                    if (AppSolution.Configuration.Editing.ImportUnsupportedAudioOption == 1)
                    {
                        canImport = true;
                        return;
                    }
                    else if (AppSolution.Configuration.Editing.ImportUnsupportedAudioOption == 2)
                    {
                        canImport = false;
                        return;
                    }

                    AskImportVideoFileDialog dlg = new AskImportVideoFileDialog(fileName);
                    dlg.ShowDialog();
                    canImport = dlg.CanImport;
                }));
            return canImport;
        }

        /// <summary>
        /// Deserializes a project stream and, for every MTProjectPath property on a video item's
        /// custom effect whose file is missing, writes the embedded compressed content to a new
        /// temp file and points the property at it. Returns true if at least one file was written;
        /// on any failure during deserialization, or when nothing needs writing, it returns false.
        /// </summary>
        public bool GenerateMTProject(string nvStream)
        {
            EditingProject editingProject = null;
            bool isProjectChanged = false;
            try
            {
                editingProject = EditingProjectStream.Deserialize(nvStream);

                // A null project or a version below 2 is left alone and yields false.
                if (editingProject != null && editingProject.Version >= 2)
                {
                    if (editingProject.Timeline != null)
                    {
                        foreach (Track track in editingProject.Timeline.Tracks)
                        {
                            VideoTrack videoTrack = track as VideoTrack;
                            if (videoTrack != null)
                            {
                                foreach (VisualItem item in videoTrack.Items)
                                {
                                    VideoItem i = item as VideoItem;
                                    if (i != null && i.CustomEffects != null)
                                    {
                                        foreach (EffectItem effect in i.CustomEffects)
                                        {
                                            if (effect != null && effect.EffectProperty != null && effect.EffectProperty.Properties != null)
                                            {
                                                foreach (FXProperty prop in effect.EffectProperty.Properties)
                                                {
                                                    if (prop.Type == FXPropertyType.MTProjectPath)
                                                    {
                                                        // The inner try lets one failed file write be logged
                                                        // without stopping the other properties; the outer
                                                        // try covers deserialization and the walk itself.
                                                        try
                                                        {
                                                            FXPropertyFrame frame = prop as FXPropertyFrame;
                                                            // Only frame properties carry embedded content;
                                                            // other property kinds are skipped.
                                                            if (frame == null)
                                                                continue;
                                                            // A frame with no embedded content has nothing to
                                                            // restore and is skipped.
                                                            if (string.IsNullOrEmpty(frame.MTContent))
                                                            {
                                                                continue;
                                                            }
                                                            // A path that already exists is kept as it is; only
                                                            // a missing file is regenerated.
                                                            if (!File.Exists(frame.Value))
                                                            {
                                                                // Asks the MTProjectManager singleton for a fresh
                                                                // path in its temp folder, derived from the missing
                                                                // path.
                                                                string filePath = SingletonObject<MTProjectManager>.Instance.GetNewPathFromTempFolder(frame.Value);
                                                                FileStream fs = new FileStream(filePath, FileMode.Create);
                                                                // The embedded content is a compressed string; it is
                                                                // expanded to raw bytes before being written to the
                                                                // file.
                                                                byte[] unzipBuffer = Compression.DecompressStringToBytes(frame.MTContent);
                                                                fs.Write(unzipBuffer, 0, unzipBuffer.Length);
                                                                fs.Flush();
                                                                fs.Close();
                                                                // The frame now names the newly written file, and
                                                                // the flag records that the project changed.
                                                                frame.Value = filePath;
                                                                isProjectChanged = true;
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            NVTrace.ExceptionOutput(ex);
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
            }

            return isProjectChanged;
        }
        /// <summary>
        /// Confirms that whether an neeStrem is motion track project.
        /// </summary>
        /// <param name="nvStream">the project stream to confirm</param>
        public bool HasMotionTrackerEffect(string nvStream)
        {
            // An empty or null stream is answered false without being deserialized.
            if (string.IsNullOrEmpty(nvStream))
            {
                return false;
            }

            try
            {
                // Any custom effect carrying this GUID counts, whatever its properties hold.
                Guid MTItemEffectGuid = EffectGuids.VideoMotionTracker;

                EditingProject editingProject = EditingProjectStream.Deserialize(nvStream);
                // Projects below version 2 never count as having the effect.
                if (editingProject != null && editingProject.Version >= 2)
                {
                    if (editingProject.Timeline != null && editingProject.Timeline.Tracks != null)
                    {
                        foreach (Track track in editingProject.Timeline.Tracks)
                        {
                            VideoTrack videoTrack = track as VideoTrack;
                            // Tracks and items are null-checked here, unlike in GenerateMTProject,
                            // so a missing list is skipped rather than thrown on.
                            if (videoTrack != null && videoTrack.Items != null)
                            {
                                foreach (VisualItem item in videoTrack.Items)
                                {
                                    VideoItem i = item as VideoItem;
                                    if (i != null && i.CustomEffects != null)
                                    {
                                        foreach (EffectItem effect in i.CustomEffects)
                                        {
                                            //Since the MotionTracker of 2012 is incompatible with that of legacy Ellemex Vision.
                                            if (effect != null && effect.Guid == MTItemEffectGuid)
                                            {
                                                // Returns at the first matching effect, so the rest
                                                // of the project is not walked.
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A stream that fails to deserialize is logged and reported as having no such
                // effect.
                NVTrace.ExceptionOutput(ex);
            }

            return false;
        }
        /// <summary>
        /// Prompts a dialog, and ask user if opening the project is confirmed. 
        /// </summary>
        /// <returns>true if user select 'YES'</returns>
        public bool ConfirmOpenMotionTrackerProject()
        {
            // Starts true, so if the dispatched action never runs or throws, opening goes ahead.
            bool canOpen = true;

            try
            {
                System.Windows.Application.Current.Dispatcher.TryInvoke(DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        // The text is wrapped in a left-aligned TextBlock so a long message wraps
                        // inside the box instead of stretching it.
                        TextBlock tbContent = new TextBlock();
                        tbContent.Text = Strings.EditingUIOpenProjectWithLegacyMotionTracker;
                        tbContent.TextWrapping = TextWrapping.Wrap;
                        tbContent.HorizontalAlignment = HorizontalAlignment.Left;

                        System.Windows.MessageBoxResult result = MessageBox.Show(
                                                tbContent,
                                                Strings.EditingUIDialogSelleVan, 
                                                MessageBoxButtons.Yes | MessageBoxButtons.No, 
                                                System.Windows.MessageBoxImage.Question);

                        // Any result other than Yes sets canOpen to false.
                        canOpen = result == System.Windows.MessageBoxResult.Yes;
                    }));
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
            }

            return canOpen;
        }
    }
}

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Animation's IsChecked property relative to the Bezier method;
    /// Converter to set the IsChecked property in accordance to the InterpolateMethod property 
    /// </summary>
    public class BezierInterpolateMethodIsCheckedConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Checked only when the value is Bezier; an unset value gives null, which leaves the check
        /// box indeterminate.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == System.Windows.DependencyProperty.UnsetValue)
            {
                return null;
            }
            return (SelleVan.Editing.InterpolateMethod)value == SelleVan.Editing.InterpolateMethod.Bezier;
        }
        /// <summary>
        /// Checking writes Bezier; unchecking or an unset value writes None, not another method, so
        /// clearing this box turns interpolation off.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == System.Windows.DependencyProperty.UnsetValue)
            {
                return SelleVan.Editing.InterpolateMethod.None;
            }
            if ((bool)value)
            {
                return SelleVan.Editing.InterpolateMethod.Bezier;
            }
            else
            {
                return SelleVan.Editing.InterpolateMethod.None;
            }
        }
        #endregion
    }
}

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Animation's IsChecked property relative to the Linear method;
    /// Converter to set the IsChecked property in accordance to the InterpolateMethod property 
    /// </summary>
    public class LinearInterpolateMethodIsCheckedConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Checked only when the value is Linear; an unset value gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == System.Windows.DependencyProperty.UnsetValue)
            {
                return null;
            }
            return (SelleVan.Editing.InterpolateMethod)value == SelleVan.Editing.InterpolateMethod.Linear;
        }
        /// <summary>
        /// Checking writes Linear; unchecking or an unset value writes None.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == System.Windows.DependencyProperty.UnsetValue)
            {
                return SelleVan.Editing.InterpolateMethod.None;
            }
            if ((bool)value)
            {
                return SelleVan.Editing.InterpolateMethod.Linear;
            }
            else
            {
                return SelleVan.Editing.InterpolateMethod.None;
            }
        }
        #endregion
    }
}
