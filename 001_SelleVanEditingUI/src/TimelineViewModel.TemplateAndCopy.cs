/*
 * Builds and shows the save-template dialog from the media on the current timeline, starts two
 * external helper applications for selected items, and implements copy and cut into a clipboard
 * held per track. SaveTemplate does all its work inside one synchronous dispatcher call. It copies
 * the current movie setting onto the template movie and walks every track backward to collect
 * existing media files. It then builds a placeholder item from a picture-in-picture definition and
 * shows a modal dialog before cleaning up. CopyItems and CutItems share _leftCopyTime, _copyItems,
 * _copyKeyframes and _copyFormat. GetKeyFrameSelectedEffectItem decides whether keyframes or whole
 * items are captured, and CopyForCrossTransition carries crossfades whose neighbour is also
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.Xml.Serialization;
using System.IO;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Assets;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;
using SelleVan.MovieOption.Interface;
using System.Windows.Controls;
using System.Xml;
using System.Windows.Shapes;
using SelleVan.AssetsManager;

namespace SelleVan.EditingUI
{
    public partial class TimelineViewModel : TreeViewItemViewModel, IMagneticObject<long>, IMovieView
    {
        /// <summary>
        /// Gathers the files used on the previewed timeline, prepares a placeholder item sized to
        /// the movie's aspect ratio, and hands all of it to a modal SaveTemplateDialog; returns
        /// only after that dialog closes.
        /// </summary>
        public void SaveTemplate()
        {
            // The flag stays set for the whole dispatcher call and is cleared only after Invoke
            // returns, so other members can tell that the template dialog is running.
            _isCopyTemplate = true;
            // Invoke blocks until the delegate finishes, so the view model, dialog and cleanup
            // below all run on the UI thread before SaveTemplate returns.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // A fresh media view model per call becomes the dialog's DataContext and is
                // disposed once the dialog closes.
                _placeholderMediadataVM = new MediaDataViewModel(null, false);
                _placeholderMediadataVM.ViewMode = AssetsViewMode.ThumbnailMode;

                // Files are gathered from the timeline the preview is playing, while the
                // placeholder is parsed against the template movie's timeline.
                Timeline tmpCurrentTimeline = ((PreviewViewModel)EditingViewSolution.PreivewView.MainPlayback).CurrentTimeline;
                var timeline = EditingSolution.Manager.CurrentTitle.TemplateMovie.Movie as Timeline;

                EditItem AdvMovie = EditingSolution.Manager.CurrentTitle.TemplateMovie;
                IMovieSetting oldSetting = AdvMovie.Setting;
                // The template movie gets a new setting copied from the current movie, and
                // listeners get both the old and new settings so they can react to the switch.
                AdvMovie.Setting = new MovieSetting(EditingSolution.Manager.CurrentTitle.AdvMovie.Setting) as IMovieSetting;
                EditingSolution.GetEvent<MovieOptionChangedEvent>().Publish(new MovieOptionChangedEventArgs(oldSetting, AdvMovie.Setting));

                GetAllTracks();

                VideoRatio templateRatio = GetCurrentAdvMovieAR();

                // The three counters count matching timeline items, not distinct files: a video
                // used twice adds 2 to _tlVideoFiles but appears once in the sorted set
                // _tlFileList.
                _tlVideoFiles = 0;
                _tlPictureFiles = 0;
                _tlAudioFiles = 0;
                GetAllTracks();

                _tlFileList = new SortedSet<string>();
                // Files nested inside placeholder proxies are kept apart here so they reach the
                // dialog separately and are not handed to the media view model below.
                ISet<string> allMediaFiles = new SortedSet<string>();
                // Each track is walked from its last item back to its first via GetLastItem and
                // GetPreviousItem; the loop stops when the previous item is null or not a
                // VisualItem.
                foreach (Track track in tmpCurrentTimeline.AllTimelineTracks)
                {

                    if (track is VideoTrack)
                    {
                        // Video and image items count only when their file still exists on disk,
                        // so missing media is left out of both the counts and the list.
                        VisualItem lastItem = track.GetLastItem() as VisualItem;
                        while (lastItem != null)
                        {
                            if (lastItem is VideoItem)
                            {
                                // Video items are tested before the placeholder and composite
                                // branches, so each item lands in the first branch whose type it
                                // matches.
                                string filePath = (lastItem as MediaItem).FullName;
                                if (File.Exists(filePath))
                                {
                                    _tlVideoFiles++;
                                    _tlFileList.Add(filePath);
                                }
                            }
                            else if (lastItem is ImageItem)
                            {
                                if (File.Exists((lastItem as MediaItem).FullName))
                                {
                                    _tlPictureFiles++;
                                    _tlFileList.Add((lastItem as MediaItem).FullName);
                                }
                            }
                            else if (lastItem is PlaceholderItem)
                            {
                                // A placeholder's proxy is treated as a composite whose nested
                                // items are media items; their existing files go only to
                                // allMediaFiles, and any exception while reading them is swallowed
                                // so the walk goes on.
                                PlaceholderItem holderItem = lastItem as PlaceholderItem;
                                try
                                {
                                    if (holderItem.ProxyItem != null)
                                    {
                                        foreach (var proxyHolders in ((CompositeItem)holderItem.ProxyItem).NestedItems)
                                        {
                                            string proxyMediaFilePath = (proxyHolders as MediaItem).FullName;
                                            if (File.Exists(proxyMediaFilePath))
                                            {

                                                allMediaFiles.Add(proxyMediaFilePath);
                                            }
                                        }
                                    }
                                }
                                catch (Exception exp)
                                {

                                }
                            }
                            else if (lastItem is CompositeItem)
                            {
                                // For composites only direct children that are placeholders are
                                // examined, using the same proxy rule as above; other nested
                                // children are not collected.
                                var childItems = (lastItem as CompositeItem).NestedItems;

                                if (childItems != null)
                                {
                                    foreach (var childItem in childItems)
                                    {

                                        if (childItem != null && childItem is PlaceholderItem)
                                        {
                                            PlaceholderItem holderItem = childItem as PlaceholderItem;
                                            try
                                            {
                                                if (holderItem.ProxyItem != null)
                                                {
                                                    foreach (var proxyHolders in ((CompositeItem)holderItem.ProxyItem).NestedItems)
                                                    {
                                                        string proxyMediaFilePath = (proxyHolders as MediaItem).FullName;
                                                        if (File.Exists(proxyMediaFilePath))
                                                        {

                                                            allMediaFiles.Add(proxyMediaFilePath);
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception exp)
                                            {

                                            }
                                        }
                                    }
                                }
                            }

                            lastItem = track.GetPreviousItem(lastItem) as VisualItem;
                        }

                        // The audio track linked to a video track is walked as well, so audio
                        // attached to video lines is included.
                        AudioTrack linkTrack = ((VideoTrack)track).AudioTrack;
                        if (linkTrack != null)
                        {
                            VisualItem linkLastItem = linkTrack.GetLastItem() as VisualItem;
                            while (linkLastItem != null)
                            {
                                // An audio item with a LinkedItem belongs to a video item already
                                // walked, so only unlinked audio is added and counted here.
                                if ((((SourceItem)(linkLastItem as MediaItem)).LinkedItem) == null)
                                {
                                    _tlFileList.Add((linkLastItem as MediaItem).FullName);
                                    _tlAudioFiles++;
                                }
                                linkLastItem = linkTrack.GetPreviousItem(linkLastItem) as VisualItem;
                            }
                        }
                    }
                    else if (track is AudioTrack)
                    {
                        // Standalone audio tracks add every item whose file exists, with the same
                        // dedupe through the sorted set.
                        VisualItem lastItem = track.GetLastItem() as VisualItem;
                        while (lastItem != null)
                        {
                            string tmpFileName = (lastItem as MediaItem).FullName;
                            if (File.Exists(tmpFileName))
                            {
                                _tlFileList.Add(tmpFileName);
                                _tlAudioFiles++;
                            }
                            lastItem = track.GetPreviousItem(lastItem) as VisualItem;
                        }
                    }
                    else if (track is EffectTrack)
                    {
                        VisualItem lastItem = track.GetLastItem() as VisualItem;
                        while (lastItem != null)
                        {
                            lastItem = track.GetPreviousItem(lastItem) as VisualItem;
                        }
                    }
                }

                // The media view model receives the list before placeholder-nested files are
                // merged, so those files show in the dialog's file list but not in the view
                // model's media.
                string[] array = _tlFileList.ToArray<string>();
                _placeholderMediadataVM.AddMediaFiles(array, false);

                // Merging after the hand-off also dedupes: a file both on the timeline and inside
                // a placeholder stays a single entry.
                foreach (string str in allMediaFiles)
                {
                    _tlFileList.Add(str);
                }

                // The executable's full path is cut at its last backslash to get its folder, e.g.
                // C:\App\x.exe gives C:\App, which also becomes the process's current directory.
                string currentDir = Process.GetCurrentProcess().MainModule.FileName;
                int pos = currentDir.LastIndexOf("\\");
                string rootFolder = currentDir.Substring(0, pos);
                Directory.SetCurrentDirectory(rootFolder);
                // Both resource files are chosen by the ratio's string form, so each supported
                // ratio needs its own background image and placeholder definition in the
                // application folder.
                string backgroundFile = rootFolder + @"\Background-001_" + templateRatio.ToString() + ".png";
                string placeholderFile = rootFolder + @"\Effect\Placeholders\placeholder_" + templateRatio.ToString() + ".npip";

                VMDResolution resolution = EditingSolution.Manager.CurrentTitle.AdvMovie.Setting.Resolution;
                VMDAspectRatio aspectRatio = EditingSolution.Manager.CurrentTitle.AdvMovie.Setting.AspectRatio;
                // The display ratio is the pixel ratio scaled by pixel shape; for 1920x1080 with
                // square pixels (1:1) it is 1920/1080, about 1.78.
                Size pixelRatio = GetPixelAspectRatio(resolution.Width, resolution.Height, aspectRatio.ToAspectRatio());
                _placeholderAspectRatio = ((double)resolution.Width * pixelRatio.Width) / (resolution.Height * pixelRatio.Height);

                // The timeline's duration is a frame count, converted to a time duration with the
                // current frame rate before it is passed to the parser.
                long movieDuration = RefTime.FrameCountToDuration(tmpCurrentTimeline.Duration, EditingViewSolution.Current.Setting.FrameRate.DoubleValue);
                // The parser returns groups of visual items; they are flattened into one list in
                // enumeration order.
                var dict = PiPHelper.ParsePIPWizard(placeholderFile, backgroundFile, movieDuration, 0, timeline);
                List<VisualItem> items = new List<VisualItem>();
                if (dict != null)
                {
                    foreach (var pair in dict)
                    {
                        foreach (VisualItem item in pair.Value)
                        {
                            items.Add(item);
                        }
                    }
                }

                // Only the first parsed item is used as the placeholder and passed to the dialog.
                _placeholderItem = items[0];

                // If the placeholder carries the custom effect with this fixed id, it is removed
                // before the dialog receives the item.
                EffectItem customEffect = (_placeholderItem as PlaceholderItem).GetCustomEffect(new Guid("4B7C951A-36D3-4e5f-83B8-0EC324AE75CC"));
                if (customEffect != null)
                {
                    (_placeholderItem as PlaceholderItem).RemoveCustomEffect(customEffect);
                }

                // The dialog gets the current movie's timeline plus every collected list, count
                // and the placeholder ratio computed above.
                _templateDlg = new SaveTemplateDialog(EditingSolution.Manager.CurrentTitle.AdvMovie.Movie as Timeline,
                    this, _placeholderItem, _tlFileList, _placeholderAspectRatio, _tlVideoFiles,
                    _tlPictureFiles, _tlAudioFiles, allMediaFiles);

                _templateDlg.DataContext = _placeholderMediadataVM;
                // ShowDialog is modal, so the cleanup below runs only after the user closes the
                // dialog.
                _templateDlg.ShowDialog();

                // Disposal and clearing the template library's media category leave nothing from
                // this run behind for the next SaveTemplate call.
                if (_placeholderMediadataVM != null)
                {
                    _placeholderMediadataVM.Dispose();
                }

                (EditingSolution.Manager.CurrentTitle.TemplateMovie.Library as Library).MediaCategory.ClearMediaFiles();

            });

            // Reached only after the synchronous Invoke has returned.
            _isCopyTemplate = false;

        }

        /// <summary>
        /// Passes image paths to an external application through a generated XML file; if that
        /// application's path is not found, it runs a license check and then starts a separate
        /// downloader instead.
        /// </summary>
        public void PhotoSnapItems(List<string> fPaths = null)
        {
            // With no paths given, the current selection is used; the foreach casts each selected
            // entry to ImageItemViewModel, so the selection is expected to hold image items only.
            if (fPaths == null)
            {
                fPaths = new List<string>();
                foreach (ImageItemViewModel item in SelectItems)
                {
                    fPaths.Add((item.DataModel as ImageItem).FullName);
                }
            }
            // Records a usage event before anything is started, so it fires even when the
            // application is missing.
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Open PhotoSnap", "General", "Editing screen");
            // An empty path means the application could not be located, which sends control to the
            // else branch.
            string appPath = EllemexSolution.Instance.GetEllemexApplicationPath((Ellemex.License.EllemexApplicationId)418);
            // If license and photosnap installed
            if (!String.IsNullOrEmpty(appPath))
            {
                // Prepare Xml content
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // The root carries the XML Schema namespace attributes, followed by a
                // calling-program section and a list of files.
                System.Xml.XmlElement rootNode = (System.Xml.XmlElement)doc.AppendChild(doc.CreateElement("ImportedCollectionFileInfo"));
                rootNode.SetAttribute("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
                rootNode.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                XmlNode callingProgramInfoNode = rootNode.AppendChild(doc.CreateElement("CallingProgramInfo"));
                callingProgramInfoNode.AppendChild(doc.CreateElement("Platform")).InnerText = "Desktop";
                callingProgramInfoNode.AppendChild(doc.CreateElement("AllowToDelete")).InnerText = "true";
                // Version, launch path and content folder describe the current process so the
                // receiving application can identify its caller.
                callingProgramInfoNode.AppendChild(doc.CreateElement("Version")).InnerText = Process.GetCurrentProcess().MainModule.FileVersionInfo.FileVersion.ToString();
                callingProgramInfoNode.AppendChild(doc.CreateElement("ProgramName")).InnerText = "Ellemex Video";
                callingProgramInfoNode.AppendChild(doc.CreateElement("LaunchPathOrUri")).InnerText = Process.GetCurrentProcess().MainModule.FileName;
                callingProgramInfoNode.AppendChild(doc.CreateElement("ContentFolder")).InnerText = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

                XmlNode fileListNode = rootNode.AppendChild(doc.CreateElement("ImportedFileList"));
                // Each path becomes an ImportedFile element in the order given; duplicates are not
                // removed.
                foreach (string file in fPaths)
                {
                    XmlNode fileNode = fileListNode.AppendChild(doc.CreateElement("ImportedFile"));
                    fileNode.AppendChild(doc.CreateElement("FilePath")).InnerText = file;
                }
                Console.WriteLine(doc.OuterXml);
                // A new GUID as the file name gives every call its own XML file in the app data
                // folder, so concurrent launches do not overwrite each other.
                Guid fileId = Guid.NewGuid();
                string fileName = String.Concat(fileId.ToString(), ".xml");

                string xmlFilePath = System.IO.Path.Combine(AppData.AppDataFolder, fileName);

                doc.Save(xmlFilePath);

                if (File.Exists(xmlFilePath))
                {
                    string applicationPath = appPath;
                    if (!string.IsNullOrEmpty(applicationPath))
                    {
                        if (File.Exists(applicationPath))
                        {
                            // The saved file's path is quoted after -icf so a path with spaces
                            // stays one argument.
                            string argument = "-icf" + " " + "\"" + xmlFilePath + "\"";
                            System.Diagnostics.Process.Start(applicationPath, argument);
                        }
                    }
                }
            }
            else
            {
                // 呼出 PL Center 下载 LA
                bool appAllowed = LicenseHelper.IsApplicationAllowed((Ellemex.License.EllemexApplicationId)418);
                // Without an allowed license, a message is shown and nothing is downloaded or
                // started.
                if (!appAllowed)
                {
                    LicenseHelper.CheckAndShowApplicationMessage((Ellemex.License.EllemexApplicationId)418,
                        AppSolution.MainWindowHandle, ref appAllowed);
                    return;
                }

                // 开始下载
                string appPath1 = EllemexSolution.Instance.GetEllemexApplicationPath((Ellemex.License.EllemexApplicationId)213);

                // The downloader starts only if its executable exists; it gets a JSON-like
                // argument asking it to open its update page for the same application id used
                // above.
                if (!string.IsNullOrEmpty(appPath1) && File.Exists(appPath1))
                {
                    string downLoadParams = String.Concat("\"--ns-arguments={'type':'open', 'page':'update','appid':'", 418, "'}\"");
                    System.Diagnostics.Process.Start(appPath1, downLoadParams);
                }
            }
        }

        /// <summary>
        /// Opens the given video in an external tracking application, or starts the downloader if
        /// that application is absent; anything that is not a VideoItem is ignored.
        /// </summary>
        public void TrakcerItem(VisualItem model)
        {
            if (!(model is VideoItem))
                return;

            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Open motion tracker", "General", "Editing screen");
            // A license limit of zero or less stops the method after the usage event has been
            // recorded.
            if (LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.Motion_Tracker, true, true) <= 0)
            {
                return;
            }

            string appPath = EllemexSolution.Instance.GetEllemexApplicationPath((Ellemex.License.EllemexApplicationId)420);
            if (!String.IsNullOrEmpty(appPath) && File.Exists(appPath))
            {
                // The video path and this process's id are both quoted, so the started application
                // receives the file and the id of its parent.
                string filePath = string.Format(@"-openvideo:""{0}"" -parentId:""{1}""",
                    (model as VideoItem).FullName, Process.GetCurrentProcess().Id);
                System.Diagnostics.Process.Start(appPath, filePath);
            }
            else
            {
                // go to download
                string appPath1 = EllemexSolution.Instance.GetEllemexApplicationPath((Ellemex.License.EllemexApplicationId)213);
                // Same fallback as in PhotoSnapItems: the downloader is started only when its
                // executable exists.
                if (!string.IsNullOrEmpty(appPath1) && File.Exists(appPath1))
                {
                    string downLoadParams = String.Concat("\"--ns-arguments={'type':'open', 'page':'update','appid':'", 326, "'}\"");
                    System.Diagnostics.Process.Start(appPath1, downLoadParams);
                }
            }
        }

        /// <summary>
        /// Returns the effect whose selected keyframes should be copied, or null when whole items
        /// should be copied instead.
        /// </summary>
        private EffectItemViewModel GetKeyFrameSelectedEffectItem()
        {
            // Keyframe mode is considered only with one or two selected items; larger selections
            // always mean item copy.
            if (SelectItems.Count <= 2)
            {
                foreach (VisualItemViewModel itemVM in SelectItems)
                {
                    EffectItemViewModel effectVM = itemVM as EffectItemViewModel;
                    SourceItemViewModel sourceVM = itemVM as SourceItemViewModel;
                    // A directly selected effect qualifies only if it is selected, its content is
                    // selected and it has a selected keyframe; the first such match in selection
                    // order wins.
                    if (effectVM != null && effectVM.IsSelected && effectVM.IsSelectedContent && effectVM.HasSelectedKeyFrame)
                    {
                        return effectVM;
                    }
                    else if (sourceVM != null)
                    {
                        // For a source item, its aggregate effects are searched with the same
                        // three conditions, so a keyframe picked on an effect attached to a clip
                        // also counts.
                        foreach (EffectItemViewModel effect in sourceVM.ReadOnlyAggregateEffects)
                        {
                            if (effect.IsSelected && effect.IsSelectedContent && effect.HasSelectedKeyFrame)
                            {
                                return effect;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Fills the clipboard with either clones of the selected items, grouped by parent track,
        /// or the selected keyframes of one effect, depending on GetKeyFrameSelectedEffectItem.
        /// </summary>
        public void CopyItems()
        {
            // The earliest selected start becomes the origin: items at 500 and 800 are stored at 0
            // and 300, keeping their spacing for a later paste.
            _leftCopyTime = SelectItems.Min(item => item.StartTime);
            // Both stores are cleared before any license check, so a copy that returns early still
            // leaves the clipboard empty.
            _copyItems.Clear();
            _copyKeyframes.Clear();
            EffectItemViewModel keyFrameEffect = GetKeyFrameSelectedEffectItem();
            // _copyFormat records which of the two stores holds the current content.
            _copyFormat = keyFrameEffect == null ? CopyFormat.Items : CopyFormat.KeyFrames;

            if (_copyFormat == CopyFormat.Items)
            {
                // Item copy requires a positive Copy_Cut limit.
                if (LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.Copy_Cut, false, true) <= 0)
                {
                    return;
                }

                // Pairs up clones of linked items: the first half of a pair is stored under its
                // own view model until its partner arrives.
                Dictionary<SourceItemViewModel, SourceItem> sourceLinkPair = new Dictionary<SourceItemViewModel,SourceItem>();
                foreach (VisualItemViewModel itemVM in SelectItems)
                {
                    // Each item is cloned, so later edits to the timeline do not change what was
                    // copied.
                    VisualItem item = itemVM.DataModel.Clone() as VisualItem;
                    if (itemVM is SourceItemViewModel && (itemVM as SourceItemViewModel).LinkedItem != null)
                    {
                        SourceItemViewModel linkedItem = (itemVM as SourceItemViewModel).LinkedItem;
                        // When the partner of a stored item is reached, the two clones are linked
                        // to each other and the entry is removed; an item whose partner is not
                        // selected stays in the dictionary.
                        if(sourceLinkPair.ContainsKey(linkedItem))
                        {
                             (item as SourceItem).LinkedItem = sourceLinkPair[linkedItem];
                             sourceLinkPair[linkedItem].LinkedItem = item as SourceItem;
                             sourceLinkPair.Remove(linkedItem);
                        }
                        else
                        {
                            sourceLinkPair.Add(itemVM as SourceItemViewModel, item as SourceItem);
                        }
                    }
                    // Runs before StartTime is shifted, because CopyForCrossTransition compares
                    // the clone's times against the original timeline positions.
                    CopyForCrossTransition(SelectItems, itemVM, item);
                    // Transitions are shifted by the same offset as the item so they keep their
                    // position relative to it.
                    item.StartTime -= _leftCopyTime;

                    SourceItem sItem = item as SourceItem;
                    if (sItem != null)
                    {
                        if (sItem.FadeInTransition != null)
                        {
                            TransitionItem trans = sItem.FadeInTransition;
                            trans.StartTime -= _leftCopyTime;
                        }

                        if (sItem.FadeOutTransition != null)
                        {
                            TransitionItem trans = sItem.FadeOutTransition;
                            trans.StartTime -= _leftCopyTime;
                        }
                    }

                    // Clones are grouped by the original parent track's view model, so paste can
                    // put each group back on a matching track.
                    TrackViewModel trackItem = itemVM.ParentTrack;
                    if (_copyItems.ContainsKey(trackItem))
                    {
                        _copyItems[trackItem].Add(item);
                    }
                    else
                    {
                        List<VisualItem> itemList = new List<VisualItem>();
                        itemList.Add(item);
                        _copyItems.Add(trackItem, itemList);
                    }
                }
            }
            else
            {
                // Color adjustment keyframes fall under the Copy_Cut limit; every other effect
                // type falls under the KeyFrames limit below.
                if (keyFrameEffect.EffectType == EffectType.Color_Adjustment &&
                    LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.Copy_Cut, false, true) <= 0)
                {
                    return;
                }

                if (keyFrameEffect.EffectType != EffectType.Color_Adjustment &&
                        LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.KeyFrames, false, true) <= 0)
                {
                    return;
                }
                // Only the selected keyframes of the chosen effect are stored; _copyItems stays
                // empty in this mode.
                _copyKeyframes = keyFrameEffect.GetSelectedKeyFrames();
            }
        }

        /// <summary>
        /// Returns the nearest item on the same track that starts before currentItem, or null;
        /// sorting by start time descending makes the first match the closest.
        /// </summary>
        private static VisualItemViewModel GetPrevousItem(IList<VisualItemViewModel> items, VisualItemViewModel currentItem)
        {
            if (items != null && currentItem != null)
            {
                foreach (VisualItemViewModel item in items.OrderByDescending(item => item.StartTime))
                {
                    if (item.StartTime < currentItem.StartTime && item.ParentTrack == currentItem.ParentTrack)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same search over model items, with the track taken from each item's parent chain instead
        /// of a view model property.
        /// </summary>
        private static VisualItem GetPrevousItem(IList<VisualItem> items, VisualItem currentItem)
        {
            if (items != null && currentItem != null)
            {
                foreach (VisualItem item in items.OrderByDescending(item => item.StartTime))
                {
                    if (item.StartTime < currentItem.StartTime && item.FindParent<Track>() == currentItem.FindParent<Track>())
                    {
                        return item;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Copies crossfade transitions onto the clone only when the neighbouring clip they blend
        /// with is also part of the selection.
        /// </summary>
        private static void CopyForCrossTransition(IList<VisualItemViewModel> selectItems, VisualItemViewModel orginalItemVM, VisualItem copyItem)
        {
            if (selectItems.Count > 0 && orginalItemVM != null && copyItem != null)
            {
                SourceItem copyItemSource = copyItem as SourceItem;
                SourceItem orginalItemSource = orginalItemVM.DataModel as SourceItem;
                if (copyItemSource != null && orginalItemSource != null &&
                    orginalItemSource.FadeInTransition != null && orginalItemSource.FadeInTransition.TransitionType ==
                    TransitionType.Crossfade)
                {
                    // The nearest earlier selected item on the same track is the candidate partner
                    // for this item's fade-in.
                    SourceItemViewModel nextItemVM = GetPrevousItem(selectItems, orginalItemVM) as SourceItemViewModel;
                    // A fade-in starting exactly at the item's start is always cloned, then
                    // downgraded to Image2Image unless the partner ends exactly where this item
                    // begins, e.g. partner 100 plus 200 reaching start 300.
                    if (orginalItemSource.FadeInTransition.StartTime == orginalItemSource.StartTime)
                    {
                        copyItemSource.FadeInTransition = orginalItemSource.FadeInTransition.Clone() as TransitionItem;

                        if (nextItemVM == null
                            || nextItemVM.StartTime + nextItemVM.Duration != orginalItemSource.StartTime
                            || nextItemVM.ParentTrack != orginalItemVM.ParentTrack)
                        {
                            copyItemSource.FadeInTransition.TransitionType = TransitionType.Image2Image;
                        }
                    }
                    else if (nextItemVM != null
                        && nextItemVM.StartTime + nextItemVM.Duration == orginalItemSource.StartTime
                        && nextItemVM.ParentTrack == orginalItemVM.ParentTrack)
                    {
                        // A crossfade that starts elsewhere is cloned only when the adjacent
                        // partner is in the selection, otherwise the clone gets no fade-in.
                        copyItemSource.FadeInTransition = orginalItemSource.FadeInTransition.Clone() as TransitionItem;
                    }
                }

                // Only a clone without its own fade-out is given one here.
                if (copyItemSource != null && copyItemSource.FadeOutTransition == null)
                {
                    Track orginalTrackItem = ((orginalItemVM as SourceItemViewModel).ParentTrack.DataModel);
                    if (orginalTrackItem != null)
                    {
                        // The next item is looked up on the original track, not in the selection,
                        // so the original must still be on the track at this point.
                        SourceItem nextOriginalItem = orginalTrackItem.GetNextItem(orginalItemVM.DataModel) as SourceItem;
                        // Its crossfade is taken only if it ends exactly where this item ends,
                        // e.g. start 900 plus duration 100 matching an item ending at 1000.
                        if (nextOriginalItem != null && nextOriginalItem.FadeInTransition != null &&
                            nextOriginalItem.FadeInTransition.TransitionType == TransitionType.Crossfade &&
                            (nextOriginalItem.FadeInTransition.StartTime + nextOriginalItem.FadeInTransition.Duration ==
                            copyItemSource.StartTime + copyItemSource.Duration))
                        {
                            copyItemSource.FadeOutTransition = nextOriginalItem.FadeInTransition.Clone() as TransitionItem;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the same clipboard content as CopyItems and then removes the originals, all
        /// inside one undo unit per mode.
        /// </summary>
        public void CutItems(TrackOperateMode mode)
        {
            _leftCopyTime = SelectItems.Min(item => item.StartTime);
            _copyItems.Clear();
            _copyKeyframes.Clear();
            EffectItemViewModel keyFrameEffect = GetKeyFrameSelectedEffectItem();
            _copyFormat = keyFrameEffect == null ? CopyFormat.Items : CopyFormat.KeyFrames;

            if (_copyFormat == CopyFormat.Items)
            {
                if (LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.Copy_Cut, false, true) <= 0)
                {
                    return;
                }

                // Opening the undo unit before any change lets clone, removal and commit be undone
                // as one step.
                UndoHistory.Start("UndoUnit_Cut", EditingViewSolution.OnTimelineChanged);

                Dictionary<SourceItemViewModel, SourceItem> sourceLinkPair = new Dictionary<SourceItemViewModel, SourceItem>();
                // Selected items are walked from last to first, so clones in each track group are
                // stored in reverse selection order compared with CopyItems.
                for (int index = SelectItems.Count - 1; index >= 0; --index)
                {
                    VisualItem item = SelectItems[index].DataModel.Clone() as VisualItem;
                    if (SelectItems[index] is SourceItemViewModel && (SelectItems[index] as SourceItemViewModel).LinkedItem != null)
                    {
                        SourceItemViewModel linkedItem = (SelectItems[index] as SourceItemViewModel).LinkedItem;
                        if (sourceLinkPair.ContainsKey(linkedItem))
                        {
                            (item as SourceItem).LinkedItem = sourceLinkPair[linkedItem];
                            sourceLinkPair[linkedItem].LinkedItem = item as SourceItem;
                            sourceLinkPair.Remove(linkedItem);
                        }
                        else
                        {
                            sourceLinkPair.Add(SelectItems[index] as SourceItemViewModel, item as SourceItem);
                        }
                    }
                    // Cloning and crossfade handling finish for every item before any removal,
                    // since CopyForCrossTransition needs the neighbouring originals still on their
                    // tracks.
                    CopyForCrossTransition(SelectItems, SelectItems[index], item);
                    // As in CopyItems, the transitions are shifted by the same offset as the
                    // item's StartTime.
                    item.StartTime -= _leftCopyTime;
                    SourceItem sItem = item as SourceItem;
                    if (sItem != null)
                    {
                        if (sItem.FadeInTransition != null)
                        {
                            sItem.FadeInTransition.StartTime -= _leftCopyTime;
                        }

                        if (sItem.FadeOutTransition != null)
                        {
                            sItem.FadeOutTransition.StartTime -= _leftCopyTime;
                        }
                    }
                    TrackViewModel trackItem = SelectItems[index].ParentTrack;
                    if (_copyItems.ContainsKey(trackItem))
                    {
                        _copyItems[trackItem].Add(item);
                    }
                    else
                    {
                        List<VisualItem> itemList = new List<VisualItem>();
                        itemList.Add(item);
                        _copyItems.Add(trackItem, itemList);
                    }
                }

                // Removal also walks backward, which keeps the remaining indices valid if removing
                // an item also drops it from SelectItems.
                for (int index = SelectItems.Count - 1; index >= 0; --index)
                {
                    SelectItems[index].RemoveItSelf(mode);
                }

                // Commit closes the unit opened above; the license return happens before Start, so
                // no unit is left open.
                UndoHistory.Commit();
            }
            else
            {
                if (keyFrameEffect.EffectType == EffectType.Color_Adjustment &&
                    LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.Copy_Cut, false, true) <= 0)
                {
                    return;
                }

                if (keyFrameEffect.EffectType != EffectType.Color_Adjustment &&
                        LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.KeyFrames, false, true) <= 0)
                {
                    return;
                }

                // The keyframe cut is its own undo unit, opened only after both license checks
                // have passed.
                UndoHistory.Start("UndoUnit_Cut", EditingViewSolution.OnTimelineChanged);
                _copyKeyframes = keyFrameEffect.GetSelectedKeyFrames();
                // Keyframes are captured before they are removed, so the clipboard keeps the data
                // that the removal takes away.
                keyFrameEffect.RemoveSelectedKeyFrames();
                UndoHistory.Commit();
            }
        }
    }
}
