/*
 * Decides and applies the movie settings for the current title. The first-time checks derive a
 * DropZoneTimelineSetting from the given assets and store it in
 * TimelineSetting.FirstTimelineSetting or LimitedTLSetting.FirstLimitedTLSetting.
 * ChangeMovieOption then builds a MovieSetting through TimelineSetting.SetTimeline or
 * LimitedTLSetting.SetTimeline, chosen by the project's movie type, and applies it.
 * previousSetting and the static flags are shared by every caller, so the order of the first-time
 * checks, ChangeMovieOption and ChangeMovieOptionFirstTime matters. Exceptions in the apply paths
 * are logged and swallowed, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleVan.Common;
using SelleVan.MovieOption.Interface;
using SelleVan.Editing;
using SelleVan.Assets.Interface;

namespace SelleVan.EditingUI
{
    public static class TimelineSettingHelper
    {
        /// <summary>
        /// Gets a value indicating whether this instance is portrait video project.
        /// </summary>
        public static bool IsPortraitVideoProject
        {
            get
            {
                // All conditions must hold: a current view solution with a setting, a 9:16 aspect
                // ratio, and a resolution that reports itself as portrait video. A 9:16 ratio
                // alone is not enough.
                return (EditingViewSolution.Current != null && EditingViewSolution.Current.Setting != null
                    && EditingViewSolution.Current.Setting.AspectRatio.Is9x16 && EditingViewSolution.Current.Setting.Resolution.IsPortraitVideo);
            }
        }

        /// <summary>
        /// Gets or sets a value determining that the timeline settings are changed by e.g. user selecting the edit portrait video button.
        /// </summary>
        public static bool IsFromEditPortraitVideoButton { get; set; }

        /// <summary>
        /// Gets or sets a value used to rollback the latest Setting change (that will be reflected on MovieOption update).
        /// </summary>
        public static bool IsRollbackSetting { get; set; }

        /// <summary>
        /// Gets or sets a value indicating that the setting has been changed by user manually
        /// </summary>
        public static bool IsSettingChangedByUser { get; set; }

        /// <summary>
        /// Holds what the last applied ChangeMovieOption returned, wrapped in a new MovieSetting,
        /// for RollbackLatestSetting to restore. It stays null until the first applied change.
        /// </summary>
        private static MovieSetting previousSetting;

        /// <summary>
        /// Change movie option
        /// </summary>
        public static void ChangeMovieOption()
        {
            // Stays false when SetTimeline declines or throws; then nothing is applied and
            // previousSetting keeps its old value.
            bool loop = false;
            try
            {
                // Any open modeless dialog is asked to close before the new setting is built and
                // applied.
                AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);

                MovieSetting setting = new MovieSetting();
                TitleOptions pSetting = EditingSolution.Manager.CurrentTitle.ProjectOption;
                // A missing project option or a timeline movie uses the full timeline rules; every
                // other movie type goes through LimitedTLSetting.
                if (pSetting == null || pSetting.MovieType == OptionsMovieType.TimelineMovie)
                {
                    // Starts from the current view setting and returns the built setting through
                    // the ref parameter; the bool result decides whether it is applied.
                    loop = TimelineSetting.SetTimeline(EditingViewSolution.Current.Setting, false, null, pSetting, ref setting);
                }
                else
                {
                    loop = LimitedTLSetting.SetTimeline(EditingViewSolution.Current.Setting, false, null, pSetting, ref setting);
                }
                if (loop)
                {
                    previousSetting = new MovieSetting(EditingSolution.Manager.SetMovieSetting(setting));
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the caller gets no signal that the setting was not
                // changed.
                NVTrace.ExceptionOutput(ex);
            }
        }

        /// <summary>
        /// Gets the screen view type that fits the given setting.
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public static ScreenViewType CheckWideScreen(IMovieSetting setting)
        {
            // Checks run in order, so a 4:3 or 16:9 ratio wins over the resolution. A 9:16 ratio
            // maps to portrait only with a portrait resolution; otherwise the width/height ratio
            // is compared with the threshold. For example, 1280x960 gives 1.33 and stays standard,
            // while 2048x1080 gives about 1.90 and is wide. A zero height with a positive width
            // divides to positive infinity, which counts as wide.
            if (setting.AspectRatio.Is4x3)
            {
                return ScreenViewType.astvStandard;
            }
            else if (setting.AspectRatio.Is16x9)
            {
                return ScreenViewType.astvWide;
            }
            else if (setting.AspectRatio.Is9x16 && setting.Resolution.IsPortraitVideo)
            {
                return ScreenViewType.astvPortrait;
            }
            else if (((double)setting.Resolution.Width / (double)setting.Resolution.Height) > 1.5555555555555554)
            {
                return ScreenViewType.astvWide;
            }
            return ScreenViewType.astvStandard;
        }

        /// <summary>
        /// Try to make movie option with given default setting and project setting.
        /// </summary>
        /// <param name="defaultSetting">The default setting.</param>
        /// <param name="projectSetting">The project setting.</param>
        /// <returns></returns>
        public static bool MakeMovieOption(TitleOptions defaultSetting, TitleOptions projectSetting)
        {
            // Returned unchanged when SetTimeline declines or anything throws, so false covers
            // both outcomes.
            bool loop = false;
            try
            {
                MovieSetting setting = new MovieSetting();

                // A null projectSetting takes the timeline branch with no movie name.
                if (projectSetting == null || projectSetting.MovieType == OptionsMovieType.TimelineMovie)
                {
                    // Both branches reset IsProject to false before building.
                    TimelineSetting.IsProject = false;
                    // Starts from an empty MovieSetting that carries only the project's movie
                    // name, with the given default and project options as further inputs.
                    loop = TimelineSetting.SetTimeline(new MovieSetting
                    {
                        MovieName = projectSetting != null ? projectSetting.MovieName : null
                    }, true, defaultSetting, projectSetting, ref setting);
                }
                else
                {
                    TimelineSetting.IsProject = false;
                    // projectSetting cannot be null here, because the null case took the first
                    // branch.
                    loop = LimitedTLSetting.SetTimeline(new MovieSetting
                    {
                        MovieName = projectSetting.MovieName
                    }, true, defaultSetting, projectSetting, ref setting);
                }

                if (loop)
                {
                    // do not use this method "SetMovieSetting", we should set later.
                    EditingSolution.Manager.Loader.PreSetting(setting, projectSetting);
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
            return loop;
        }

        /// <summary>
        /// Rollbacks the latest setting.
        /// </summary>
        public static bool RollbackLatestSetting()
        {
            try
            {
                // Reapplies only when a previous setting exists and differs from the current one,
                // so an unchanged state causes no SetMovieSetting call. The method returns true
                // even when it logged an exception.
                if (previousSetting != null && !EditingViewSolution.Current.Setting.IsSame(previousSetting))
                {
                    EditingSolution.Manager.SetMovieSetting(previousSetting);
                }
            }
            catch (Exception exception)
            {
                NVTrace.ExceptionOutput(exception);
            }
            return true;
        }

        /// <summary>
        /// Determines whether [is setting compatible] [the specified movie setting].
        /// </summary>
        /// <param name="movieSetting">The movie setting.</param>
        /// <param name="projectSetting">The project setting.</param>
        /// <returns>
        ///   <c>true</c> if [is setting compatible] [the specified movie setting]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSettingCompatible(IMovieSetting movieSetting, TitleOptions projectSetting)
        {
            // Timeline movies, a missing project option and a null movie setting are always
            // compatible. Otherwise the setting is run through the limited conversion and counts
            // as compatible only if it comes back the same.
            if (projectSetting == null || projectSetting.MovieType == OptionsMovieType.TimelineMovie || movieSetting == null)
            {
                return true;
            }
            IMovieSetting setting = GetNewEditSettings(movieSetting, projectSetting);
            if (movieSetting.IsSame(setting))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// For timeline movies, the same instance comes back unchanged. Otherwise a
        /// LimitedTLSetting for the project tries to adopt the given setting and converts it back,
        /// and it is disposed when the using block ends.
        /// </summary>
        public static IMovieSetting GetNewEditSettings(IMovieSetting movieSetting, TitleOptions projectSetting)
        {
            if (projectSetting == null || projectSetting.MovieType == OptionsMovieType.TimelineMovie)
            {
                return movieSetting;
            }
            else
            {
                using (LimitedTLSetting limited = new LimitedTLSetting(projectSetting))
                {
                    limited.TrySetMovieSettings(movieSetting);
                    return limited.ConvertToAVSettings();
                }
            }
        }

        public static void CheckTimelineSettingFirstTime(List<VisualItem> addItems,
            bool isChangeMovieOptionLater = false, bool isFromContentPageWithItem = false)
        {
            // Forwards to the AssetId overload only while the first-time setting is still pending
            // and the user has not changed the setting.
            if (addItems != null && addItems.Count > 0)
            {
                if (TimelineSetting.IsFirstTimelineSetting && !IsSettingChangedByUser)
                {
                    bool enterCheck = false;
                    bool hasDropZone = false;
                    IList<AssetId> items = new List<AssetId>();
                    // Items with an asset id are collected, and any one whose type is not None
                    // makes the check run. The first drop zone without an asset id empties the
                    // list and stops the scan, so the forward call gets an empty list with
                    // isCompositeObject true. For example, [video, drop zone, image] forwards no
                    // assets, only the composite flag.
                    foreach (VisualItem item in addItems)
                    {
                        if (item.AssetID != null)
                        {
                            items.Add(item.AssetID);
                            if (item.AssetID.Type != AssetType.None)
                            {
                                enterCheck = true;
                            }
                        }
                        else if (item.AssetType == AssetType.DropZone)
                        {
                            hasDropZone = true;
                            enterCheck = true;
                            items.Clear();
                            break;
                        }
                    }

                    if (enterCheck)
                    {
                        CheckTimelineSettingFirstTime(items, isChangeMovieOptionLater, isFromContentPageWithItem, hasDropZone);
                    }
                }
            }
        }

        public static void CheckTimelineSettingFirstTime(IList<AssetId> addItems,
            bool isChangeMovieOptionLater = false, bool isFromContentPageWithItem = false, bool isCompositeObject = false, bool isPortraitVideoProject = false)
        {
            // Outside the portrait case, the guards require assets or a composite object, a
            // pending first-time flag, no user change, and a timeline movie project. The flag is
            // cleared before the last check, so a later call does nothing even if this one returns
            // early.
            if (!isPortraitVideoProject)
            {
                if ((!isCompositeObject && (addItems == null || addItems.Count <= 0)) || !TimelineSetting.IsFirstTimelineSetting || IsSettingChangedByUser)
                {
                    return;
                }
                TitleOptions projectSetting = EditingSolution.Manager.CurrentTitle.ProjectOption;
                if (projectSetting != null && projectSetting.MovieType != OptionsMovieType.TimelineMovie)
                {
                    return;
                }
                TimelineSetting.IsFirstTimelineSetting = false;
                if (isFromContentPageWithItem)
                {
                    IsSettingChangedByUser = true;
                }
                TimelineSetting movieSetting = TimelineSetting.GetTimelineSetting(EditingViewSolution.Current.Setting);

                // Only a missing setting or the untouched 16:9 576p setting is replaced; for
                // example, a 4:3 or 720p timeline ends the check here.
                if (movieSetting != null && (movieSetting.AspectRatio != VideoRatio.Ratio_16x9 || movieSetting.Resolution != VideoResolution.Resolution_576p))
                {
                    return;
                }
            }

            AssetType type = AssetType.None;
            // Starts below any real clip, with an area of (-1)*(-1)=1, so the first video with a
            // larger area always replaces it.
            VMDResolution maxRes = VMDResolution.FromInt(-1, -1);
            double maxFrameRate = -1;
            VMDAspectRatio? singleClipAspectRatio = null;
            if (!isPortraitVideoProject)
            {
                // Every item adds its type flags, but only video items affect resolution, frame
                // rate and aspect ratio. The largest pixel area picks the resolution and aspect
                // ratio, while the frame rate is the highest seen, so they can come from different
                // clips: 1920x1080 at 30 and 1280x720 at 60 give 1920x1080 at 60. The portrait
                // path skips this loop, so addItems may be null there.
                foreach (AssetId item in addItems)
                {
                    type |= item.Type;
                    if ((item.Type & AssetType.Video) != 0)
                    {
                        double itemFrameRate = item.MediaAsset.FrameRate.DoubleValue;
                        if (itemFrameRate > maxFrameRate)
                        {
                            maxFrameRate = itemFrameRate;
                        }

                        if (item.MediaAsset.Resolution.Width * item.MediaAsset.Resolution.Height > maxRes.Width * maxRes.Height)
                        {
                            maxRes = item.MediaAsset.Resolution;
                            singleClipAspectRatio = item.MediaAsset.AspectRatio;
                        }
                    }
                }
            }

            DropZoneTimelineSetting first = new DropZoneTimelineSetting();
            if (isPortraitVideoProject)
            {
                // The portrait request is fixed to 1080x1920 at 9:16, whatever assets were passed.
                first.AspectRatio = VMDAspectRatio.From9x16();
                first.Resolution = VMDResolution.FromInt(1080, 1920);
                first.IsPortraitVideoProject = true;
            }
            else if (isCompositeObject || ((((type & AssetType.Audio) == AssetType.None) && ((type & AssetType.Video) == AssetType.None) && ((type & AssetType.Image) == AssetType.None)) && ((type & AssetType.DVD) == AssetType.None)))
            {
                // Reached for a composite object, or when no audio, video, image or DVD flag was
                // seen; the setting falls back to 720x576 at 16:9.
                first.AspectRatio = VMDAspectRatio.From16x9();
                first.Resolution = VMDResolution.FromInt(720, 576);
            }
            else if ((((type & AssetType.BDVideo) != 0) || ((type & AssetType.BDMenu) != 0)) && maxRes.Width <= 1920)
            {
                // Blu-ray video or menu content at most 1920 wide gets 1920x1080 at 16:9; wider
                // content is handled by the later branches.
                first.Resolution = VMDResolution.FromInt(1920, 1080);
                first.AspectRatio = VMDAspectRatio.From16x9();
            }
            else if (((((type & AssetType.BDVideo) == AssetType.None) && ((type & AssetType.Video) == AssetType.None)) && (((type & AssetType.DVDVideo) != AssetType.None) || ((type & AssetType.DVDMenu) != AssetType.None))))
            {
                // DVD video or menu content with no Blu-ray video or other video flag gets 720x480
                // at 4:3.
                first.Resolution = VMDResolution.FromInt(720, 480);
                first.AspectRatio = VMDAspectRatio.From4x3();
            }
            else
            {
                // Resolution is set only when a video clip was found, but FrameRate is always set,
                // from -1 when there was none.
                if (maxRes.Width > 0)
                {
                    first.Resolution = maxRes;
                }
                first.FrameRate = VMDFrameRate.FromDouble(maxFrameRate);
                if (singleClipAspectRatio != null)
                {
                    first.AspectRatio = singleClipAspectRatio.Value;
                }
            }

            // The result is stored even when applying is deferred; with isChangeMovieOptionLater
            // it stays set until ChangeMovieOptionFirstTime applies and clears it.
            TimelineSetting.FirstTimelineSetting = first;
            if (!isChangeMovieOptionLater)
            {
                ChangeMovieOption();
                // Cleared right after the apply, so ChangeMovieOptionFirstTime finds nothing
                // pending.
                TimelineSetting.FirstTimelineSetting = null;
            }
        }

        public static void CheckLimitedTLSettingFirstTime(List<VisualItem> addItems,
            bool isChangeMovieOptionLater = false, bool isFromContentPageWithItem = false)
        {
            // Uses the same collection rules as the timeline overload, but it is gated only on
            // LimitedTLSetting.IsFirstLimitedTLSetting; IsSettingChangedByUser does not block it.
            if (addItems != null && addItems.Count > 0 && LimitedTLSetting.IsFirstLimitedTLSetting)
            {
                bool enterCheck = false;
                bool hasDropZone = false;
                IList<AssetId> items = new List<AssetId>();
                foreach (VisualItem item in addItems)
                {
                    if (item.AssetID != null)
                    {
                        items.Add(item.AssetID);
                        if (item.AssetID.Type != AssetType.None)
                        {
                            enterCheck = true;
                        }
                    }
                    else if (item.AssetType == AssetType.DropZone)
                    {
                        hasDropZone = true;
                        enterCheck = true;
                        items.Clear();
                        break;
                    }
                }

                if (enterCheck)
                {
                    CheckLimitedTLSettingFirstTime(items, isChangeMovieOptionLater, isFromContentPageWithItem, hasDropZone);
                }
            }
        }

        public static void CheckLimitedTLSettingFirstTime(IList<AssetId> addItems,
            bool isChangeMovieOptionLater = false, bool isFromContentPageWithItem = false, bool isCompositeObject = false)
        {
            // Unlike the timeline version, this has no project-type or current-setting check and
            // no portrait case; the flag is cleared as soon as the guard passes.
            if ((isCompositeObject || (addItems != null && addItems.Count > 0)) && LimitedTLSetting.IsFirstLimitedTLSetting)
            {
                LimitedTLSetting.IsFirstLimitedTLSetting = false;
                AssetType type = AssetType.None;
                VMDResolution maxRes = VMDResolution.FromInt(-1, -1);
                double maxFrameRate = -1;
                VMDAspectRatio? singleClipAspectRatio = null;
                foreach (AssetId item in addItems)
                {
                    type |= item.Type;
                    if ((item.Type & AssetType.Video) != 0)
                    {
                        double itemFrameRate = item.MediaAsset.FrameRate.DoubleValue;
                        if (itemFrameRate > maxFrameRate)
                        {
                            maxFrameRate = itemFrameRate;
                        }

                        if (item.MediaAsset.Resolution.Width * item.MediaAsset.Resolution.Height > maxRes.Width * maxRes.Height)
                        {
                            maxRes = item.MediaAsset.Resolution;
                            singleClipAspectRatio = item.MediaAsset.AspectRatio;
                        }
                    }
                }

                DropZoneTimelineSetting first = new DropZoneTimelineSetting();
                // Uses the same branch order and values as the timeline version, so the same
                // assets give the same first setting.
                if (isCompositeObject || ((((type & AssetType.Audio) == AssetType.None) && ((type & AssetType.Video) == AssetType.None) && ((type & AssetType.Image) == AssetType.None)) && ((type & AssetType.DVD) == AssetType.None)))
                {
                    first.Resolution = VMDResolution.FromInt(720, 576);
                    first.AspectRatio = VMDAspectRatio.From16x9();
                }
                else if ((((type & AssetType.BDVideo) != 0) || ((type & AssetType.BDMenu) != 0)) && maxRes.Width <= 1920)
                {
                    first.Resolution = VMDResolution.FromInt(1920, 1080);
                    first.AspectRatio = VMDAspectRatio.From16x9();
                }
                else if (((((type & AssetType.BDVideo) == AssetType.None) && ((type & AssetType.Video) == AssetType.None)) && (((type & AssetType.DVDVideo) != AssetType.None) || ((type & AssetType.DVDMenu) != AssetType.None))))
                {
                    first.Resolution = VMDResolution.FromInt(720, 480);
                    first.AspectRatio = VMDAspectRatio.From4x3();
                }
                else
                {
                    if (maxRes.Width > 0)
                    {
                        first.Resolution = maxRes;
                    }
                    first.FrameRate = VMDFrameRate.FromDouble(maxFrameRate);
                    if (singleClipAspectRatio != null)
                    {
                        first.AspectRatio = singleClipAspectRatio.Value;
                    }
                }

                LimitedTLSetting.FirstLimitedTLSetting = first;
                if (isFromContentPageWithItem)
                {
                    // Here the user-change flag is set only after the setting has been derived,
                    // and only when the call came from the content page with an item.
                    IsSettingChangedByUser = true;
                }
                if (!isChangeMovieOptionLater)
                {
                    ChangeMovieOption();
                    LimitedTLSetting.FirstLimitedTLSetting = null;
                }
            }
        }

        public static void ChangeMovieOptionFirstTime()
        {
            // Applies whichever deferred first-time settings are pending. When both are set,
            // ChangeMovieOption runs twice, and each setting is cleared after its own run.
            if (TimelineSetting.FirstTimelineSetting != null)
            {
                ChangeMovieOption();
                TimelineSetting.FirstTimelineSetting = null;
            }
            if (LimitedTLSetting.FirstLimitedTLSetting != null)
            {
                ChangeMovieOption();
                LimitedTLSetting.FirstLimitedTLSetting = null;
            }
        }
    }
}
