/*
 * Drives an effect editor panel for the timeline item or items currently selected. A single-item
 * reset fills EffectItems with Scale and Rotation entries taken from the host's base effects,
 * followed by one entry per custom effect. A multi-item reset instead wraps the per-item Scale and
 * Rotation entries of temporary editors in composite entries. Drops, reorders, apply-to-all
 * changes and deletes are written into the host's data model inside undo groups, and a change to
 * the host's custom effects rebuilds the list. A caller must assign EffectItems before any reset
 * or Dispose; project format values are pushed to the entries whenever they change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.Common;

using SelleVan.NVResources;
using SelleVan.Utilities.UndoRedo;
using SelleVan.Assets.Interface;
using SelleVan.Utilities;
using SelleVan.AssetsManager;

namespace SelleVan.EditingUI
{
    public class EffectEditorViewModel : ViewModeBase
    {
        private const int BASIC_EFFECT_COUNT = 2;

        #region Constructor & Destructor

        /// <summary>
        /// The constructor only copies the project format. EffectItems is still null here, so the
        /// format setters skip the child notification, and a caller must assign a collection before
        /// ResetEffectItem.
        /// </summary>
        public EffectEditorViewModel()
        {
            this.SetDefaultFormat();
        }

        #endregion

        #region Public Properties

        // Per-item view models built for a multiple selection. They are released on the next reset
        // and on dispose.
        private readonly List<EffectEditorViewModel> _tempViewModels = new List<EffectEditorViewModel>();

        /// <summary>
        /// Disposes every temporary editor made by the multi-item reset and then empties the list.
        /// Each disposal also clears that editor's HostModel, which drops its subscription to its
        /// own item.
        /// </summary>
        private void DisposeTempViewModels()
        {
            foreach (EffectEditorViewModel vm in _tempViewModels)
                vm.Dispose();
            _tempViewModels.Clear();
        }

        private VisualItem _hostModel;
        /// <summary>
        /// Setting a different item moves the custom-effect collection subscription from the old
        /// host to the new one. Only SourceItem hosts are subscribed; other item types get none.
        /// Assigning the same instance does nothing. The anchor-point and position handlers are not
        /// touched here; the reset methods and Dispose manage them around this setter.
        /// </summary>
        public VisualItem HostModel
        {
            get 
            {
                return _hostModel;
            }
            set
            {
                if (_hostModel != value)
                {
                    if (_hostModel != null)
                    {
                        if (_hostModel is SourceItem)
                            ((INotifyCollectionChanged)(_hostModel as SourceItem).ReadOnlyCustomEffects).CollectionChanged -= new NotifyCollectionChangedEventHandler(HostModelCustomEffect_CollectionChanged);
                    }

                    _hostModel = value;

                    if (_hostModel != null)
                    {
                        if (_hostModel is SourceItem)
                            ((INotifyCollectionChanged)(_hostModel as SourceItem).ReadOnlyCustomEffects).CollectionChanged += new NotifyCollectionChangedEventHandler(HostModelCustomEffect_CollectionChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Filled by the reset methods. For a single item it holds the basic Scale and Rotation
        /// entries first, then the custom effects in host order. MoveCustomEffect relies on that
        /// order.
        /// </summary>
        public ObservableCollection<EffectEditorItemViewModel> EffectItems { get; set; }

        private double _easyModeFrameRate;
        /// <summary>
        /// Compared by exact double equality. Only a changed value is forwarded to every child
        /// entry, before the property notification is raised.
        /// </summary>
        public double EasyModeFrameRate
        {
            get
            {
                return _easyModeFrameRate;
            }
            set
            {
                if (_easyModeFrameRate != value)
                {
                    _easyModeFrameRate = value;
                    this.NotifyChildrenEasyModeFormatChanged("EasyModeFrameRate");
                    this.OnPropertyChanged("EasyModeFrameRate");
                }
            }
        }


        /// <summary>
        /// Holds 1.0 until the constructor copies the project's ratio. Photo montage, audio,
        /// slideshow and title hosts reuse this value as their visual-part ratio.
        /// </summary>
        private double _easyModeAspectRatioValue = 1.0d;  // 16/9 or 4/3
        public double EasyModeAspectRatioValue
        {
            get
            {
                return _easyModeAspectRatioValue;
            }
            private set
            {
                if (_easyModeAspectRatioValue != value)
                {
                    _easyModeAspectRatioValue = value;
                    this.NotifyChildrenEasyModeFormatChanged("EasyModeAspectRatioValue");
                    this.OnPropertyChanged("EasyModeAspectRatioValue");
                }
            }
        }

        private double _easyModeResolutionWidth;
        /// <summary>
        /// Project width in the easy-mode format. Audio, slideshow and title hosts take their
        /// visual-part width from this value.
        /// </summary>
        public double EasyModeResolutionWidth
        {
            get
            {
                return _easyModeResolutionWidth;
            }
            private set
            {
                if (_easyModeResolutionWidth != value)
                {
                    _easyModeResolutionWidth = value;
                    this.NotifyChildrenEasyModeFormatChanged("EasyModeResolutionWidth");
                    this.OnPropertyChanged("EasyModeResolutionWidth");
                }
            }
        }

        private double _easyModeResolutionHeight;
        /// <summary>
        /// Project height in the easy-mode format. Audio, slideshow and title hosts take their
        /// visual-part height from this value.
        /// </summary>
        public double EasyModeResolutionHeight
        {
            get
            {
                return _easyModeResolutionHeight;
            }
            private set
            {
                if (_easyModeResolutionHeight != value)
                {
                    _easyModeResolutionHeight = value;
                    this.NotifyChildrenEasyModeFormatChanged("EasyModeResolutionHeight");
                    this.OnPropertyChanged("EasyModeResolutionHeight");
                }
            }
        }

        #region VisualPart Properties
        /// <summary>
        /// Media kind of the host's visual content, set in UpdateVisualPartProperties. Unlike the
        /// format values, this property and the width and height only raise PropertyChanged and do
        /// not notify child entries.
        /// </summary>
        private MediaTypes _visualPartType;
        public MediaTypes VisualPartType
        {
            get
            {
                return _visualPartType;
            }
            private set
            {
                if (_visualPartType != value)
                {
                    _visualPartType = value;
                    this.OnPropertyChanged("VisualPartType");
                }
            }
        }

        /// <summary>
        /// -1 means no size has been computed. UpdateVisualPartProperties resets to -1 first, so
        /// host types it does not handle keep this value.
        /// </summary>
        private double _visualPartWidth = -1;
        public double VisualPartWidth
        {
            get
            {
                return _visualPartWidth;
            }
            private set
            {
                if (_visualPartWidth != value)
                {
                    _visualPartWidth = value;
                    this.OnPropertyChanged("VisualPartWidth");
                }
            }
        }

        private double _visualPartHeight = -1;
        public double VisualPartHeight
        {
            get
            {
                return _visualPartHeight;
            }
            private set
            {
                if (_visualPartHeight != value)
                {
                    _visualPartHeight = value;
                    this.OnPropertyChanged("VisualPartHeight");
                }
            }
        }

        /// <summary>
        /// Width over height of the visual part, or the project ratio once black bars are filled.
        /// It is reset to 1 before each recomputation.
        /// </summary>
        private double _visualPartAspectRatioValue = 1.0;
        public double VisualPartAspectRatioValue
        {
            get
            {
                return _visualPartAspectRatioValue;
            }
            private set
            {
                if (_visualPartAspectRatioValue != value)
                {
                    _visualPartAspectRatioValue = value;
                    this.NotifyChildrenEasyModeFormatChanged("VisualPartAspectRatioValue");
                    this.OnPropertyChanged("VisualPartAspectRatioValue");
                }
            }

        }

        /// <summary>
        /// Paired with the value above. Rotated video and every image use AspectRatio_Custom,
        /// because their value is derived from pixel size.
        /// </summary>
        private AspectRatio _visualPartAspectRatio;
        public AspectRatio VisualPartAspectRatio
        {
            get
            {
                return _visualPartAspectRatio;
            }
            private set
            {
                if (_visualPartAspectRatio != value)
                {
                    _visualPartAspectRatio = value;
                    this.NotifyChildrenEasyModeFormatChanged("VisualPartAspectRatio");
                    this.OnPropertyChanged("VisualPartAspectRatio");
                }
            }

        }
        #endregion
        #endregion

        #region IDispose overrides

        /// <summary>
        /// Releases child entries and temporary editors, then removes the anchor-point and position
        /// handlers from the host's base effects. Finally it clears HostModel, so the setter drops
        /// the collection subscription. EffectItems is enumerated without a null check, so it must
        /// have been assigned.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (EffectEditorItemViewModel vm in EffectItems)
                vm.Dispose();

            // Cleared after disposal so that no disposed entry stays reachable through the list.
            EffectItems.Clear();
            DisposeTempViewModels();

            if (_hostModel != null)
            {
                SourceItem source = _hostModel as SourceItem;
                if (source != null)
                {
                    // Handlers are removed from the first property of each anchor-point and
                    // position effect, the same objects ResetEffectItem attaches to. Removing a
                    // delegate that was never attached leaves the event unchanged.
                    foreach (EffectItem item in source.ReadOnlyBaseEffects)
                    {
                        if (item.EffectType == EffectType.EffectAnchorPoint)
                        {
                            item.EffectProperty.Properties[0].PropertyChanged -= new PropertyChangedEventHandler(AnchorPoint_PropertyChanged);
                        }
                        else if (item.EffectType == EffectType.EffectPosition)
                        {
                            item.EffectProperty.Properties[0].PropertyChanged -= new PropertyChangedEventHandler(Position_PropertyChanged);
                        }
                    }

                }
            }


            // Done after the loop, because the loop reads the host through _hostModel.
            this.HostModel = null;

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Decides whether a dragged object may be dropped on the effect list and, if so, supplies
        /// the entry that would be inserted. Basic entries are always refused, and existing entries
        /// are accepted as a reorder. Asset drags are checked against the host's asset type, and
        /// anything else is refused.
        /// </summary>
        public void ProcessIsAllowed(object sender, ProcessIsAllowedDropEventArgs<EffectEditorItemViewModel> e)
        {
            // With no host there is nothing to add to. Basic Scale and Rotation entries have fixed
            // places, so a drag of one is also refused.
            if (_hostModel == null || e.DataItem == null || e.DataItem.GetDataPresent(typeof(BasicEffectEditorItemViewModel)))
            {
                e.IsAllowed = false;
                return;
            }

            // An entry from this list already carries its data model, so it is passed through
            // unchanged for a reorder.
            if (e.DataItem.GetDataPresent(typeof(EffectEditorItemViewModel)))
            {
                e.IsAllowed = true;
                e.ConvertedItem = e.DataItem.GetData(typeof(EffectEditorItemViewModel)) as EffectEditorItemViewModel;
            }
            else if (e.DataItem.GetDataPresent(typeof(DragAssets)))
            {
                // The effect item is read out of the data object. The converted entry below takes
                // the first element, so an accepted asset drag relies on at least one being
                // present.
                List<VisualItem> visualItems = TimelineHelper.GetVisualItemFromDataObject(e.DataItem);
                DragAssets assets = e.DataItem.GetData(typeof(DragAssets)) as DragAssets;
                // A DragAssets payload that is null or holds no assets is refused.
                if (assets != null && assets.Assets.Count > 0)
                {
                    // On drag enter the drag source's custom adorner flag is switched off. Every
                    // other call switches it back on.
                    if (e.IsDragEnter
                        )
                    {
                        // Enable the customized drag adorner for drag effect from asset tab
                        assets.DragSource.IsDragAdornerEnable = false;
                    }
                    else
                    {
                        // Disable the customized drag adorner when drag effect into the timeline.
                        assets.DragSource.IsDragAdornerEnable = true;
                    }

                    // Only the first asset decides the outcome. A video effect fits video, audio,
                    // image, photo montage and title hosts, and a template fits template video and
                    // template image hosts. For example, a video effect dragged over a
                    // TemplateVideo host is refused.
                    AssetType assetType = assets.Assets[0].Type;
                    if ((assetType == AssetType.VideoEffect)
                        && _hostModel != null
                        && (_hostModel.AssetType == AssetType.Video 
                        || _hostModel.AssetType == AssetType.Audio
                        || _hostModel.AssetType == AssetType.Image
                        || _hostModel.AssetType == AssetType.PhotoMontage
                        || _hostModel.AssetType == AssetType.Title
                       )
                        ||
                        (assetType == AssetType.Template
                        && _hostModel != null
                        && (_hostModel.AssetType == AssetType.TemplateVideo
                        || _hostModel.AssetType == AssetType.TemplateImage
                        )
                        )
                        )
                    {
                        // Fast/slow motion and stabilize are narrowed further to Video and Title
                        // hosts. Dropping either on an Image host is therefore refused, even
                        // though other video effects are allowed there.
                        if (EffectGuids.IsFastSlowMotion(assets.Assets[0].EffectAsset.NeeGuid) || EffectGuids.IsStablizeVideo(assets.Assets[0].EffectAsset.NeeGuid))
                        {
                            if (_hostModel.AssetType != AssetType.Video && _hostModel.AssetType != AssetType.Title)
                            {
                                e.IsAllowed = false;
                                return;
                            }
                        }
                        e.IsAllowed = true;
                        // The entry is created with apply-all set to true and only represents the
                        // drop. The data model changes in ProcessDrop.
                        e.ConvertedItem = new EffectEditorItemViewModel(this, visualItems[0] as EffectItem, true);
                    }
                    else
                        e.IsAllowed = false;
                }
                else
                {
                    e.IsAllowed = false;
                }
            }
            else
            {
                e.IsAllowed = false;
            }
        }

        /// <summary>
        /// Applies an accepted drop. An asset effect (OldIndex -1) is added, or replaces an
        /// existing one, inside an "add effect" undo group; any other index is a reorder in its own
        /// group. Non-source hosts and basic entries are ignored, matching ProcessIsAllowed.
        /// </summary>
        public void ProcessDrop(object sender, ProcessDropEventArgs<EffectEditorItemViewModel> e)
        {
            if (_hostModel == null || !(_hostModel is SourceItem))
                return;

            // Basic entries never move, even when a drop of one reaches this handler.
            if (e.DataItem is BasicEffectEditorItemViewModel)
                return;

            if (e.OldIndex == -1)               // This effect is from assets        
            {
                // insert effect at the end of effect list.
                SourceItem source = (SourceItem) _hostModel;

                #region add effect, can also be replacing an effect (in the same spot on the effects)
                bool isAdded = false;
                // Fast/slow motion gets different undo actions and extra seeking work below. All
                // other effects take the plain path.
                bool isFastSlowMotion = EffectGuids.IsFastSlowMotion(e.DataItem.DataModel.NeeGuid);
                
                //the 'drop' effect can also be the replacing of an existing item. UndoUnit should be properly set. We need 2 undos to be able to replace
                //the 'old' effectItem, from the undo stack. The undo should only be successfull if the entire replacing action succeds, and not all commands on the undoStack.

                //note: In case of a custom / Needed effect, and there is another effect (custom/needed) on the exact same moment,...there is replacing happening (delete and add !!)
                //We're first adding a 'new' effect, AFTER then we're 'deleting' an effect type that already existed on that item.
                //So since we the new 'drop' effect, does the exact same thing as someone 'drops' a same Need/Custom effect, on top of an item that already has that item,... we need to 
                //delete that item as well.
                //(At the moment there are only 2 effect types that are set to Needed (edit/trim), thus will give the issue mentioned above.

                if (isFastSlowMotion)
                {
                    // The fast/slow group gets one unit that seeks to and one that saves the item
                    // under the time cursor, plus a false flag. Other effects get only the
                    // timeline-changed callback.
                    _hostModel.UndoHistory.Start("add effect", new ActionUndoUnit(EasyModeViewModel.SeekToUnderTimeCursorItem), new ActionUndoUnit(EasyModeViewModel.SaveUnderTimeCursorItem), false);
                }
                else
                {
                    _hostModel.UndoHistory.Start("add effect", new Action(EditingViewSolution.OnTimelineChanged));
                }

                if (isFastSlowMotion)
                {
                    if (source.LinkedItem is AudioItem)
                    {
                        // A linked audio item only triggers a warning dialog here; the effect is
                        // still added afterwards.
                        EasyModeVideoItemViewModel.ShowUnlinkAndDeleteWarningDlg();
                    }

                    // -1 marks values that were not captured. Only AVFileItem hosts record their
                    // time span and zoom ratio.
                    double oldZoomRatio = -1;
                    long startTime = -1;
                    long endTime = -1;
                    if (_hostModel is AVFileItem)
                    {
                        startTime = _hostModel.StartTime;
                        // End time is start plus duration, taken before the effect is applied. For
                        // example, start 1000 with duration 500 gives 1500.
                        endTime = _hostModel.StartTime + _hostModel.Duration;
                        oldZoomRatio = ((AVFileItem)_hostModel).ZoomRatio;
                    }

                    isAdded = ((SourceItem)_hostModel).AddCustomEffect(e.DataItem.DataModel);

                    double newZoomRatio = -1;
                    if (_hostModel is AVFileItem)
                    {
                        newZoomRatio = ((AVFileItem)_hostModel).ZoomRatio;
                    }

                    // The span from before the change and the zoom ratios before and after it are
                    // passed to the easy-mode model. Both ratios stay -1 for hosts that are not
                    // AVFileItem.
                    EditingViewSolution.EditViewModel.CurrentEasyModel.SeekForFastSlowEffectApplied(startTime, endTime, oldZoomRatio, newZoomRatio);
                }
                else
                {
                    // Other effects are added without capturing times or zoom ratios.
                    isAdded = ((SourceItem)_hostModel).AddCustomEffect(e.DataItem.DataModel);
                }

                if (!isAdded)                // maybe this is a replacement.
                    isAdded = source.ReplaceEffect(e.DataItem.DataModel);

                // need to add the "myeffect properties" to this effect somewhere.
                if (isAdded && e.DataItem.DataModel.IsCustom)
                {
                    // Only a custom effect that was actually added or replaced loads its extra
                    // properties.
                    e.DataItem.DataModel.LoadMyProperties();
                }
                // The DataItem of the effect from asset tab is a cloned effect item which will store the my property item, but the item is not same with the real data item.
                // so need call source.ReplaceEffect and LoadMyProperties.

                _hostModel.UndoHistory.Commit();

                #endregion
            }
            else
            {
                // Reorders are recorded in their own undo group. MoveCustomEffect converts list
                // positions to custom-effect positions.
                _hostModel.UndoHistory.Start("reorder effect", new Action(EditingViewSolution.OnTimelineChanged));
                this.MoveCustomEffect(e.OldIndex, e.NewIndex);
                _hostModel.UndoHistory.Commit();
            }

            // For hosts other than audio, a selection-changed event with both arguments null is
            // published after every handled drop, reorders included.
            if (!(_hostModel is AudioItem))
            {
                EditingSolution.GetEvent<MovieSelectedChangedEvent>().Publish(new MovieSelectedChangedEventArgs(null, null));
            }
        }

        /// <summary>
        /// Translates positions in EffectItems into positions in the host's custom effects, and
        /// does nothing without a host. For non-audio hosts the list is treated as starting with
        /// two basic entries: list index 3 becomes custom index 1, and indexes 0 and 1 clamp to 0.
        /// Audio hosts pass both indexes through unchanged.
        /// </summary>
        public void MoveCustomEffect(int oldIndex, int newIndex)
        {
            if (_hostModel != null )
            {
                if (_hostModel is AudioItem)
                {
                    (_hostModel as SourceItem).MoveCustomEffect(oldIndex, newIndex);
                }
                else
                {
                    // Adjust the index to source item's effect item index.
                    oldIndex = oldIndex - 2 >= 0 ? oldIndex - 2 : 0;
                    newIndex = newIndex - 2 >= 0 ? newIndex - 2 : 0;

                    (_hostModel as SourceItem).MoveCustomEffect(oldIndex, newIndex);
                }
            }
        }

        /// <summary>
        /// Reacts after an entry's apply-all flag has changed, acting on the track that directly
        /// holds the host. Turning it on copies the effect to the track's items and updates the
        /// flag. Turning it off asks for confirmation, then either removes the effect everywhere
        /// and re-adds it to this host, or only updates the flag.
        /// </summary>
        public void ProcessApplyAllChanged(EffectEditorItemViewModel item)
        {
            if (_hostModel is SourceItem)
            {
                EffectItem effectItem = item.DataModel;
                // Only a direct parent Track counts here; when the host's parent is not a Track,
                // nothing happens.
                Track track = ((DataNode) _hostModel).Parent as Track;
                if (track != null)
                {
                    if (item.IsApplyAll)
                    {
                        // For fast/slow motion the unlink warning is shown at most once, for the
                        // first item on the track linked to audio. The loop breaks after it, and
                        // the effect is applied regardless of the warning.
                        if (EffectGuids.IsFastSlowMotion(effectItem.NeeGuid))
                        {
                            foreach (VisualItem visualItem in track.ReadOnlyItems)
                            {
                                SourceItem source = visualItem as SourceItem;
                                if (source != null)
                                {
                                    if (source.LinkedItem != null && source.LinkedItem is AudioItem)
                                    {
                                        EasyModeVideoItemViewModel.ShowUnlinkAndDeleteWarningDlg();
                                        break;
                                    }
                                }
                            }
                        }

                        track.ApplyEffectToAll(effectItem);
                        // The flag update follows the copy, so it reflects the track after the
                        // effect has been applied.
                        track.UpdateEffectItemApplyToAllFlag(effectItem);
                    }
                    else
                    {
                        // Display one warning.
                        var textBlock = new System.Windows.Controls.TextBlock { TextWrapping = System.Windows.TextWrapping.WrapWithOverflow };
                        textBlock.Text = Strings.DeleteAllEffect;

                        MessageBoxResult count = MessageBox.Show(textBlock, Strings.DeletingEffect, MessageBoxButtons.Yes | MessageBoxButtons.No, MessageBoxImage.Warning);
                        if (count == MessageBoxResult.Yes)
                        {
                            // Yes removes the effect from every item on the track and then adds it
                            // back to this host, so the current clip keeps it.
                            track.RemoveEffectToAll(effectItem);
                            (_hostModel as SourceItem).AddCustomEffect(effectItem);
                        }
                        else
                        {
                            // Any other answer leaves every effect in place and only updates the
                            // flag from the track.
                            track.UpdateEffectItemApplyToAllFlag(effectItem);
                        }
                    }
                }

            }
        }


        /// <summary>
        /// Deletes a custom effect entry. Nothing happens for a non-source host, a null entry, an
        /// entry without data, or a host with no parent Track. An apply-all effect first asks,
        /// through a dialog, whether to remove it from every item or only this one; cancelling
        /// changes nothing.
        /// </summary>
        public void ProcessItemDelete(EffectEditorItemViewModel item)
        {
            if (_hostModel is SourceItem && item != null && item.DataModel != null)
            {
                Track track = ((DataNode) _hostModel).Parent as Track;
                if (track == null)
                    return;

                if (item.IsApplyAll)
                {
                    // The warning dialog is created with the editor dialog instance as its
                    // argument.
                    EffectDeleteWarningDlg effectDeleteWarningDlg = new EffectDeleteWarningDlg(EffectEditorDlg.Instance);
                    if (effectDeleteWarningDlg != null)
                    {
                        bool? delResult = effectDeleteWarningDlg.ShowDialog();
                        // A null or false result from ShowDialog counts as cancel, so the effect
                        // and the list stay as they are.
                        if (delResult.HasValue && delResult.Value)
                        {
                            // The undo group is opened on the track, because the change can span
                            // several items.
                            track.UndoHistory.Start("delete effect", new Action(EditingViewSolution.OnTimelineChanged));

                            if (effectDeleteWarningDlg.IsDeleteClipAll == true)
                            {
                                track.RemoveEffectToAll(item.DataModel);
                            }
                            else
                            {
                                // Delete self only
                                item.DataModel.IsApplyToAll = false;
                                track.UpdateEffectItemApplyToAllFlag(item.DataModel);
                                ((SourceItem)_hostModel).RemoveCustomEffect(item.DataModel);
                            }

                            track.UndoHistory.Commit();
                            // The entry leaves the list only after the undo group has committed.
                            this.EffectItems.Remove(item);
                        }
                    }
                }
                else
                {
                    track.UndoHistory.Start("delete effect", new Action(EditingViewSolution.OnTimelineChanged));
                     
                    ((SourceItem)_hostModel).RemoveCustomEffect(item.DataModel);

                    track.UndoHistory.Commit();
                    this.EffectItems.Remove(item);
                }
            }
        }

        /// <summary>
        /// Rebuilds the panel for one item. Old entries and temporary editors are disposed, and the
        /// handlers are detached from the previous host's base effects. HostModel is then switched;
        /// for a non-null item the visual-part values are recomputed and the entries rebuilt. A
        /// null item leaves an empty list and no host.
        /// </summary>
        public void ResetEffectItem(VisualItem item)
        {
            #region remove old effects
            if (this.EffectItems != null)
            {
                foreach (EffectEditorItemViewModel vm in EffectItems)
                    vm.Dispose();

                EffectItems.Clear();
            }
            DisposeTempViewModels();

            if (_hostModel != null)
            {
                SourceItem source = _hostModel as SourceItem;
                if (source != null)
                {
                    foreach (EffectItem effItem in source.ReadOnlyBaseEffects)
                    {
                        if (effItem.EffectType == EffectType.EffectAnchorPoint)
                        {
                            effItem.EffectProperty.Properties[0].PropertyChanged -= new PropertyChangedEventHandler(AnchorPoint_PropertyChanged);
                        }
                        else if (effItem.EffectType == EffectType.EffectPosition)
                        {
                            effItem.EffectProperty.Properties[0].PropertyChanged -= new PropertyChangedEventHandler(Position_PropertyChanged);
                        }
                    }                    
                }
            }
            #endregion

            // Assigned before UpdateVisualPartProperties, because that method reads _hostModel and
            // requires it to be non-null.
            this.HostModel = item;
            if (item != null)
            {   
                UpdateVisualPartProperties();

                #region update current effect items
                // Entries and handlers are built only when the item sits somewhere under a Track.
                // Otherwise the list stays empty, though the host subscription and visual-part
                // values are still set.
                if (this.FindTrack(item) != null)
                {
                    SourceItem source = _hostModel as SourceItem;
                    if (source != null)
                    {
                        // Anchor-point and position effects get no entry of their own; only their
                        // first property is watched, so the scale entry can refresh. Scale and
                        // Rotation become basic entries in the order they appear, and other base
                        // effect types are skipped.
                        foreach (EffectItem effItem in source.ReadOnlyBaseEffects)
                        {
                            EffectType effectType = effItem.EffectType;
                            switch (effectType)
                            {
                                case EffectType.EffectAnchorPoint:
                                    {
                                        effItem.EffectProperty.Properties[0].PropertyChanged += new PropertyChangedEventHandler(AnchorPoint_PropertyChanged);
                                        break;
                                    }
                                case EffectType.EffectPosition:
                                    {
                                        effItem.EffectProperty.Properties[0].PropertyChanged += new PropertyChangedEventHandler(Position_PropertyChanged);
                                        break;
                                    }
                                case EffectType.Scale:
                                    {
                                        EffectEditorItemViewModel vmScale = new ScaleBasicEffectEditorItemViewModel(this, effItem, false);
                                        EffectItems.Add(vmScale);
                                        break;
                                    }
                                case EffectType.Rotation:
                                    {
                                        EffectEditorItemViewModel vmRotation = new RotationBasicEffectEditorItemViewModel(this, effItem, false);
                                        EffectItems.Add(vmRotation);

                                        // Once the rotation entry exists, the scale entry's
                                        // presets are reset and its state resynced. If Rotation
                                        // precedes Scale in the base effects, no scale entry
                                        // exists yet and this step is skipped.
                                        ScaleBasicEffectEditorItemViewModel sbi = GetBaseEffectEditorItemViewModel(EffectType.Scale) as ScaleBasicEffectEditorItemViewModel;
                                        if (sbi != null)
                                        {
                                            sbi.ResetPresetValues();
                                            sbi.UpdateSelectedItemStatusFromData();
                                        }
                                        break;
                                    }
                            }
                        }                      

                        foreach (EffectItem effItem in source.ReadOnlyCustomEffects)
                        {
                            // Every custom effect is created with isApplyAll true except the
                            // pillar-box filler. For example, a filler followed by one other
                            // effect gives false, then true.
                            bool isApplyAll = effItem.NeeGuid != EffectGuids.PillarBoxFiller;
                            EffectEditorItemViewModel vm = new EffectEditorItemViewModel(this, effItem, isApplyAll);
                            // Inserting at Count appends, which keeps custom effects after the
                            // basic entries and in host order.
                            EffectItems.Insert(EffectItems.Count, vm);
                        }
                    }
                }
                #endregion
            }

        }

        /// <summary>
        /// Builds the panel for a multiple selection. Each item gets its own temporary editor,
        /// reset as a single item and kept in _tempViewModels so its entries stay alive. Their
        /// Scale and Rotation entries are gathered into one composite scale entry and one composite
        /// rotation entry. HostModel is not changed and no custom effects are listed; an empty
        /// selection still yields both composites over empty lists.
        /// </summary>
        public void ResetEffectItem(IList<VisualItem> items)
        {

            #region remove old effects
            if (this.EffectItems != null)
            {
                foreach (EffectEditorItemViewModel vm in EffectItems)
                    vm.Dispose();

                EffectItems.Clear();
            }
            DisposeTempViewModels();

            if (_hostModel != null)
            {
                SourceItem source = _hostModel as SourceItem;
                if (source != null)
                {
                    foreach (EffectItem effItem in source.ReadOnlyBaseEffects)
                    {
                        if (effItem.EffectType == EffectType.EffectAnchorPoint)
                        {
                            effItem.EffectProperty.Properties[0].PropertyChanged -= new PropertyChangedEventHandler(AnchorPoint_PropertyChanged);
                        }
                        else if (effItem.EffectType == EffectType.EffectPosition)
                        {
                            effItem.EffectProperty.Properties[0].PropertyChanged -= new PropertyChangedEventHandler(Position_PropertyChanged);
                        }
                    }
                }
            }
            #endregion

            List<ScaleBasicEffectEditorItemViewModel> scaleEffects = new List<ScaleBasicEffectEditorItemViewModel>();
            List<RotationBasicEffectEditorItemViewModel> rotationEffects = new List<RotationBasicEffectEditorItemViewModel>();

            foreach (VisualItem item in items)
            {
                //New instance
                EffectEditorViewModel vmTemp = new EffectEditorViewModel();
                vmTemp.EffectItems = new ObservableCollection<EffectEditorItemViewModel>();
                // The single-item reset also subscribes the temporary editor to its item's custom
                // effects. That subscription ends when DisposeTempViewModels disposes the editor.
                vmTemp.ResetEffectItem(item);
                _tempViewModels.Add(vmTemp);
                // Items whose single-item reset produced no scale or rotation entry are skipped.
                ScaleBasicEffectEditorItemViewModel scaleVM = vmTemp.GetBaseEffectEditorItemViewModel(EffectType.Scale) as ScaleBasicEffectEditorItemViewModel;
                RotationBasicEffectEditorItemViewModel rotationVM = vmTemp.GetBaseEffectEditorItemViewModel(EffectType.Rotation) as RotationBasicEffectEditorItemViewModel;
                if (scaleVM != null)
                    scaleEffects.Add(scaleVM);
                if (rotationVM != null)
                    rotationEffects.Add(rotationVM);
            }

            // The composites are added scale first, then rotation, and each is synced from its
            // gathered entries right after it is added.
            CompositeScaleBasicEffectEditorItemViewModel compositeScaleVM = new CompositeScaleBasicEffectEditorItemViewModel(this, scaleEffects);
            EffectItems.Add(compositeScaleVM);
            compositeScaleVM.UpdateSelectedItemStatusFromData();
            

            CompositeRotationBasicEffectEditorItemViewModel compositeRotationVM = new CompositeRotationBasicEffectEditorItemViewModel(this, rotationEffects);
            EffectItems.Add(compositeRotationVM);
            compositeRotationVM.UpdateSelectedItemStatusFromData();
        }

        /// <summary>
        /// Only X or Y changes of the anchor point refresh the scale entry's selection state; other
        /// property names are ignored.
        /// </summary>
        private void AnchorPoint_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ValueX" || e.PropertyName == "ValueY")
            {
                ScaleBasicEffectEditorItemViewModel sbi = GetBaseEffectEditorItemViewModel(EffectType.Scale) as ScaleBasicEffectEditorItemViewModel;
                if (sbi != null)
                {
                    sbi.UpdateSelectedItemStatusFromData();
                }
            }
        }

        /// <summary>
        /// Same refresh as for the anchor point, driven by the position effect's X and Y values.
        /// </summary>
        private void Position_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ValueX" || e.PropertyName == "ValueY")
            {
                ScaleBasicEffectEditorItemViewModel sbi = GetBaseEffectEditorItemViewModel(EffectType.Scale) as ScaleBasicEffectEditorItemViewModel;
                if (sbi != null)
                {
                    sbi.UpdateSelectedItemStatusFromData();
                }
            }
        }

        /// <summary>
        /// Returns the first basic entry whose data model has the requested type. Only Scale and
        /// Rotation are searched; any other type, a null list or no match gives null.
        /// </summary>
        public BasicEffectEditorItemViewModel GetBaseEffectEditorItemViewModel(EffectType type)
        {
            if (EffectItems != null)
            {
                switch (type)
                {
                    case EffectType.Scale:
                        foreach (EffectEditorItemViewModel vm in EffectItems)
                        {
                            if (vm is BasicEffectEditorItemViewModel && ((BasicEffectEditorItemViewModel)vm).DataModel != null && ((BasicEffectEditorItemViewModel)vm).DataModel.EffectType == EffectType.Scale)
                            {
                                return vm as BasicEffectEditorItemViewModel;
                            }
                        }
                        break;
                    case EffectType.Rotation:
                        foreach (EffectEditorItemViewModel vm in EffectItems)
                        {
                            if (vm is BasicEffectEditorItemViewModel && ((BasicEffectEditorItemViewModel)vm).DataModel != null && ((BasicEffectEditorItemViewModel)vm).DataModel.EffectType == EffectType.Rotation)
                            {
                                return vm as BasicEffectEditorItemViewModel;
                            }
                        }
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up a base effect of the host's data model by type and returns the first match.
        /// Serial and crop effects, unlisted types, non-source hosts and a missing match all return
        /// null.
        /// </summary>
        public EffectItem GetBaseEffectItem(EffectType type)
        {
            if (_hostModel != null)
            {
                SourceItem source = _hostModel as SourceItem;
                if (source != null)
                {
                    switch (type)
                    {
                        case EffectType.EffectSerial:
                        case EffectType.EffectCrop:
                            break;
                        case EffectType.EffectAnchorPoint:
                            foreach (EffectItem item in source.ReadOnlyBaseEffects)
                            {
                                if (item.EffectType == EffectType.EffectAnchorPoint)
                                {
                                    return item;
                                }
                            }
                            break;
                        case EffectType.EffectPosition:
                            foreach (EffectItem item in source.ReadOnlyBaseEffects)
                            {
                                if (item.EffectType == EffectType.EffectPosition)
                                {
                                    return item;
                                }
                            }
                            break;
                        case EffectType.Rotation:
                            foreach (EffectItem item in source.ReadOnlyBaseEffects)
                            {
                                if (item.EffectType == EffectType.Rotation)
                                {
                                    return item;
                                }
                            }
                            break;
                        case EffectType.Scale:
                            foreach (EffectItem item in source.ReadOnlyBaseEffects)
                            {
                                if (item.EffectType == EffectType.Scale)
                                {
                                    return item;
                                }
                            }
                            break;
                    }
                }
            }



            return null;
        }

        /// <summary>
        /// Forwards a format property name to every entry so each can react. It is skipped while
        /// EffectItems is null, as during construction.
        /// </summary>
        private void NotifyChildrenEasyModeFormatChanged(string formatName)
        {
            if (EffectItems != null)
            {
                foreach (EffectEditorItemViewModel vm in EffectItems)
                {
                    vm.OnEasyModeFormatChanged(formatName);
                }
            }
        }

        /// <summary>
        /// Reads the project settings at construction. Values equal to the current fields raise no
        /// notifications.
        /// </summary>
        private void SetDefaultFormat()
        {
            this.EasyModeFrameRate = EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
            this.EasyModeResolutionWidth = EditingViewSolution.Current.Setting.Resolution.Width;
            this.EasyModeResolutionHeight = EditingViewSolution.Current.Setting.Resolution.Height;
            this.EasyModeAspectRatioValue = EditingViewSolution.Current.Setting.AspectRatio.DoubleValue;
        }

        /// <summary>
        /// Computes the size, aspect ratio and media kind of the host's visual content. Values are
        /// reset first and then filled per asset type; unlisted types keep the defaults. Video and
        /// image hosts with the black-bar filler visible get their width stretched toward the
        /// project ratio, their height kept, and the project ratio stored as their ratio value.
        /// </summary>
        private void UpdateVisualPartProperties()
        {
            VisualPartType = default(MediaTypes);
            VisualPartWidth = -1;
            VisualPartHeight = -1;
            VisualPartAspectRatioValue = 1;

            if (_hostModel.AssetType == AssetType.Video)
            {
                VisualPartType = MediaTypes.DVD_VIDEO;
                double vidoeRotation = _hostModel.AssetID.MediaAsset.Rotation;
                // A 90 or 270 degree rotation swaps the axes. For example, a 1920x1080 clip
                // rotated 90 gives width 1080, height 1920 and ratio 0.5625.
                if (DoubleUtilities.AreClose(vidoeRotation, 90) || DoubleUtilities.AreClose(vidoeRotation, 270))
                {
                    //width height swaped
                    VisualPartWidth = _hostModel.AssetID.MediaAsset.Resolution.Height;
                    VisualPartHeight = _hostModel.AssetID.MediaAsset.Resolution.Width;
                    VisualPartAspectRatio = AspectRatio.AspectRatio_Custom;
                    VisualPartAspectRatioValue = VisualPartWidth/VisualPartHeight;
                }
                else
                {
                    VisualPartWidth = _hostModel.AssetID.MediaAsset.Resolution.Width;
                    VisualPartHeight = _hostModel.AssetID.MediaAsset.Resolution.Height;
                    VisualPartAspectRatio = _hostModel.AssetID.MediaAsset.AspectRatio.ToAspectRatio();
                    // -1 from the conversion means the media ratio has no fixed value, so the
                    // ratio falls back to width over height. For example, 1440x1080 gives 1.333.
                    double ratioValue = PropertyManager.ConvertRatioToDouble(VisualPartAspectRatio);
                    if (ratioValue != -1.0)
                        VisualPartAspectRatioValue = ratioValue;
                    else
                        VisualPartAspectRatioValue = VisualPartWidth / VisualPartHeight;
                }

                // Width is rescaled as width times target ratio divided by the current ratio. On a
                // 1280x720 project the target is about 1.778, so a 1440-wide clip at ratio 1.333
                // becomes 1920 wide, and its ratio value becomes 1.778.
                if ((_hostModel as VideoItem).IsBlackBarFillerVisible)
                {
                    // For a 720x576 project, the width uses a fixed ratio chosen by the 16:9 or
                    // 4:3 flag, while the stored ratio value is the setting's ratio. With neither
                    // flag, both use the setting's ratio.
                    if (EditingViewSolution.Current.Setting.Resolution.Width == 720 && EditingViewSolution.Current.Setting.Resolution.Height == 576)
                    {
                        double ratio = EditingViewSolution.Current.Setting.AspectRatio.DoubleValue;
                        double validRatio = ratio;
                        if (EditingViewSolution.Current.Setting.AspectRatio.Is16x9)
                        {
                            validRatio = 1.8181818181818181;
                        }
                        else if (EditingViewSolution.Current.Setting.AspectRatio.Is4x3)
                        {
                            validRatio = 1.3636363636363635;
                        }
                        VisualPartWidth = VisualPartWidth * validRatio / VisualPartAspectRatioValue;
                        VisualPartAspectRatioValue = ratio;
                    }
                    else
                    {
                        double ratio = (double)EditingViewSolution.Current.Setting.Resolution.Width / (double)EditingViewSolution.Current.Setting.Resolution.Height;
                        VisualPartWidth = VisualPartWidth*ratio/VisualPartAspectRatioValue;
                        VisualPartAspectRatioValue = ratio;
                    }
                }
            }
            else if (_hostModel.AssetType == AssetType.Image)
            {
                // Image orientation plays the same role as video rotation: 90 or 270 swaps width
                // and height.
                double imageOrientation = _hostModel.AssetID.MediaAsset.Orientation;
                if (DoubleUtilities.AreClose(imageOrientation, 90) || DoubleUtilities.AreClose(imageOrientation, 270))
                {
                    // Width and height swaped.
                    VisualPartType = MediaTypes.IMAGE;
                    VisualPartWidth = _hostModel.AssetID.MediaAsset.Resolution.Height;
                    VisualPartHeight = _hostModel.AssetID.MediaAsset.Resolution.Width;
                    VisualPartAspectRatio = AspectRatio.AspectRatio_Custom;
                    VisualPartAspectRatioValue = VisualPartWidth/VisualPartHeight;
                }
                else
                {
                    VisualPartType = MediaTypes.IMAGE;
                    VisualPartWidth = _hostModel.AssetID.MediaAsset.Resolution.Width;
                    VisualPartHeight = _hostModel.AssetID.MediaAsset.Resolution.Height;
                    // Images always take their ratio from pixel size, so the media's own
                    // aspect-ratio field is not read.
                    VisualPartAspectRatioValue = VisualPartWidth/VisualPartHeight;
                    VisualPartAspectRatio = AspectRatio.AspectRatio_Custom;
                }

                // Same filler stretching as for video, read from ImageItem's flag.
                if ((_hostModel as ImageItem).IsBlackBarFillerVisible)
                {
                    if (EditingViewSolution.Current.Setting.Resolution.Width == 720 && EditingViewSolution.Current.Setting.Resolution.Height == 576)
                    {
                        double ratio = EditingViewSolution.Current.Setting.AspectRatio.DoubleValue;
                        double validRatio = ratio;
                        if (EditingViewSolution.Current.Setting.AspectRatio.Is16x9)
                        {
                            validRatio = 1.8181818181818181;
                        }
                        else if (EditingViewSolution.Current.Setting.AspectRatio.Is4x3)
                        {
                            validRatio = 1.3636363636363635;
                        }

                        VisualPartWidth = VisualPartWidth * validRatio / VisualPartAspectRatioValue;
                        VisualPartAspectRatioValue = ratio;
                    }
                    else
                    {
                        double ratio = (double)EditingViewSolution.Current.Setting.Resolution.Width / (double)EditingViewSolution.Current.Setting.Resolution.Height;
                        VisualPartWidth = VisualPartWidth*ratio/VisualPartAspectRatioValue;
                        VisualPartAspectRatioValue = ratio;
                    }
                }
            }
            else
            {
                // Photo montages use their own resolution with the project ratio. Audio, slideshow
                // and title hosts take the whole project size and ratio. Menu background images
                // use their own resolution with the Auto ratio.
                if (_hostModel.AssetType == AssetType.PhotoMontage)
                {
                    VisualPartType = MediaTypes.PHOTOMONTAGE;
                    VisualPartWidth = _hostModel.AssetID.MediaAsset.Resolution.Width;
                    VisualPartHeight = _hostModel.AssetID.MediaAsset.Resolution.Height;
                    VisualPartAspectRatioValue = _easyModeAspectRatioValue;
                    VisualPartAspectRatio = AspectRatio;
                }
                else if (_hostModel.AssetType == AssetType.Audio)
                {
                    VisualPartType = MediaTypes.Q_A;
                    VisualPartWidth = EasyModeResolutionWidth;
                    VisualPartHeight = EasyModeResolutionHeight;
                    VisualPartAspectRatioValue = _easyModeAspectRatioValue;
                    VisualPartAspectRatio = AspectRatio;
                }
                else if (_hostModel.AssetType == AssetType.Slideshow)
                {
                    VisualPartType = MediaTypes.DVD_SLIDESHOW;
                    VisualPartWidth = EasyModeResolutionWidth;
                    VisualPartHeight = EasyModeResolutionHeight;
                    VisualPartAspectRatioValue = _easyModeAspectRatioValue;
                    VisualPartAspectRatio = AspectRatio;
                }
                else if (_hostModel.AssetType == AssetType.MenuBackgroundImageFile)
                {
                    VisualPartType = MediaTypes.MENUBACKGROUNDIMAGE;
                    VisualPartWidth = _hostModel.AssetID.MediaAsset.Resolution.Width;
                    VisualPartHeight = _hostModel.AssetID.MediaAsset.Resolution.Height;
                    VisualPartAspectRatioValue = PropertyManager.ConvertRatioToDouble(AspectRatio.AspectRatio_Auto);
                    VisualPartAspectRatio = AspectRatio.AspectRatio_Auto;
                }
                else if (_hostModel.AssetType == AssetType.Title)
                {
                    VisualPartType = MediaTypes.TITLE;
                    VisualPartWidth = EasyModeResolutionWidth;
                    VisualPartHeight = EasyModeResolutionHeight;
                    VisualPartAspectRatioValue = _easyModeAspectRatioValue;
                    VisualPartAspectRatio = AspectRatio;
                }
            }
        }

        /// <summary>
        /// Project aspect ratio, read afresh from the settings on every access.
        /// </summary>
        private AspectRatio AspectRatio 
        { 
            get 
            { 
                return EditingViewSolution.Current.Setting.AspectRatio.ToAspectRatio(); 
            } 
        }

        /// <summary>
        /// Walks up the parent chain to the nearest Track. The explicit cast requires the item to
        /// be a DataNode and throws InvalidCastException otherwise.
        /// </summary>
        private Track FindTrack(VisualItem item)
        {
            return ((DataNode) item).FindParent<Track>();
        }

        #region Event handler
        /// <summary>
        /// Any change to the host's custom effects rebuilds the whole list from the host and
        /// disposes the old entries. Reassigning the same host inside the reset leaves this
        /// subscription untouched.
        /// </summary>
        void HostModelCustomEffect_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.ResetEffectItem(this.HostModel);
        }
        #endregion

    }
}
