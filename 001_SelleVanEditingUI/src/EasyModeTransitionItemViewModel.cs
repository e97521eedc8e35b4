/*
 * View model for one transition slot under an easy-mode video, audio or music item. It wraps a
 * TransitionItem model, and a null model marks an empty slot. For the slot it builds the context
 * menu, commands that run the parent track's ApplyTransition as one undo unit, and mouse selection
 * through the element captured by OnLoaded. Drag and drop is split over four handlers. OnDragEnter
 * computes _dropItem, _isValidDropObjects and _isAllowDrop. OnDragOver and OnDrop read those
 * fields, and OnDragLeave and OnDrop reset them. The highlight helpers use _view, so OnLoaded must
 * have run before any drag reaches them.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SelleVan.NVResources;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Movie.Interface;
using SelleVan.Movie;

namespace SelleVan.EditingUI
{
    public class EasyModeTransitionItemViewModel : EasyModeVisualItemViewModel, IDragDropHandler
    {
        #region Variables
        /// <summary>
        /// Element passed to OnLoaded and cleared by OnUnLoaded. The highlight helpers search its
        /// name scope and ancestors.
        /// </summary>
        private FrameworkElement _view;
        #endregion
        #region LocalData
        /// <summary>
        /// First dragging item read from the drag data in OnDragEnter. OnDragLeave and OnDrop set
        /// it back to null.
        /// </summary>
        private DraggingItem _dropItem;
        /// <summary>
        /// Whether a drop onto this slot is accepted. OnDragEnter sets it, OnDragOver and OnDrop
        /// read it, and OnDragLeave and OnDrop reset it to false.
        /// </summary>
        private bool _isAllowDrop;
        /// <summary>
        /// Cleared at the start of every OnDragEnter that gets past the Explorer and null-data
        /// checks. While it is false, OnDragOver, OnDragLeave and OnDrop return early.
        /// </summary>
        private bool _isValidDropObjects;//标志是否为支持的过度效果拖放
        #endregion
        #region 构造函数
        public EasyModeTransitionItemViewModel(TransitionItem item, TreeViewItemViewModel parent)
            : base(item, parent)
        {
            if (item != null)
            {
                // Detaches Model_PropertyChanged from the item. In this class, only the DataModel
                // setter attaches it.
                item.PropertyChanged -= new PropertyChangedEventHandler(Model_PropertyChanged);
            }
        }
        /// <summary>
        /// Creates an empty slot: IsValid is false, and StartTime and Duration come from the parent
        /// item.
        /// </summary>
        public EasyModeTransitionItemViewModel(TreeViewItemViewModel parent)
            : base(null, parent)
        {
        }
        #endregion
        #region 基类抽象方法重载
        public override VisualItem DataModel
        {
            get
            {
                return this._model;
            }
            set
            {
                //更新模型数据
                if (this._model == value) return;
                if (this._model != null)
                {
                    _model.PropertyChanged -= Model_PropertyChanged;
                    // The outgoing model is handed to SetTransDurationViewModel.CheckDeleted while
                    // it is still reachable, before _model is replaced.
                    SetTransDurationViewModel.CheckDeleted(_model as TransitionItem);
                }
                _model = value;
                if (value != null)
                {
                    _model.PropertyChanged += Model_PropertyChanged;
                }

                // This brings the easy model's selector list in line with IsSelected after the
                // model changes. The item is removed when unselected and added when selected.
                var easyMode = (EditingViewSolution.EditViewModel.CurrentEasyModel as EasyModeViewModel);
                if (easyMode != null)
                {
                    if (!this.IsSelected)
                    {
                        easyMode.RemoveSelector(this);
                    }
                    if (this.IsSelected)
                    {
                        easyMode.AddSelector(this);
                    }
                }
                // These properties depend on the model, so bound views refresh them here.
                // StartTime and Duration are not raised.
                OnPropertyChanged("Name");
                OnPropertyChanged("IsValid");
                OnPropertyChanged("IsSelected");
                OnPropertyChanged("ThumbnailSource");
            }
        }

   
        public FrameSource ThumbnailSource
        {
            get
            {
                // An empty slot has no thumbnail.
                if (DataModel != null)
                    return DataModel.ThumbnailSource;
                return null;
            }
        }

        public override long StartTime
        {
            get
            {
                // An empty slot takes its start from the parent item. This expects Parent to be an
                // EasyModeVisualItemViewModel.
                if (DataModel != null)
                {
                    return DataModel.StartTime;
                }
                return this.ParentItem.StartTime;
            }
        }

        public override long Duration
        {
            get
            {
                // This uses the same null test as StartTime. For example, an empty slot under a
                // clip with start 1000 and duration 500 reports 1000 and 500.
                if (this.IsValid == true)
                {
                    return DataModel.Duration;
                }
                return this.ParentItem.Duration;
            }
        }

        public bool IsValid
        {
            get { return DataModel != null; }
        }

        internal EasyModeVisualItemViewModel ParentItem
        {
            // This is null when the parent is not an EasyModeVisualItemViewModel.
            get { return this.Parent as EasyModeVisualItemViewModel; }
        }
        #endregion

        #region 菜单
        public ObservableCollection<MenuItemSource> MenuActions
        {
            get
            {
                // Each read builds a new collection, so the menu reflects IsValid and the parent
                // type at the moment it is asked for.
                return ConstructMenu();
            }
        }

        public AudioFadeType AudioFadeType
        {
            get
            {
                // Returns FadeNone for an empty slot or for a model that is not a TransitionItem.
                // Otherwise it returns the transition's own fade type.
                if (!IsValid)
                {
                    return AudioFadeType.FadeNone;
                }
                if (_model == null)
                {
                    return AudioFadeType.FadeNone;
                }
                else if (!(_model is TransitionItem))
                {
                    return AudioFadeType.FadeNone;
                }
                return (_model as TransitionItem).AudioFadeType;
            }
        }
        private ObservableCollection<MenuItemSource> ConstructMenu()
        {
            // There are four cases. A filled slot under a video item can apply the selected
            // transition. A filled slot elsewhere offers the random-to-empty action instead. An
            // empty video slot offers both random actions. Any other empty slot offers only
            // random-to-empty.
            ObservableCollection<MenuItemSource> actions = new ObservableCollection<MenuItemSource>();
            if (IsValid)
            {
                if (this.ParentItem is EasyModeVideoItemViewModel)
                {
                    actions.Add(new MenuItemSource(SelleVan.NVResources.Strings.EditingUIStoryboardMenuItemApplySelectedTransitionToAllClips,
                       this.ApplySelectedTransitionToAllClipsCommand));
                    actions.Add(new MenuItemSource(SelleVan.NVResources.Strings.EditingUIStoryboardMenuItemApplySelectedTransitionToEmptyClips,
                       this.ApplySelectedTransitionToEmptyClipsCommand));

                                      // A null entry is placed between groups of actions.
                                      actions.Add(null);
                    actions.Add(new MenuItemSource(SelleVan.NVResources.Strings.EditingUIClipMenuSetDuration,
                       this.SetDurationCommand));
                    actions.Add(new MenuItemSource(SelleVan.NVResources.Strings.EditingUIMenuAddToFavorites,
                       this.AddToFavoritesCommand));
                    actions.Add(null);

               
                    actions.Add(new MenuItemSource(SelleVan.NVResources.Strings.EditingUIStoryboardMenuItemDeleteTransition,
                       this.DeleteItemCommand));
                                   }
                else
                {
                    actions.Add(new MenuItemSource(SelleVan.NVResources.Strings.EditingUIStoryboardMenuItemApplyRandomTransitionToEmptyClips,
                       this.ApplyRandomTransitionToEmptyClipsCommand));

                    actions.Add(null);
                    actions.Add(new MenuItemSource(SelleVan.NVResources.Strings.EditingUIClipMenuSetDuration,
                       this.SetDurationCommand));
                    actions.Add(new MenuItemSource(SelleVan.NVResources.Strings.EditingUIMenuAddToFavorites,
                       this.AddToFavoritesCommand));
                    actions.Add(null);
                    actions.Add(new MenuItemSource(SelleVan.NVResources.Strings.EditingUIStoryboardMenuItemDeleteTransition,
                       this.DeleteItemCommand));
                }
            }
            else
            {
                if (this.ParentItem is EasyModeVideoItemViewModel)
                {
                    actions.Add(new MenuItemSource(SelleVan.NVResources.Strings.EditingUIStoryboardMenuItemApplyRandomTransitionToAllClips,
                       this.ApplyRandomTransitionToAllClipsCommand));
                    actions.Add(new MenuItemSource(SelleVan.NVResources.Strings.EditingUIStoryboardMenuItemApplyRandomTransitionToEmptyClips,
                       this.ApplyRandomTransitionToEmptyClipsCommand));
                }
                else
                {
                    actions.Add(new MenuItemSource(SelleVan.NVResources.Strings.EditingUIStoryboardMenuItemApplyRandomTransitionToEmptyClips,
                       this.ApplyRandomTransitionToEmptyClipsCommand));
                }
            }

            return actions;
        }

        #region 收藏
        /// <summary>
        /// Created once on first access and reused. The other commands are built anew on every
        /// read.
        /// </summary>
        private DelegateCommand<object> _addToFavoritesCommand;

        private void AddToFavorites()
        {
            if (_model != null)
            {

                // A customised effect is added to favourites by its asset type and custom name.
                // Any other effect marks its effect asset as a favourite, if there is one.
                ICustomizableItem item = null;
                if (_model is ICustomizableItem)
                {
                    item = _model as ICustomizableItem;
                }

                if (item != null && item.IsCustom == true)
                {
                    CustomEffectHelper.AddMyEffectToFavorite(_model.AssetID.EffectAsset.Type, item.CustomName);
                }
                else
                {
                    IEffectAsset asset = _model.AssetID.EffectAsset;
                    if (asset != null)
                    {
                        asset.IsFavorite = true;
                    }
                }
            }
        }

        private bool CanAddToFavorites()
        {
            // Always enabled.
            return true;
        }

        #endregion
        #endregion

        #region 命令

        public ICommand ILoadedCommand
        {
            get
            {
                // A new command is built on each read. OnLoaded only acts when the parameter is a
                // FrameworkElement.
                return new DelegateCommand<object>(this.OnLoaded);
            }
        }

        public ICommand IUnLoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(this.OnUnLoaded);
            }
        }


        public ICommand AddToFavoritesCommand
        {
            get
            {
                if (_addToFavoritesCommand == null)
                {
                    _addToFavoritesCommand = new DelegateCommand<object>(
                          (param) =>
                          {
                              AddToFavorites();
                          },
                           (param) => { return CanAddToFavorites(); }
                           );
                }
                return _addToFavoritesCommand;
            }
        }

        public ICommand SetDurationCommand
        {
            get
            {
                return new DelegateCommand<object>(
                     (param) =>
                     {
                         // For an empty slot this passes null, because DataModel is null.
                         SetTransDurationViewModel.Open(this.DataModel as TransitionItem);
                     },
                        (param) => { return true; }
                   );
            }
        }

        public ICommand ApplySelectedTransitionToAllClipsCommand
        {
            get
            {
                return new DelegateCommand<object>(
                     (param) =>
                     {
                         // Start and Commit bracket the track change, so it undoes as a single
                         // unit with this name. OnTimelineChanged is supplied as the history
                         // callback.
                         History.Start("ApplySelectedTransitionToAllClips", EditingViewSolution.OnTimelineChanged);
                         // If no ancestor track exists, the history unit is still opened and
                         // committed, with nothing in it.
                         var track = this.FindParent<EasyModeTrackViewModel>();
                         if (track != null)
                         {
                             // The isAudio argument is false under a video item and true under any
                             // other parent.
                             track.ApplyTransition((this.ParentItem is EasyModeVideoItemViewModel) ? false : true, ApplyTransitionType.OnAllAvairableSource, this.DataModel as TransitionItem);
                         }
                         History.Commit();
                     },
                        (param) => { return true; }
               );
            }
        }
        public ICommand ApplySelectedTransitionToEmptyClipsCommand
        {
            get
            {
                return new DelegateCommand<object>(
                     (param) =>
                     {
                         History.Start("ApplySelectedTransitionToEmptyClips", EditingViewSolution.OnTimelineChanged);
                         var track = this.FindParent<EasyModeTrackViewModel>();
                         if (track != null)
                         {
                             track.ApplyTransition((this.ParentItem is EasyModeVideoItemViewModel) ? false : true, ApplyTransitionType.OnEmpytSource, this.DataModel as TransitionItem);
                         }
                         History.Commit();
                     },
                        (param) => { return true; }
                   );
            }
        }

        public ICommand ApplyRandomTransitionToAllClipsCommand
        {
            get
            {
                return new DelegateCommand<object>(
                     (param) =>
                     {
                         History.Start("ApplyRandomTransitionToAllClips", EditingViewSolution.OnTimelineChanged);
                         var track = this.FindParent<EasyModeTrackViewModel>();
                         if (track != null)
                         {
                             // Null is passed as the item because the track picks the transitions
                             // itself in the random modes.
                             track.ApplyTransition((this.ParentItem is EasyModeVideoItemViewModel) ? false : true, ApplyTransitionType.RandomOnAllAvairableSource, null);
                         }
                         History.Commit();
                     },
                        (param) => { return true; }
               );
            }
        }


        public ICommand ApplyRandomTransitionToEmptyClipsCommand
        {
            get
            {
                return new DelegateCommand<object>(
                     (param) =>
                     {
                         History.Start("ApplyRandomTransitionToEmptyClips", EditingViewSolution.OnTimelineChanged);
                         var track = this.FindParent<EasyModeTrackViewModel>();
                         if (track != null)
                         {
                             track.ApplyTransition((this.ParentItem is EasyModeVideoItemViewModel) ? false : true, ApplyTransitionType.RandomOnEmpytSource, null);
                         }
                         History.Commit();
                     },
                        (param) => { return true; }
                   );
            }
        }
        #endregion

        #region 事件响应
        public override void Model_PropertyChanged(object sender, PropertyChangedEventArgs e) 
        {
            // Adds nothing to the base handling.
            base.Model_PropertyChanged(sender, e);   
        }

        void OnLoaded(Object sender)
        {
            FrameworkElement elem = sender as FrameworkElement;
            if (elem != null)
            {
                // Holds the element so that the highlight helpers can search it.
                _view = elem;

                _view.MouseLeftButtonDown += new MouseButtonEventHandler(_view_MouseLeftButtonDown);
                _view.PreviewMouseRightButtonDown += new MouseButtonEventHandler(_view_PreviewMouseRightButtonDown);
            }
        }

        void OnUnLoaded(Object sender)
        {
            FrameworkElement elem = sender as FrameworkElement;
            if (elem != null)
            {
                _view = elem;
                // A newly constructed delegate still removes the earlier one, because delegate
                // equality compares target and method.
                _view.MouseLeftButtonDown -= new MouseButtonEventHandler(_view_MouseLeftButtonDown);
                _view.PreviewMouseRightButtonDown -= new MouseButtonEventHandler(_view_PreviewMouseRightButtonDown);
            }
            // Cleared even when sender is not a FrameworkElement, so the view is no longer
            // referenced after unload.
            _view = null;
        }

        void _view_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click on an empty slot is ignored and left unhandled, so it can reach other
            // handlers.
            if (IsValid)
            {
                var easyMode = (EditingViewSolution.EditViewModel.CurrentEasyModel as EasyModeViewModel);
                easyMode.ClearAllSelectors();
                this.IsSelected = true;
                if (this.ParentItem is EasyModeVideoItemViewModel)
                {
                    // Only transitions under video items move the playhead to the slot.
                    SeekToItem();
                }
                easyMode.EasyModeEventHelper.FocusEasyMode();
                // Marks the click as handled, so handlers further along the event route do not
                // process it.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Selects exactly like a left click but leaves the event unhandled, so later right-button
        /// handling still runs.
        /// </summary>
        void _view_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsValid)
            {
                var easyMode = (EditingViewSolution.EditViewModel.CurrentEasyModel as EasyModeViewModel);
                easyMode.ClearAllSelectors();
                this.IsSelected = true;
                if (this.ParentItem is EasyModeVideoItemViewModel)
                {
                    SeekToItem();
                }
                easyMode.EasyModeEventHelper.FocusEasyMode();

            }
        }
        #endregion

        #region 拖放相关

        public void OnCancelDragLeave(DragEventArgs e)
        {
            // Only the call is made. Its result is discarded.
            DragDropHelper.IsFromWindowsExplorer(e);
        }

        public void OnDragEnter(object sender, DragEventArgs e)
        {
            // Drags from Windows Explorer are left to other handlers and do not touch this slot's
            // drag state.
            if (DragDropHelper.IsFromWindowsExplorer(e) == true)
            {
                return;
            }
            if (e.Data == null)
            {
                e.Handled = true;
                return;
            }

            _isValidDropObjects = false;
            if (e.Data.GetDataPresent(typeof(DragAssets)))
            {
                // Only the first dragged item is used. The second argument is the same copy flag
                // that OnDragOver passes from the Ctrl key.
                List<DraggingItem> draggingItems = TimelineHelper.GetDraggingItemFromDataObject(e.Data, true);
                if (draggingItems != null && draggingItems.Count > 0)
                {
                    _dropItem = draggingItems[0];
                }
                if (_dropItem != null)
                {
                    // Either transition drag type counts as supported. Whether it may land here is
                    // decided separately below.
                    if (_dropItem.Type == DraggingType.NewTransition ||
                        _dropItem.Type == DraggingType.Transition)
                    {
                        _isValidDropObjects = true;
                    }
                    // A video slot accepts only the Transition drag type, and only while the
                    // parent item can take a transition.
                    if (this.ParentItem is EasyModeVideoItemViewModel &&
                        _dropItem.Type == DraggingType.Transition &&
                        (this.ParentItem as EasyModeVideoItemViewModel).CanAddTransition)
                    {
                        _isAllowDrop = true;
                    }
                    // An audio slot accepts a NewTransition when the item can take one. The fade
                    // type then adds rules. FadeIn needs this audio item to be valid. FadeOut
                    // needs a valid previous item. Any other type needs both, so a crossfade next
                    // to an empty previous item is refused.
                    if (this.ParentItem is EasyModeAudioItemViewModel
                        && _dropItem.Type == DraggingType.NewTransition)
                    {
                        var audioItem = this.ParentItem as EasyModeAudioItemViewModel;
                        if (audioItem.CanAddTransition)
                        {
                            _isAllowDrop = true;
                        }
                        //添加音频过度特效问题处理
                        if (_dropItem.Fadetype == AudioFadeType.FadeIn)
                        {
                            if (audioItem.IsValid == false)
                            {
                                _isAllowDrop = false;
                            }
                        }
                        else if (_dropItem.Fadetype == AudioFadeType.FadeOut)
                        {
                            if (audioItem.PreviousItem == null)
                            {
                                _isAllowDrop = false;
                            }
                            if (audioItem.PreviousItem != null && audioItem.PreviousItem.IsValid == false)
                            {
                                _isAllowDrop = false;
                            }
                        }
                        else
                        {
                            if (audioItem.PreviousItem == null)
                            {
                                _isAllowDrop = false;
                            }
                            if (audioItem.PreviousItem != null && audioItem.PreviousItem.IsValid == false)
                            {
                                _isAllowDrop = false;
                            }
                            if (audioItem.IsValid == false)
                            {
                                _isAllowDrop = false;
                            }
                        }
                    }

                    // A music slot starts refused, and each rule can only grant the drop.
                    if (this.ParentItem is EasyModeMusicItemViewModel && _dropItem.Type == DraggingType.NewTransition)
                    {
                        _isAllowDrop = false;
                        var musicItem = this.ParentItem as EasyModeMusicItemViewModel;
                        if (musicItem.FadeInTransition == this)
                        {
                            // On the fade-in slot without a double fade-in, FadeIn is allowed.
                            // FadeInOut or CrossFade is allowed only if the previous item ends
                            // exactly where this one starts. For example, previous 0 plus 100
                            // equals start 100 and is allowed, while a start of 120 is refused.
                            if (!musicItem.IsDoubleFadeIn)
                            {
                                if (_dropItem.Fadetype == AudioFadeType.FadeIn)
                                {
                                    _isAllowDrop = true;
                                }
                                else
                                {
                                    if (_dropItem.Fadetype == AudioFadeType.FadeInOut ||
                                        _dropItem.Fadetype == AudioFadeType.CrossFade)
                                    {
                                        if (musicItem.PreviousItem != null
                                       && (musicItem.PreviousItem.StartTime + musicItem.PreviousItem.Duration)
                                       == musicItem.StartTime)
                                        {
                                            _isAllowDrop = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With a double fade-in, any NewTransition is accepted on the
                                // fade-in slot.
                                _isAllowDrop = true;
                            }
                        }
                        if (musicItem.FadeOutTransition == this)
                        {
                            // On the fade-out slot, FadeOut is allowed. FadeInOut or CrossFade
                            // needs the next item to start exactly at this item's start plus its
                            // duration.
                            if (_dropItem.Fadetype == AudioFadeType.FadeOut)
                            {
                                _isAllowDrop = true;
                            }
                            else
                            {
                                if (_dropItem.Fadetype == AudioFadeType.FadeInOut ||
                                    _dropItem.Fadetype == AudioFadeType.CrossFade)
                                {
                                    if (musicItem.NextItem != null
                                       && musicItem.NextItem.StartTime
                                       == (musicItem.Duration + musicItem.StartTime))
                                    {
                                        _isAllowDrop = true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no dragging item, the drop is refused.
                    _isAllowDrop = false;
                }
            }
            if (_isValidDropObjects == false) return;//如果不是支持的过度效果类型则无需其他逻辑计算
            // A refused drop shows the Link effect. An allowed one keeps the effects the event
            // arrived with.
            if (_isAllowDrop == false)
            {
                e.Effects = DragDropEffects.Link;
            }
            e.Handled = true;
        }

        public void OnDragLeave(object sender, DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e) == true)
            {
                return;
            }
            if (_isValidDropObjects == false) return;//如果不是支持的过度效果类型则无需其他逻辑计算
            //如果不是拖拽过度效果则直接返回
            UpdateItemDragOverHighlightBorder(false);
            UpdateFadeInDragOverHighlightBorder(false);
            UpdateFadeOutDragOverHighlightBorder(false);
            EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(InfoFieldAction.Hide,
                           new TipMessage(InfoFieldType.ImportWarning)));
            // The state is reset so the next drag starts from OnDragEnter's fresh evaluation.
            _dropItem = null;
            _isAllowDrop = false;
            _isValidDropObjects = false;
            e.Handled = true;
        }

        public void OnDragOver(object sender, DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e) == true)
            {
                return;
            }
            if (_isValidDropObjects == false) return;//如果不是支持的过度效果类型则无需其他逻辑计算
            //如果不是拖拽过度效果则直接返回
            EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(InfoFieldAction.Show,
                          new TipMessage(InfoFieldType.DragSourceWarning, EditViewModel.DragReplaceTip)));
            if (_isAllowDrop)
            {
                // With Ctrl held, the drag data is read again as a copy. Link is shown when there
                // is no item, when there is more than one item, or when the first item's
                // OriginalType has no bit in SupportedSourceTypes.
                bool isCopy = (e.KeyStates & DragDropKeyStates.ControlKey) > 0;
                if (isCopy)
                {
                    var dragItem = TimelineHelper.GetDraggingItemFromDataObject(e.Data, isCopy);
                    if (dragItem == null || dragItem.Count > 1)
                    {
                        e.Effects = DragDropEffects.Link;
                        e.Handled = true;
                        return;
                    }

                    if ((dragItem[0].OriginalType & DraggingType.SupportedSourceTypes) == 0)
                    {
                        e.Effects = DragDropEffects.Link;
                        e.Handled = true;
                        return;//dragItem不是有效视频、音频或图片素材（当全部选中视频文件夹时，为空）
                    }
                }

                // The highlight shown depends on the parent type and the drag type. On a music
                // item, the fade-in or fade-out adorner is chosen by which of its slots this is.
                if (this.ParentItem is EasyModeVideoItemViewModel
                    && _dropItem.Type == DraggingType.Transition)
                {
                    UpdateItemDragOverHighlightBorder(true);
                }

                else if (this.ParentItem is EasyModeAudioItemViewModel
                        && _dropItem.Type == DraggingType.NewTransition)
                {
                    UpdateItemDragOverHighlightBorder(true);
                }

                else if (this.ParentItem is EasyModeMusicItemViewModel
                        && _dropItem.Type == DraggingType.NewTransition)
                {
                    var musicItem = this.ParentItem as EasyModeMusicItemViewModel;
                    if (musicItem.FadeInTransition == this)
                    {
                        UpdateFadeInDragOverHighlightBorder(true);
                    }
                    if (musicItem.FadeOutTransition == this)
                    {
                        UpdateFadeOutDragOverHighlightBorder(true);
                    }
                }
            }
            // Copy means the drop will be applied and Link means it will not. The same choice is
            // made in OnDragEnter for refused drops.
            if (_isAllowDrop == true)
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.Link;
            }
            e.Handled = true;
        }

        public void OnDrop(object sender, DragEventArgs e)
        {
            if (DragDropHelper.IsFromWindowsExplorer(e) == true)
            {
                return;
            }
            // The tip is hidden before the validity check, so even unsupported drags clear it.
            EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(InfoFieldAction.Hide, new TipMessage(InfoFieldType.ImportWarning)));
            if (_isValidDropObjects == false) return;//如果不是支持的过度效果类型则无需其他逻辑计算
            //如果不是拖拽过度效果则直接返回
            var items = TimelineHelper.GetVisualItemFromDataObject(e.Data);
            TransitionItem transition = null;
            if (items != null && items.Count > 0)
            {
                transition = items[0] as TransitionItem;
            }
            if (transition != null && _isAllowDrop == true && this.ParentItem != null)
            {
                // This is the parent clip's source. When the parent video slot is empty, the
                // transition sits on its Right side, and a previous item exists, the previous
                // clip's source is used instead.
                var sourceItem = this.ParentItem.DataModel as SourceItem;
                if (this.ParentItem is EasyModeVideoItemViewModel)
                {
                    EasyModeVideoItemViewModel video = this.ParentItem as EasyModeVideoItemViewModel;
                    if (sourceItem == null && video.TransitionType == TransitionType.Right
                        && video.PreviousItem != null)
                    {
                        sourceItem = video.PreviousItem.DataModel as SourceItem;
                    }
                    if (sourceItem != null)
                    {
                        // The video transition and the linked audio fade form one undo unit.
                        History.Start("UndoUnit_EasyModeAddTransition", EditingViewSolution.OnTimelineChanged);
                        video.FindParent<EasyModeVideoTrackViewModel>().ExpressTrackOperation.AddTransition(sourceItem, transition, video.TransitionType);
                        AddAudioTransition(video as EasyModeNoEasyItemViewModel); //表达轨添加特效后，联动添加背景音过渡效果
                        History.Commit();

                        // Moves the playhead to this slot's start after the transition is added.
                        EditingViewSolution.EditViewModel.CurrentEasyModel.CurrentTime = this.StartTime;
                    }
                }
                if (this.ParentItem is EasyModeAudioItemViewModel)
                {
                    var audioItem = this.ParentItem as EasyModeAudioItemViewModel;
                    if (audioItem != null)
                    {
                        History.Start("UndoUnit_EasyModeAddTransition", EditingViewSolution.OnTimelineChanged);
                        audioItem.AddTransition(transition);
                        History.Commit();
                        // Moves the playhead to this slot's start after the audio transition is
                        // added.
                        EditingViewSolution.EditViewModel.CurrentEasyModel.CurrentTime = this.StartTime;


                    }
                }
                if (this.ParentItem is EasyModeMusicItemViewModel)
                {
                    var item = this.ParentItem as EasyModeMusicItemViewModel;
                    if (item != null)
                    {
                        History.Start("UndoUnit_EasyModeAddTransition", EditingViewSolution.OnTimelineChanged);
                        // The fade-in slot adds on the Left and the other slot adds on the Right.
                        item.AddTransition(transition,
                            (item.FadeInTransition == this) ? TransitionType.Left : TransitionType.Right);
                        History.Commit();
                        // Here the playhead goes to the new transition's start, not to the slot's
                        // start.
                        EditingViewSolution.EditViewModel.CurrentEasyModel.CurrentTime = transition.StartTime;

                    }
                }

                // A custom transition loads its own properties after it has been added. This
                // happens outside the undo unit.
                if (transition.IsCustom)
                {
                    transition.LoadMyProperties();
                }
            }
            // Highlights, tip state and drag fields are reset whether or not anything was added.
            UpdateItemDragOverHighlightBorder(false);
            UpdateFadeInDragOverHighlightBorder(false);
            UpdateFadeOutDragOverHighlightBorder(false);
            // Keyboard focus goes to the element that received the drop.
            Keyboard.Focus(sender as IInputElement);
            _dropItem = null;
            _isAllowDrop = false;
            _isValidDropObjects = false;
            e.Handled = true;
        }

        private void AddAudioTransition(EasyModeNoEasyItemViewModel video)
        {
            // Only video view models that are EasyModeNoEasyItemViewModel reach this point. Other
            // types arrive as null from the cast.
            if (video == null) { return;}
            var audioItem = video.AudioItem;
            var transItemVM = audioItem?.FadeInTransition;
            // Acts only when the linked audio item's fade-in slot is empty and the item shows
            // transitions.
            if (transItemVM != null && !transItemVM.IsValid&&audioItem.IsShowTransition)
            {
                //添加音频过度特效问题处理
                TransitionItem transition = null;
                // The fade kind follows the neighbours. With no valid previous item it is a
                // fade-in. With a valid previous item but an invalid audio item it is a fade-out.
                // Otherwise it is a crossfade. Each is created with the project frame rate.
                if (audioItem.PreviousItem == null || audioItem.PreviousItem.IsValid == false)
                {
                    transition = SelleVan.Editing.TimelineHelper.CreateFadeInTransition(EditingViewSolution.Current.Setting.FrameRate.DoubleValue);
                }
                else if (audioItem.IsValid == false)
                {
                    transition = SelleVan.Editing.TimelineHelper.CreateFadeOutTransition(EditingViewSolution.Current.Setting.FrameRate.DoubleValue);
                }
                else
                {
                    transition = SelleVan.Editing.TimelineHelper.CreateCrossFadeTransition(EditingViewSolution.Current.Setting.FrameRate.DoubleValue);
                }
                if (transition != null)
                {
                    audioItem.AddTransition(transition);
                }
            }

        }

        /// <summary>
        /// 显示过度效果高亮边框
        /// </summary>
        /// <param name="isShow"></param>
        private void UpdateItemDragOverHighlightBorder(bool isShow)
        {
            // FindName searches _view's name scope. Hidden keeps the adorner's layout space,
            // unlike Collapsed.
            FrameworkElement highlight = _view.FindName("DragOverAdorner") as FrameworkElement;
            if (highlight != null)
            {
                if (isShow)
                    highlight.Visibility = Visibility.Visible;
                else
                    highlight.Visibility = Visibility.Hidden;
            }
        }

        private void UpdateFadeInDragOverHighlightBorder(bool isShow)
        {
            // The fade adorners belong to the ancestor named EasyModeMusicItemGrid. Outside a
            // music item nothing is found and nothing changes.
            FrameworkElement parent = _view.FindParentByName("EasyModeMusicItemGrid");
            if (parent != null)
            {
                FrameworkElement highlight = parent.FindName("FadeInDragOverAdorner") as FrameworkElement;
                if (highlight != null)
                {
                    if (isShow)
                        highlight.Visibility = Visibility.Visible;
                    else
                        highlight.Visibility = Visibility.Hidden;
                }
            }
        }

        private void UpdateFadeOutDragOverHighlightBorder(bool isShow)
        {
            // This mirrors the fade-in helper but targets the fade-out adorner on the same music
            // grid.
            FrameworkElement parent = _view.FindParentByName("EasyModeMusicItemGrid");
            if (parent != null)
            {
                FrameworkElement highlight = parent.FindName("FadeOutDragOverAdorner") as FrameworkElement;
                if (highlight != null)
                {
                    if (isShow)
                        highlight.Visibility = Visibility.Visible;
                    else
                        highlight.Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion
        public override void RemoveItSelf(TrackOperateMode mode)
        {
            // Removal is delegated to the parent. Video and audio items hold one transition, while
            // a music item is told which of its slots this is.
            if (ParentItem is EasyModeVideoItemViewModel)
            {
                (this.ParentItem as EasyModeVideoItemViewModel).RemoveTransition();
            }
            if (ParentItem is EasyModeAudioItemViewModel)
            {
                (this.ParentItem as EasyModeAudioItemViewModel).RemoveTransition();
            }
            if (ParentItem is EasyModeMusicItemViewModel)
            {
                (this.ParentItem as EasyModeMusicItemViewModel).RemoveTransition(this);
            }
        }

        #region Destructor
        protected override void Dispose(bool disposing)
        {
            // Only the base disposal runs.
            base.Dispose(disposing);
        }
        #endregion
    }
}
