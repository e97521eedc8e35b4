/*
 * Acts as the view model for one tile on the easy-mode video track, wrapping a VisualItem model
 * that may be a video, image, composite, placeholder or no model at all. It builds the tile's
 * right-click menu and its lazily created composite commands for black-bar removal, trimming and
 * splitting. It also keeps the FadeInTransition view model pointing at either this item's own
 * fade-in or the previous item's fade-out, and updates the neighbours when either changes. As a
 * drop target, OnDragEnter and OnDragOver sort each drag into a DragStatus plus an allow flag, and
 * OnDrop reads both to replace a placeholder, insert or replace assets, apply an effect or move
 * tiles. The highlight and position code reads _view and _videoBorder, which only OnLoaded sets
 * and OnUnLoaded clears.
 */
using SelleVan;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.NVResources;
using SelleVan.Utilities.UndoRedo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Tile view model that is also the drop target and drag source for the easy-mode storyboard;
    /// static AddVideoItems and ReplaceVideoItems hold the shared insert and replace logic that
    /// OnDrop calls.
    /// </summary>
    public class EasyModeVideoItemViewModel : EasyModeVisualItemViewModel, IDragDropHandler, IDragBeginHandler
    {
        /// <summary>
        /// Holds the transition shown in front of this tile. Depending on TransitionType, its
        /// DataModel is this item's own FadeInTransition or the previous item's FadeOutTransition.
        /// </summary>
        private EasyModeTransitionItemViewModel _fadeTransitionModel;
        /// <summary>
        /// Root element handed to OnLoaded. It is used for FindName lookups of the highlight
        /// elements and is set back to null in OnUnLoaded.
        /// </summary>
        private FrameworkElement _view;
        /// <summary>
        /// Element named "VideoGrid" inside the view. It carries the mouse handlers and context
        /// menu, and its ActualWidth splits drops into the front or back half of the tile.
        /// </summary>
        private FrameworkElement _videoBorder;
        /// <summary>
        /// Set when a plain left press lands on an already selected tile. The following left button
        /// up then narrows the selection to this tile, so pressing to start a drag of several
        /// selected tiles does not drop the others from the selection first.
        /// </summary>
        private bool _removeOtherSelectors;
        /// <summary>
        /// Asset types that may be dropped as new clips. Checks use bitwise AND, so an asset
        /// carrying any one of these flags qualifies.
        /// </summary>
        public static readonly AssetType AllowedAssetTypes = AssetType.VideoAsset | AssetType.ImageAsset | AssetType.Clip;
        /// <summary>
        /// Narrower set used when replacing a movie-theme placeholder; Clip assets are not accepted
        /// there.
        /// </summary>
        public static readonly AssetType AllowedAssetTypesForMovieWizard = AssetType.VideoAsset | AssetType.ImageAsset;
        /// <summary>
        /// Per-item insert-line flags. Their setters also drive the parent track's single
        /// IsInsertLineVisible flag.
        /// </summary>
        private  bool _isFrontInsertLineVisible;
        private  bool _isBehindInsertLineVisible;
        /// <summary>
        /// Each command field starts null and is built on first read of its property, then
        /// registered under this object's hash code. Dispose unregisters the commands it lists.
        /// </summary>
        private CompositeCommand _videoRidBlackBarsMasterCommand = null;
        private CompositeCommand _videoRidBlackBarsCommand       = null;
        private CompositeCommand _videoRidBlackBarsForSingleItemCommand   = null;
        private CompositeCommand _videoRidBlackBarsForAllClipsCommand   = null;
        private CompositeCommand _videoRidBlackBarsForApplyNewClipCommand = null;
        private CompositeCommand _videoUndoRidBlackBarsCommand   = null;
        private CompositeCommand _videoUndoRidBlackBarsForSingleItemCommand = null;
        private CompositeCommand _videoPreTrimCommand  = null;
        private CompositeCommand _videoCutCommand      = null;
        /// <summary>
        /// Fade means the tile shows this item's own fade-in. FadeOut means it shows the previous
        /// item's fade-out. AddTransition and RemoveTransition branch on this value.
        /// </summary>
        private TransitionType _transitionType = TransitionType.Fade;
        /// <summary>
        /// Result of classifying the current drag, written by OnDragEnter and OnDragOver and read
        /// by OnDrop.
        /// </summary>
        private DragStatus _dragStatus = DragStatus.ImportAssets;
        /// <summary>
        /// True when the drag under the pointer may be dropped here. OnDragLeave and OnDrop reset
        /// it to false.
        /// </summary>
        private bool _isAllowDrop = false;
        /// <summary>
        /// True when the dragged asset is an effect to be applied to this tile rather than a clip
        /// to be inserted.
        /// </summary>
        private bool _isVideoEffect = false;
        /// <summary>
        /// Set only in OnDragEnter. When it is false, OnDragOver reports DragDropEffects.None for
        /// the rest of that drag.
        /// </summary>
        private bool _isValidDropObjects = false;
        /// <summary>
        /// Tiles being dragged within the track, read from the drag data in the MoveItem case and
        /// cleared on leave or drop.
        /// </summary>
        private List<EasyModeVideoItemViewModel> _moveItems;
        
        #region Construction

        /// <summary>
        /// Reuses the model's existing fade-in transition when the model is a SourceItem that has
        /// one; otherwise it builds an empty transition view model. It subscribes to the model's
        /// custom-effect collection so thumbnails refresh when the pillar-box filler is added or
        /// removed, and Dispose removes the same handler.
        /// </summary>
        public EasyModeVideoItemViewModel(VisualItem videoItem, TreeViewItemViewModel parent)
            : base(videoItem, parent)
        {
            SourceItem sourceItemUI = videoItem as SourceItem;
            if (sourceItemUI is SourceItem && sourceItemUI.FadeInTransition != null )
            {
                _fadeTransitionModel = new EasyModeTransitionItemViewModel(sourceItemUI.FadeInTransition, this);
            }
            else
            {
                _fadeTransitionModel = new EasyModeTransitionItemViewModel(this);
            }
            // A new tile always starts in Fade mode. UpdateNearItems or the FadeOutTransition
            // handler switches it to FadeOut when the previous item supplies a fade-out.
            TransitionType = TransitionType.Fade;
            if (_model != null)
            {
                // Only SourceItem models get pillar-box thumbnails switched on; the cast below
                // assumes the model is a SourceItem.
                if (_model is SourceItem)
                {
                    (_model as SourceItem).ShowPillarBoxThumbnail = true;
                }
                ((INotifyCollectionChanged)(_model as SourceItem).ReadOnlyCustomEffects).CollectionChanged += VisualItemViewModel_CustomEffectsCollectionChanged;
            }
            
        }
        #endregion

        public override string ToString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns true only when the model is a SourceItem linked to an AudioItem whose
        /// StreamIndex equals the given id. For example, linked audio on stream 1 queried with 1
        /// gives true; a model with no linked audio gives false for any id.
        /// </summary>
        public bool IsCheckedAudioStreamIndex(int audioStreamID)
        {
            if (_model is SourceItem)
            {
                if (((SourceItem)_model).LinkedItem != null && ((SourceItem)_model).LinkedItem is AudioItem)
                {
                    if (((AudioItem)(((SourceItem)_model).LinkedItem as AudioItem)).StreamIndex == audioStreamID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region Public properites
        /// <summary>
        /// The track-wide insert line turns on whenever either of this tile's lines turns on, and
        /// turns off only when both are off. Setting one to false while the other is still true
        /// therefore leaves the track line visible.
        /// </summary>
        public bool IsFrontInsertLineVisible
        {
            get
            {
                return _isFrontInsertLineVisible;
            }
            set
            {
                _isFrontInsertLineVisible = value;
                if (!_isBehindInsertLineVisible && !_isFrontInsertLineVisible && ParentTrack != null)
                {
                    (ParentTrack as EasyModeVideoTrackViewModel).IsInsertLineVisible = false;
                }
                if (_isFrontInsertLineVisible && ParentTrack != null)
                {
                    (ParentTrack as EasyModeVideoTrackViewModel).IsInsertLineVisible = true;
                }
            }

        }

        /// <summary>
        /// Mirrors IsFrontInsertLineVisible. The track line is cleared only once neither the front
        /// nor the behind line is visible.
        /// </summary>
        public bool IsBehindInsertLineVisible
        {
            get
            {
                return _isBehindInsertLineVisible;
            }
            set
            {
                _isBehindInsertLineVisible = value;
                if (!_isBehindInsertLineVisible && !_isFrontInsertLineVisible && ParentTrack != null)
                {
                    //Not keep this Isolation Line while process, because there are two item Isolation Line
                    (ParentTrack as EasyModeVideoTrackViewModel).IsInsertLineVisible = false;
                }
                if (_isBehindInsertLineVisible && ParentTrack != null)
                {
                    (ParentTrack as EasyModeVideoTrackViewModel).IsInsertLineVisible = true;
                }
            }

        }

        public FrameSource ThumbnailSource
        {
            get { return _model.ThumbnailSource; }
        }
        /// <summary>
        /// Prefers the decoded first frame that UpdateThumbnail loads for IVideoTrackItem models,
        /// and falls back to the model's thumbnail source for other models.
        /// </summary>
        public  FrameSource FirstFrame
        {
            get
            {
                IVideoTrackItem item = _model as IVideoTrackItem;
                if (item != null)
                {
                    return item.FirstFrame;
                }
                return ThumbnailSource;
            }
        }

        /// <summary>
        /// A theme composite holding a single placeholder, or a theme placeholder, gets the
        /// placeholder tip. A non-theme composite gets the nested-object tip. Every other case
        /// returns null, which leaves the tile without a tooltip text.
        /// </summary>
        public string ToolTip
        {
            get {

                if (DataModel is CompositeItem)
                {
                    if (DataModel.GroupType == ItemGroupType.Theme)
                    {
                        if ((DataModel as CompositeItem).IsOnlyOnePlaceholderItem)
                        {
                            return Strings.PlaceHoldThemeTips;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return Strings.NestedObjectToolTip;
                    }
                }
                else if (DataModel is PlaceholderItem)
                {
                    if (DataModel.GroupType == ItemGroupType.Theme)
                    {
                        return Strings.PlaceHoldThemeTips;
                    }
                    else
                        return null;
                }
                else
                    return null;

            }
        }

        /// <summary>
        /// Transitions go between tiles, so they are offered only when the track holds at least two
        /// children.
        /// </summary>
        public bool CanAddTransition
        {
            get
            {
                return (this.EasyModeVideoTrack.Children.Count > 1);
            }
        }

        public EasyModeVideoTrackViewModel EasyModeVideoTrack
        {
            get
            {
                return this.ParentTrack as EasyModeVideoTrackViewModel;
            }
        }

        /// <summary>
        /// Finds the neighbour by position in Children. IndexOf returns -1 when this tile is not in
        /// the list, and the index &gt; 0 test then also rules out the first tile. The result is
        /// null when the neighbour is not an EasyModeVideoItemViewModel.
        /// </summary>
        public EasyModeVideoItemViewModel PreviousItem
        {
            get
            {
                if (this.EasyModeVideoTrack != null)
                {
                    //The new added unavailable tile will be added in front of the original unavailable tile if user add new clip on empty timeline, so here we need locate the item according to order instead of time
                    int index = this.EasyModeVideoTrack.Children.IndexOf(this);
                    if (index < this.EasyModeVideoTrack.Children.Count && index > 0)
                    {
                        return (this.EasyModeVideoTrack.Children[index - 1] as EasyModeVideoItemViewModel);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Mirrors PreviousItem. The index &gt;= 0 test excludes a tile missing from the list, and
        /// the upper bound excludes the last tile.
        /// </summary>
        public EasyModeVideoItemViewModel NextItem
        {
            get
            {
                if (this.EasyModeVideoTrack != null)
                {
                    //The new added unavailable tile will be added in front of the original unavailable tile if user add new clip on empty timeline, so here we need locate the item according to order instead of time
                    int index = this.EasyModeVideoTrack.Children.IndexOf(this);
                    if (index < this.EasyModeVideoTrack.Children.Count - 1 && index >= 0)
                    {
                        return (this.EasyModeVideoTrack.Children[index + 1] as EasyModeVideoItemViewModel);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Hides the transition control in front of a movie theme, on a movie theme, and on an
        /// empty tile that still has tiles after it. The setter ignores its value and only raises a
        /// change, so bindings re-read this computed getter.
        /// </summary>
        public bool IsShowTransition
        {
            get
            {
                    EasyModeVideoItemViewModel previousItem = this.PreviousItem;

                    //  -----1 if the previous object is MovieTheme 
                    if ((previousItem != null && (previousItem.IsMovieTheme)) //since the movie theme cannot be edit in normal mode, do not display the setting
                        //  -----2 if the current object is MovieTheme
                        || this.IsMovieTheme
                        //  -----3 if the current object is the empty tile and there is an item after it
                        || ((this is EasyModeEmptyVideoItemViewModel) && (this.NextItem != null)))
                    {
                        return false;
                    }
                    return true;
            }
            set
            {
                    this.OnPropertyChanged("IsShowTransition");
            }
        }

        /// <summary>
        /// Plain storage with no change notification; the other members set it alongside
        /// FadeInTransition.DataModel.
        /// </summary>
        public TransitionType  TransitionType
        {
            get
            {
                return _transitionType;
            }
            set
            {
                _transitionType = value;
            }
        }

        /// <summary>
        /// Position inside the nearest EasyModeTrackViewModel ancestor, or -1 when the tile is not
        /// among its children. OnDrop uses it as the insert position and the move path treats -1 as
        /// detached.
        /// </summary>
        public int Index
        {
            get
            {
                return FindParent<EasyModeTrackViewModel>().Children.IndexOf(this);
            }
        }

        public bool IsVideoItem
        {
            get
            {
                return this._model is VideoItem;
            }
        }

        public bool IsImageItem
        {
            get
            {
                return this._model is ImageItem;
            }
        }

        public bool IsAllowVideoTrimItem
        {
            get
            {
                return this._model is VideoItem || this._model is ImageItem;
            }
        }

        /// <summary>
        /// Raised again from Model_PropertyChanged when LinkedItem changes, so bindings update
        /// after linking or unlinking audio.
        /// </summary>
        public bool HasLinkedAudio
        {
            get
            {
                if (this._model is SourceItem
                    && ((SourceItem)_model).LinkedItem is AudioItem)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Builds a new menu on every read, so the entries reflect the model's current state, such
        /// as whether a pillar-box effect exists.
        /// </summary>
        public ObservableCollection<MenuItemSource> MenuActions
        {
            get
            {
                return ConstructMenu();
            }
        }

        /// <summary>
        /// Requires a model whose AssetType shares a flag with AllowedAssetTypes. For example, an
        /// ImageAsset model gives true, and a tile with no model gives false.
        /// </summary>
        public bool IsAllowAddEffect
        {
            get
            {
                return _model != null && ((_model.AssetType & AllowedAssetTypes) != 0);
            }
        }

        public EasyModeTransitionItemViewModel FadeInTransition
        {
            get
            {
                return _fadeTransitionModel;
            }
        }

        /// <summary>
        /// Applies the label colour and then closes the context menu if it is still open, since the
        /// label is picked from that menu. _videoBorder is set only after OnLoaded.
        /// </summary>
        public override void ChangeLabel(Brush brush)
        {
              this.Label2 = brush;

              if (_videoBorder.ContextMenu != null && _videoBorder.ContextMenu.IsOpen)
              {
                  _videoBorder.ContextMenu.IsOpen = false;
              }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each read returns a new DelegateCommand bound to the loaded or unloaded handler.
        /// </summary>
        public ICommand ILoadedCommand
        {
            get { return new DelegateCommand<object>(OnLoaded); }
        }

        public ICommand IUnLoadedCommand
        {
            get { return new DelegateCommand<object>(OnUnLoaded); }
        }

        /// <summary>
        /// Executes UndoRidBlackBars. CanUndoRidBlackBars enables it only for a single selection
        /// whose model is a video or image that already has the pillar-box effect.
        /// </summary>
        public ICommand IVideoUndoRidBlackBarsCommand
        {
            get
            {
                if (_videoUndoRidBlackBarsCommand == null)
                {
                    _videoUndoRidBlackBarsCommand = new CompositeCommand();
                    _videoUndoRidBlackBarsCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>(param => { UndoRidBlackBars(); }
                        , new Common.Func<object, bool>(param => { return CanUndoRidBlackBars(); }
                        )));
                }
                return _videoUndoRidBlackBarsCommand;
            }
        }

        /// <summary>
        /// Has no can-execute predicate. RidBlackBarsForAllClips chooses the target items itself
        /// from the whole timeline.
        /// </summary>
        public ICommand IVideoRidBlackBarsForAllClipsCommand
        {
            get
            {
                if (_videoRidBlackBarsForAllClipsCommand == null)
                {
                    _videoRidBlackBarsForAllClipsCommand = new CompositeCommand();
                    _videoRidBlackBarsForAllClipsCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>(param => { RidBlackBarsForAllClips(); }
                    )   );
                }
                return _videoRidBlackBarsForAllClipsCommand;
            }
        }

        /// <summary>
        /// Toggles the auto-remove-black-bars setting; the checkable menu entry shows the new value
        /// the next time the menu is built.
        /// </summary>
        public ICommand IVideoRidBlackBarsForApplyNewClipCommand
        {
            get
            {
                if (_videoRidBlackBarsForApplyNewClipCommand == null)
                {
                    _videoRidBlackBarsForApplyNewClipCommand = new CompositeCommand();
                    _videoRidBlackBarsForApplyNewClipCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>(param => { RidBlackBarsForApplyNewClip(); }
                    )   );
                }
                return _videoRidBlackBarsForApplyNewClipCommand;
            }
        }
        /// <summary>
        /// Command for the parent black-bars menu entry. It runs RidBlackBarsOnMaster, and
        /// CanRidBlackBars decides whether it can execute.
        /// </summary>
        public ICommand IVideoRidBlackBarsMasterCommand
        {
            get
            {
                if (_videoRidBlackBarsMasterCommand == null)
                {
                    _videoRidBlackBarsMasterCommand = new CompositeCommand();
                    _videoRidBlackBarsMasterCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>(param => { RidBlackBarsOnMaster(); }
                        , new Common.Func<object, bool>(param => { return CanRidBlackBars(); }
                        )));
                }
                return _videoRidBlackBarsMasterCommand;
            }
        }
        /// <summary>
        /// Used by the "this clip only" sub-entry. It shares CanRidBlackBars with the master
        /// command, so both are gated on a single selection that can lose black bars.
        /// </summary>
        public ICommand IVideoRidBlackBarsCommand
        {
            get
            {
                if (_videoRidBlackBarsCommand == null)
                {
                    _videoRidBlackBarsCommand = new CompositeCommand();
                    _videoRidBlackBarsCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>(param => { RidBlackBars(); }
                        , new Common.Func<object, bool>(param => { return CanRidBlackBars(); }
                        )));
                }
                return _videoRidBlackBarsCommand;
            }
        }

        /// <summary>
        /// Same action as IVideoRidBlackBarsCommand but with no can-execute predicate.
        /// </summary>
        public ICommand IVideoRidBlackBarsForSingleItemCommand
        {
            get
            {
                if (_videoRidBlackBarsForSingleItemCommand == null)
                {
                    _videoRidBlackBarsForSingleItemCommand = new CompositeCommand();
                    _videoRidBlackBarsForSingleItemCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>(param => { RidBlackBars(); }
                        ));
                }
                return _videoRidBlackBarsForSingleItemCommand;
            }
        }

        public ICommand IVideoUndoRidBlackBarsForSingleItemCommand
        {
            get
            {
                if (_videoUndoRidBlackBarsForSingleItemCommand == null)
                {
                    _videoUndoRidBlackBarsForSingleItemCommand = new CompositeCommand();
                    _videoUndoRidBlackBarsForSingleItemCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>(param => { UndoRidBlackBars(); }
                        ));
                }
                return _videoUndoRidBlackBarsForSingleItemCommand;
            }
        }

        /// <summary>
        /// Routes through OnMouseDoubleClicked, so a movie-theme tile opens the movie wizard and
        /// any other tile opens the trim dialog.
        /// </summary>
        public ICommand IVideoPreTrimCommand
        {
            get
            {
                if (_videoPreTrimCommand == null)
                {
                    _videoPreTrimCommand = new CompositeCommand();
                    _videoPreTrimCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>(param => { this.OnMouseDoubleClicked(param); }
                        ));
                }
                return _videoPreTrimCommand;
            }
        }

        /// <summary>
        /// Splits the track at the time CutVideo picks: the cursor when it lies inside the item,
        /// otherwise the item's midpoint.
        /// </summary>
        public ICommand IVideoCutCommand
        {
            get
            {
                if (_videoCutCommand == null)
                {
                    _videoCutCommand = new CompositeCommand();
                    _videoCutCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>(param => { this.CutVideo(); }
                        ));
                }
                return _videoCutCommand;
            }
        }
        /// <summary>
        /// Acts on every selected video tile that has linked audio, not just this one. All removals
        /// share one history unit, so a single undo restores them all.
        /// </summary>
        public ICommand DeleteLinkedAudioCommand
        {
            get
            {
                return new DelegateCommand<object>(param =>
                {
                    // The history unit must be started before the removals so they are recorded
                    // together until Commit.
                    History.Start("UndoUnit_DeleteSelectedLinkedAudio", EditingViewSolution.OnTimelineChanged);

                    foreach (EasyModeVisualItemViewModel item in EditingViewSolution.EditViewModel.CurrentEasyModel.SelectedItems)
                    {
                        if (item is EasyModeVideoItemViewModel)
                        {
                            if ((item as EasyModeVideoItemViewModel).DataModel is SourceItem
                                && ((item as EasyModeVideoItemViewModel).DataModel as SourceItem).LinkedItem is AudioItem)
                            {
                                SourceItem sitem = (item as EasyModeVideoItemViewModel).DataModel as SourceItem;
                                AudioItem audioItem = sitem.LinkedItem as AudioItem;
                                (audioItem.FindParent<AudioTrack>() as Track).Remove(audioItem, TrackOperateMode.Normal, true);
                                audioItem = null;
                                sitem.LinkedItem = null;
                            }
                        }
                    }
                    
                    History.Commit();

                }, param =>
                {
                    foreach (EasyModeVisualItemViewModel item in EditingViewSolution.EditViewModel.CurrentEasyModel.SelectedItems)
                    {
                        if (item is EasyModeVideoItemViewModel)
                        {
                            if ((item as EasyModeVideoItemViewModel).DataModel is SourceItem
                                && ((item as EasyModeVideoItemViewModel).DataModel as SourceItem).LinkedItem is AudioItem)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                });
            }
        }

        /// <summary>
        /// Collects the selected image items and opens a modal duration dialog for them. Settings
        /// are applied only when ShowDialog returns true; Cancel or closing yields false or null.
        /// The using block disposes the dialog view model in both cases.
        /// </summary>
        public ICommand SetDurationCommand
        {
            get
            {
                return new DelegateCommand<object>(param =>
                {
                    var easyMode = EditingViewSolution.EditViewModel.CurrentEasyModel;
                    var selectedImageItems = easyMode.SelectedItems.Where(item => item.DataModel is ImageItem).Select(item => item.DataModel as SourceItem);
                    using (DurationSettingViewModel viewModel = new DurationSettingViewModel(History, easyMode.FrameRate, easyMode.DataModel.Duration, selectedImageItems, false))
                    {
                        bool? ret = (new SetDurationDlg() { DataContext = viewModel }).ShowDialog();
                        if (ret.HasValue && ret.Value)
                        {
                            viewModel.ApplySettings(EasyModeVideoTrack.ExpressTrackOperation);
                        }
                    }
                }, param =>
                {
                    foreach (EasyModeVisualItemViewModel item in EditingViewSolution.EditViewModel.CurrentEasyModel.SelectedItems)
                    {
                        if (item.DataModel is ImageItem)
                        {
                            return true;
                        }
                    }
                    return false;
                });
            }
        }

        /// <summary>
        /// Uses this image's current duration as the new duration of every image on the track,
        /// inside one history unit.
        /// </summary>
        public ICommand SetDurationForAllPictureCommand
        {
            get
            {
                return new DelegateCommand<object>(param =>
                {
                    History.Start("SetDurationForAllPicture", EditingViewSolution.OnTimelineChanged);

                    if (DataModel != null && ParentTrack is EasyModeVideoTrackViewModel)
                    {
                        (ParentTrack as EasyModeVideoTrackViewModel).SetDurationForAllImage(DataModel.Duration);
                    }

                    History.Commit();
                }, param =>
                {
                    if (this.DataModel is ImageItem)
                        return true;
                    return false;
                });
            }
        }
        #endregion

        /// <summary>
        /// Lets the transition settings react to the fade-in transition before the item disappears,
        /// then has the track remove the model. A tile whose parent is not an
        /// EasyModeVideoTrackViewModel is not removed.
        /// </summary>
        public override void RemoveItSelf(TrackOperateMode mode)
        {
            if (FadeInTransition != null && FadeInTransition.DataModel != null)
            {
                SetTransDurationViewModel.CheckDeleted(FadeInTransition.DataModel as TransitionItem);
            }
            if (ParentTrack is EasyModeVideoTrackViewModel)
            {
                (ParentTrack as EasyModeVideoTrackViewModel).Remove(DataModel);
            }
        }
        #region Model_PropertyChanged
        /// <summary>
        /// Offset and start-time changes skip the main branch because they happen during ordinary
        /// edits. Only LeftOffset refreshes the thumbnail, since the first frame depends on where
        /// the clip starts inside its source.
        /// </summary>
        public override void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Model_PropertyChanged(sender, e);
            // left offset: if the first item is VideoItem, the thumbnail changes as LeftOffset changes
            if (e.PropertyName != "LeftOffset"
                && e.PropertyName != "RightOffset"
                && e.PropertyName != "StartTime")
            {
                // Selection changes must reach the link selectors so linked items are selected
                // with the tile, and the wizard tool state is refreshed for video, clip and image
                // tiles.
                if (e.PropertyName == "IsSelected")
                {
                    EditingViewSolution.EditViewModel.CurrentEasyModel.UpdateLinkSelectors(this);

                    //Dot Refresh SmartDoc 
                    if (AssetType == AssetType.VideoAsset || AssetType == AssetType.Clip || AssetType == AssetType.ImageAsset)
                    {
                        EditingViewSolution.EditViewModel.UpdateWizardToolStatus();
                    }
                }
                else if (string.Equals("FadeInTransition", e.PropertyName))
                {
                    // This item's own fade-in is shown only when the previous item supplies no
                    // fade-out; otherwise the previous fade-out stays displayed in front of this
                    // tile.
                    if (PreviousItem == null || !(PreviousItem.DataModel is SourceItem) || (PreviousItem.DataModel as SourceItem).FadeOutTransition == null)
                    {
                        FadeInTransition.DataModel = (DataModel as SourceItem).FadeInTransition;
                        this.TransitionType = TransitionType.Fade;
                    }
                }
                else if (string.Equals("FadeOutTransition", e.PropertyName))
                {
                    // A fade-out on this item is drawn in front of the next tile, so it is the
                    // next tile's transition view that changes.
                    if (this.NextItem != null)
                    {
                        {
                            if ((DataModel as SourceItem).FadeOutTransition != null)
                            {
                                if (NextItem.DataModel is SourceItem)
                                {
                                    //Keep next item's FadeInTransition if it has one, and only update fade out transition.
                                    if ((NextItem.DataModel as SourceItem).FadeInTransition == null)
                                    {
                                        NextItem.FadeInTransition.DataModel = (DataModel as SourceItem).FadeOutTransition;
                                        NextItem.TransitionType = TransitionType.FadeOut;
                                    }

                                }
                                else
                                {
                                    // A next tile that is not a SourceItem cannot have a fade-in
                                    // of its own, so it always shows this fade-out.
                                    NextItem.FadeInTransition.DataModel = (DataModel as SourceItem).FadeOutTransition;
                                    NextItem.TransitionType = TransitionType.FadeOut;
                                }
                            }
                            else //Remove fade out transition
                            {
                                // When the fade-out is removed, a next source item falls back to
                                // its own fade-in, which may be null, and returns to Fade mode.
                                if (NextItem.DataModel is SourceItem)
                                {
                                    NextItem.FadeInTransition.DataModel = (NextItem.DataModel as SourceItem).FadeInTransition;
                                    NextItem.TransitionType = TransitionType.Fade;
                                }
                                else
                                {
                                    // A next tile that is not a SourceItem has nothing to fall
                                    // back to, so its transition view is cleared.
                                    NextItem.FadeInTransition.DataModel = null;
                                    NextItem.TransitionType = TransitionType.FadeOut;
                                }
                            }
                        }
                    }
                }
                else if (string.Equals("LinkedItem", e.PropertyName))
                {
                    OnPropertyChanged("HasLinkedAudio");
                }
                else if (string.Equals("IsSourceFileExist", e.PropertyName) || string.Equals("ChildReplaceUpdate", e.PropertyName))
                {
                    // A missing or returning source file, or a replaced child, changes the
                    // picture, so the first frame is reloaded.
                    UpdateThumbnail();
                }
            }
            // left offset: if the first item is VideoItem, the thumbnail changes as LeftOffset changes
            if (string.Equals("LeftOffset", e.PropertyName))
            {
                UpdateThumbnail();
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Unregisters the command handlers created by the getters, removes the custom-effect
        /// subscription made in the constructor, and disposes the transition view model before the
        /// base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_videoRidBlackBarsMasterCommand != null)
            {
                _videoRidBlackBarsMasterCommand.UnregisterAllCommand();
            }
            if (_videoRidBlackBarsCommand != null)
            {
                _videoRidBlackBarsCommand.UnregisterAllCommand();
            }
            if (this._videoRidBlackBarsForSingleItemCommand != null)
            {
                _videoRidBlackBarsForSingleItemCommand.UnregisterAllCommand();
            }
            if (this._videoPreTrimCommand != null)
            {
                _videoPreTrimCommand.UnregisterAllCommand();
            }
            if (this._videoCutCommand != null)
            {
                _videoCutCommand.UnregisterAllCommand();
            }

            if (_model != null)
            {
                ((INotifyCollectionChanged)(_model as SourceItem).ReadOnlyCustomEffects).CollectionChanged -= VisualItemViewModel_CustomEffectsCollectionChanged;
            }

            // FadeInTransition is created in every constructor path, so it is never null here.
            this.FadeInTransition.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Right click Menu
        /// <summary>
        /// Builds the menu by model type. A tile with no model gets an empty menu, a movie theme
        /// gets only Delete, and videos and images get the black-bars, trim and split group. Null
        /// entries are inserted between groups.
        /// </summary>
        protected virtual ObservableCollection<MenuItemSource> ConstructMenu()
        {
            ObservableCollection<MenuItemSource> menuItems = new ObservableCollection<MenuItemSource>();
            // handle the empty video item
            if (_model == null)
            {
                return menuItems;
            }
            // Movie-theme tiles cannot be edited here, so Delete is the only entry.
            if (IsMovieTheme)
            {
                menuItems.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemDeleteItem, this.DeleteItemCommand));
            }
            else if (_model is VideoItem)
            {
                MenuItemSource removeBlackBarsMenuItem = null;
                // When the pillar-box effect is already applied only the undo entry is offered.
                // Otherwise a parent entry gets three children: this clip, all clips, and a
                // checkable option showing the current auto-remove setting.
                if ((_model as SourceItem).IsExistPillarBoxEffect)
                {
                    removeBlackBarsMenuItem = new MenuItemSource(Strings.EditingUIUndoRidBlackBars,this.IVideoUndoRidBlackBarsCommand);
                }
                else
                {
                    removeBlackBarsMenuItem = new MenuItemSource(Strings.EditingUIRidBlackBars,this.IVideoRidBlackBarsMasterCommand);
                    removeBlackBarsMenuItem.Items.Add(new MenuItemSource(Strings.EditingUIRemoveFromThisClipOnly, IVideoRidBlackBarsCommand));
                    removeBlackBarsMenuItem.Items.Add(new MenuItemSource(Strings.EditingUIRemoveFromAllClips, IVideoRidBlackBarsForAllClipsCommand));
                    bool applayToNewClip = EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar;
                    removeBlackBarsMenuItem.Items.Add(new CheckableMenuItemSource(Strings.EditingUIApplyToNewlyAddedClips,IVideoRidBlackBarsForApplyNewClipCommand,true,applayToNewClip));
                }
                menuItems.Add(removeBlackBarsMenuItem);

                menuItems.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemTrim, IVideoPreTrimCommand));
                menuItems.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemSplit, IVideoCutCommand));
                // Video tiles also get beat readjust, delete linked audio, delete all effects, a
                // detection submenu, clipboard entries, delete and label.
                menuItems.Add(new MenuItemSource(Strings.EditingUIBeatDetectReadjust, this.BeatDetectReadjusCommand));
                menuItems.Add(null);
                menuItems.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemDeleteLinkedAudio, this.DeleteLinkedAudioCommand));
                menuItems.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemDeleteAllEffects, this.DeleteAllEffectCommand));

                MenuItemSource detectItem = new MenuItemSource(Strings.EditingUIStoryboardMenuItemDetect, null);
                detectItem.Items.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemSceneDetect, GeneralCommands.OpenSceneDetectionCommand));
                detectItem.Items.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemCommercialDetect, GeneralCommands.OpenCommercialDetectionCommand));
                detectItem.Items.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemMusicDetect, GeneralCommands.OpenMusicDetectionCommand));
                menuItems.Add(detectItem);
                menuItems.Add(null);

                menuItems.Add(new MenuItemSource(Strings.EditingUIClipMenuCut, EasyModeCommands.CutItemsCommand            ));
                menuItems.Add(new MenuItemSource(Strings.EditingUIClipMenuCopy, EasyModeCommands.CopyItemsCommand          ));
                menuItems.Add(new MenuItemSource(Strings.EditingUIClipMenuPaste, EasyModeCommands.PasteItemsCommand         ));
                menuItems.Add(null);

                menuItems.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemDeleteItem, this.DeleteItemCommand));
                menuItems.Add(new ColorMenuItemSource(Strings.EditingUIStoryboardMenuItemLabel, this.LabelCommand));
            }
            else if (_model is ImageItem)
            {
                MenuItemSource removeBlackBarsMenuItem = null;
                if ((_model as SourceItem).IsExistPillarBoxEffect)
                {
                    removeBlackBarsMenuItem = new MenuItemSource(Strings.EditingUIUndoRidBlackBars,this.IVideoUndoRidBlackBarsCommand);
                }
                else
                {
                    removeBlackBarsMenuItem = new MenuItemSource(Strings.EditingUIRidBlackBars,this.IVideoRidBlackBarsMasterCommand);
                    removeBlackBarsMenuItem.Items.Add(new MenuItemSource(Strings.EditingUIRemoveFromThisClipOnly, IVideoRidBlackBarsCommand));
                    removeBlackBarsMenuItem.Items.Add(new MenuItemSource(Strings.EditingUIRemoveFromAllClips, IVideoRidBlackBarsForAllClipsCommand));
                    bool applayToNewClip = EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar;
                    removeBlackBarsMenuItem.Items.Add(new CheckableMenuItemSource(Strings.EditingUIApplyToNewlyAddedClips, IVideoRidBlackBarsForApplyNewClipCommand, true,applayToNewClip));
                }
                menuItems.Add(removeBlackBarsMenuItem);

                menuItems.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemTrim, IVideoPreTrimCommand));
                menuItems.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemSplit, IVideoCutCommand));
                menuItems.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemSetDuration, this.SetDurationCommand));
                menuItems.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemSetDurationForAllPictures, this.SetDurationForAllPictureCommand));
                menuItems.Add(new MenuItemSource(Strings.EditingUIBeatDetectReadjust, this.BeatDetectReadjusCommand));
                menuItems.Add(null);

                menuItems.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemDeleteAllEffects, this.DeleteAllEffectCommand));
                menuItems.Add(null);

                menuItems.Add(new MenuItemSource(Strings.EditingUIClipMenuCut, EasyModeCommands.CutItemsCommand));
                menuItems.Add(new MenuItemSource(Strings.EditingUIClipMenuCopy, EasyModeCommands.CopyItemsCommand));
                menuItems.Add(new MenuItemSource(Strings.EditingUIClipMenuPaste, EasyModeCommands.PasteItemsCommand));
                menuItems.Add(null);

                menuItems.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemDeleteItem, this.DeleteItemCommand));
                menuItems.Add(new ColorMenuItemSource(Strings.EditingUIStoryboardMenuItemLabel, this.LabelCommand));
            }
            else if (_model is SourceItem) //Include color, theme
            {
                if (_model is CompositeItem)
                {
                    menuItems.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemDeleteAllEffects, this.DeleteAllEffectCommand));
                }
                menuItems.Add(null);

                menuItems.Add(new MenuItemSource(Strings.EditingUIClipMenuCut, EasyModeCommands.CutItemsCommand));
                menuItems.Add(new MenuItemSource(Strings.EditingUIClipMenuCopy, EasyModeCommands.CopyItemsCommand));
                menuItems.Add(new MenuItemSource(Strings.EditingUIClipMenuPaste, EasyModeCommands.PasteItemsCommand));
                menuItems.Add(null);

                menuItems.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemDeleteItem, this.DeleteItemCommand));
                menuItems.Add(new ColorMenuItemSource(Strings.EditingUIStoryboardMenuItemLabel, this.LabelCommand));
            }

            return menuItems;
        }
        #endregion

        /// <summary>
        /// Copies the model's file path and timing values into the caller's variables; every value
        /// comes straight from the model, with no unit conversion.
        /// </summary>
        public void GetItemInfo(ref string filePath, ref long startTime, ref long offset, ref long duration, ref long nativeDuration)
        {
            filePath = _model.AssetID.MediaAsset.FullName;
            startTime = _model.StartTime;
            offset = _model.LeftOffset;
            duration = _model.Duration;
            nativeDuration = _model.NativeMediaDuration;
        }
        

        #region EasyModeVideoItemViewModel (PiP)
        /// <summary>
        /// Same test as IsAllowVideoTrimItem, used where the internal call reads better.
        /// </summary>
        internal bool IsCanTrimVideoOrImage()
        {
            return this._model is VideoItem || this._model is ImageItem;
        }

        /// <summary>
        /// The pixel width of the source media. It falls back to 1 when there is no model, asset id
        /// or media asset, so a Width/Height ratio stays finite at 1.0.
        /// </summary>
        public int Width
        {
            get
            {
                if (_model != null && _model.AssetID != null)
                {
                    IMediaAsset mediaAsset = _model.AssetID.MediaAsset;
                    if (mediaAsset != null)
                    {
                        return mediaAsset.Resolution.Width;
                    }
                }
                return 1;
            }
        }

        /// <summary>
        /// Same rule as Width; with both falling back to 1 the computed aspect ratio is 1.0.
        /// </summary>
        public int Height
        {
            get
            {
                if (_model != null && _model.AssetID != null)
                {
                    IMediaAsset mediaAsset = _model.AssetID.MediaAsset;
                    if (mediaAsset != null)
                    {
                        return mediaAsset.Resolution.Height;
                    }
                }
                return 1;
            }
        }

        public override bool IsRidBlackEdgeEnable
        {
            get
            {
                return IsModelSupportRidBlackEdge(_model);
            }
        }

        public override bool IsUndoRidBlackEdgeEnable
        {
            get
            {
                return IsModelSupportUndoRidBlackEdge(_model);
            }
        }

        /// <summary>
        /// Undo is offered only for video or image models that currently carry the pillar-box
        /// effect.
        /// </summary>
        private bool IsModelSupportUndoRidBlackEdge(VisualItem model)
        {
            return (model is VideoItem || model is ImageItem) && (model as SourceItem).IsExistPillarBoxEffect;
        }

        /// <summary>
        /// Removal is offered for a video or image without the pillar-box effect whose displayed
        /// aspect ratio, after accounting for 90 or 270 degree rotation, is narrower than the
        /// project's. For a 3000x4000 image, 3000/4000 = 0.75, and in a project whose aspect value
        /// is above 0.75, such as 16:9, it returns true.
        /// </summary>
        private bool IsModelSupportRidBlackEdge(VisualItem model)
        {
            if (model is VideoItem || model is ImageItem)
            {
                // if the pillar box effect is already applied, there are no black bars left to remove
                if ((model as SourceItem).IsExistPillarBoxEffect)
                {
                    return false;
                }
                bool exists = false;
                double itemAspectRatio = -1.0;
                if (model is VideoItem)
                {
                    // For video the ratio includes the pixel aspect derived from the resolution
                    // and stream aspect. When no media asset is known, AspectRatio.Unknown is
                    // passed to that lookup.
                    var aspect = AspectRatio.Unknown;
                    var mediaAsset = model.AssetID.MediaAsset;
                    if (mediaAsset != null)
                    {
                        aspect = mediaAsset.AspectRatio.ToAspectRatio();
                    }
                    var pixelAspect = TimelineViewModel.GetPixelAspectRatio(Width, Height, aspect);
                    itemAspectRatio = Width*pixelAspect.Width/(Height*pixelAspect.Height);
                    exists = ((VideoItem)model).Rotation == 90.0 || ((VideoItem)model).Rotation == 270.0;
                }
                else if (model is ImageItem)
                {
                    // Images whose AssetType is Cloud never qualify.
                    if (model.AssetType == AssetType.Cloud)
                    {
                        return false;
                    }
                    // Image ratio uses plain pixel dimensions in double arithmetic. For example,
                    // 4000x3000 gives about 1.333.
                    itemAspectRatio = (double)Width / (double)Height;
                    exists = ((ImageItem)model).Orientation == 90 || ((ImageItem)model).Orientation == 270;
                }
                //Add Pillarbox fit effect for every clip which with portrair or Landscape is different with movie or project portrait or Landscape, except cloud.
                if (exists)
                {
                    // A quarter turn swaps width and height, so the ratio is inverted. For
                    // example, 1.333 becomes 0.75 and may then be narrower than the project.
                    itemAspectRatio = 1.0 / itemAspectRatio;
                }
                // The ratio must be positive and strictly below the project value. A clip whose
                // ratio equals the project's, such as a 16:9 clip in a 16:9 project, returns
                // false.
                if (itemAspectRatio > 0 && itemAspectRatio < EditingViewSolution.Current.Setting.AspectRatio.DoubleValue)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Requires exactly one selected item in easy mode, of any kind, but tests this tile's own
        /// model for support.
        /// </summary>
        public bool CanUndoRidBlackBars()
        {
            List<EasyModeVisualItemViewModel> selectedItems = new List<EasyModeVisualItemViewModel>(EditingViewSolution.EditViewModel.CurrentEasyModel.SelectedItems);
            return selectedItems != null && selectedItems.Count == 1 && IsModelSupportUndoRidBlackEdge(_model);
        }

        /// <summary>
        /// Same single-selection rule as CanUndoRidBlackBars, using the removal test instead of the
        /// undo test.
        /// </summary>
        public bool CanRidBlackBars()
        {
            List<EasyModeVisualItemViewModel> selectedItems = new List<EasyModeVisualItemViewModel>(EditingViewSolution.EditViewModel.CurrentEasyModel.SelectedItems);
            return selectedItems != null && selectedItems.Count == 1 && IsModelSupportRidBlackEdge(_model);
        }

        /// <summary>
        /// Returns without acting when the license limitation value for PiP settings is zero or
        /// below. Otherwise it removes the pillar-box effect through PipWizardHelper, re-raises
        /// both enable properties so the menu entries flip, and reports to the guide helper and two
        /// tracking events.
        /// </summary>
        public void UndoRidBlackBars()
        {
            if (_model != null)
            {
                if (LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.PipSetting, false, true) <= 0)
                {
                    return;
                }
                
                PipWizardHelper.UndoRidBlackBars(_model);
                OnPropertyChanged("IsRidBlackEdgeEnable");
                OnPropertyChanged("IsUndoRidBlackEdgeEnable");
                int nData = 0;
                string strData = "";
                // The guide call differs only in its second and fifth arguments, which are chosen
                // by the portrait-project flag first and then by whether the movie mode is
                // Standard.
                if (TimelineSettingHelper.IsPortraitVideoProject)
                {
                    EllemexGuideHelper.Instance.Select(2, 1, nData, nData, 1, nData, strData, strData);
                }
                else if (EditingViewSolution.CurrentMovieMode == MovieMode.Standard)
                {
                    EllemexGuideHelper.Instance.Select(2, 2, nData, nData, 2, nData, strData, strData);
                }
                else
                {
                    EllemexGuideHelper.Instance.Select(2, 3, nData, nData, 3, nData, strData, strData);
                }
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Undo RBB to one clip", "Editing", "Editing screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Editing screen");
            }
        }

        public void RidBlackBarsOnMaster()
        {
        }

        /// <summary>
        /// Same licence gate and reporting pattern as UndoRidBlackBars. It applies the effect to
        /// this model only, passing true to PipWizardHelper where the batch path passes false.
        /// </summary>
        public void RidBlackBars()
        {
            if (_model != null)
            {
                if (LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.PipSetting, false, true) <= 0)
                {
                    return;
                }
                int nData = 0;
                string strData = "";
                PipWizardHelper.RidBlackBars(_model, true);
                OnPropertyChanged("IsRidBlackEdgeEnable");
                OnPropertyChanged("IsUndoRidBlackEdgeEnable");
                // Same three-way choice as in UndoRidBlackBars; here only the fifth argument
                // varies between 1, 2 and 3.
                if (TimelineSettingHelper.IsPortraitVideoProject)
                {
                    EllemexGuideHelper.Instance.Select(2, 18, nData, nData, 1, nData, strData, strData);
                }
                else if (EditingViewSolution.CurrentMovieMode == MovieMode.Standard)
                {
                    EllemexGuideHelper.Instance.Select(2, 18, nData, nData, 2, nData, strData, strData);
                }
                else
                {
                    EllemexGuideHelper.Instance.Select(2, 18, nData, nData, 3, nData, strData, strData);
                }
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Apply RBB to one clip", "Editing", "Editing screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Editing screen");
            }
        }

        /// <summary>
        /// Selects every video and image item on the timeline that PipWizardHelper.CanRidBlackBars
        /// accepts, regardless of selection, and applies the effect to all of them inside one
        /// history unit so a single undo reverts the batch.
        /// </summary>
        public void RidBlackBarsForAllClips()
        {
            List<VisualItem> items = (EditingViewSolution.Current.Movie as Timeline).AllVideoAndImageItems.Where(item => PipWizardHelper.CanRidBlackBars(item)).ToList();
            if (items != null)
            {
                EditingViewSolution.Current.History.Start("RidBlackBarsForAllClips", EditingViewSolution.OnTimelineChanged);
                foreach (VisualItem videoItem in items)
                {
                    PipWizardHelper.RidBlackBars(videoItem, false);
                }

                EditingViewSolution.Current.History.Commit();
                int nData = 0;
                string strData = "";
                if (TimelineSettingHelper.IsPortraitVideoProject)
                {
                    EllemexGuideHelper.Instance.Select(2, 18, nData, nData, 1, nData, strData, strData);
                }
                else if (EditingViewSolution.CurrentMovieMode == MovieMode.Standard)
                {
                    EllemexGuideHelper.Instance.Select(2, 18, nData, nData, 2, nData, strData, strData);
                }
                else
                {
                    EllemexGuideHelper.Instance.Select(2, 18, nData, nData, 3, nData, strData, strData);
                }
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Apply RBB to all clips", "Editing", "Editing screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Editing screen");
            }
        }

        /// <summary>
        /// Flips the configuration flag and records an enable or disable event to match the new
        /// value; the flag is read by AddVideoItems and ReplaceVideoItems when clips are added.
        /// </summary>
        public void RidBlackBarsForApplyNewClip()
        {
            EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar = !EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar;
            if (EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar)
            {
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Enable apply RBB to newly added clips", "Editing", "Editing screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Editing screen");
            }
            else
            {
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Disable apply RBB to newly added clips", "Editing", "Editing screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Editing screen");
            }
        }

        /// <summary>
        /// Maps the model to a pre-trim kind: video to Video and image to Picture. Any other model
        /// returns without opening a dialog. After the dialog the first frame is reloaded, since
        /// trimming can move the clip's start.
        /// </summary>
        internal void TrimVideoOrImage()
        {
            PreTrimType trimType = PreTrimType.Video;
            if (_model is VideoItem)
            {
                trimType = PreTrimType.Video;
                if ((_model as VideoItem).LinkedItem != null)
                {
                    trimType = PreTrimType.Video;
                }
            }
            else if (_model is ImageItem)
            {
                trimType = PreTrimType.Picture;
            }
            else
            {
                return;
            }
            PreTrimHelper.ShowPreTrimDlg(EditingViewSolution.EditViewModel.CurrentEasyModel.VideoTrack.ExpressTrackOperation, _model, trimType, PreTrimPlace.EasyMode);
            UpdateThumbnail();

        }

        /// <summary>
        /// Uses the time cursor only when it is strictly inside the item; otherwise it cuts at the
        /// midpoint. For example, with start 1000 and duration 400, a cursor at 1200 cuts at 1200,
        /// while a cursor at 1000 or 1500 cuts at 1000 + 200 = 1200.
        /// </summary>
        public void CutVideo()
        {
            if(_model != null)
            {
                long time = EditingViewSolution.EditViewModel.CurrentEasyModel.CurrentTime;
                long trackTime = 0;
                if (time > _model.StartTime && time < _model.StartTime + _model.Duration)
                {
                    trackTime = time;
                }
                else
                {
                    trackTime = _model.StartTime + _model.Duration / 2;
                }
                EasyModeVideoTrack.CutVideo(trackTime);
            }
            
        }
        #endregion
        #region Transition
        /// <summary>
        /// Recomputes which transition each of the three neighbouring tiles shows. If the next tile
        /// was showing a fade-out, that view is cleared first. This tile then shows the previous
        /// item's fade-out when one exists, otherwise its own fade-in. Finally the next tile is
        /// pointed at this item's fade-out when it has one.
        /// </summary>
        public void UpdateNearItems()
        {
            if (NextItem != null && NextItem.TransitionType == TransitionType.FadeOut)
            {
                NextItem.FadeInTransition.DataModel = null;
            }

            if (PreviousItem != null)
            {
                if (PreviousItem.DataModel is SourceItem && (PreviousItem.DataModel as SourceItem).FadeOutTransition != null)
                {
                    this.FadeInTransition.DataModel = (PreviousItem.DataModel as SourceItem).FadeOutTransition;
                    this.TransitionType = TransitionType.FadeOut;
                }
                else if (DataModel is SourceItem)
                {
                    this.FadeInTransition.DataModel = (DataModel as SourceItem).FadeInTransition;
                    this.TransitionType = TransitionType.Fade;
                }
            }
            else if (DataModel is SourceItem) //For the first item
            {
                this.FadeInTransition.DataModel = (DataModel as SourceItem).FadeInTransition;
                this.TransitionType = TransitionType.Fade;
            }

            if (NextItem != null && DataModel is SourceItem && (DataModel as SourceItem).FadeOutTransition != null)
            {
                // Only the next tile's DataModel is set here; its TransitionType is left as it
                // was.
                NextItem.FadeInTransition.DataModel = (DataModel as SourceItem).FadeOutTransition;
            }
        }

        /// <summary>
        /// Completes a new transition item's type, timing and owner, then attaches it to the right
        /// model. In FadeOut mode it becomes the previous item's FadeOutTransition; in Fade mode it
        /// becomes this item's FadeInTransition, as a closed cross when the previous item ends
        /// exactly where this one starts. In any other state nothing is attached. The selection is
        /// cleared so that only the new transition ends up selected.
        /// </summary>
        internal void AddTransition(TransitionItem item)
        {
            EditingViewSolution.EditViewModel.CurrentEasyModel.ClearAllSelectors();
            item.IsSelected = true;

             TransitionItem transitionItem;

            long defaultTransitionDuration = item.Duration;
            long leftOffselt = 0;
            long rightOffselt = 0;

            // An existing fade-out's start and duration are reused. Otherwise the fade is placed
            // at the end of the previous item and clipped to the window QueryLimitedTime reports.
            // For example, with the previous item spanning 0 to 5000 and a default of 1000 with no
            // limit found, start is max(4000, 0) = 4000 and duration is min(1000, this end -
            // 4000).
            if (TransitionType == TransitionType.FadeOut && PreviousItem != null && PreviousItem.DataModel is SourceItem)
            {
                transitionItem = (PreviousItem.DataModel as SourceItem).FadeOutTransition;
                if (transitionItem != null)
                {
                    item.StartTime = transitionItem.StartTime;
                    item.Duration = transitionItem.Duration;
                }
                else
                {
                    if (TransitionItem.QueryLimitedTime(ref leftOffselt, ref rightOffselt, DataModel as SourceItem, item.TransitionType, true, false))
                    {
                        item.StartTime = Math.Max(leftOffselt, (PreviousItem.StartTime + PreviousItem.Duration) - defaultTransitionDuration);
                        item.Duration = Math.Min(StartTime + Duration - item.StartTime, defaultTransitionDuration);
                    }
                    else
                    {
                        item.StartTime = Math.Max(PreviousItem.StartTime + PreviousItem.Duration - defaultTransitionDuration, PreviousItem.StartTime);
                        item.Duration = Math.Min(defaultTransitionDuration, StartTime + Duration - item.StartTime);
                    }
                }
                item.TransitionType = TransitionType.FadeOut;
                (PreviousItem.DataModel as SourceItem).FadeOutTransition = item;
            }
            else if (TransitionType == TransitionType.Fade && DataModel is SourceItem)
            {
                // An existing fade-in keeps its type, start and duration, so replacing a
                // transition preserves its timing.
                transitionItem = (DataModel as SourceItem).FadeInTransition;
                if (transitionItem != null)
                {
                    item.TransitionType = transitionItem.TransitionType;
                    item.StartTime = transitionItem.StartTime;
                    item.Duration = transitionItem.Duration;
                }
                else
                {
                    // A cross needs the previous tile to be a source item ending exactly at this
                    // start. Any fade-out the previous item had is dropped, because the cross
                    // takes its place.
                    if (PreviousItem != null &&
                         PreviousItem.DataModel is SourceItem && (PreviousItem.StartTime + PreviousItem.Duration) == StartTime)
                    {
                        if ((PreviousItem.DataModel as SourceItem).FadeOutTransition != null)
                        {
                            (PreviousItem.DataModel as SourceItem).FadeOutTransition = null;
                        }

                        item.TransitionType = TransitionType.ClosedCross;
                        item.CrossItem = PreviousItem.DataModel as SourceItem;

                        long totalCrossTransitionTimeRight = 0;
                        long totalCrossTransitionTimeLeft = 0;

                        // The two QueryLimitedTime calls differ only in the fifth argument and
                        // measure two windows; the cross duration is the smallest of both widths
                        // and the default duration.
                        TransitionItem.QueryLimitedTime(ref totalCrossTransitionTimeLeft, ref  totalCrossTransitionTimeRight,
                            DataModel as SourceItem, item.TransitionType, true, false);
                        long totalInnerOutterDuraitonRight = totalCrossTransitionTimeRight - totalCrossTransitionTimeLeft;

                        long totalOutterInnerDuraitonLeft = 0;
                        long totalOutterInnerDuraitonRight = 0;
                        TransitionItem.QueryLimitedTime(ref totalOutterInnerDuraitonLeft, ref totalOutterInnerDuraitonRight,
                            DataModel as SourceItem, item.TransitionType, false, false);
                        long totalOuterInnerTimeDuration = totalOutterInnerDuraitonRight - totalOutterInnerDuraitonLeft;

                        item.Duration = Math.Min(Math.Min(totalInnerOutterDuraitonRight, totalOuterInnerTimeDuration), defaultTransitionDuration);


                        // Centres the cross on the cut but never before the left limit. For
                        // example, with start 5000, duration 1000 and left limit 4200, start is
                        // max(4200, 4500) = 4500.
                        item.StartTime = Math.Max(totalCrossTransitionTimeLeft, StartTime - item.Duration/2);
                    }
                    else
                    {
                        // A plain fade starts at this item's start. Its duration is the default
                        // capped by the right limit when QueryLimitedTime succeeds, or by the
                        // item's own duration otherwise; for example, a default of 1000 on a
                        // 600-long item gives 600.
                        item.TransitionType = TransitionType.Fade;

                        if (TransitionItem.QueryLimitedTime(ref leftOffselt, ref rightOffselt, DataModel as SourceItem, item.TransitionType, false, false))
                        {
                            item.StartTime = StartTime;
                            item.Duration = Math.Min(defaultTransitionDuration, rightOffselt - StartTime);
                        }
                        else
                        {
                            item.StartTime = StartTime;
                            item.Duration = Math.Min(defaultTransitionDuration, StartTime + Duration - item.StartTime);
                        }
                    }
                }
                (DataModel as SourceItem).FadeInTransition = item;
            }
            else
                return;
        }
        /// <summary>
        /// In Fade mode it removes both the previous item's fade-out and this item's own fade-in,
        /// which together cover a closed cross. In FadeOut mode only the previous item's fade-out
        /// is removed, since that is what the tile shows.
        /// </summary>
        internal void RemoveTransition()
        {
            if (TransitionType == TransitionType.Fade)
            {
                if (PreviousItem != null
                && PreviousItem.DataModel is SourceItem)
                {
                    // If this item is closed cross item, remove it's previous item's fadeOut transition
                    (this.FindParent<EasyModeVideoTrackViewModel>()).ExpressTrackOperation.RemoveTransition(PreviousItem.DataModel as SourceItem, TransitionType.FadeOut);
                }

                if (this._model is SourceItem)
                {
                    (this.FindParent<EasyModeVideoTrackViewModel>()).ExpressTrackOperation.RemoveTransition(this._model as SourceItem, TransitionType);
                }
            }
            else if (TransitionType == TransitionType.FadeOut)
            {
                if (PreviousItem != null
                    && PreviousItem.DataModel is SourceItem)
                {
                    (this.FindParent<EasyModeVideoTrackViewModel>()).ExpressTrackOperation.RemoveTransition(PreviousItem.DataModel as SourceItem, TransitionType);
                }
            }
        }

        #endregion

        #region Update item's thumbnail.
        /// <summary>
        /// Chooses the first-frame size from the storyboard's screen type: width is THUMBAIL_HEIGHT
        /// times 4/3 or 16/9, and a vertical screen uses THUMBAIL_PORTRAIT_HEIGHT with width =
        /// height * 9/16. Unknown types keep the 4:3 default. Nothing happens until easy mode and
        /// its board container exist.
        /// </summary>
        internal void UpdateThumbnail()
        {
            EasyModeViewModel easyMode =  EditingViewSolution.EditViewModel.CurrentEasyModel;

            if (easyMode != null && easyMode.EasyModeBoardContainer != null)
            {
                double width = EasyModeConstant.THUMBAIL_HEIGHT * 4.0 / 3.0;
                double height = EasyModeConstant.THUMBAIL_HEIGHT;
                switch (easyMode.ScreenType)
                {
                    case ScreenViewType.V4x3:
                        width = EasyModeConstant.THUMBAIL_HEIGHT * 4.0 / 3.0;
                        break;
                    case ScreenViewType.V16x9:
                        width = EasyModeConstant.THUMBAIL_HEIGHT * 16.0 / 9.0;
                        break;
                    case ScreenViewType.Vertical:
                        width = EasyModeConstant.THUMBAIL_PORTRAIT_HEIGHT * 9.0 / 16.0;
                        height = EasyModeConstant.THUMBAIL_PORTRAIT_HEIGHT;
                        break;
                    default:
                        break;
                }
                UpdateThumbnail(width, height);
            }
        }

        /// <summary>
        /// Rounds the sizes to whole pixels with Convert.ToInt32 and skips zero or negative sizes.
        /// The frame load is queued on the dispatcher rather than run inline, so it runs after the
        /// current handler returns.
        /// </summary>
        private void UpdateThumbnail(double width, double height)
        {
            if (_model is IVideoTrackItem)
            {
                IVideoTrackItem item = _model as IVideoTrackItem;
                int iWidth = Convert.ToInt32(width);
                int iHeight = Convert.ToInt32(height);
                if (iWidth > 0 && iHeight > 0)
                {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        item.LoadFirstFrame(iWidth, iHeight);
                    }));
                }
            }
        }
        #endregion

        /// <summary>
        /// Double-click and the trim command share this path, so movie-theme tiles always open the
        /// wizard instead of a trim dialog.
        /// </summary>
        protected void OnMouseDoubleClicked(object sender)
        {
            if (IsMovieTheme)
            {
                //Open Movie Wizard when double click a movietheme tile
                MovieWizardHelper.DiaplayMovieWizard(true);
            }
            else
            {
                this.TrimVideoOrImage();
            }
            
        }

        /// <summary>
        /// When the stored flag is already true the user asked never to see this again, so OK is
        /// returned at once. The never-show checkbox is the panel's second child. Its state is
        /// saved only when the user answers OK, so Cancel leaves the setting unchanged.
        /// </summary>
        internal static MessageBoxResult ShowUnlinkAndDeleteWarningDlg()
        {
            if (EditingSolution.Configuration.ConfirmDialog.UnlinkAndDeleteWarning)
            {
                return MessageBoxResult.OK;
            }

            StackPanel panel = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(20, 0, 0, 0) };
            panel.Children.Add(new TextBlock() { Text = Strings.EditingUIMessageUnlinkAndDelete, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new CheckBox() { Content = Strings.GetString("EditingUI.NeverDisplayAgain"), Name = "NeverShowAgain", IsChecked = false, Margin = new Thickness(0, 20, 0, 0) });
            
            MessageBoxResult result = MessageBox.Show(panel, null, MessageBoxButtons.OK | MessageBoxButtons.Cancel, MessageBoxImage.Exclamation);
            
            if (result == MessageBoxResult.OK)
            {
                if (((CheckBox)(panel.Children[1])).IsChecked != null)
                {
                   bool value = (bool)((CheckBox)(panel.Children[1])).IsChecked;
                   EditingSolution.Configuration.ConfirmDialog.UnlinkAndDeleteWarning = value;
                   EditingSolution.Configuration.Save();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns at once when the stored flag is true. The dialog has only an OK button, so the
        /// checkbox state is saved after every showing.
        /// </summary>
        private static void ShowSnapToBeatMarkerWarningDlg()
        {
            if (EditingSolution.Configuration.ConfirmDialog.SnapToBeatMarkerWarningInEasyMode)
            {
                return;
            }

            StackPanel panel = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(20, 0, 0, 0) };
            panel.Children.Add(new TextBlock() { Text = Strings.EditingUIMessageSnapToBeatMarker, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new CheckBox() { Content = Strings.GetString("EditingUI.NeverDisplayAgain"), Name = "NeverShowAgain", IsChecked = false, Margin = new Thickness(0, 20, 0, 0) });
            MessageBox.Show(panel, null, MessageBoxButtons.OK, MessageBoxImage.Exclamation);
            if (((CheckBox)(panel.Children[1])).IsChecked != null)
            {
                bool value = (bool)((CheckBox)(panel.Children[1])).IsChecked;
                EditingSolution.Configuration.ConfirmDialog.SnapToBeatMarkerWarningInEasyMode = value;
                EditingSolution.Configuration.Save();
            }
        }


        #region Event Handler
        /// <summary>
        /// Stores the view, finds the "VideoGrid" element and hooks the context menu and mouse
        /// handlers on it, then hooks tooltip events on "EasyMode_VideoItemGrid". The drag, drop
        /// and highlight code needs the references stored here.
        /// </summary>
        private void OnLoaded(object sender)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                _view = element;

                _videoBorder = _view.FindName("VideoGrid") as FrameworkElement;
                if (_videoBorder != null)
                {
                    if (_videoBorder.ContextMenu != null)
                    {
                        _videoBorder.ContextMenu.Opened += new RoutedEventHandler(ContextMenu_Opened);
                    }
                    _videoBorder.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(VideoBorder_PreviewMouseLeftButtonDown);
                    _videoBorder.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(_videoBorder_PreviewMouseLeftButtonUp);
                    _videoBorder.PreviewMouseRightButtonDown += new MouseButtonEventHandler(_videoBorder_PreviewMouseRightButtonDown);
                }

                FrameworkElement tarElement = _view.FindName("EasyMode_VideoItemGrid") as FrameworkElement;
                if (tarElement != null)
                {
                    tarElement.ToolTipOpening += new ToolTipEventHandler(Target_ToolTipOpening);
                    tarElement.ToolTipClosing += new ToolTipEventHandler(Target_ToolTipClosing);
                }

            }
        }

        /// <summary>
        /// Removing handlers created with new works because delegates compare equal when their
        /// target and method match. The view references are cleared afterwards, so the highlight
        /// helpers must not run after unload.
        /// </summary>
        private void OnUnLoaded(object sender)
        {
            if (_view != null)
            {
                if (_videoBorder != null)
                {
                    if (_videoBorder.ContextMenu != null)
                    {
                        _videoBorder.ContextMenu.Opened -= new RoutedEventHandler(ContextMenu_Opened);
                    }
                    _videoBorder.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(VideoBorder_PreviewMouseLeftButtonDown);
                    _videoBorder.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(_videoBorder_PreviewMouseLeftButtonUp);
                    _videoBorder.PreviewMouseRightButtonDown -= new MouseButtonEventHandler(_videoBorder_PreviewMouseRightButtonDown);
                }
                FrameworkElement tarElement = _view.FindName("EasyMode_VideoItemGrid") as FrameworkElement;
                if (tarElement != null)
                {
                    tarElement.ToolTipOpening -= new ToolTipEventHandler(Target_ToolTipOpening);
                    tarElement.ToolTipClosing -= new ToolTipEventHandler(Target_ToolTipClosing);
                }

                _view = null;
                _videoBorder = null;

            }

        }

        /// <summary>
        /// Moves keyboard focus to the previous element in traversal order when any UI element has
        /// focus.
        /// </summary>
        private void ReleaseFocus()
        {
            TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Previous);
            UIElement currentElement = Keyboard.FocusedElement as UIElement;

            if (currentElement != null)
            {
                currentElement.MoveFocus(tRequest);
            }
        }

        //Select a clip in EasyMode,always selects the clip and the sub-object of this clip.
        //After mouse's down, but do not mouse up, because drag clip, not select the sub-object.
        //After mouse's up, select the sub-object.
        void _videoBorder_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Empty tiles take part in no selection.
            if (this is EasyModeEmptyVideoItemViewModel)
            {
                return;
            }

            EasyModeViewModel model = EditingViewSolution.EditViewModel.CurrentEasyModel;
            // with ctrl or shift, keep the behavior
            if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0 && (Keyboard.Modifiers & ModifierKeys.Shift) <= 0)
            {
                // The flag was set by a plain press on an already selected tile; clearing it here
                // makes the narrowing happen once per click. With Ctrl or Shift held, the flag
                // stays set until the next press resets it.
                if (_removeOtherSelectors)
                {
                    model.ClearAllSelectors();
                    this.IsSelected = true;
                    _removeOtherSelectors = false;
                }
            }

        }

        /// <summary>
        /// Decides selection on press. Ctrl toggles this tile, Shift selects a time range, and a
        /// plain press selects only this tile unless it is already selected, in which case
        /// narrowing is deferred to button up. In every path except the empty tile, the time cursor
        /// then seeks to this item.
        /// </summary>
        private void VideoBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            EasyModeViewModel model = EditingViewSolution.EditViewModel.CurrentEasyModel;

            if (this is EasyModeEmptyVideoItemViewModel)
            {
                // Pressing an empty tile clears every selection and returns without seeking.
                model.ClearAllSelectors();
                return;
            }
            this._removeOtherSelectors = false;

            // Selection in the other tracks is cleared with ClearTextTransMusicNarrSelectors
            // before the video selection is changed.
            model.ClearTextTransMusicNarrSelectors();
            //process ctrl button
            if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {
                this.IsSelected = !this.IsSelected;
            }
            //process shift
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) > 0)
            {
                EasyModeVisualItemViewModel lastSelectedVideo = model.GetlastSelectedVideo();
                if (lastSelectedVideo != null)
                {
                    //select all of the objects between thelastselectedvideoobject and the current object
                    long time1 = Math.Min(lastSelectedVideo.StartTime, this.StartTime);
                    long time2 = Math.Max(lastSelectedVideo.StartTime + lastSelectedVideo.Duration, this.StartTime + this.Duration);

                    foreach (TreeViewItemViewModel item in model.VideoTrack.Children)
                    {
                        EasyModeVisualItemViewModel visualItem = item as EasyModeVisualItemViewModel;
                        if (visualItem != null && visualItem.StartTime >= time1 && visualItem.StartTime < time2)
                        {
                            visualItem.IsSelected = true;
                        }
                    }
                }
                else
                {
                    // With Shift but no earlier video selection, the press just selects this tile.
                    this.IsSelected = true;
                }
            }
            //process nomal
            else if (!this.IsSelected)//just one need selected.
            {
                model.ClearAllSelectors();
                this.IsSelected = true;
            }
            else
            {
                _removeOtherSelectors = true;
            }
            SeekToItem();
        }

        void _videoBorder_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this is EasyModeEmptyVideoItemViewModel)
            {
                return;
            }
            // Right-click selects and seeks first, so the context menu's commands act on this
            // tile.
            SelectAndSeekToItem();
        }

        /// <summary>
        /// Refreshes each menu entry's enabled state and the label checkmark each time the menu
        /// opens, since the menu object is reused between openings.
        /// </summary>
        void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;
            if (menu != null)
            {
                ContextMenuHelper.UpdateContextMenuEnabled(menu);
            }

            UpdateSelectedLabel();
        }

        private void Target_ToolTipOpening(object sender, ToolTipEventArgs e)
        {

        }
        private void Target_ToolTipClosing(object sender, ToolTipEventArgs e)
        {

        }
        /// <summary>
        /// Drags from Windows Explorer are left alone. For an internal drag, a known status with no
        /// permission shows Link, which OnGiveFeedback turns into the prohibition cursor.
        /// </summary>
        public void OnCancelDragLeave(DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            if (_dragStatus != DragStatus.None && !_isAllowDrop)
            {
                e.Effects = DragDropEffects.Link;
            }
        }

        public void OnDragEnter(object sender, DragEventArgs e)
        {
            OnDragEnter(e);
        }

        /// <summary>
        /// Sorts the drag into a status. Explorer drags are ignored, and only DragAssets or a list
        /// of tiles is valid. Holding Ctrl means one video, image or clip asset dropped onto a
        /// video, image or clip tile that is neither theme nor pillar-boxed. Movie themes accept
        /// only one video or image to replace a placeholder. Assets are imported, effects applied,
        /// and tile lists moved. The result is Copy when allowed and Link otherwise.
        /// </summary>
        public void OnDragEnter(DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e))
                return;
            if (!e.Data.GetDataPresent(typeof(DragAssets)) && !e.Data.GetDataPresent(typeof(List<EasyModeVideoItemViewModel>)))
            {
                _isValidDropObjects = false;
                 return;
            }

            bool isMoveLinkOperation = (e.KeyStates & DragDropKeyStates.ControlKey) > 0;
            _isValidDropObjects = true;
            if (isMoveLinkOperation)
            {
                _isAllowDrop = true;
                if (_model == null)
                {
                    _isAllowDrop = false;
                }
                else
                {
                    //If date type is Link operation only support one item.
                    List<DraggingItem> draggingItems = TimelineHelper.GetDraggingItemFromDataObject(e.Data, !isMoveLinkOperation);
                    if (draggingItems != null && draggingItems.Count > 1)
                    {
                        _isAllowDrop = false;
                    }
                    //Only support Image or video to Image or video.
                    else if ((draggingItems[0].OriginalType & (AssetType.VideoAsset | AssetType.ImageAsset | AssetType.Clip)) == 0)
                    {
                        _isAllowDrop = false;
                    }
                    else if ((_model.AssetType & (AssetType.VideoAsset | AssetType.ImageAsset | AssetType.Clip)) == 0)
                    {
                        _isAllowDrop = false;
                    }
                    else if (_model.GroupType == ItemGroupType.Theme)
                    {
                        _isAllowDrop = false;
                    }
                    else if (_model is SourceItem && (_model as SourceItem).IsExistPillarBoxEffect)
                    {
                        _isAllowDrop = false;
                    }
                }
            }
            else if (IsMovieTheme)
            {
                _isAllowDrop = false;
                //Only movie theme item or only one placeholder item insite CompositeItem[Movie theme] can be replace.
                if (DataModel is PlaceholderItem || (DataModel is CompositeItem && (DataModel as CompositeItem).IsOnlyOnePlaceholderItem && (DataModel as CompositeItem).GroupType == ItemGroupType.Theme))
                {
                    if (e.Data.GetDataPresent(typeof(DragAssets)))
                    {
                        DragAssets items = e.Data.GetData(typeof(DragAssets)) as DragAssets;
                        if (items != null)
                        {
                            List<AssetId> assets = items.Assets;
                            if (assets != null && assets.Count == 1)
                            {
                                if ((assets[0].Type & AllowedAssetTypesForMovieWizard) != 0)
                                {
                                    _isAllowDrop = true;
                                    _dragStatus = DragStatus.ReplaceAssets;
                                }
                            }
                        }
                    }
                }
            }
            else if (e.Data.GetDataPresent(typeof(DragAssets)))
            {
                DragAssets items = e.Data.GetData(typeof(DragAssets)) as DragAssets;
                if (items != null)
                {
                    List<AssetId> assets = items.Assets;
                    if (assets != null && assets.Count > 0)
                    {
                        // Only the first dragged asset's type is checked to decide between clip
                        // import and effect.
                        if ((assets[0].Type & AllowedAssetTypes) != 0)
                        {
                            _isAllowDrop = true;
                        }
                        else if (assets[0].Type == AssetType.EffectAsset && !IsMovieTheme && IsAllowAddEffect)
                        {
                            if ((!EffectGuids.IsFastSlowMotion(assets[0].EffectAsset.NeeGuid) && !EffectGuids.IsStablizeVideo(assets[0].EffectAsset.NeeGuid))
                                || DataModel is VideoItem || DataModel is CompositeItem)
                            {
                                _isVideoEffect = true;
                                _isAllowDrop = true;
                            }
                        }
                    }
                   
                }
                if(isMoveLinkOperation && !_isAllowDrop)
                    _dragStatus = DragStatus.None;
                else
                    _dragStatus = DragStatus.ImportAssets;
            }
            else if (e.Data.GetDataPresent(typeof(List<EasyModeVideoItemViewModel>)))
            {
                _isAllowDrop = true;
                _dragStatus = DragStatus.MoveItem;
                _moveItems = e.Data.GetData(typeof(List<EasyModeVideoItemViewModel>)) as List<EasyModeVideoItemViewModel>;
                List<int> indexList = _moveItems.Select((item) => { return item.ParentTrack.Children.IndexOf(item); }).ToList();
                indexList.Sort();
                bool isSelectedComplexity = true;
                if (indexList.Count > 1)
                {
                    int first = indexList[0];
                    for (int i = 1; i < indexList.Count; i++)
                    {
                        if (first + 1 != indexList[i])
                        {
                            isSelectedComplexity = false;
                            break;
                        }
                        first = indexList[i];
                    }

                }
                if (isSelectedComplexity)
                {
                    int currentIndex = ParentTrack.Children.IndexOf(this);
                    if (currentIndex >= indexList.Min() && currentIndex <= indexList.Max())
                    {
                        _dragStatus = DragStatus.None;
                    }
                }
            }
            if (_dragStatus != DragStatus.None)
            {
                if (_isAllowDrop)
                {
                    // The highlight border is shown only for effect drags; insert lines for other
                    // drags are handled in OnDragOver.
                    if (_dragStatus != DragStatus.None && _isVideoEffect)
                        UpdateHighlightBorder(true);

                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.Link;
                }
            }
            else
            {
                e.Effects = DragDropEffects.Link;
            }
        }

        public void OnDragLeave(object sender, DragEventArgs e)
        {
            OnDragLeave(e);
        }

        /// <summary>
        /// Hides every drag visual, removes the info tip, and resets the effect, move and allow
        /// flags so a later drag starts clean. _dragStatus keeps its last value here.
        /// </summary>
        public void OnDragLeave(DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e))
                return;

            UpdateItemDragOverHighlightBorder(false);
            UpdateHighlightBorder(false);
            IsFrontInsertLineVisible = false;
            IsBehindInsertLineVisible = false;

            EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(InfoFieldAction.Remove, new TipMessage(InfoFieldType.Tip, null)));
            _isVideoEffect = false;
            _moveItems = null;
            _isAllowDrop = false;

        }

        /// <summary>
        /// Shows or hides the whole-tile drag-over adorner.
        /// </summary>
        public void Highlight(bool bShow)
        {
            UpdateItemDragOverHighlightBorder(bShow);

        }

        public void OnDragOver(object sender, DragEventArgs e)
        {
            OnDragOver(e);
        }

        /// <summary>
        /// Runs for every pointer move during a drag and repeats the OnDragEnter classification, so
        /// pressing or releasing Ctrl mid-drag changes the outcome. With Ctrl held, only video and
        /// image types qualify here, while OnDragEnter also accepted Clip. It then places the
        /// visuals and sets the effect.
        /// </summary>
        public void OnDragOver(DragEventArgs e)
        {
            EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(InfoFieldAction.Add, new TipMessage(InfoFieldType.DragReplace, EditViewModel.DragReplaceTip)));
            if (DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            // Pointer position relative to the tile border; it decides the insert side and whether
            // a DateLinked or DateUnLinked drag gets the Link effect.
            double pos = e.GetPosition(_videoBorder).X;
            bool isMoveLinkOperation = (e.KeyStates & DragDropKeyStates.ControlKey) > 0;
            List<DraggingItem> draggingItems = TimelineHelper.GetDraggingItemFromDataObject(e.Data, !isMoveLinkOperation);
            DraggingItem draggingItem = null;
            if (draggingItems != null && draggingItems.Count > 0)
            {
                draggingItem = draggingItems[0];
                // DateLinked and DateUnLinked dragging items are handled here alone: Link when the
                // pointer is not left of the border, and the event is marked handled before any
                // other classification.
                if (draggingItem.Type == DraggingType.DateLinked || draggingItem.Type == DraggingType.DateUnLinked)
                {
                    if (pos >= 0)
                    {
                        e.Effects = DragDropEffects.Link;
                    }
                    e.Handled = true;
                    return;
                }
            }

            // OnDragEnter marked the data as unusable, so the drop is refused outright with None.
            if (_isValidDropObjects == false)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            if (isMoveLinkOperation)
            {
                _isAllowDrop = true;
                if (_model == null)
                {
                    _isAllowDrop = false;
                }
                else if (draggingItems != null && draggingItems.Count > 1)
                {
                    _isAllowDrop = false;
                }
                else if ((draggingItems[0].OriginalType & (AssetType.VideoAsset | AssetType.ImageAsset)) == 0)
                {
                    _isAllowDrop = false;
                }
                else if ((_model.AssetType & (AssetType.VideoAsset | AssetType.ImageAsset)) == 0)
                {
                    _isAllowDrop = false;
                }
               else if (_model.GroupType == ItemGroupType.Theme)
                {
                    _isAllowDrop = false;
                }
                else if (_model is SourceItem && (_model as SourceItem).IsExistPillarBoxEffect)
                {
                    _isAllowDrop = false;
                }
            }
            else if (IsMovieTheme)
            {
                _isAllowDrop = false;
                if (DataModel is PlaceholderItem || (DataModel is CompositeItem && (DataModel as CompositeItem).IsOnlyOnePlaceholderItem && (DataModel as CompositeItem).GroupType == ItemGroupType.Theme))
                {
                    if (e.Data.GetDataPresent(typeof(DragAssets)))
                    {
                        DragAssets items = e.Data.GetData(typeof(DragAssets)) as DragAssets;
                        if (items != null)
                        {
                            List<AssetId> assets = items.Assets;
                            if (assets != null && assets.Count == 1)
                            {
                                if ((assets[0].Type & AllowedAssetTypesForMovieWizard) != 0)
                                {
                                    _isAllowDrop = true;
                                    _dragStatus = DragStatus.ReplaceAssets;
                                }
                            }
                        }
                    }
                }
            }
            else if (e.Data.GetDataPresent(typeof(DragAssets)))
            {
                DragAssets items = e.Data.GetData(typeof(DragAssets)) as DragAssets;
                if (items != null)
                {
                    List<AssetId> assets = items.Assets;
                    if (assets != null && assets.Count > 0)
                    {
                        if ((assets[0].Type & AllowedAssetTypes) != 0)
                        {
                            _isAllowDrop = true;
                        }
                        else if (assets[0].Type == AssetType.EffectAsset && !IsMovieTheme && IsAllowAddEffect)
                        {
                            if ((!EffectGuids.IsFastSlowMotion(assets[0].EffectAsset.NeeGuid) && !EffectGuids.IsStablizeVideo(assets[0].EffectAsset.NeeGuid))
                                || DataModel is VideoItem || DataModel is CompositeItem)
                            {
                                _isVideoEffect = true;
                                _isAllowDrop = true;
                            }
                        }
                    }
                }
                if (isMoveLinkOperation && !_isAllowDrop)
                    _dragStatus = DragStatus.None;
                else
                    _dragStatus = DragStatus.ImportAssets;
            }
            else if (e.Data.GetDataPresent(typeof(List<EasyModeVideoItemViewModel>)))
            {
                _isAllowDrop = true;
                _dragStatus = DragStatus.MoveItem;
                _moveItems = e.Data.GetData(typeof(List<EasyModeVideoItemViewModel>)) as List<EasyModeVideoItemViewModel>;
                List<int> indexList = _moveItems.Select((item) => { return item.ParentTrack.Children.IndexOf(item); }).ToList();
                indexList.Sort();
                bool isSelectedComplexity = true;
                if (indexList.Count > 1)
                {
                    int first = indexList[0];
                    for (int i = 1; i < indexList.Count; i++)
                    {
                        if (first + 1 != indexList[i])
                        {
                            isSelectedComplexity = false;
                            break;
                        }
                        first = indexList[i];
                    }

                }
                if (isSelectedComplexity)
                {
                    int currentIndex = ParentTrack.Children.IndexOf(this);
                    if (currentIndex >= indexList.Min() && currentIndex <= indexList.Max())
                    {
                        _dragStatus = DragStatus.None;
                    }
                }
            }

            // Effect drags and theme replacement highlight the whole tile. An empty tile
            // highlights itself without insert lines. Any other tile shows an insert line on the
            // half under the pointer, and only for an allowed drag without Ctrl.
            if (_isVideoEffect)
            {
                UpdateItemDragOverHighlightBorder(true);
            }
            else if (IsMovieTheme && _dragStatus == DragStatus.ReplaceAssets)
            {
                UpdateItemDragOverHighlightBorder(true);
            }
            else if (this is EasyModeEmptyVideoItemViewModel)
            {
                IsFrontInsertLineVisible = false;
                IsBehindInsertLineVisible = false;
                UpdateItemDragOverHighlightBorder(true);
            }
            else
            {
                // For example, with ActualWidth 120, a position of 70 is at or past 60, so the
                // behind line shows; a position of 30 shows the front line. Exactly half counts as
                // behind, matching the index rule in OnDrop.
                if (pos >= _videoBorder.ActualWidth / 2)
                {
                    IsFrontInsertLineVisible = false;
                    IsBehindInsertLineVisible = (!isMoveLinkOperation && _isAllowDrop);
                }
                else
                {
                    IsBehindInsertLineVisible = false;
                    IsFrontInsertLineVisible = (!isMoveLinkOperation && _isAllowDrop);
                }
                // The replace image appears only when a Ctrl drop is allowed, since Ctrl turns the
                // drop into a replacement rather than an insert.
                UpdateItemDragOverHighlightBorder(false, (_isAllowDrop && isMoveLinkOperation));
            }

            if (_dragStatus != DragStatus.None)
            {
                if (_isAllowDrop)
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.Link;
                }
            }
            else
            {
                e.Effects = DragDropEffects.Link;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Ignores Explorer drags and refused drops. Otherwise a Ctrl press at release turns an
        /// import into SplitLink, meaning replace rather than insert. After the shared drop logic
        /// runs, the visuals and per-drag flags are reset.
        /// </summary>
        public void OnDrop(object sender, DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e))
                return;
            EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(InfoFieldAction.Remove, new TipMessage(InfoFieldType.Tip, null)));
            if (!_isAllowDrop)
            {
                e.Effects = DragDropEffects.Link;
                e.Handled = true;
                return;
            }

            // Reads the live keyboard state rather than the drag key states, so only Ctrl at
            // release counts.
            bool ctrlClicked = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            if (_dragStatus == DragStatus.ImportAssets && ctrlClicked)
                _dragStatus = DragStatus.SplitLink;

            OnDrop(e, _dragStatus, sender);
            
            IsFrontInsertLineVisible = false;
            IsBehindInsertLineVisible = false;

            UpdateItemDragOverHighlightBorder(false);
            UpdateHighlightBorder(false);

            _isVideoEffect = false;
            _moveItems = null;
            _isAllowDrop = false;
            e.Handled = true;
        }
        /// <summary>
        /// Carries out a drop with an explicit status. Other callers may pass a status without the
        /// classification; sender is needed only for the shorter-image warning's style lookup.
        /// </summary>
        public void OnDrop(DragEventArgs e, DragStatus dragStatus, object sender = null)
        {
            this._dragStatus = dragStatus;
            // A drop on the right half inserts after this tile. For example, at Index 3 with width
            // 120 and X = 80, the insert index becomes 4. Empty tiles always use their own index.
            int index = Index;

            //drop item's index position: behind or ahead of this item
            if (_videoBorder != null && !(this is EasyModeEmptyVideoItemViewModel))
                if (e.GetPosition(_videoBorder).X >= _videoBorder.ActualWidth / 2)
                    index++;
            EasyModeVideoTrackViewModel easymodeTrack = EasyModeVideoTrack;
            EasyModeViewModel easymodeModel = EditingViewSolution.EditViewModel.CurrentEasyModel;

            // Placeholder replacement needs exactly one item and a placeholder target, either a
            // PlaceholderItem or a composite with at least one placeholder; the first
            // placeholder's duration is the reference.
            if (this._dragStatus == DragStatus.ReplaceAssets)
            {
                List<VisualItem> items = TimelineHelper.GetVisualItemFromDataObject(e.Data);
                if (items.Count == 1 && (DataModel is PlaceholderItem || (DataModel is CompositeItem && (DataModel as CompositeItem).PlaceholderItems.Count > 0)))
                {

                    long placeHodlerDuration = DataModel is PlaceholderItem ? (DataModel as PlaceholderItem).Duration : (DataModel as CompositeItem).PlaceholderItems[0].Duration;

                    // An image shorter than the placeholder is refused with a warning before any
                    // history unit starts, so nothing is recorded; without a sender the warning is
                    // skipped but the drop is still refused.
                    if (items[0].AssetType == AssetType.ImageAsset && items[0].Duration < placeHodlerDuration)
                    {
                        if (sender != null)
                        {
                            FrameworkElement element = sender as FrameworkElement;
                            Style style = element.FindResource("ShorterWarningDialogStyle") as Style;
                            MessageBoxResult result = MessageBox.Show(new Control() { Style = style }, Strings.EditingUIDialogSelleVan, MessageBoxButtons.Close, MessageBoxImage.Exclamation);
                        }

                        return;
                    }

                    EditingViewSolution.Current.History.Start("Replace Placeholder", EditingViewSolution.OnTimelineChanged);

                    // For movie themes, replacement happens only when the new item can be set to
                    // scale-and-fit; when it cannot, the history unit below still starts and
                    // commits but nothing is replaced.
                    bool canRemoveIcb = true;
                    if (IsMovieTheme)
                    {
                        //IF need has pillar box effect. undo it.
                        canRemoveIcb = PipWizardHelper.CanSetToScaleAndFit(items[0]);
                        if (canRemoveIcb)
                        {
                            PipWizardHelper.SetToScaleAndFit(items[0]);
                        }
                    }

                    if (DataModel is PlaceholderItem)
                    {
                        if (canRemoveIcb)
                        {
                            Track track = DataModel.FindParent<Track>();
                            if (track != null)
                            {
                                // A plain placeholder is swapped on its track; a composite swaps
                                // its first placeholder child instead.
                                track.Replace(DataModel, items[0], false, false);
                            }
                        }
                    }
                    else
                    {
                        if (canRemoveIcb)
                        {
                            (DataModel as CompositeItem).ReplaceItem((DataModel as CompositeItem).PlaceholderItems[0], items[0], false);
                        }
                    }

                    EditingViewSolution.Current.History.Commit();

                }

            }
            else if (this._dragStatus == DragStatus.ImportAssets || this._dragStatus == DragStatus.SplitLink)
            {
                List<VisualItem> items = TimelineHelper.GetVisualItemFromDataObject(e.Data);
                if (items != null && items.Count > 0)
                {
                    // The first-drop timeline checks may change settings, which is why the items
                    // are read again from the drag data just after.
                    TimelineSettingHelper.CheckTimelineSettingFirstTime(items, false, false);
                    TimelineSettingHelper.CheckLimitedTLSettingFirstTime(items, false, false);
                    items = TimelineHelper.GetVisualItemFromDataObject(e.Data); //MixResolution introduce setting change, change video item(s)' status
                    if (items == null || items.Count <= 0)
                    {
                        return;
                    }

                    // When any dropped effect is fast or slow motion, the history unit is started
                    // with actions that save and restore the item under the time cursor, since
                    // that effect changes the clip's timing.
                    bool addSlowMotioiEffect = false;
                    if (_isVideoEffect)
                    {
                        foreach (VisualItem item in items)
                        {
                            if (EffectGuids.IsFastSlowMotion((item as EffectItem).NeeGuid))
                            {
                                addSlowMotioiEffect = true;
                                break; 
                            }
                        }
                    }
                    if (addSlowMotioiEffect)
                    {
                        History.Start("UndoUnit_InsertEffectItems", new ActionUndoUnit(EasyModeViewModel.SeekToUnderTimeCursorItem), new ActionUndoUnit(EasyModeViewModel.SaveUnderTimeCursorItem), false);
                    }
                    else
                    {
                        History.Start("UndoUnit_InsertEffectItems", EditingViewSolution.OnTimelineChanged);
                    }

                    if (_isVideoEffect)
                    {
                        foreach (VisualItem item in items)
                        {
                            bool haveApplied = false;
                            if (EffectGuids.IsFastSlowMotion((item as EffectItem).NeeGuid))
                            {
                                // Set for a composite that holds audio items, or for a transition
                                // group when its AudioItems is null; together with linked audio,
                                // it triggers the unlink-and-delete confirmation.
                                bool isGroupTransForGroupSpeechSound = false;
                                if (DataModel is CompositeItem)
                                {
                                    if ((DataModel as CompositeItem).AudioItems != null)
                                    {
                                        isGroupTransForGroupSpeechSound = ((DataModel as CompositeItem).AudioItems.Count > 0);
                                    }
                                    else if ((DataModel as CompositeItem).GroupType == ItemGroupType.Transition)
                                    {
                                        isGroupTransForGroupSpeechSound = true;
                                    }
                                   
                                }

                                if (isGroupTransForGroupSpeechSound || HasLinkedAudio)
                                {
                                    if (EasyModeVideoItemViewModel.ShowUnlinkAndDeleteWarningDlg() != System.Windows.MessageBoxResult.OK)
                                    {
                                        // The undo unit started above is committed before
                                        // returning.
                                        History.Commit();
                                        return;
                                    }
                                }

                                // The zoom ratio and time span before and after applying the
                                // effect are passed on so easy mode can re-seek. The -1 values
                                // mark a model that is not an AVFileItem.
                                double preZoomRatio = -1;
                                long startTime = -1;
                                long endTime = -1;
                                if (DataModel is AVFileItem)
                                {
                                    startTime = DataModel.StartTime;
                                    endTime = DataModel.StartTime + DataModel.Duration;
                                    preZoomRatio = (DataModel as AVFileItem).ZoomRatio;
                                }
                                haveApplied = AddCustomEffect(item as EffectItem);
                                double afterZoomRatio = -1;
                                if (DataModel is AVFileItem)
                                {
                                    afterZoomRatio = (DataModel as AVFileItem).ZoomRatio;
                                }
                                easymodeModel.SeekForFastSlowEffectApplied(startTime, endTime, preZoomRatio, afterZoomRatio);

                            }
                            else
                            {
                                haveApplied = AddCustomEffect(item as EffectItem);

                            }

                            EffectItem effectItem = item as EffectItem;

                            // When the effect could not be added as a new one, it replaces an
                            // existing effect instead; the ref argument lets that call hand back
                            // the effect instance actually used.
                            if (!haveApplied)
                            {
                                haveApplied = ReplaceCustomEffect(ref effectItem);
                            }

                            // Custom effects load their saved properties only after they have been
                            // applied.
                            if (haveApplied && effectItem != null && effectItem.IsCustom)
                            {
                                effectItem.LoadMyProperties();
                            }
                        }
                        // After effects are applied the tile becomes the only selection and the
                        // cursor moves to it, so the change is visible.
                        easymodeModel.ClearAllSelectors();
                        this.IsSelected = true;
                        this.SeekToItem();
                    }
                    else
                    {
                        easymodeModel.ClearAllSelectors();
                        // SplitLink replaces the item at this tile's own Index, ignoring the
                        // half-based index; a plain import inserts at the computed index.
                        if (_dragStatus == DragStatus.SplitLink)
                        {
                            ReplaceVideoItems(items, easymodeTrack, Index, this.StartTime);
                        }
                        else
                        {
                            AddVideoItems(items, easymodeTrack, index, this.StartTime);
                        }
                    }


                    History.Commit();
                }
            }
            else if (this._dragStatus == DragStatus.MoveItem && _moveItems != null && _moveItems.Count > 0)
            {
                foreach (EasyModeVideoItemViewModel item in _moveItems)
                {
                    if (item.ParentTrack == null || item.Index == -1)
                    {
                        return;
                    }
                }
                List<int> indexList = _moveItems.Select((item) => { return item.Index; }).ToList();
                easymodeTrack.MoveItems(indexList, index);
                easymodeModel.SeekToPosition(_moveItems[0].StartTime);
            }

            if (_videoBorder != null)
            {
                Keyboard.Focus(_videoBorder);
            }

            // The advertise-session reset is queued at ContextIdle, after the dispatcher's
            // higher-priority work from this drop.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
                (System.Action)(() =>
                {
                    SelleVan.Common.LicenseHelper.ResetAdvertiseSession();
                }));
            
        }

        /// <summary>
        /// Inserts dropped items at an index on the easy-mode track. Videos with an audio stream
        /// get a new AudioItem linked in both directions. When beat-marked audio exists from
        /// startTime onward, the items are rebuilt to snap to the beats. Auto black-bar removal and
        /// default scale settings are applied before the track add, and the cursor then seeks to
        /// the first item.
        /// </summary>
        public static void AddVideoItems(List<VisualItem> dropItems, EasyModeVideoTrackViewModel easymodeTrack,
            int index, long startTime)
        {
            EasyModeViewModel easymodeModel = EditingViewSolution.EditViewModel.CurrentEasyModel;


            foreach (VisualItem item in dropItems)
            {
                item.IsSelected = true;
                VideoItem videoItem = item as VideoItem;
                if (videoItem != null)
                {
                    IMediaAsset asset = item.AssetID.MediaAsset;
                    if (asset.HasAudioStream)
                    {
                        // The audio copies the video's start, offsets and the project frame rate,
                        // so both parts cover the same span of the source.
                        AudioItem audioItem = new AudioItem(item.AssetID, videoItem.StartTime,
                                                   EditingViewSolution.Current.Setting.FrameRate.DoubleValue, videoItem.LeftOffset, videoItem.RightOffset);
                        videoItem.LinkedItem = audioItem;
                        audioItem.Label = asset.Label2;
                        audioItem.LinkedItem = videoItem;
                        audioItem.IsSelected = true;
                    }

                }

            }


            bool useTransitionsWhenSnapping = false;
            IList<VisualItem> pipPasteItems = null;
            if (dropItems.Count > 0)
            {
                long time = startTime;
                // startTime is where the beat search starts. When beat-marked audio exists there,
                // the items are rebuilt to match the beats; the rebuild can also return items that
                // must be added as PiP pastes.
                List<AudioItem> audioList = AudioBeatRuleHelper.GetAudioItemsWithBeats(easymodeModel.DataModel, easymodeTrack.DataModel, time, long.MaxValue);
                if (audioList.Count > 0)
                {
                    bool hasReplacedWithDefaultValue;
                    List<VisualItem> items = AudioBeatRuleHelper.RebuildItemsBySnapToBeatMarker(time, dropItems, audioList, out hasReplacedWithDefaultValue, out pipPasteItems, true);

                    if (items.Count > 0)
                    {
                        // A warning is shown when the snap had to use default values; its
                        // never-show setting is stored separately.
                        if (hasReplacedWithDefaultValue)
                        {
                            ShowSnapToBeatMarkerWarningDlg();
                        }

                        dropItems = items;
                        useTransitionsWhenSnapping = EditingSolution.Configuration.ConfirmDialog.UseTransitionsWhenSnappingClips;
                    }
                }
            }

            // The rebuild may return new item objects, so selection is set again on the final
            // list.
            foreach (VisualItem item in dropItems)
            {
                item.IsSelected = true;
            }

            if (EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar)
            {
                foreach (VisualItem item in dropItems)
                {
                    if (PipWizardHelper.ShouldAutoRidBlackBars(item))
                    {
                        PipWizardHelper.RidBlackBars(item, false);
                    }
                }
            }

            foreach (VisualItem item in dropItems)
            {
                if (item is SourceItem)
                {
                    (item as SourceItem).SetEasyModeDefaultScaleEffectValueBySetting(EditingSolution.Manager.CurrentItem.Setting);
                }
            }

            // Items in the PiP paste list are added with their link cleared and false as the last
            // argument, since the paste path adds the link again. Theme music is then updated from
            // position 0.
            if (pipPasteItems != null && pipPasteItems.Count > 0)
            {
                for (int i = 0; i < dropItems.Count; i++)
                {
                    if (!pipPasteItems.Contains(dropItems[i]))
                    {
                        easymodeTrack.ExpressTrackOperation.Add(index + i, dropItems[i], true);
                    }
                    else
                    {
                        (dropItems[i] as SourceItem).LinkedItem = null;//link will be added in pasteitems
                        easymodeTrack.ExpressTrackOperation.Add(index + i, dropItems[i], false);
                    }

                }
                easymodeTrack.ExpressTrackOperation.UpdateMovieThemeMusic(0);

            }
            else
            {
                // In a portrait project every video and image gets its scale-and-fit values
                // computed from the project resolution and aspect before one batch add.
                if (TimelineSettingHelper.IsPortraitVideoProject)
                {
                    foreach (VisualItem visualItem in dropItems)
                    {
                        if (visualItem is VideoItem || visualItem is ImageItem)
                        {
                            double calcScaleAndFitValues = PiPHelper.GetCalcScaleAndFitValues(visualItem, EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);
                            PiPHelper.SetCalcScaleAndFitValues(visualItem as SourceItem, calcScaleAndFitValues);
                        }
                    }
                }
                easymodeTrack.ExpressTrackOperation.Add(index, dropItems, false);
            }

            //Add Random transitions
            if (useTransitionsWhenSnapping)
            {
                AudioBeatRuleHelper.ApplyRandomTransitions(dropItems, EditingSolution.Manager.CurrentItem.Setting.FrameRate.DoubleValue);
            }
            // The first item's start is read after the add, so the cursor lands where the track
            // actually placed it; the callers pass a non-empty list.
            easymodeModel.SeekToPosition(dropItems[0].StartTime);
            
        }

        /// <summary>
        /// Replaces the item at index with the dropped items. The linked-audio, black-bar,
        /// default-scale and portrait fit steps match AddVideoItems, without beat snapping. A
        /// replacement source audio is prepared first, and the current item's duration must allow
        /// the swap before the cursor seeks to the new item.
        /// </summary>
        public static void ReplaceVideoItems(List<VisualItem> dropItems, EasyModeVideoTrackViewModel easymodeTrack,
            int index, long startTime)
        {
            EasyModeViewModel easymodeModel = EditingViewSolution.EditViewModel.CurrentEasyModel;
            foreach (VisualItem item in dropItems)
            {
                item.IsSelected = true;
                VideoItem videoItem = item as VideoItem;
                if (videoItem != null)
                {
                    IMediaAsset asset = item.AssetID.MediaAsset;
                    if (asset.HasAudioStream)
                    {
                        AudioItem audioItem = new AudioItem(item.AssetID, videoItem.StartTime,
                                                   EditingViewSolution.Current.Setting.FrameRate.DoubleValue, videoItem.LeftOffset, videoItem.RightOffset);
                        videoItem.LinkedItem = audioItem;
                        audioItem.Label = asset.Label2;
                        audioItem.LinkedItem = videoItem;
                        audioItem.IsSelected = true;
                    }
                }
            }

            foreach (VisualItem item in dropItems)
            {
                item.IsSelected = true;
            }

            if (EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar)
            {
                foreach (VisualItem item in dropItems)
                {
                    if (PipWizardHelper.ShouldAutoRidBlackBars(item))
                    {
                        PipWizardHelper.RidBlackBars(item, false);
                    }
                }
            }

            foreach (VisualItem item in dropItems)
            {
                if (item is SourceItem)
                {
                    (item as SourceItem).SetEasyModeDefaultScaleEffectValueBySetting(EditingSolution.Manager.CurrentItem.Setting);
                }
            }

            if (TimelineSettingHelper.IsPortraitVideoProject)
            {
                foreach (VisualItem visualItem in dropItems)
                {
                    if (visualItem is VideoItem || visualItem is ImageItem)
                    {
                        double calcScaleAndFitValues = PiPHelper.GetCalcScaleAndFitValues(visualItem, EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);
                        PiPHelper.SetCalcScaleAndFitValues(visualItem as SourceItem, calcScaleAndFitValues);
                    }
                }
            }

            // The audio from the replaced item is passed both to the duration check and to
            // Replace, so the same audio decision drives both.
            AudioItem removedSourceAudio = easymodeTrack.CreateReplacementSourceAudioItem(dropItems[0]);
            //Double confirm if there have replace alreay
            VisualItem dropItem = null;
            if (easymodeTrack.ExpressTrackOperation.VideoTrack != null &&
                easymodeTrack.ExpressTrackOperation.VideoTrack.ReadOnlyItems != null &&
                easymodeTrack.ExpressTrackOperation.VideoTrack.ReadOnlyItems.Count > index)
            {
                dropItem = easymodeTrack.ExpressTrackOperation.VideoTrack.ReadOnlyItems[index];
                ImageItem image = dropItems[0] as ImageItem;
                EffectItem effect = dropItems[0] as EffectItem;
                // Images and effects can take any duration, so only other items are checked. A
                // failed check returns before Replace, leaving the track unchanged.
                if (image == null && effect == null && //For image and effect, there duration is no limit, can be any value so do not need check.
                    dropItem != null && !TimelineEventHelper.CheckDurationCanReplace(dropItem, dropItems[0], removedSourceAudio))
                {
                    return;
                }
            }

            easymodeTrack.ExpressTrackOperation.Replace(index, dropItems, false, startTime, removedSourceAudio);
            easymodeModel.SeekToPosition(dropItems[0].StartTime);
        }
        
        #endregion
        /// <summary>
        /// A drop counts when the pointer's x lies within the tile border. An empty tile also
        /// accepts points to its right, so drops past the last tile land on it. For example, with
        /// width 120 and x = 150, only an empty tile is valid. With no border or no event args it
        /// returns false.
        /// </summary>
        public bool IsValidDroppedZone(DragEventArgs dragArgs)
        {
            bool isInValidZone = false;
            if (dragArgs == null)
            {
                return isInValidZone;
            }

            if (this._videoBorder != null)
            {
                double posx = dragArgs.GetPosition(_videoBorder).X;
                if (posx >= 0 && posx <= _videoBorder.ActualWidth)
                {
                    isInValidZone = true;
                }
                else if (this is EasyModeEmptyVideoItemViewModel && posx > _videoBorder.ActualWidth)
                {
                    isInValidZone = true;
                }
            }

            return isInValidZone;
        }
        /// <summary>
        /// Hidden rather than Collapsed keeps the element's layout space, so toggling it does not
        /// shift the tile.
        /// </summary>
        private void UpdateHighlightBorder(bool isShow)
        {
            FrameworkElement highlightBorder = _view.FindName("HighlightBoarder") as FrameworkElement;
            if (highlightBorder != null)
            {
                if (isShow)
                {
                    highlightBorder.Visibility = Visibility.Visible;
                }
                else
                {
                    highlightBorder.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Shows or hides the drag-over adorner, and separately shows the replace image only when
        /// isReplace is true; a call with only isShow therefore also hides the replace image.
        /// </summary>
        private void UpdateItemDragOverHighlightBorder(bool isShow, bool isReplace = false)
        {
            FrameworkElement dragOverAdorner = _view.FindName("DragOverAdorner") as FrameworkElement;
            if (dragOverAdorner != null)
            {
                if (isShow)
                {
                    dragOverAdorner.Visibility = Visibility.Visible;
                }
                else
                {
                    dragOverAdorner.Visibility = Visibility.Hidden;
                }
            }

            FrameworkElement replaceImage = _view.FindName("HighlightReplaceImage") as FrameworkElement;
            if (replaceImage != null)
            {
                if (isReplace)
                {
                    replaceImage.Visibility = Visibility.Visible;
                }
                else
                {
                    replaceImage.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Drag interface members: this tile supplies no custom adorner and reports a zero offset.
        /// </summary>
        public DragAdorner DragAdorner
        {
            get { return null; }
        }
        public Point GetRelativeOffset(ref bool isVisible)
        {

            return new Point(0, 0);
        }

        /// <summary>
        /// Drags every selected video tile as a List&lt;EasyModeVideoItemViewModel&gt;, the type
        /// OnDragEnter recognises as a move. Nothing is dragged when any selected tile is a movie
        /// theme. DoDragDrop does not return until the drag ends.
        /// </summary>
        public void OnDragBegin(DragBeginEventArgs e)
        {
            List<EasyModeVideoItemViewModel> selectedItems = EditingViewSolution.EditViewModel.CurrentEasyModel.SelectedItems.Where(
                (item) => { return item is EasyModeVideoItemViewModel; }).Select((item) => { return item as EasyModeVideoItemViewModel; }).ToList();
            if (selectedItems != null && selectedItems.Count > 0)
            {
                if (selectedItems.Count(i => i.IsMovieTheme) == 0)
                {
                    DragDrop.DoDragDrop(_videoBorder, selectedItems, (DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link));
                }
            }
        }

        /// <summary>
        /// The cursor follows the effect: Link, which the drop handlers use for a refused drop,
        /// shows the prohibition cursor, and anything else shows the hand.
        /// </summary>
        public void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            if (e.Effects == DragDropEffects.Link)
            {
                Mouse.SetCursor(CursorHelper.Prohibition);
            }
            else
            {
                Mouse.SetCursor(Cursors.Hand);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Reloads the first frame once per event when a pillar-box filler effect is added or
        /// removed, and always on Reset; other effect changes leave the thumbnail alone.
        /// </summary>
        private void VisualItemViewModel_CustomEffectsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    if (e.NewItems.Count > 0)
                    {
                        foreach (var item in e.NewItems)
                        {
                            Guid effectGuid = (item as EffectItem).NeeGuid;
                            if (effectGuid.Equals(EffectGuids.PillarBoxFiller))
                            {
                                 UpdateThumbnail();
                                 break;
                            }
                        }
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                    {
                        Guid effectGuid = (item as EffectItem).NeeGuid;
                        if (effectGuid.Equals(EffectGuids.PillarBoxFiller))
                        {
                             UpdateThumbnail();
                             break;
                        }
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                     UpdateThumbnail();
                    break;
                default:
                    break;
            }
        }
    }
}
