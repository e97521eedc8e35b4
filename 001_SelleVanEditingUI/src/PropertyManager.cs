using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Ellemex.License;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Utilities.UndoRedo;
using SelleVan.NVResources;
using SelleVan.Movie.Interface;
using SelleVan.MovieOption.Interface;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Constructed with a null parent. The base type supplies GetValue/SetValue and Dispatcher,
    /// which the dependency properties and the deferred event handlers below rely on. Plain CLR
    /// properties raise OnPropertyChanged themselves, while the dependency properties notify
    /// bindings through the property system.
    /// </summary>
    public class PropertyManager : TreeViewItemViewModel
    {
        /// <summary>
        /// Defaults to true, so adjusting is allowed until ValidateIsAdjustEnabled computes
        /// otherwise. It is recomputed on selection, key-frame, item time and key-frame-enable
        /// changes.
        /// </summary>
        public static readonly DependencyProperty IsAdjustEnabledProperty = DependencyProperty.Register("IsAdjustEnabled", typeof(bool), typeof(PropertyManager), new UIPropertyMetadata(true));
        /// <summary>
        /// True when the selection is neither a single item nor a linked pair (see
        /// ValidateSelectedItems). While it is true the effect collections stay empty.
        /// </summary>
        public static readonly DependencyProperty IsShowMultiItemSelectedProperty = DependencyProperty.Register("IsShowMultiItemSelected", typeof(bool), typeof(PropertyManager), new UIPropertyMetadata(false));
        /// <summary>
        /// Set by DetectGroupedPiP during UpdateGeneralProperties. It is true only for two or more
        /// items sharing one non-empty PiP group id.
        /// </summary>
        public static readonly DependencyProperty IsGroupedPiPSelectedProperty = DependencyProperty.Register("IsGroupedPiPSelected", typeof(bool), typeof(PropertyManager), new UIPropertyMetadata(false));
        /// <summary>
        /// True only when the selection is valid and holds exactly one or two items. An empty
        /// selection leaves it false.
        /// </summary>
        public static readonly DependencyProperty HasValidItemsProperty = DependencyProperty.Register("HasValidItems", typeof(bool), typeof(PropertyManager), new UIPropertyMetadata(false));
        /// <summary>
        /// Starts true because nothing is selected before SetDataSource. UpdateGeneralProperties
        /// later sets it from the selection count.
        /// </summary>
        public static readonly DependencyProperty IsSelectedNoneOnTimelineProperty = DependencyProperty.Register("IsSelectedNoneOnTimeline", typeof(bool), typeof(PropertyManager), new UIPropertyMetadata(true));

        /// <summary>
        /// Thumbnail, Duration and Title mirror the primary selected item. They are reset to null,
        /// 0 and empty when the selection is not valid.
        /// </summary>
        public static readonly DependencyProperty ThumbnailProperty = DependencyProperty.Register("Thumbnail", typeof(FrameSource), typeof(PropertyManager), new UIPropertyMetadata(null));
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(long), typeof(PropertyManager), new UIPropertyMetadata(0L));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(PropertyManager), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Static, so it is shared by every instance and readable from other code.
        /// UpdatePropertiesForRidBlackBars raises it with the caller's isStartingHistory for the
        /// length of the anchor and scale update; it is false when undo/redo replays.
        /// </summary>
        public static bool IsStartingRidBlackBarsOnHistory = false;

        /// <summary>
        /// Static flag that is true only while UpdatePropertiesForRidBlackBars recalculates the
        /// visual part and the anchor point. A finally block lowers it even if that work throws.
        /// </summary>
        public static bool IsUpdatingBlackBarsVisualPart = false;

        /// <summary>
        /// Subscriptions made here last until Dispose removes them; unloading the view only clears
        /// the collections.
        /// </summary>
        public PropertyManager() : base(null)
        {
            // PublisherThread runs the handler on whichever thread publishes, so
            // HandlePropertyActionEvent and HandleTimelineActionEvent move onto the UI dispatcher
            // themselves.
            EditingSolution.GetEvent<PropertyActionEvent>().Subscribe(HandlePropertyActionEvent, ThreadOption.PublisherThread);
            EditingSolution.GetEvent<MovieOptionChangedEvent>().Subscribe(HandleMovieOptionChangedEvent);
            EditingSolution.GetEvent<UndoRedoRidBlackEdgeEvent>().Subscribe(HandleUndoRedoRidBlackEdgeEvent);
            EditingSolution.GetEvent<MovieSelectedChangedEvent>().Subscribe(HandleMovieSelectedChanged);
            EditingSolution.GetEvent<TimelineActionEvent>().Subscribe(HandleTimelineActionEvent, ThreadOption.PublisherThread);

            // collectionManager lets the clear, expand, notify and key-frame loops reach all six
            // collections in one pass.
            collectionManager = new List<ObservableCollection<PropertyItemBaseViewModel>>();

            _otherBaseEffects = new ObservableCollection<PropertyItemBaseViewModel>();
            _audioBaseEffects = new ObservableCollection<PropertyItemBaseViewModel>();
            _otherCustomEffects = new ObservableCollection<PropertyItemBaseViewModel>();
            _audioCustomEffects = new ObservableCollection<PropertyItemBaseViewModel>();
            _transitions = new ObservableCollection<PropertyItemBaseViewModel>();
            _texts = new ObservableCollection<PropertyItemBaseViewModel>();

            // The order added here is the order every loop visits them, which decides which node
            // ExpandSpecificItem finds first.
            collectionManager.Add(_otherBaseEffects);
            collectionManager.Add(_audioBaseEffects);
            collectionManager.Add(_otherCustomEffects);
            collectionManager.Add(_audioCustomEffects);
            collectionManager.Add(_transitions);
            collectionManager.Add(_texts);
        }

        public ObservableCollection<PropertyItemBaseViewModel> OtherBaseEffects
        {
            get
            {
                return _otherBaseEffects;
            }
        }

        public ObservableCollection<PropertyItemBaseViewModel> AudioBaseEffects
        {
            get
            {
                return _audioBaseEffects;
            }
        }

        public ObservableCollection<PropertyItemBaseViewModel> OtherCustomEffects
        {
            get
            {
                return _otherCustomEffects;
            }
        }

        public ObservableCollection<PropertyItemBaseViewModel> AudioCustomEffects
        {
            get
            {
                return _audioCustomEffects;
            }
        }

        public ObservableCollection<PropertyItemBaseViewModel> Transitions
        {
            get
            {
                return _transitions;
            }
        }

        public ObservableCollection<PropertyItemBaseViewModel> Texts
        {
            get
            {
                return _texts;
            }
        }

        /// <summary>
        /// Reads and writes go through _timeline, so this throws until SetDataSource has supplied a
        /// timeline. ItemCoverCurrentTime compares item ranges against this value.
        /// </summary>
        public long CurrentTime
        {
            get
            {
                return _timeline.CurrentTime;
            }

            set
            {
                _timeline.SetCurrentTime(value);
            }
        }

        /// <summary>
        /// Resolved on every access from the current editing view solution rather than cached, so
        /// it follows whichever solution is current.
        /// </summary>
        internal History History
        {
            get { return EditingViewSolution.Current.History; }
        }

        /// <summary>
        /// Created in OnLoaded once the palette element exists. The setter raises change
        /// notification so bindings pick up the helper when it appears.
        /// </summary>
        public AudioCustomEffectDragDropHelper AudioCustomEffectDragDrop
        {
            get { return _audioCustomEffectDragDrop; }
            private set
            {
                _audioCustomEffectDragDrop = value;
                OnPropertyChanged("AudioCustomEffectDragDrop");
            }
        }

        public OtherCustomEffectDragDropHelper OtherCustomEffectDragDrop
        {
            get { return _otherCustomEffectDragDrop; }
            private set
            {
                _otherCustomEffectDragDrop = value;
                OnPropertyChanged("OtherCustomEffectDragDrop");
            }
        }

        /// <summary>
        /// Unlike the other format properties, this one has a public setter. The equality check
        /// skips all notification when the value is unchanged. On a change, every child node hears
        /// the format name before this object's own PropertyChanged fires.
        /// </summary>
        public double TimelineFrameRate
        {
            get
            {
                return _timelineFrameRate;
            }
            set
            {
                if (_timelineFrameRate != value)
                {
                    _timelineFrameRate = value;

                    NotifyChildrenTimelineFormatChanged("TimelineFrameRate");

                    OnPropertyChanged("TimelineFrameRate");
                }
            }
        }

        /// <summary>
        /// Updated from the movie option aspect ratio. It is also the value copied into
        /// VisualPartAspectRatioValue for text, scene, composite and title selections.
        /// </summary>
        public double TimelineAspectRatioValue
        {
            get
            {
                return _timelineAspectRatioValue;
            }

            private set
            {
                if (_timelineAspectRatioValue != value)
                {
                    _timelineAspectRatioValue = value;

                    NotifyChildrenTimelineFormatChanged("TimelineAspectRatioValue");

                    OnPropertyChanged("TimelineAspectRatioValue");
                }
            }
        }

        public double TimelineResolutionWidth
        {
            get
            {
                return _timelineResolutionWidth;
            }

            private set
            {
                if (_timelineResolutionWidth != value)
                {
                    _timelineResolutionWidth = value;

                    NotifyChildrenTimelineFormatChanged("TimelineResolutionWidth");

                    OnPropertyChanged("TimelineResolutionWidth");
                }
            }
        }

        public double TimelineResolutionHeight
        {
            get
            {
                return _timelineResolutionHeight;
            }

            private set
            {
                if (_timelineResolutionHeight != value)
                {
                    _timelineResolutionHeight = value;

                    NotifyChildrenTimelineFormatChanged("TimelineResolutionHeight");

                    OnPropertyChanged("TimelineResolutionHeight");
                }
            }
        }

        /// <summary>
        /// Unlike the dimension properties, a change of type is not pushed to the child nodes; it
        /// is only raised as PropertyChanged.
        /// </summary>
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
                    OnPropertyChanged("VisualPartType");
                }
            }
        }

        /// <summary>
        /// -1 means no visual part is known. UpdateVisualPartProperties resets the value to -1
        /// before each recomputation, so children may be notified of the reset and then of the new
        /// value.
        /// </summary>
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

                    NotifyChildrenTimelineFormatChanged("VisualPartWidth");

                    OnPropertyChanged("VisualPartWidth");
                }
            }
        }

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

                    NotifyChildrenTimelineFormatChanged("VisualPartHeight");

                    OnPropertyChanged("VisualPartHeight");
                }
            }
        }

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

                    NotifyChildrenTimelineFormatChanged("VisualPartAspectRatioValue");

                    OnPropertyChanged("VisualPartAspectRatioValue");
                }
            }
        }

        /// <summary>
        /// Enum counterpart of VisualPartAspectRatioValue. Custom is used where the value comes
        /// from pixel dimensions rather than a named ratio.
        /// </summary>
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

                    NotifyChildrenTimelineFormatChanged("VisualPartAspectRatio");

                    OnPropertyChanged("VisualPartAspectRatio");
                }
            }
        }

        /// <summary>
        /// Reports the pillar-box flag of the first video or image item in a valid selection; in a
        /// linked pair, the video or image member decides. An empty, invalid or non-visual
        /// selection gives false.
        /// </summary>
        public bool IsExistVisiablePillarBoxFillerEffect
        {
            get
            {
                if (ValidateSelectedItems())
                {
                    foreach (VisualItemViewModel item in _currentSelectItems)
                    {
                        if (item is VideoItemViewModel || item is ImageItemViewModel)
                        {
                            return (item as SourceItemViewModel).IsExistVisiablePillarBoxEffect;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Uses the same first-match rule as above, but only image items count, so a video selected
        /// alone yields false.
        /// </summary>
        public bool IsGraphicsObject
        {
            get
            {
                if (ValidateSelectedItems())
                {
                    foreach (VisualItemViewModel item in _currentSelectItems)
                    {
                        if (item is ImageItemViewModel)
                        {
                            return (item as ImageItemViewModel).IsGraphicsObject;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Taken from the movie option sampling rate and forwarded to children like the other
        /// format values.
        /// </summary>
        public int SampleRate
        {
            get
            {
                return _sampleRate;
            }

            private set
            {
                if (_sampleRate != value)
                {
                    _sampleRate = value;

                    NotifyChildrenTimelineFormatChanged("SampleRate");

                    OnPropertyChanged("SampleRate");
                }
            }
        }

       
        public bool IsAdjustEnabled
        {
            get { return (bool)GetValue(IsAdjustEnabledProperty); }
            set { SetValue(IsAdjustEnabledProperty, value); }
        }

        public bool IsShowMultiItemSelected
        {
            get { return (bool)GetValue(IsShowMultiItemSelectedProperty); }
            set { SetValue(IsShowMultiItemSelectedProperty, value); }
        }

        public bool IsGroupedPiPSelected
        {
            get { return (bool)GetValue(IsGroupedPiPSelectedProperty); }
            set { SetValue(IsGroupedPiPSelectedProperty, value); }
        }
        
        public bool HasValidItems
        {
            get { return (bool)GetValue(HasValidItemsProperty); }
            set { SetValue(HasValidItemsProperty, value); }
        }

        public bool IsSelectedNoneOnTimeline
        {
            get { return (bool)GetValue(IsSelectedNoneOnTimelineProperty); }
            set { SetValue(IsSelectedNoneOnTimelineProperty, value); }
        }

        public FrameSource Thumbnail
        {
            get { return (FrameSource)GetValue(ThumbnailProperty); }
            set { SetValue(ThumbnailProperty, value); }
        }

        public long Duration
        {
            get { return (long)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Must be called before anything reads CurrentTime or the selection. Re-pointing at a new
        /// timeline first detaches the handler from the old one. Removing with a fresh delegate
        /// works because delegate equality compares target and method.
        /// </summary>
        public void SetDataSource(TimelineViewModel timeline)
        {
            if (_timeline != null)
            {
                _timeline.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_timeline_PropertyChanged);
            }
            _timeline = timeline;

            // Format values are set before the selection refresh, so nodes built in
            // RebuildCollections see the current timeline format.
            SetDefaultFormat();
            // Stores the timeline's own collection, not a copy, so later selection changes on the
            // timeline are visible here without reassigning.
            _currentSelectItems = timeline.SelectItems;
            RefreshSelectedStatus();

            // Attached after the initial refresh, so property changes the timeline raises during
            // that refresh do not reach _timeline_PropertyChanged.
            timeline.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_timeline_PropertyChanged);
        }

        #region PropertyBase

        /// <summary>
        /// Looks up the first property node of a base effect by type. Volume is searched only among
        /// audio base effects; Anchor, Other, Rotation, Transparency and Scale only among the other
        /// base effects. Any other type, or no match, returns null. A match returns Children[0], so
        /// a matching effect must have at least one child; the cast gives null if that child is not
        /// a PropertyBaseViewModel.
        /// </summary>
        public PropertyBaseViewModel GetBaseProperty(EffectType type)
        {
            if (_audioBaseEffects != null)
            {
                if (type == EffectType.Volume)
                {
                    foreach (PropertyItemBaseViewModel effect in _audioBaseEffects)
                    {
                        if (effect is PropertyEffectItemViewModel && (effect as PropertyEffectItemViewModel).Model is EffectItemViewModel && ((effect as PropertyEffectItemViewModel).Model as EffectItemViewModel).EffectType == EffectType.Volume)
                        {
                            // Only the first Volume effect found counts; later ones are never
                            // reached.
                            return effect.Children[0] as PropertyBaseViewModel;
                        }
                    }
                }
            }

            if (_otherBaseEffects != null)
            {
                // Each case scans the same collection for its own type. A failed scan leaves the
                // switch and reaches the final return null.
                switch (type)
                {
                    case EffectType.Anchor:
                        {
                            foreach (PropertyItemBaseViewModel effect in _otherBaseEffects)
                            {
                                if (effect is PropertyEffectItemViewModel && (effect as PropertyEffectItemViewModel).Model is EffectItemViewModel && ((effect as PropertyEffectItemViewModel).Model as EffectItemViewModel).EffectType == EffectType.Anchor)
                                {
                                    return effect.Children[0] as PropertyBaseViewModel;
                                }
                            }
                        }
                        break;
                    case EffectType.Other:
                        {
                            foreach (PropertyItemBaseViewModel effect in _otherBaseEffects)
                            {
                                if (effect is PropertyEffectItemViewModel && (effect as PropertyEffectItemViewModel).Model is EffectItemViewModel && ((effect as PropertyEffectItemViewModel).Model as EffectItemViewModel).EffectType == EffectType.Other)
                                {
                                    return effect.Children[0] as PropertyBaseViewModel;
                                }
                            }
                        }
                        break;
                    case EffectType.Rotation:
                        {
                            foreach (PropertyItemBaseViewModel effect in _otherBaseEffects)
                            {
                                if (effect is PropertyEffectItemViewModel && (effect as PropertyEffectItemViewModel).Model is EffectItemViewModel && ((effect as PropertyEffectItemViewModel).Model as EffectItemViewModel).EffectType == EffectType.Rotation)
                                {
                                    return effect.Children[0] as PropertyBaseViewModel;
                                }
                            }
                        }
                        break;
                    case EffectType.Transparency:
                        {
                            foreach (PropertyItemBaseViewModel effect in _otherBaseEffects)
                            {
                                if (effect is PropertyEffectItemViewModel && (effect as PropertyEffectItemViewModel).Model is EffectItemViewModel && ((effect as PropertyEffectItemViewModel).Model as EffectItemViewModel).EffectType == EffectType.Transparency)
                                {
                                    return effect.Children[0] as PropertyBaseViewModel;
                                }
                            }
                        }
                        break;
                    case EffectType.Scale:
                        {
                            foreach (PropertyItemBaseViewModel effect in _otherBaseEffects)
                            {
                                if (effect is PropertyEffectItemViewModel && (effect as PropertyEffectItemViewModel).Model is EffectItemViewModel && ((effect as PropertyEffectItemViewModel).Model as EffectItemViewModel).EffectType == EffectType.Scale)
                                {
                                    return effect.Children[0] as PropertyBaseViewModel;
                                }
                            }
                        }
                        break;
                }
            }

            return null;
        }

        #endregion

        #region EditingSolution Event

        /// <summary>
        /// Replays the black-bar recalculation for undo/redo. Passing false for isStartingHistory
        /// keeps IsStartingRidBlackBarsOnHistory false during the replay.
        /// </summary>
        private void HandleUndoRedoRidBlackEdgeEvent(UndoRedoRidBlackEdgeEventArgs args)
        {
            if (args != null)
            {
                UpdatePropertiesForRidBlackBars(args.IsNeedCalculateBlackBars, false);
            }
        }

        /// <summary>
        /// Compares old and new settings field by field and touches only what changed. Example:
        /// switching from 1920x1080 to 1280x720 with the same aspect ratio updates the pillar-box
        /// effects, the resolution and the visual part, but not frame rate or sample rate.
        /// </summary>
        private void HandleMovieOptionChangedEvent(MovieOptionChangedEventArgs args)
        {
            if (args.OldSetting.FrameRate.DoubleValue != args.NewSetting.FrameRate.DoubleValue)
            {
                TimelineFrameRate = args.NewSetting.FrameRate.DoubleValue;
            }

            //Update Video Pillar
            if (args.OldSetting.Resolution != args.NewSetting.Resolution || args.OldSetting.AspectRatio != args.NewSetting.AspectRatio)
            {
                // Runs before the resolution fields change. The order does not matter here,
                // because UpdatePillarBoxFillerEffect reads the new resolution and aspect ratio
                // from args, not from these fields.
                UpdatePillarBoxFillerEffect(args);
            }

            if (args.OldSetting.Resolution != args.NewSetting.Resolution)
            {
                TimelineResolutionWidth = args.NewSetting.Resolution.Width;
                TimelineResolutionHeight = args.NewSetting.Resolution.Height;
                // Recomputed after both dimensions are stored, because text, scene and composite
                // selections copy _timelineResolutionWidth and _timelineResolutionHeight. When
                // both resolution and aspect ratio change, it runs twice.
                UpdateVisualPartProperties();
            }

            if (args.OldSetting.AspectRatio != args.NewSetting.AspectRatio)
            {
                TimelineAspectRatioValue = args.NewSetting.AspectRatio.DoubleValue;
                UpdateVisualPartProperties();
            }

            if (args.OldSetting.SamplingRate.Value != args.NewSetting.SamplingRate.Value)
            {
                SampleRate = args.NewSetting.SamplingRate.Value;
            }
        }

        /// <summary>
        /// BeginInvoke at ContextIdle queues the work on the UI thread behind pending input and
        /// rendering, so the publisher gets control back at once. Actions other than the three
        /// listed are ignored.
        /// </summary>
        private void HandlePropertyActionEvent(PropertyActionEventArgs e)
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (e.PropertyAction)
                {
                    case PropertyAction.RefreshSelectedStatus:
                        RefreshSelectedStatus();
                        break;
                    case PropertyAction.ExpandPropertyTree:
                        ExpandPropertyTree();
                        break;
                    case PropertyAction.ExpandSpecificItem:
                        // Parameter is cast with as, so a parameter of another type reaches
                        // ExpandSpecificItem as null and nothing happens.
                        ExpandSpecificItem(e.Parameter as VisualItemViewModel);
                        break;
                    default:
                        break;
                }
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Uses the same deferral as HandlePropertyActionEvent.
        /// </summary>
        private void HandleTimelineActionEvent(TimelineActionEventArgs e)
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
                                                      {
                                                          switch (e.TimelineAction)
                                                          {
                                                              // A key-frame value change only re-evaluates
                                                              // IsAdjustEnabled. A selection change rebuilds
                                                              // everything through RefreshSelectedStatus.
                                                              case TimelineAction.KeyFrameValueChanged:
                                                                  IsAdjustEnabled = ValidateIsAdjustEnabled();
                                                                  break;
                                                              case TimelineAction.SelectionChanged:
                                                              {
                                                                  RefreshSelectedStatus();
                                                                  break;
                                                              }
                                                              default:
                                                                  break;
                                                          }
                                                      }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        #endregion

        /// <summary>
        /// Full refresh, used by SetDataSource, timeline selection changes and explicit requests.
        /// </summary>
        private void RefreshSelectedStatus()
        {
            UpdateVisualPartProperties();
            // Must run before the branch below, since it sets IsShowMultiItemSelected from the
            // current selection.
            UpdateGeneralProperties();
            IsAdjustEnabled = ValidateIsAdjustEnabled();

            // An invalid selection (more than two items, or an unlinked pair) gets empty
            // collections. Otherwise RebuildCollections clears and refills them.
            if (IsShowMultiItemSelected)
            {
                ClearCollections();
            }
            else
            {
                RebuildCollections();
            }

            // Called a second time once the collections are settled, so title, thumbnail and
            // duration are refreshed again.
            UpdateGeneralProperties();
        }

        /// <summary>
        /// Opens every top-level node in all six collections. Nodes already expanded are skipped,
        /// so their IsExpanded setter is not called again.
        /// </summary>
        private void ExpandPropertyTree()
        {
            foreach (ObservableCollection<PropertyItemBaseViewModel> propertyCollection in collectionManager)
            {
                foreach (PropertyItemBaseViewModel propertyEffect in propertyCollection)
                {
                    if (!propertyEffect.IsExpanded)
                    {
                        propertyEffect.IsExpanded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Expands and scrolls to the first node, in collectionManager order, that reports owning
        /// the given timeline item, then stops. If no node owns it, nothing changes.
        /// </summary>
        private void ExpandSpecificItem(VisualItemViewModel model)
        {
            if (model == null)
                return;
            
            foreach (ObservableCollection<PropertyItemBaseViewModel> propertyCollection in collectionManager)
            {
                foreach (PropertyItemBaseViewModel propertyEffect in propertyCollection)
                {
                    // Ownership is decided by each node's IsOwnTheModel, not by reference
                    // comparison here.
                    bool isOwn = propertyEffect.IsOwnTheModel(model);
                    if (isOwn)
                    {
                        if (!propertyEffect.IsExpanded)
                        {
                            propertyEffect.IsExpanded = true;
                        }

                        propertyEffect.BringIntoView();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Each read builds a new DelegateCommand around the same handler.
        /// </summary>
        public System.Windows.Input.ICommand LoadedCommand
        {
            get { return new DelegateCommand<object>(OnLoaded); }
        }

        /// <summary>
        /// sender is the palette element. The drag helpers keep it to find their tree views by
        /// name. Each Loaded replaces both helpers with new ones bound to the current element.
        /// </summary>
        private void OnLoaded(object sender)
        {
            this.propertyPalette = sender as FrameworkElement;

            //init drag/drop helper
            AudioCustomEffectDragDrop = new AudioCustomEffectDragDropHelper(this, this.propertyPalette);
            OtherCustomEffectDragDrop = new OtherCustomEffectDragDropHelper(this, this.propertyPalette);
        }
        
        public System.Windows.Input.ICommand UnLoadedCommand
        {
            get { return new DelegateCommand<object>(OnUnLoaded); }
        }

        /// <summary>
        /// Unloading only clears the collections and detaches the per-item handlers. The
        /// published-event subscriptions and the timeline handler remain until Dispose.
        /// </summary>
        private void OnUnLoaded(object sender)
        {
            ClearCollections();
        }

        /// <summary>
        /// Any timeline property change makes every effect node refresh its key-frame status.
        /// </summary>
        private void _timeline_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            foreach (ObservableCollection<PropertyItemBaseViewModel> propertyCollection in collectionManager)
            {
                foreach (PropertyItemBaseViewModel propertyEffect in propertyCollection)
                {
                    PropertyEffectItemViewModel effect = propertyEffect as PropertyEffectItemViewModel;
                    if (effect != null)
                    {
                        effect.UpdataKeyFrameStatus();
                    }
                }
            }

            // The same property name is then raised on this object, so a binding to a like-named
            // property here, such as CurrentTime, is re-read.
            this.OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Skips the rebuild when the new selection matches the watched items. Example: with
        /// watched [video, audio] and selection [video], no selected item is missing, but the
        /// counts differ, so the collections are rebuilt.
        /// </summary>
        private void HandleMovieSelectedChanged(MovieSelectedChangedEventArgs args)
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                bool isSelectionChanged = false;
                // When no selection collection is set yet, the comparison is skipped and the
                // clear-and-rebuild path runs.
                if (_watchedItems != null && _currentSelectItems != null)
                {
                    foreach (VisualItemViewModel item in _currentSelectItems)
                    {
                        if (!_watchedItems.Contains(item))
                        {
                            isSelectionChanged = true;
                            break;
                        }
                    }

                    if (_watchedItems.Count != _currentSelectItems.Count)
                    {
                        isSelectionChanged = true;
                    }
                    else if (_watchedItems.Count == 1 && _watchedItems[0] is TransitionItemViewModel)
                    {
                        // A single watched transition always counts as changed, even if the same
                        // object is selected again, so its node is rebuilt.
                        isSelectionChanged = true;
                    }

                    if (!isSelectionChanged)
                    {
                        return;
                    }
                }

                // Clearing comes first, so old handlers are detached before validity is decided.
                // The collections are refilled only for a valid selection.
                ClearCollections();
                UpdateGeneralProperties();
                UpdateVisualPartProperties();
                IsAdjustEnabled = ValidateIsAdjustEnabled();

                if (!IsShowMultiItemSelected)
                {
                    RebuildCollections();
                }
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Mirrors changes to a watched source item's custom effects: video effects go to
        /// _otherCustomEffects and audio effects to _audioCustomEffects. Only the first new or old
        /// item of an event is read, and its index is reused directly. Each property collection
        /// must therefore stay index-aligned with the source list it mirrors.
        /// </summary>
        private void ReadOnlyCustomEffects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedAction action = e.Action;
            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Events whose first item is not an EffectItemViewModel are ignored.
                    if (e.NewItems != null && e.NewItems.Count > 0 && e.NewItems[0] is EffectItemViewModel)
                    {
                        EffectItemViewModel customeffectModel = (EffectItemViewModel)e.NewItems[0];
                        if (customeffectModel.AssetType == AssetType.VideoEffect)
                        {
                            // Example: an effect added at NewStartingIndex 1 of a three-effect
                            // list becomes the second node of _otherCustomEffects, so both lists
                            // keep the same order.
                            _otherCustomEffects.Insert(e.NewStartingIndex, new PropertyEffectItemViewModel(customeffectModel, this));
                        }
                        else if (customeffectModel.AssetType == AssetType.AudioEffect)
                        {
                            _audioCustomEffects.Insert(e.NewStartingIndex, new PropertyEffectItemViewModel(customeffectModel, this));
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    if (e.NewItems != null && e.NewItems.Count > 0 && e.NewItems[0] is EffectItemViewModel)
                    {
                        EffectItemViewModel customeffectModel = (EffectItemViewModel)e.NewItems[0];
                        if (customeffectModel.AssetType == AssetType.VideoEffect)
                        {
                            // Move applies the same old and new indices, keeping both lists in
                            // step.
                            _otherCustomEffects.Move(e.OldStartingIndex, e.NewStartingIndex);
                        }
                        else if (customeffectModel.AssetType == AssetType.AudioEffect)
                        {
                            _audioCustomEffects.Move(e.OldStartingIndex, e.NewStartingIndex);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null && e.OldItems.Count > 0 && e.OldItems[0] is EffectItemViewModel)
                    {
                        EffectItemViewModel customeffectModel = (EffectItemViewModel)e.OldItems[0];
                        if (customeffectModel.AssetType == AssetType.VideoEffect)
                        {
                            // The node is read and removed before it is disposed, so the Remove
                            // notification is raised while the node is still intact.
                            var item = _otherCustomEffects[e.OldStartingIndex];
                            _otherCustomEffects.RemoveAt(e.OldStartingIndex);
                            item.Dispose();
                        }
                        else if (customeffectModel.AssetType == AssetType.AudioEffect)
                        {
                            var item = _audioCustomEffects[e.OldStartingIndex];
                            _audioCustomEffects.RemoveAt(e.OldStartingIndex);
                            item.Dispose();
                        }
                    }
                    break;

                // Replace and Reset throw NotSupportedException, because the handler has no
                // index-by-index way to mirror them.
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset:
                    throw new NotSupportedException("ReadOnlyCustomEffects do not support Replace and Reset operation.");
                default:
                    break;
            }
        }

        /// <summary>
        /// Only changes to start time, duration, thumbnail or effect list of a watched item refresh
        /// thumbnail, duration and IsAdjustEnabled; other property names are ignored.
        /// </summary>
        private void item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "StartTime":
                case "Duration":
                case "ThumbnailSource":
                case "EffectsViewList":
                    UpdateGeneralChangableProperties();
                    IsAdjustEnabled = ValidateIsAdjustEnabled();
                    break;
            }
        }

        /// <summary>
        /// Seeds the five format values from the current movie settings. Each setter skips work
        /// when the value is unchanged.
        /// </summary>
        private void SetDefaultFormat()
        {
            TimelineFrameRate = (EditingViewSolution.Current.Setting.FrameRate.DoubleValue);
            TimelineResolutionWidth = (EditingViewSolution.Current.Setting.Resolution.Width);
            TimelineResolutionHeight = (EditingViewSolution.Current.Setting.Resolution.Height);
            TimelineAspectRatioValue = (EditingViewSolution.Current.Setting.AspectRatio.DoubleValue);
            SampleRate = (EditingViewSolution.Current.Setting.SamplingRate.Value);
        }

        /// <summary>
        /// Every node in every collection is cast to INotifyTimelineFormatChanged. Each node added
        /// to these collections must therefore implement it, or the cast throws
        /// InvalidCastException.
        /// </summary>
        private void NotifyChildrenTimelineFormatChanged(string formatName)
        {
            foreach (ObservableCollection<PropertyItemBaseViewModel> propertyCollection in collectionManager)
            {
                foreach (PropertyItemBaseViewModel propertyEffect in propertyCollection)
                {
                    ((INotifyTimelineFormatChanged)propertyEffect).OnTimelineFormatChanged(formatName);
                }
            }
        }

        /// <summary>
        /// Derives the selection-level flags and the title. Example: a single effect gets the
        /// localized effect string; a linked video+audio pair takes the name of the member that can
        /// sit on a video track; an empty selection is valid but leaves the title empty and
        /// HasValidItems false.
        /// </summary>
        private void UpdateGeneralProperties()
        {
            if (_currentSelectItems == null)
            {
                return;
            }

            // True exactly when the selection collection is empty.
            IsSelectedNoneOnTimeline = _currentSelectItems.Count > 0 ? false : true;

            // Validity and the grouped-PiP flag are computed independently. For example, three PiP
            // items in one group give IsGroupedPiPSelected true while IsShowMultiItemSelected is
            // also true.
            IsShowMultiItemSelected = !ValidateSelectedItems();
            IsGroupedPiPSelected = DetectGroupedPiP();

            if (!IsShowMultiItemSelected)
            {
                string title = string.Empty;
                bool isvalidate = false;
                if (_currentSelectItems.Count == 1)
                {
                    if (_currentSelectItems[0] is EffectItemViewModel)
                    {
                        title = Strings.EditingUIEffect;
                    }
                    else if (_currentSelectItems[0] is TransitionItemViewModel)
                    {
                        title = Strings.EditingUITransition;
                    }
                    else
                    {
                        title = _currentSelectItems[0].Name;
                    }

                    isvalidate = true;
                }
                else if (_currentSelectItems.Count == 2)
                {
                    // The loop has no break, so if both members could sit on a video track, the
                    // later one's name wins.
                    foreach (VisualItemViewModel item in _currentSelectItems)
                    {
                        if (IsItemCanPutOnVideoTrackDirectly(item))
                        {
                            title = item.Name;
                        }
                    }
                    isvalidate = true;
                }

                this.Title = title;
                HasValidItems = isvalidate;
            }
            else
            {
                this.Title = string.Empty;
                HasValidItems = false;
            }

            // Thumbnail and duration are refreshed last, after validity is settled.
            UpdateGeneralChangableProperties();
        }

        /// <summary>
        /// Also called on its own from item_PropertyChanged when only time, thumbnail or effects
        /// change. Example: a linked pair with durations 5000 and 3000 shows Duration 5000 and the
        /// video-track member's thumbnail; a single item shows its own values; an empty selection
        /// gives null and 0.
        /// </summary>
        private void UpdateGeneralChangableProperties()
        {
            //Thumbnail & Duration maybe changable.
            if (ValidateSelectedItems())
            {
                FrameSource newThumbnail = null;
                long newDuration = 0;

                if (_currentSelectItems.Count == 1)
                {
                    newThumbnail = _currentSelectItems[0].ThumbnailSource;
                    newDuration = _currentSelectItems[0].Duration;
                }
                else if (_currentSelectItems.Count == 2)
                {
                    // A pair shows the longer of the two durations.
                    newDuration = Math.Max(_currentSelectItems[0].Duration, _currentSelectItems[1].Duration);
                    
                    foreach (VisualItemViewModel item in _currentSelectItems)
                    {
                        if (IsItemCanPutOnVideoTrackDirectly(item))
                        {
                            newThumbnail = item.ThumbnailSource;
                        }
                    }
                }

                Thumbnail = newThumbnail;
                Duration = newDuration;
            }
            else
            {
                Thumbnail = null;
                Duration = 0;
            }
        }

        /// <summary>
        /// Returns the data model of the first video or image item in the selection. Audio, text
        /// and other items are skipped. Null comes back when nothing matches or no selection is
        /// set, and the as cast also gives null when that model is not a SourceItem.
        /// </summary>
        public SourceItem GetPrimarySourceItem()
        {
            if (_currentSelectItems == null)
            {
                return null;
            }

            foreach (VisualItemViewModel item in _currentSelectItems)
            {
                if (item is VideoItemViewModel || item is ImageItemViewModel)
                {
                    return item.DataModel as SourceItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Acts only if the other base effects contain an Anchor effect whose first child is the
        /// anchor point property; without one the call does nothing. The loop stops after the first
        /// match.
        /// </summary>
        public void UpdatePropertiesForRidBlackBars(bool isRidBlackEdge, bool isStartingHistory = true)
        {
            if (_otherBaseEffects != null)
            {
                foreach (PropertyItemBaseViewModel item in _otherBaseEffects)
                {
                    if (item is PropertyEffectItemViewModel && (item as PropertyEffectItemViewModel).Model is EffectItemViewModel && ((item as PropertyEffectItemViewModel).Model as EffectItemViewModel).EffectType == EffectType.Anchor && item.Children != null && item.Children.Count > 0 && (item.Children[0] is AnchorPointPositionPropertyViewModel))
                    {
                        // Both flags are raised before the visual part is recomputed and stay up
                        // while the anchor point is updated, so both steps run with them set.
                        IsStartingRidBlackBarsOnHistory = isStartingHistory;
                        IsUpdatingBlackBarsVisualPart = true;
                        // try/finally makes IsUpdatingBlackBarsVisualPart return to false even if
                        // the recalculation or the anchor update throws.
                        try
                        {
                            UpdateVisualPartProperties(isRidBlackEdge);
                            (item.Children[0] as AnchorPointPositionPropertyViewModel).UpdateAnchorPointForRidBlackEdge();
                        }
                        finally
                        {
                            IsUpdatingBlackBarsVisualPart = false;
                        }

                        // The Scale node is looked up afresh and, when present, reapplies its
                        // fit-to-screen template after the visual part and anchor point have been
                        // updated.
                        ScalePropertyViewModel scaleViewModel = GetBaseProperty(EffectType.Scale) as ScalePropertyViewModel;
                        if (scaleViewModel != null)
                        {
                            scaleViewModel.ReapplyFitToScreenTemplate();
                        }

                        // Lowered only after the scale step, so the reapply also runs while it is
                        // set.
                        IsStartingRidBlackBarsOnHistory = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// isRidBlackEdge has three states. Null is an ordinary refresh that rescales only when the
        /// item's black-bar filler is visible; true always rescales to the timeline shape; false
        /// never rescales. Values are reset first, then the selection is scanned. Video, image,
        /// text and scene items return at the first match, while placeholder and composite items
        /// let later items overwrite them.
        /// </summary>
        private void UpdateVisualPartProperties(bool? isRidBlackEdge = null)
        {
            // While a template is being copied, the panel is left as it is. Any exception from
            // reaching the current timeline is swallowed, and the normal update continues.
            try
            {
                if (EditingViewSolution.EditViewModel.CurrentTimeline.IsCopyTemplate)
                {
                    //do not change the property UI when copying template on disc edit
                    return;
                }
            }
            catch
            {
                //ignore
            }

            // These defaults remain when the selection is invalid or holds no recognized visual
            // item. Each setter notifies children, so they see the reset values before the real
            // ones.
            VisualPartType = MediaTypes.Unknown;
            VisualPartWidth = -1f;
            VisualPartHeight = -1f;
            VisualPartAspectRatioValue = 1f;

            if (ValidateSelectedItems())
            {
                foreach (VisualItemViewModel item in _currentSelectItems)
                {
                    if (item is VideoItemViewModel)
                    {
                        // A rotation close to 90 or 270 swaps width and height. Example: a
                        // 1920x1080 clip rotated 90 gives VisualPartWidth 1080, VisualPartHeight
                        // 1920 and, outside black-bar removal, aspect 1080/1920 = 0.5625.
                        double rotation = (item as VideoItemViewModel).AssetID.MediaAsset.Rotation;
                        if (DoubleUtilities.AreClose(rotation, 90f) || DoubleUtilities.AreClose(rotation, 270f))
                        {

                            VisualPartAspectRatio = AspectRatio.Custom;
                            // In black-bar removal mode, the aspect value is the timeline
                            // resolution's width over height instead of the clip's.
                            if (isRidBlackEdge != null && isRidBlackEdge == true)
                            {
                                VisualPartAspectRatioValue = (double)EditingViewSolution.Current.Setting.Resolution.Width / (double)EditingViewSolution.Current.Setting.Resolution.Height;
                            }
                            else
                            {
                                VisualPartAspectRatioValue = (double)(item as VideoItemViewModel).DataModel.AssetID.MediaAsset.Resolution.Height / (double)(item as VideoItemViewModel).DataModel.AssetID.MediaAsset.Resolution.Width;
                            }

                            VisualPartType = MediaTypes._Video;
                            VisualPartWidth = (item as VideoItemViewModel).DataModel.AssetID.MediaAsset.Resolution.Height;
                            VisualPartHeight = (item as VideoItemViewModel).DataModel.AssetID.MediaAsset.Resolution.Width;
                        }
                        else
                        {
                            VisualPartAspectRatio = (item as VideoItemViewModel).AssetID.MediaAsset.AspectRatio.ToAspectRatio();
                            // ConvertRatioToDouble returns -1 for ratios it does not map, and then
                            // the clip's pixel width over height is used. Example: a 4x3 clip
                            // yields 1.333; a Custom ratio on a 1440x1080 clip falls back to
                            // 1440/1080 = 1.333.
                            double ratio = ConvertRatioToDouble(VisualPartAspectRatio);
                            if (isRidBlackEdge != null && isRidBlackEdge == true)
                            {
                                VisualPartAspectRatioValue = (double)EditingViewSolution.Current.Setting.Resolution.Width / (double)EditingViewSolution.Current.Setting.Resolution.Height;
                            }
                            else if (ratio != -1)
                                VisualPartAspectRatioValue = ratio;
                            else
                                VisualPartAspectRatioValue = (double)(item as VideoItemViewModel).DataModel.AssetID.MediaAsset.Resolution.Width / (double)(item as VideoItemViewModel).AssetID.MediaAsset.Resolution.Height;


                            VisualPartType = MediaTypes._Video;
                            VisualPartWidth = (item as VideoItemViewModel).DataModel.AssetID.MediaAsset.Resolution.Width;
                            VisualPartHeight = (item as VideoItemViewModel).AssetID.MediaAsset.Resolution.Height;
                        }

                        // Decides whether to stop before rescaling: false always stops, null stops
                        // unless the black-bar filler is visible, and true never stops here.
                        if ((isRidBlackEdge != null || (item as VideoItemViewModel).IsBlackBarFillerVisible == false) && isRidBlackEdge != true)
                        {
                            return;
                        }

                        // A 720x576 timeline uses a fixed width factor chosen by aspect ratio:
                        // 720*16/(576*11) ≈ 1.818 for 16x9, 720*12/(576*11) ≈ 1.364 for 4x3, and
                        // otherwise the aspect ratio's own double value.
                        if (EditingViewSolution.Current.Setting.Resolution.Width == 720 && EditingViewSolution.Current.Setting.Resolution.Height == 576)
                        {
                            double pixelRatio = EditingViewSolution.Current.Setting.AspectRatio.DoubleValue;
                            double ratiew = pixelRatio;

                            if (EditingViewSolution.Current.Setting.AspectRatio.Is16x9)
                            {
                                ratiew = (720d * 16d) / (576d * 11d);
                            }
                            else if (EditingViewSolution.Current.Setting.AspectRatio.Is4x3)
                            {
                                ratiew = (720d * 12d) / (576d * 11d);
                            }

                            // Width is scaled by that factor over the current aspect value, and
                            // the aspect value becomes the setting's double value.
                            VisualPartWidth = VisualPartWidth * ratiew / VisualPartAspectRatioValue;
                            VisualPartAspectRatioValue = pixelRatio;
                        }
                        else
                        {
                            // Other resolutions stretch the width to the timeline shape. Example:
                            // a 1440x1080 4x3 clip on a 1920x1080 timeline gives 1440 × 1.778 /
                            // 1.333 = 1920 and aspect 1.778. In black-bar removal mode the aspect
                            // value already equals the timeline ratio, so the width stays 1440.
                            double ratio1 = (double)EditingViewSolution.Current.Setting.Resolution.Width / (double)EditingViewSolution.Current.Setting.Resolution.Height;
                            VisualPartWidth = VisualPartWidth * ratio1 / VisualPartAspectRatioValue;
                            VisualPartAspectRatioValue = ratio1;
                        }

                        // Only the first video in the selection is examined; later items are not
                        // reached.
                        return;
                    }
                    else if (item is ImageItemViewModel)
                    {
                        // Image items split into pictures and titles. Pictures use their pixel
                        // dimensions for the aspect value; titles take the timeline's aspect.
                        if ((item as ImageItemViewModel).AssetType == AssetType.Image)
                        {
                            // Orientation is an integer here, compared with AreClose against 90
                            // and 270. A match swaps width and height, as for rotated video.
                            int rotation = (item as ImageItemViewModel).AssetID.MediaAsset.Orientation;
                            if (DoubleUtilities.AreClose(rotation, 90f) || DoubleUtilities.AreClose(rotation, 270f))
                            {
                                VisualPartAspectRatio = AspectRatio.Custom;
                                VisualPartWidth = (item as ImageItemViewModel).DataModel.AssetID.MediaAsset.Resolution.Height;
                                VisualPartHeight = (item as ImageItemViewModel).DataModel.AssetID.MediaAsset.Resolution.Width;
                                if (isRidBlackEdge != null && isRidBlackEdge == true)
                                {
                                    VisualPartAspectRatioValue = (double)EditingViewSolution.Current.Setting.Resolution.Width / (double)EditingViewSolution.Current.Setting.Resolution.Height;
                                }
                                else
                                {
                                    // Computed from the swapped dimensions. Example: a 4000x3000
                                    // photo at orientation 90 has width 3000, height 4000 and
                                    // aspect 0.75.
                                    VisualPartAspectRatioValue = VisualPartWidth / VisualPartHeight;
                                }
                                VisualPartType = MediaTypes.Image;
                                VisualPartWidth = (item as ImageItemViewModel).DataModel.AssetID.MediaAsset.Resolution.Height;
                                VisualPartHeight = (item as ImageItemViewModel).DataModel.AssetID.MediaAsset.Resolution.Width;
                            }
                            else
                            {
                                // Unrotated pictures: for example, 4000x3000 gives aspect ≈ 1.333
                                // unless black-bar removal substitutes the timeline ratio.
                                VisualPartWidth = (item as ImageItemViewModel).DataModel.AssetID.MediaAsset.Resolution.Width;
                                VisualPartHeight = (item as ImageItemViewModel).DataModel.AssetID.MediaAsset.Resolution.Height;
                                if (isRidBlackEdge != null && isRidBlackEdge == true)
                                {
                                    VisualPartAspectRatioValue = (double)EditingViewSolution.Current.Setting.Resolution.Width / (double)EditingViewSolution.Current.Setting.Resolution.Height;
                                }
                                else
                                {
                                    VisualPartAspectRatioValue = VisualPartWidth / VisualPartHeight;
                                }
                                VisualPartAspectRatio = AspectRatio.Custom;
                                VisualPartType = MediaTypes.Image;
                            }
                        }
                        else if ((item as ImageItemViewModel).AssetType == AssetType.Title)
                        {
                            // Titles keep their own pixel size but take the timeline aspect ratio
                            // and its enum form.
                            VisualPartWidth = (item as ImageItemViewModel).DataModel.AssetID.MediaAsset.Resolution.Width;
                            VisualPartHeight = (item as ImageItemViewModel).DataModel.AssetID.MediaAsset.Resolution.Height;
                            VisualPartAspectRatioValue = _timelineAspectRatioValue;
                            VisualPartAspectRatio = AspectRatio;
                            VisualPartType = MediaTypes.Title;
                        }

                        // Uses the same stop rule as video, now read from the image item's
                        // black-bar filler flag; title assets pass through it too.
                        if ((isRidBlackEdge != null || (item as ImageItemViewModel).IsBlackBarFillerVisible == false) && isRidBlackEdge != true)
                        {
                            return;
                        }

                        // Same rescaling as the video branch, with the same factors.
                        if (EditingViewSolution.Current.Setting.Resolution.Width == 720 && EditingViewSolution.Current.Setting.Resolution.Height == 576)
                        {
                            double pixelRatio = EditingViewSolution.Current.Setting.AspectRatio.DoubleValue;
                            double ratio = pixelRatio;
                            if (EditingViewSolution.Current.Setting.AspectRatio.Is16x9)
                            {
                                ratio = (720d * 16d) / (576d * 11d);
                            }
                            else if (EditingViewSolution.Current.Setting.AspectRatio.Is4x3)
                            {
                                ratio = (720d * 12d) / (576d * 11d);
                            }
                            VisualPartWidth = VisualPartWidth * ratio / VisualPartAspectRatioValue;
                            VisualPartAspectRatioValue = pixelRatio;
                        }
                        else
                        {
                            double ratio = (double)EditingViewSolution.Current.Setting.Resolution.Width / (double)EditingViewSolution.Current.Setting.Resolution.Height;
                            VisualPartWidth = VisualPartWidth * ratio / VisualPartAspectRatioValue;
                            VisualPartAspectRatioValue = ratio;
                        }

                        return;
                    }
                    else if (item is TextItemViewModel)
                    {
                        // Text takes the timeline's full frame and aspect, and no rescaling
                        // applies.
                        VisualPartWidth = _timelineResolutionWidth;
                        VisualPartHeight = _timelineResolutionHeight;
                        VisualPartAspectRatioValue = _timelineAspectRatioValue;
                        VisualPartAspectRatio = AspectRatio;
                        VisualPartType = MediaTypes.Caption;
                        return;
                    }
                    else if (item is SceneItemViewModel)
                    {
                        // Scenes are treated as full-frame, like text.
                        VisualPartWidth = _timelineResolutionWidth;
                        VisualPartHeight = _timelineResolutionHeight;
                        VisualPartAspectRatioValue = _timelineAspectRatioValue;
                        VisualPartAspectRatio = AspectRatio;
                        VisualPartType = MediaTypes.Scene;
                        return;
                    }
                    else if (item is PlaceHolderViewModel)
                    {
                        // Placeholders for video or title use the asset's named ratio; image
                        // placeholders use pixel width over height. Neither branch returns, so a
                        // later item in the selection can replace these values.
                        if ((item as PlaceHolderViewModel).DataModel.AssetType == AssetType.Video || (item as PlaceHolderViewModel).DataModel.AssetType == AssetType.Title)
                        {
                            VisualPartWidth = (item as PlaceHolderViewModel).DataModel.AssetID.MediaAsset.Resolution.Width;
                            VisualPartHeight = (item as PlaceHolderViewModel).DataModel.AssetID.MediaAsset.Resolution.Height;
                            VisualPartAspectRatio = (item as PlaceHolderViewModel).DataModel.AssetID.MediaAsset.AspectRatio.ToAspectRatio();
                            // No pixel fallback is applied here, so an unmapped ratio stores the
                            // -1 that ConvertRatioToDouble returns.
                            VisualPartAspectRatioValue = ConvertRatioToDouble(VisualPartAspectRatio);
                            VisualPartType = MediaTypes.PlaceHolder;
                        }
                        else if ((item as PlaceHolderViewModel).DataModel.AssetType == AssetType.Image)
                        {
                            VisualPartWidth = (item as PlaceHolderViewModel).DataModel.AssetID.MediaAsset.Resolution.Width;
                            VisualPartHeight = (item as PlaceHolderViewModel).DataModel.AssetID.MediaAsset.Resolution.Height;
                            VisualPartAspectRatioValue = VisualPartWidth / VisualPartHeight;
                            VisualPartAspectRatio = AspectRatio.Custom;
                            VisualPartType = MediaTypes.PlaceHolder;
                        }
                    }
                    else if (item is CompositeItemViewModel)
                    {
                        // Composite items take the timeline frame like text and scenes, again
                        // without returning.
                        VisualPartWidth = _timelineResolutionWidth;
                        VisualPartHeight = _timelineResolutionHeight;
                        VisualPartAspectRatioValue = _timelineAspectRatioValue;
                        VisualPartAspectRatio = AspectRatio;
                        VisualPartType = MediaTypes.CompositeItem;
                    }
                }
            }
        }

        /// <summary>
        /// Walks every image and video item on the timeline, not just the selection, and updates
        /// those that carry the pillar-box effect for the new resolution and aspect ratio. The
        /// effect is found by the asset id of PiPHelper's pillar-box effect. Its name is reset to
        /// the localized black-bar string, and one computed scale-and-fit value is written into
        /// properties 2 and 3 where they are doubles.
        /// </summary>
        private void UpdatePillarBoxFillerEffect(MovieOptionChangedEventArgs args)
        {
            if (_timeline != null)
            {
                List<VisualItemViewModel> possiblePillarItemViewModels = _timeline.GetAllItems().Where(item => item is ImageItemViewModel || item is VideoItemViewModel).ToList();
                if (possiblePillarItemViewModels != null && possiblePillarItemViewModels.Count > 0)
                {
                    foreach (VisualItemViewModel item in possiblePillarItemViewModels)
                    {
                        // Items whose data model is not a SourceItem, or that have no pillar-box
                        // effect, are skipped.
                        if (item.DataModel != null && item.DataModel is SourceItem && (item.DataModel as SourceItem).IsExistPillarBoxEffect)
                        {
                            AssetId assetID = PiPHelper.GetPillarBoxEffectAsset().AssetID;
                            EffectItem effectItem = (item.DataModel as SourceItem).GetCustomEffect(assetID);
                            // Effects with five or fewer properties are left untouched, so indices
                            // 2 and 3 are only used when they exist.
                            if (effectItem != null && effectItem.EffectProperty != null && effectItem.EffectProperty.Properties.Count > 5)
                            {
                                effectItem.Name = Strings.EditingUIRidBlackBars;

                                // Computed once per item from the new settings, then applied to
                                // both properties.
                                double ScaleAndFitValue = PiPHelper.GetCalcScaleAndFitValues(item.DataModel, args.NewSetting.Resolution, args.NewSetting.AspectRatio);
                                if (effectItem.EffectProperty.Properties[2] is FXPropertyDouble)
                                {
                                    (effectItem.EffectProperty.Properties[2] as FXPropertyDouble).Value = ScaleAndFitValue;
                                }
                                if (effectItem.EffectProperty.Properties[3] is FXPropertyDouble)
                                {
                                    (effectItem.EffectProperty.Properties[3] as FXPropertyDouble).Value = ScaleAndFitValue;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts by clearing, so repeated calls do not stack nodes or handlers. It then fills the
        /// collections only for a valid selection. Every item whose handlers it attaches goes into
        /// _watchedItems, so ClearCollections can undo exactly these subscriptions.
        /// </summary>
        private void RebuildCollections()
        {
            this.ClearCollections();

            if (ValidateSelectedItems())
            {
                if (_currentSelectItems.Count == 1)
                {
                    _watchedItems.Add(_currentSelectItems[0]);
                    // ClearCollections has just detached the handlers of previously watched items,
                    // so re-selecting the same item does not stack a second handler.
                    _currentSelectItems[0].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(item_PropertyChanged);

                    // Source items contribute effects. Each base effect is watched for
                    // IsKeyFrameEnable, and the custom effect list is watched so later additions,
                    // moves and removals are mirrored.
                    if (_currentSelectItems[0] is SourceItemViewModel)
                    {
                        (_currentSelectItems[0] as SourceItemViewModel).ReadOnlyCustomEffects.CollectionChanged += new NotifyCollectionChangedEventHandler(ReadOnlyCustomEffects_CollectionChanged);

                        //monitor effects' active status
                        foreach (var effect in (_currentSelectItems[0] as SourceItemViewModel).ReadOnlyBaseEffects)
                        {
                            effect.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(effect_PropertyChanged);
                        }

                        // Audio clips fill the audio collections; every other source item fills
                        // the video-side ("other") collections.
                        if (_currentSelectItems[0] is AudioItemViewModel)
                        {
                            foreach (EffectItemViewModel item in (_currentSelectItems[0] as SourceItemViewModel).ReadOnlyBaseEffects)
                            {
                                _audioBaseEffects.Add(new PropertyEffectItemViewModel(item, this));
                            }

                            foreach (EffectItemViewModel item in (_currentSelectItems[0] as SourceItemViewModel).ReadOnlyCustomEffects)
                            {
                                _audioCustomEffects.Add(new PropertyEffectItemViewModel(item, this));
                            }
                        }
                        else
                        {
                            foreach (EffectItemViewModel item in (_currentSelectItems[0] as SourceItemViewModel).ReadOnlyBaseEffects)
                            {
                                _otherBaseEffects.Add(new PropertyEffectItemViewModel(item, this));
                            }

                            foreach (EffectItemViewModel item in (_currentSelectItems[0] as SourceItemViewModel).ReadOnlyCustomEffects)
                            {
                                _otherCustomEffects.Add(new PropertyEffectItemViewModel(item, this));
                            }
                        }

                        // Text items also get a text property node alongside their effects.
                        if (_currentSelectItems[0] is TextItemViewModel)
                        {
                            _texts.Add(new PropertyTextItemViewModel(_currentSelectItems[0], this));
                        }
                    }
                    else
                    {
                        // For non-source selections, an effect becomes a single base-effect node
                        // and a transition a single transition node. Other kinds add nothing but
                        // are still watched for time and thumbnail changes.
                        if (_currentSelectItems[0] is EffectItemViewModel)
                        {
                            _otherBaseEffects.Add(new PropertyEffectItemViewModel(_currentSelectItems[0], this));
                        }
                        else if (_currentSelectItems[0] is TransitionItemViewModel)
                        {
                            _transitions.Add(new PropertyTransitionItemViewModel(_currentSelectItems[0], this));
                        }
                    }
                }
                else if (_currentSelectItems.Count == 2)
                {
                    // A linked pair is split so the audio clip (source1) feeds the audio
                    // collections and its partner (source2) the other collections. If the first
                    // item is not audio, the second item is taken as source1. Both items must be
                    // SourceItemViewModel; otherwise the as cast yields null and the subscriptions
                    // below throw.
                    SourceItemViewModel source1 = null;
                    SourceItemViewModel source2 = null;

                    //Assume there are only 2 possibilities: Video/Graphics + Audio OR Text + Graphics
                    if (_currentSelectItems[0] is AudioItemViewModel)
                    {
                        source1 = _currentSelectItems[0] as SourceItemViewModel;
                        source2 = _currentSelectItems[1] as SourceItemViewModel;
                    }
                    else
                    {
                        source2 = _currentSelectItems[0] as SourceItemViewModel;
                        source1 = _currentSelectItems[1] as SourceItemViewModel;
                    }

                    _watchedItems.Add(source1);
                    _watchedItems.Add(source2);
                    source1.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(item_PropertyChanged);
                    source2.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(item_PropertyChanged);

                    // Both partners' custom lists feed the same handler, which routes each event
                    // by the effect's asset type rather than by sender.
                    source1.ReadOnlyCustomEffects.CollectionChanged += new NotifyCollectionChangedEventHandler(ReadOnlyCustomEffects_CollectionChanged);
                    source2.ReadOnlyCustomEffects.CollectionChanged += new NotifyCollectionChangedEventHandler(ReadOnlyCustomEffects_CollectionChanged);

                    //monitor effects' active status
                    foreach (var effect in source1.ReadOnlyBaseEffects)
                    {
                        effect.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(effect_PropertyChanged);
                    }

                    //monitor effects' active status
                    foreach (var effect in source2.ReadOnlyBaseEffects)
                    {
                        effect.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(effect_PropertyChanged);
                    }

                    // Base and custom effects of the audio partner go to the audio collections in
                    // their source order, which keeps the index alignment the mirror handler
                    // needs.
                    foreach (EffectItemViewModel item in source1.ReadOnlyBaseEffects)
                    {
                        _audioBaseEffects.Add(new PropertyEffectItemViewModel(item, this));
                    }

                    foreach (EffectItemViewModel item in source1.ReadOnlyCustomEffects)
                    {
                        _audioCustomEffects.Add(new PropertyEffectItemViewModel(item, this));
                    }

                    foreach (EffectItemViewModel item in source2.ReadOnlyBaseEffects)
                    {
                        _otherBaseEffects.Add(new PropertyEffectItemViewModel(item, this));
                    }

                    foreach (EffectItemViewModel item in source2.ReadOnlyCustomEffects)
                    {
                        _otherCustomEffects.Add(new PropertyEffectItemViewModel(item, this));
                    }

                    // Only the non-audio partner can contribute a text node.
                    if (source2 is TextItemViewModel)
                    {
                        _texts.Add(new PropertyTextItemViewModel(source2, this));
                    }
                }
            }
        }

        /// <summary>
        /// Toggling key frames on a watched base effect changes whether adjustment follows the
        /// effect's time range (see ItemCoverCurrentTime), so IsAdjustEnabled is recomputed.
        /// </summary>
        private void effect_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsKeyFrameEnable":
                    IsAdjustEnabled = ValidateIsAdjustEnabled();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Undoes RebuildCollections. It detaches the base-effect, custom-list and item handlers
        /// from each watched item, then disposes and removes every property node. With nothing
        /// watched and all collections empty, it does nothing.
        /// </summary>
        private void ClearCollections()
        {
            if (_watchedItems.Count > 0)
            {
                foreach (VisualItemViewModel item in _watchedItems)
                {
                    if (item is SourceItemViewModel)
                    {
                        // Handlers are removed from the effects now in ReadOnlyBaseEffects. An
                        // effect that joined the list after the rebuild was never subscribed, so
                        // removing from it has no effect.
                        foreach (var effect in (item as SourceItemViewModel).ReadOnlyBaseEffects)
                        {
                            effect.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(effect_PropertyChanged);
                        }
                        (item as SourceItemViewModel).ReadOnlyCustomEffects.CollectionChanged -= new NotifyCollectionChangedEventHandler(ReadOnlyCustomEffects_CollectionChanged);
                    }
                    item.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(item_PropertyChanged);
                }
                _watchedItems.Clear();
            }

            foreach (ObservableCollection<PropertyItemBaseViewModel> propertyCollection in collectionManager)
            {
                // Empty collections are skipped, so no Reset is raised for them;
                // ObservableCollection.Clear raises Reset even when the collection is already
                // empty.
                if (propertyCollection.Count > 0)
                {
                    foreach (PropertyItemBaseViewModel propertyEffect in propertyCollection)
                    {
                        // Each node is disposed before Clear drops the references, so this manager
                        // releases every node it created.
                        propertyEffect.Dispose();
                    }

                    propertyCollection.Clear();
                }
            }
        }

        // When TimelineDataModel.SelectCount is 1 or 2.
        private bool ValidateSelectedItems()
        {
            // The rules: no selection collection is invalid; zero or one item is valid; more than
            // two is invalid; exactly two is valid only when the first item is a source item whose
            // LinkedItem is the second. Order matters: [video, audio] passes if video.LinkedItem
            // == audio, and [audio, video] passes only if audio.LinkedItem == video.
            if (_currentSelectItems == null)
            {
                return false;
            }

            if (_currentSelectItems.Count < 2)
            {
                return true;
            }
            else if (_currentSelectItems.Count > 2)
            {
                return false;
            }

            if (_currentSelectItems[0] is SourceItemViewModel && (_currentSelectItems[0] as SourceItemViewModel).LinkedItem == _currentSelectItems[1])
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when at least two items are selected, each is in a PiP group with a non-empty id,
        /// and all share the first item's id. Example: three items in PiP group G give true; two
        /// PiP items in groups G and H give false.
        /// </summary>
        private bool DetectGroupedPiP()
        {
            if (_currentSelectItems == null || _currentSelectItems.Count < 2)
            {
                return false;
            }

            foreach (VisualItemViewModel visualItem in _currentSelectItems)
            {
                if (visualItem.GroupType != ItemGroupType.PiP || visualItem.GroupID == System.Guid.Empty)
                {
                    return false;
                }
            }

            // The first loop has already ensured every id is non-empty, so comparing against the
            // first item's id is enough.
            Guid groupID = _currentSelectItems[0].GroupID;
            foreach (VisualItemViewModel visualItem in _currentSelectItems)
            {
                if (visualItem.GroupID != groupID)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Starts at true, so an empty or invalid selection leaves adjustment enabled. For one
        /// item, its own coverage of the playhead decides; for a linked pair, either member
        /// covering it is enough.
        /// </summary>
        private bool ValidateIsAdjustEnabled()
        {
            bool ret = true;

            if (ValidateSelectedItems())
            {
                if (_currentSelectItems.Count == 1)
                {
                    ret = ItemCoverCurrentTime(_currentSelectItems[0]);
                }
                else if (_currentSelectItems.Count == 2)
                {
                    ret = ItemCoverCurrentTime(_currentSelectItems[0]) || ItemCoverCurrentTime(_currentSelectItems[1]);
                }

                // Every key-frame-enabled aggregate effect of a selected source item, and any
                // directly selected effect, is also told to update its effect property. Calling
                // this method therefore has effects beyond its return value.
                foreach (VisualItemViewModel item in _currentSelectItems)
                {
                    if (item is SourceItemViewModel)
                    {
                        ObservableCollection<EffectItemViewModel> effects = (item as SourceItemViewModel).ReadOnlyAggregateEffects;
                        if (effects != null && effects.Count > 0)
                        {
                            foreach (EffectItemViewModel effect in effects)
                            {
                                if (effect != null && effect.IsKeyFrameEnable)
                                {
                                    effect.UpdateEffectPropery();
                                }
                            }
                        }
                    }
                    else if (item is EffectItemViewModel)
                    {
                        (item as EffectItemViewModel).UpdateEffectPropery();
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Coverage is the half-open range [StartTime, StartTime + Duration). With StartTime 1000
        /// and Duration 500, times 1000 and 1499 are covered and 1500 is not. A null item never
        /// covers.
        /// </summary>
        private bool ItemCoverCurrentTime(VisualItemViewModel item)
        {
            if (item == null)
            {
                return false;
            }

            bool ret = false;

            SourceItemViewModel sourceItem = item as SourceItemViewModel;
            if (sourceItem == null)
            {
                if (item.StartTime <= CurrentTime && item.StartTime + item.Duration > CurrentTime)
                {
                    ret = true;
                }
            }

            else
            {
                // Set when any base effect both supports and enables key frames; the first such
                // effect ends the scan.
                bool IsHaveKeyFrameEffects = false;
                if (sourceItem.ReadOnlyBaseEffects != null)
                {
                    foreach (EffectItemViewModel effect in sourceItem.ReadOnlyBaseEffects)
                    {
                        if (effect.IsKeyFrameSupport && effect.IsKeyFrameEnable)
                        {
                            IsHaveKeyFrameEffects = true;
                            break;
                        }
                    }
                }

                // On an expanded track, a source item with custom effects or an enabled key-frame
                // base effect is timed by its first aggregate effect instead of by the clip. This
                // branch needs the item to have a parent track and at least one aggregate effect.
                if (sourceItem.FindParent<TrackViewModel>().IsExpanded && (sourceItem.ReadOnlyCustomEffects.Count > 0 || IsHaveKeyFrameEffects))
                {
                    if (sourceItem.ReadOnlyAggregateEffects[0].StartTime <= CurrentTime && sourceItem.ReadOnlyAggregateEffects[0].StartTime + sourceItem.ReadOnlyAggregateEffects[0].Duration > CurrentTime)
                    {
                        ret = true;
                    }
                }
                else
                {
                    if (item.StartTime <= CurrentTime && item.StartTime + item.Duration > CurrentTime)
                    {
                        ret = true;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Lists the item kinds that belong on a video track. It is used to choose the title, the
        /// thumbnail and the reorder target in a linked pair.
        /// </summary>
        private static bool IsItemCanPutOnVideoTrackDirectly(VisualItemViewModel item)
        {
            if (item is VideoItemViewModel || item is TextItemViewModel || item is ImageItemViewModel || item is SceneItemViewModel || item is PlaceHolderViewModel || item is CompositeItemViewModel)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only audio items qualify. It is used to validate audio drags and to pick the audio
        /// reorder target.
        /// </summary>
        private static bool IsItemCanPutOnAudioTrackDirectly(VisualItemViewModel item)
        {
            if (item is AudioItemViewModel)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Records which palette started the current drag, so each helper can ignore events meant
        /// for the other.
        /// </summary>
        private enum EffectDragDropType
        {
            Unknow,
            VideoEffect,
            AuidoEffect
        }

        /// <summary>
        /// Shares its name with its type. C# still resolves AspectRatio.Custom in this class to the
        /// enum member, while a bare AspectRatio reads this property. The value is re-read from the
        /// settings on each access.
        /// </summary>
        private AspectRatio AspectRatio
        {
            get
            {
                return EditingViewSolution.Current.Setting.AspectRatio.ToAspectRatio();
            }
        }

        /// <summary>
        /// Maps named ratios to width over height: _16x9 1.778, _4x3 1.333, _Original 2.21,
        /// _Anamorphic 2.0, _Wide 0.5625. Any other value, including Custom, returns -1, so callers
        /// can detect the missing mapping.
        /// </summary>
        public static double ConvertRatioToDouble(SelleVan.Common.AspectRatio aspectRatio)
        {
            double valueRatio = -1;

            switch (aspectRatio)
            {
                case SelleVan.Common.AspectRatio._16x9:
                    valueRatio = 16 / 9d;
                    break;

                case SelleVan.Common.AspectRatio._4x3:
                    valueRatio = 4 / 3d;
                    break;

                case SelleVan.Common.AspectRatio._Original:
                    valueRatio = 2.21;
                    break;

                case SelleVan.Common.AspectRatio._Anamorphic:
                    valueRatio = 2 / 1d;
                    break;

                case SelleVan.Common.AspectRatio._Wide:
                    valueRatio = 9 / 16d;
                    break;
            }

            return valueRatio;
        }

        /// <summary>
        /// Managed cleanup runs only when disposing: the collections are cleared, the timeline
        /// handler is detached, and both references are dropped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearCollections();

                if (_timeline != null)
                {
                    _timeline.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_timeline_PropertyChanged);
                    _timeline = null;
                }

                if (_currentSelectItems != null)
                {
                    _currentSelectItems = null;
                }
            }

            // The published-event subscriptions are removed on either dispose path, before the
            // base dispose runs.
            EditingSolution.GetEvent<PropertyActionEvent>().Unsubscribe(HandlePropertyActionEvent);
            EditingSolution.GetEvent<UndoRedoRidBlackEdgeEvent>().Unsubscribe(HandleUndoRedoRidBlackEdgeEvent);
            EditingSolution.GetEvent<MovieOptionChangedEvent>().Unsubscribe(HandleMovieOptionChangedEvent);
            EditingSolution.GetEvent<MovieSelectedChangedEvent>().Unsubscribe(HandleMovieSelectedChanged);
            EditingSolution.GetEvent<TimelineActionEvent>().Unsubscribe(HandleTimelineActionEvent);

            base.Dispose(disposing);
        }

        /// <summary>
        /// Fixed list of the six property collections, built in the constructor. They are visited
        /// as other base, audio base, other custom, audio custom, transitions, texts.
        /// </summary>
        private List<ObservableCollection<PropertyItemBaseViewModel>> collectionManager;

        #region Properties

        /// <summary>
        /// Items whose handlers RebuildCollections attached. It is never null and is emptied by
        /// ClearCollections after the handlers are detached.
        /// </summary>
        private List<VisualItemViewModel> _watchedItems = new List<VisualItemViewModel>();


        //synced with timeline all the time.
        private ObservableCollection<VisualItemViewModel> _currentSelectItems;

        /// <summary>
        /// Top-level collections bound by the palette. They are filled by RebuildCollections and
        /// the custom-effect mirror handler, and their nodes are disposed on removal or clear.
        /// </summary>
        private ObservableCollection<PropertyItemBaseViewModel> _otherBaseEffects;
        private ObservableCollection<PropertyItemBaseViewModel> _audioBaseEffects;
        private ObservableCollection<PropertyItemBaseViewModel> _otherCustomEffects;
        private ObservableCollection<PropertyItemBaseViewModel> _audioCustomEffects;
        private ObservableCollection<PropertyItemBaseViewModel> _transitions;
        private ObservableCollection<PropertyItemBaseViewModel> _texts;

        /// <summary>
        /// Set in OnLoaded. Both drag helpers receive it to look up their tree views by name.
        /// </summary>
        internal FrameworkElement propertyPalette;

        /// <summary>
        /// One adorner shared by both helpers. It is created lazily on the first valid drag enter
        /// and then reused; drag over, leave and drop set its position and visibility.
        /// </summary>
        private EffectItemDragLineAdorner dragLineAdorner;

        AudioCustomEffectDragDropHelper _audioCustomEffectDragDrop;
        OtherCustomEffectDragDropHelper _otherCustomEffectDragDrop;

        /// <summary>
        /// Written by the helper whose drag began and left at that value afterwards. The starting
        /// value Unknow makes drag over refuse drops.
        /// </summary>
        EffectDragDropType drapDropType = EffectDragDropType.Unknow;

        //time line format.
        double _timelineFrameRate;
        double _timelineResolutionWidth;
        double _timelineResolutionHeight;
        /// <summary>
        /// Visual part dimensions start at -1 and aspect values at 1, the same values
        /// UpdateVisualPartProperties resets to.
        /// </summary>
        double _visualPartWidth = -1;
        double _visualPartHeight = -1;
        double _timelineAspectRatioValue = 1;
        double _visualPartAspectRatioValue = 1;
        MediaTypes _visualPartType;
        AspectRatio _visualPartAspectRatio;
        int _sampleRate;
        /// <summary>
        /// internal so the nested helpers and other code in the assembly can reach the timeline. It
        /// is null until SetDataSource and again after Dispose.
        /// </summary>
        internal TimelineViewModel _timeline;

        #endregion

        #region Drag & Drop
        /// <summary>
        /// Handles drag-and-drop reordering of audio custom effects inside the tree view named
        /// AudioCustomEffectItems. A drag starts from an effect header and carries the
        /// PropertyEffectItemViewModel in a DataObject. While hovering, an insertion line is shown;
        /// on drop, the effect is moved on the selected audio clip inside a history transaction.
        /// </summary>
        public class AudioCustomEffectDragDropHelper : IDragBeginHandler, IDragDropHandler
        {
            private PropertyManager propertyViewModel;
            private FrameworkElement effectPalette;

            public AudioCustomEffectDragDropHelper(PropertyManager viewModel, FrameworkElement effectPaletteUI)
            {
                this.propertyViewModel = viewModel;
                this.effectPalette = effectPaletteUI;
            }

            #region IDragBeginHandler Members

            /// <summary>
            /// A drag starts only from a TreeView with a selected effect node, and only when the
            /// press falls within that node's header band, so presses on the expanded body do not
            /// start a drag.
            /// </summary>
            void IDragBeginHandler.OnDragBegin(DragBeginEventArgs e)
            {
                if (!(e.DragSource is TreeView))
                {
                    return;
                }

                TreeView source = (TreeView)e.DragSource;

                // to know the current selected custom effect and the position of mouse.
                PropertyEffectItemViewModel effectItem = source.SelectedItem as PropertyEffectItemViewModel;
                if (effectItem == null)
                {
                    return;
                }

                // The place where you click isn't treeviewitem's title, just return, dbs1496.
                double startPointY = e.StartPoint.Y;
                // The container's top in tree coordinates, plus the header height, defines the
                // band. Example: container top 60 and header height 24 accept start points from 60
                // to 84.
                TreeViewItem treeViewItem = source.ItemContainerGenerator.ContainerFromItem(effectItem) as TreeViewItem;
                double yPos = treeViewItem.TransformToAncestor(source).Transform(new Point(0, 0)).Y;
                FrameworkElement headerUI = SelleVan.Common.FrameworkElementExtension.FindChildFromName("EffectItemHeader", treeViewItem);
                if (headerUI == null)
                {
                    return;
                }

                if (startPointY >= yPos && startPointY <= yPos + headerUI.ActualHeight)
                {
                    // Outside easy mode, a license limit of zero or less for aggregated effects
                    // blocks the drag.
                    if (!EditingViewSolution.EditViewModel.IsEasyModeView)
                    {
                        if (LicenseHelper.GetLimitationValue(LicenseLimitationId.AggregatedEffect, false, true) <= 0)
                            return;
                    }

                    Mouse.SetCursor(Cursors.Hand);

                    // Recorded on the manager before DoDragDrop, which runs its own loop until
                    // drop or cancel, so the drop handlers already see AuidoEffect.
                    propertyViewModel.drapDropType = EffectDragDropType.AuidoEffect;
                    DataObject data = new DataObject(typeof(PropertyEffectItemViewModel), effectItem);
                    DragDrop.DoDragDrop(source, data, DragDropEffects.Move);
                }
            }

            /// <summary>
            /// Marking feedback handled stops WPF from applying its default drag cursors, leaving
            /// the cursors set in these handlers in place.
            /// </summary>
            void IDragBeginHandler.OnGiveFeedback(GiveFeedbackEventArgs e)
            {
                e.Handled = true;
            }

            /// <summary>
            /// Keeps the drag ghost vertically within the tree view and reports whether to show it.
            /// Example: tree height 200, header height 20 and header top 60 give minTop -60 and
            /// maxTop 120. A mouse Y of 130 clamps to 120 and stays visible (below 140); 150 clamps
            /// to 120 but is hidden; -80 clamps to -60 and is hidden.
            /// </summary>
            Point IDragBeginHandler.GetRelativeOffset(ref bool isVisible)
            {
                TreeView sourceTreeView = effectPalette.FindName("AudioCustomEffectItems") as TreeView;
                if (sourceTreeView == null)
                {
                    throw new Exception("Can't find UI element named as 'AudioCustomEffectItems'!");
                }

                FrameworkElement draggedTV = sourceTreeView.ItemContainerGenerator.ContainerFromItem(sourceTreeView.SelectedItem) as FrameworkElement;
                FrameworkElement header = SelleVan.Common.FrameworkElementExtension.FindChildFromName("EffectItemHeader", draggedTV);

                //mouse position related to the head of treeview item
                Point pos = MouseUtilities.GetMousePosition(header);
                double top = pos.Y;

                double placeHolderTop = header.TransformToAncestor(sourceTreeView).Transform(new Point(0, 0)).Y;
                double minTop = 0 - placeHolderTop;
                double maxTop = sourceTreeView.ActualHeight - header.ActualHeight - placeHolderTop;

                isVisible = false;

                // When the mouse is horizontally outside the tree, the ghost is hidden, the
                // prohibition cursor is shown, and the insertion line collapses.
                if (pos.X < 0 || pos.X > sourceTreeView.ActualWidth)
                {
                    isVisible = false;
                    Mouse.SetCursor(SelleVan.Common.CursorHelper.Prohibition);

                    // For Mac2016 drag-drop, update DragLineAdorner visibility 
                    if (propertyViewModel.dragLineAdorner != null)
                    {
                        propertyViewModel.dragLineAdorner.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                else if (pos.Y < minTop)
                {
                    top = minTop;
                }
                else if (pos.Y > maxTop)
                {
                    top = maxTop;

                    if (pos.Y < (maxTop + header.ActualHeight))
                    {
                        isVisible = true;
                    }
                }
                else
                {
                    isVisible = true;
                }


                return new Point(0, top);
            }

            /// <summary>
            /// Builds a border adorner around the dragged node's header on the tree's adorner
            /// layer. With no selected node there is nothing to outline, and null is returned.
            /// </summary>
            DragAdorner IDragBeginHandler.DragAdorner
            {
                get
                {
                    TreeView sourceTreeView = effectPalette.FindName("AudioCustomEffectItems") as TreeView;
                    if (sourceTreeView == null)
                    {
                        throw new Exception("Can't find UI element named as 'AudioCustomEffectItems'!");
                    }

                    DragBorderAdorner ret = null;
                    if (sourceTreeView.SelectedItem != null)
                    {
                        FrameworkElement draggedTV = sourceTreeView.ItemContainerGenerator.ContainerFromItem(sourceTreeView.SelectedItem) as FrameworkElement;
                        ret = new DragBorderAdorner(SelleVan.Common.FrameworkElementExtension.FindChildFromName("EffectItemHeader", draggedTV), AdornerLayer.GetAdornerLayer(sourceTreeView));
                    }

                    return ret;
                }
            }

            #endregion

            #region IDragDropHandler Members

            /// <summary>
            /// A cancelled drag leave needs no action here.
            /// </summary>
            void IDragDropHandler.OnCancelDragLeave(System.Windows.DragEventArgs e)
            {
            }

            /// <summary>
            /// Prepares the insertion line only for an audio drag that carries a valid effect node.
            /// </summary>
            void IDragDropHandler.OnDragEnter(object sender, DragEventArgs e)
            {
                if (propertyViewModel.drapDropType != EffectDragDropType.AuidoEffect || !IsValidateDragData(e.Data))
                {
                    return;
                }

                var effectItem = e.Data.GetData(typeof(PropertyEffectItemViewModel)) as PropertyEffectItemViewModel;
                // The dragged node's Item must be an audio clip; otherwise no line is prepared.
                if (!PropertyManager.IsItemCanPutOnAudioTrackDirectly(effectItem.Item))
                {
                    return;
                }

                FrameworkElement customEffectItemsUI = effectPalette.FindName("AudioCustomEffectItems") as FrameworkElement;
                if (customEffectItemsUI == null)
                {
                    return;
                }

                // Created once and then reused, including by the video-side helper.
                if (propertyViewModel.dragLineAdorner == null)
                {
                    propertyViewModel.dragLineAdorner = new EffectItemDragLineAdorner(customEffectItemsUI);
                    propertyViewModel.dragLineAdorner.IsHitTestVisible = false;
                }

                AdornerLayer layer = AdornerLayer.GetAdornerLayer(customEffectItemsUI);

                // GetAdorners returns null when the element has no adorners yet, hence the null
                // test before Contains. The adorner is added only once, and it starts collapsed
                // until drag over positions it.
                if (layer.GetAdorners(customEffectItemsUI) == null || !layer.GetAdorners(customEffectItemsUI).Contains(propertyViewModel.dragLineAdorner))
                {
                    AdornerLayer.GetAdornerLayer(customEffectItemsUI).Add(propertyViewModel.dragLineAdorner);
                }

                // For Mac2016 drag-drop, update DragLineAdorner visibility 
                propertyViewModel.dragLineAdorner.Visibility = System.Windows.Visibility.Collapsed;
            }

            /// <summary>
            /// Leaving the tree during an audio drag shows the prohibition cursor and hides the
            /// line. Drags of the other kind are ignored.
            /// </summary>
            void IDragDropHandler.OnDragLeave(object sender, System.Windows.DragEventArgs e)
            {
                if (propertyViewModel.drapDropType != EffectDragDropType.AuidoEffect)
                {
                    return;
                }

                if (propertyViewModel.drapDropType == EffectDragDropType.AuidoEffect)
                {
                    Mouse.SetCursor(SelleVan.Common.CursorHelper.Prohibition);
                }

                // For Mac2016 drag-drop, update DragLineAdorner visibility 
                if (propertyViewModel.dragLineAdorner != null)
                {
                    propertyViewModel.dragLineAdorner.Visibility = System.Windows.Visibility.Collapsed;
                }

            }

            void IDragDropHandler.OnDragOver(object sender, System.Windows.DragEventArgs e)
            {
                // Unknow means no palette drag is in progress, so the drop is refused outright.
                if (propertyViewModel.drapDropType == EffectDragDropType.Unknow)
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    return;
                }

                // A video-effect drag is left alone for the other helper to handle.
                if (propertyViewModel.drapDropType != EffectDragDropType.AuidoEffect)
                {
                    return;
                }

                if (!IsValidateDragData(e.Data))
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    return;
                }

                //just overwrite the AllowDrop property of TreeView
                e.Effects = e.AllowedEffects;

                if (propertyViewModel.drapDropType == EffectDragDropType.AuidoEffect)
                {
                    Mouse.SetCursor(Cursors.Hand);
                }

                // to show the drag line.
                PropertyEffectItemViewModel effectItem = e.Data.GetData(typeof(PropertyEffectItemViewModel)) as PropertyEffectItemViewModel;
                // The dragged node's current position and the gap under the mouse decide whether
                // the line is drawn.
                int fromIndex = propertyViewModel._audioCustomEffects.IndexOf(effectItem);
                int toIndex = GetAudioCustomEffectInsertIndexFromMousePos();

                // No line is drawn when the drop would not change the order: from index 2, target
                // gaps 2 and 3 both leave the effect where it is.
                if (fromIndex == toIndex || fromIndex == (toIndex - 1))
                {
                    if (propertyViewModel.dragLineAdorner != null)
                    {
                        propertyViewModel.dragLineAdorner.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    return;
                }

                // no allow drop over side gap.
                TreeView sourceTreeView = effectPalette.FindName("AudioCustomEffectItems") as TreeView;
                if (sourceTreeView == null)
                {
                    throw new Exception("Can't find UI element named as 'AudioCustomEffectItems'!");
                }

                double offsetY = 0;

                // The line sits just below the item before the target gap, or at offset 0 for gap
                // 0, at the top.
                if (toIndex > 0)
                {
                    FrameworkElement lastHoveringElement = sourceTreeView.ItemContainerGenerator.ContainerFromIndex(toIndex - 1) as FrameworkElement;
                    offsetY = lastHoveringElement.TransformToAncestor(sourceTreeView).Transform(new Point(0, 0)).Y + lastHoveringElement.ActualHeight;
                }

                propertyViewModel.dragLineAdorner.UpdatePosition(offsetY);
                propertyViewModel.dragLineAdorner.Visibility = System.Windows.Visibility.Visible;
            }

            /// <summary>
            /// Repeats the drag-over checks, hides the line and, for a real move, reorders inside a
            /// history transaction.
            /// </summary>
            void IDragDropHandler.OnDrop(object sender, System.Windows.DragEventArgs e)
            {
                if (propertyViewModel.drapDropType != EffectDragDropType.AuidoEffect)
                {
                    return;
                }

                if (!IsValidateDragData(e.Data))
                {
                    return;
                }

                if (propertyViewModel.dragLineAdorner != null)
                {
                    propertyViewModel.dragLineAdorner.Visibility = System.Windows.Visibility.Collapsed;
                }

                PropertyEffectItemViewModel effectItem = (PropertyEffectItemViewModel)e.Data.GetData(typeof(PropertyEffectItemViewModel));
                int fromIndex = propertyViewModel._audioCustomEffects.IndexOf(effectItem);
                int toIndex = GetAudioCustomEffectInsertIndexFromMousePos();

                // Same no-change test as drag over, so dropping into the effect's own gap leaves
                // the history untouched.
                if (fromIndex == toIndex || fromIndex == (toIndex - 1))
                {
                    return;
                }

                // Start and Commit bracket the reorder on the undo/redo history, with
                // EditingViewSolution.OnTimelineChanged passed as its callback.
                propertyViewModel.History.Start("AudioCustomEffectReorder", new System.Action(EditingViewSolution.OnTimelineChanged));

                ReorderAudioCustomEffects(fromIndex, toIndex);

                // Published inside the bracket with -1 and the current time-show time.
                EditingSolution.GetEvent<MovieTimeShowChangedEvent>().Publish(new MovieTimeShowChangedEventArgs(-1, EditingViewSolution.MovieView.TimeShow.CurrentTime));

                // commit
                propertyViewModel.History.Commit();
            }

            #endregion

            #region Private Functions

            /// <summary>
            /// Maps the mouse's vertical position to an insertion gap. Scanning from the last item
            /// up, it returns index + 1 for the first item whose midpoint lies above the mouse, or
            /// 0 if the mouse is above every midpoint. Example: items at tops 0, 30 and 60 with
            /// height 30, mouse Y 50: item 2's midpoint 75 is below, item 1's midpoint 45 is above,
            /// so the gap is 2.
            /// </summary>
            private int GetAudioCustomEffectInsertIndexFromMousePos()
            {
                TreeView sourceTreeView = effectPalette.FindName("AudioCustomEffectItems") as TreeView;
                if (sourceTreeView == null)
                {
                    throw new Exception("Can't find UI element named as 'AudioCustomEffectItems'!");
                }

                // mousePosX holds the vertical coordinate relative to the tree view.
                double mousePosX = MouseUtilities.GetMousePosition(sourceTreeView).Y;
                double treeViewItemTopPos = -1;
                double treeViewItemHeight = -1;

                for (int index = propertyViewModel._audioCustomEffects.Count - 1; index >= 0; index--)
                {
                    TreeViewItem treeViewItem = sourceTreeView.ItemContainerGenerator.ContainerFromIndex(index) as TreeViewItem;

                    treeViewItemTopPos = treeViewItem.TransformToAncestor(sourceTreeView).Transform(new Point(0, 0)).Y;
                    treeViewItemHeight = treeViewItem.ActualHeight;

                    //mouse has come across half of treeviewItemA.
                    if (mousePosX > treeViewItemTopPos + treeViewItemHeight / 2)
                    {
                        return index + 1;
                    }
                }

                return 0;
            }

            /// <summary>
            /// Applies the move to the first selected audio clip; without one, nothing happens.
            /// </summary>
            private void ReorderAudioCustomEffects(int sourceIndex, int insertIndex)
            {
                // must have a source item for effect item, but which one is better?
                SourceItemViewModel visualItem = null;
                foreach (VisualItemViewModel item in propertyViewModel._currentSelectItems)
                {
                    if (PropertyManager.IsItemCanPutOnAudioTrackDirectly(item))
                    {
                        visualItem = item as SourceItemViewModel;
                        break;
                    }
                }

                if (visualItem == null)
                {
                    return;
                }

                // A gap index becomes a final position by subtracting one when moving down,
                // because removing the source shifts later items up. Example: from 0 to gap 3
                // moves the effect to index 2; from 3 to gap 1 gives index 1.
                int index = insertIndex;
                if (sourceIndex < insertIndex)
                {
                    index = insertIndex - 1;
                }

                visualItem.MoveCustomEffect(sourceIndex, index);
            }

            /// <summary>
            /// Accepts only data that carries an actual PropertyEffectItemViewModel under that
            /// type's format; null data is refused.
            /// </summary>
            private bool IsValidateDragData(IDataObject data)
            {
                if (data == null)
                {
                    return false;
                }

                if (!data.GetDataPresent(typeof(PropertyEffectItemViewModel)))
                {
                    return false;
                }

                if (!(data.GetData(typeof(PropertyEffectItemViewModel)) is PropertyEffectItemViewModel))
                {
                    return false;
                }
                return true;
            }
            #endregion

        }

        /// <summary>
        /// Video-side twin of the audio helper. It works on the tree view named
        /// OtherCustomEffectItems, the VideoEffect drag type and _otherCustomEffects. Its drag
        /// enter does not check the node's Item kind, and its reorder targets the first selected
        /// item that can sit on a video track.
        /// </summary>
        public class OtherCustomEffectDragDropHelper : IDragBeginHandler, IDragDropHandler
        {
            private PropertyManager propertyViewModel;
            private FrameworkElement effectPalette;

            public OtherCustomEffectDragDropHelper(PropertyManager viewModel, FrameworkElement effectPaletteUI)
            {
                this.propertyViewModel = viewModel;
                this.effectPalette = effectPaletteUI;
            }

            #region IDragBeginHandler Members

            /// <summary>
            /// Same header-band hit test and license check as the audio helper.
            /// </summary>
            void IDragBeginHandler.OnDragBegin(DragBeginEventArgs e)
            {
                if (!(e.DragSource is TreeView))
                {
                    return;
                }

                TreeView source = (TreeView)e.DragSource;

                // to know the current selected custom effect and the position of mouse.
                PropertyEffectItemViewModel effectItem = source.SelectedItem as PropertyEffectItemViewModel;
                if (effectItem == null)
                {
                    return;
                }

                // The place where you click isn't treeviewitem's title, just return, dbs1496.
                double startPointY = e.StartPoint.Y;
                TreeViewItem treeViewItem = source.ItemContainerGenerator.ContainerFromItem(effectItem) as TreeViewItem;
                double yPos = treeViewItem.TransformToAncestor(source).Transform(new Point(0, 0)).Y;
                FrameworkElement headerUI = SelleVan.Common.FrameworkElementExtension.FindChildFromName("EffectItemHeader", treeViewItem);
                if (headerUI == null)
                {
                    return;
                }

                if (startPointY >= yPos && startPointY <= yPos + headerUI.ActualHeight)
                {
                    if (!EditingViewSolution.EditViewModel.IsEasyModeView)
                    {
                        if (LicenseHelper.GetLimitationValue(LicenseLimitationId.AggregatedEffect, false, true) <= 0)
                            return;
                    }

                    Mouse.SetCursor(Cursors.Hand);

                    // Marking the drag as VideoEffect makes the audio helper ignore its drag
                    // events.
                    propertyViewModel.drapDropType = EffectDragDropType.VideoEffect;
                    DataObject data = new DataObject(typeof(PropertyEffectItemViewModel), effectItem);
                    DragDrop.DoDragDrop(source, data, DragDropEffects.Move);
                }
            }

            void IDragBeginHandler.OnGiveFeedback(GiveFeedbackEventArgs e)
            {
                e.Handled = true;
            }

            /// <summary>
            /// Same clamping as the audio helper, measured against OtherCustomEffectItems; the
            /// worked numbers given there apply unchanged.
            /// </summary>
            Point IDragBeginHandler.GetRelativeOffset(ref bool isVisible)
            {
                TreeView sourceTreeView = effectPalette.FindName("OtherCustomEffectItems") as TreeView;
                if (sourceTreeView == null)
                {
                    throw new Exception("Can't find UI element named as 'OtherCustomEffectItems'!");
                }

                FrameworkElement draggedTV = sourceTreeView.ItemContainerGenerator.ContainerFromItem(sourceTreeView.SelectedItem) as FrameworkElement;
                FrameworkElement header = SelleVan.Common.FrameworkElementExtension.FindChildFromName("EffectItemHeader", draggedTV);

                //mouse position related to the head of treeview item
                Point pos = MouseUtilities.GetMousePosition(header);
                double top = pos.Y;

                double placeHolderTop = header.TransformToAncestor(sourceTreeView).Transform(new Point(0, 0)).Y;
                double minTop = 0 - placeHolderTop;
                double maxTop = sourceTreeView.ActualHeight - header.ActualHeight - placeHolderTop;

                isVisible = false;

                if (pos.X < 0 || pos.X > sourceTreeView.ActualWidth)
                {
                    isVisible = false;
                    Mouse.SetCursor(SelleVan.Common.CursorHelper.Prohibition);

                    // For Mac2016 drag-drop, update DragLineAdorner visibility 
                    if (propertyViewModel.dragLineAdorner != null)
                    {
                        propertyViewModel.dragLineAdorner.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                else if (pos.Y < minTop)
                {
                    top = minTop;
                }
                else if (pos.Y > maxTop)
                {
                    top = maxTop;

                    if (pos.Y < (maxTop + header.ActualHeight))
                    {
                        isVisible = true;
                    }
                }
                else
                {
                    isVisible = true;
                }
                return new Point(0, top);
            }

            /// <summary>
            /// Builds the same header outline, on the video-side tree.
            /// </summary>
            DragAdorner IDragBeginHandler.DragAdorner
            {
                get
                {
                    TreeView sourceTreeView = effectPalette.FindName("OtherCustomEffectItems") as TreeView;
                    if (sourceTreeView == null)
                    {
                        throw new Exception("Can't find UI element named as 'OtherCustomEffectItems'!");
                    }

                    DragBorderAdorner ret = null;
                    if (sourceTreeView.SelectedItem != null)
                    {
                        FrameworkElement draggedTV = sourceTreeView.ItemContainerGenerator.ContainerFromItem(sourceTreeView.SelectedItem) as FrameworkElement;
                        ret = new DragBorderAdorner(SelleVan.Common.FrameworkElementExtension.FindChildFromName("EffectItemHeader", draggedTV), AdornerLayer.GetAdornerLayer(sourceTreeView));
                    }

                    return ret;
                }
            }

            #endregion

            #region IDragDropHandler Members

            /// <summary>
            /// A cancelled drag leave needs no action here either.
            /// </summary>
            void IDragDropHandler.OnCancelDragLeave(System.Windows.DragEventArgs e)
            {
            }

            /// <summary>
            /// Unlike the audio helper, this accepts any valid effect node without checking what
            /// kind of item it belongs to.
            /// </summary>
            void IDragDropHandler.OnDragEnter(object sender, DragEventArgs e)
            {
                if (propertyViewModel.drapDropType != EffectDragDropType.VideoEffect || !IsValidateDragData(e.Data))
                {
                    return;
                }

                FrameworkElement customEffectItemsUI = effectPalette.FindName("OtherCustomEffectItems") as FrameworkElement;
                if (customEffectItemsUI == null)
                {
                    return;
                }

                // Reuses the shared adorner if the audio helper has already created it.
                if (propertyViewModel.dragLineAdorner == null)
                {
                    propertyViewModel.dragLineAdorner = new EffectItemDragLineAdorner(customEffectItemsUI);
                    propertyViewModel.dragLineAdorner.IsHitTestVisible = false;
                }

                AdornerLayer layer = AdornerLayer.GetAdornerLayer(customEffectItemsUI);

                if (layer.GetAdorners(customEffectItemsUI) == null || !layer.GetAdorners(customEffectItemsUI).Contains(propertyViewModel.dragLineAdorner))
                {
                    AdornerLayer.GetAdornerLayer(customEffectItemsUI).Add(propertyViewModel.dragLineAdorner);
                }

                // For Mac2016 drag-drop, update DragLineAdorner visibility 
                propertyViewModel.dragLineAdorner.Visibility = System.Windows.Visibility.Collapsed;
            }

            /// <summary>
            /// Reacts only during a video-effect drag.
            /// </summary>
            void IDragDropHandler.OnDragLeave(object sender, System.Windows.DragEventArgs e)
            {
                if (propertyViewModel.drapDropType != EffectDragDropType.VideoEffect)
                {
                    return;
                }

                if (propertyViewModel.drapDropType == EffectDragDropType.VideoEffect)
                {
                    Mouse.SetCursor(SelleVan.Common.CursorHelper.Prohibition);
                }

                // For Mac2016 drag-drop, update DragLineAdorner visibility 
                if (propertyViewModel.dragLineAdorner != null)
                {
                    propertyViewModel.dragLineAdorner.Visibility = System.Windows.Visibility.Collapsed;
                }

            }

            /// <summary>
            /// Audio drags pass through untouched for the audio helper; the rest mirrors its
            /// drag-over logic using _otherCustomEffects.
            /// </summary>
            void IDragDropHandler.OnDragOver(object sender, System.Windows.DragEventArgs e)
            {
                if (propertyViewModel.drapDropType == EffectDragDropType.Unknow)
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    return;
                }

                if (propertyViewModel.drapDropType != EffectDragDropType.VideoEffect)
                {
                    return;
                }

                if (!IsValidateDragData(e.Data))
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    return;
                }

                //just overwrite the AllowDrop property of TreeView
                e.Effects = e.AllowedEffects;

                if (propertyViewModel.drapDropType == EffectDragDropType.VideoEffect)
                {
                    Mouse.SetCursor(Cursors.Hand);
                }

                // to show the drag line.
                PropertyEffectItemViewModel effectItem = e.Data.GetData(typeof(PropertyEffectItemViewModel)) as PropertyEffectItemViewModel;
                // fromIndex is -1 when the dragged node is not among the video-side nodes.
                int fromIndex = propertyViewModel._otherCustomEffects.IndexOf(effectItem);
                int toIndex = GetOtherCustomEffectInsertIndexFromMousePos();

                // Same no-op test: an effect at index 1 shows no line over gaps 1 and 2.
                if (fromIndex == toIndex || fromIndex == (toIndex - 1))
                {
                    if (propertyViewModel.dragLineAdorner != null)
                    {
                        propertyViewModel.dragLineAdorner.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    return;
                }

                // no allow drop over side gap.
                TreeView sourceTreeView = effectPalette.FindName("OtherCustomEffectItems") as TreeView;
                if (sourceTreeView == null)
                {
                    throw new Exception("Can't find UI element named as 'OtherCustomEffectItems'!");
                }

                double offsetY = 0;

                // The line is placed under the item before the gap, as on the audio side.
                if (toIndex > 0)
                {
                    FrameworkElement lastHoveringElement = sourceTreeView.ItemContainerGenerator.ContainerFromIndex(toIndex - 1) as FrameworkElement;
                    offsetY = lastHoveringElement.TransformToAncestor(sourceTreeView).Transform(new Point(0, 0)).Y + lastHoveringElement.ActualHeight;
                }

                propertyViewModel.dragLineAdorner.UpdatePosition(offsetY);
                propertyViewModel.dragLineAdorner.Visibility = System.Windows.Visibility.Visible;
            }

            /// <summary>
            /// The reorder is wrapped in its own history transaction, as in the audio drop.
            /// </summary>
            void IDragDropHandler.OnDrop(object sender, System.Windows.DragEventArgs e)
            {
                if (propertyViewModel.drapDropType != EffectDragDropType.VideoEffect)
                {
                    return;
                }

                if (!IsValidateDragData(e.Data))
                {
                    return;
                }

                if (propertyViewModel.dragLineAdorner != null)
                {
                    propertyViewModel.dragLineAdorner.Visibility = System.Windows.Visibility.Collapsed;
                }

                PropertyEffectItemViewModel effectItem = (PropertyEffectItemViewModel)e.Data.GetData(typeof(PropertyEffectItemViewModel));
                int fromIndex = propertyViewModel._otherCustomEffects.IndexOf(effectItem);
                int toIndex = GetOtherCustomEffectInsertIndexFromMousePos();

                if (fromIndex == toIndex || fromIndex == (toIndex - 1))
                {
                    return;
                }

                propertyViewModel.History.Start("OtherCustomEffectReorder", new System.Action(EditingViewSolution.OnTimelineChanged));

                ReorderOtherCustomEffects(fromIndex, toIndex);

                // The time-show event is raised before the commit, as on the audio side.
                EditingSolution.GetEvent<MovieTimeShowChangedEvent>().Publish(new MovieTimeShowChangedEventArgs(-1, EditingViewSolution.MovieView.TimeShow.CurrentTime));

                // commit
                propertyViewModel.History.Commit();
            }

            #endregion

            #region Private Functions

            /// <summary>
            /// Same bottom-up midpoint search as the audio helper, run over the _otherCustomEffects
            /// containers.
            /// </summary>
            private int GetOtherCustomEffectInsertIndexFromMousePos()
            {
                TreeView sourceTreeView = effectPalette.FindName("OtherCustomEffectItems") as TreeView;
                if (sourceTreeView == null)
                {
                    throw new Exception("Can't find UI element named as 'OtherCustomEffectItems'!");
                }

                double mousePosX = MouseUtilities.GetMousePosition(sourceTreeView).Y;
                double treeViewItemTopPos = -1;
                double treeViewItemHeight = -1;

                for (int index = propertyViewModel._otherCustomEffects.Count - 1; index >= 0; index--)
                {
                    TreeViewItem treeViewItem = sourceTreeView.ItemContainerGenerator.ContainerFromIndex(index) as TreeViewItem;

                    treeViewItemTopPos = treeViewItem.TransformToAncestor(sourceTreeView).Transform(new Point(0, 0)).Y;
                    treeViewItemHeight = treeViewItem.ActualHeight;

                    //mouse has come across half of treeviewItemA.
                    if (mousePosX > treeViewItemTopPos + treeViewItemHeight / 2)
                    {
                        // Returning index + 1 means the gap lies just after the item whose
                        // midpoint the mouse has passed.
                        return index + 1;
                    }
                }

                return 0;
            }

            /// <summary>
            /// Perform reorder with the effects in TrackItemViewModel.
            /// </summary>
            /// <param name="sourceIndex">the effect from</param>
            /// <param name="insertIndex">the effect will be insert at</param>
            private void ReorderOtherCustomEffects(int sourceIndex, int insertIndex)
            {
                // must have a source item for effect item, but which one is better?
                SourceItemViewModel visualItem = null;
                // Takes the first selected item that can sit on a video track; in a linked
                // video+audio pair that is the video clip. The as cast gives null for kinds that
                // are not source items, which ends the call.
                foreach (VisualItemViewModel item in propertyViewModel._currentSelectItems)
                {
                    if (PropertyManager.IsItemCanPutOnVideoTrackDirectly(item))
                    {
                        visualItem = item as SourceItemViewModel;
                        break;
                    }
                }

                if (visualItem == null)
                {
                    return;
                }

                // Example: moving from 1 to gap 4 places the effect at index 3; moving upward
                // keeps the gap index as it is.
                int index = insertIndex;
                if (sourceIndex < insertIndex)
                {
                    index = insertIndex - 1;
                }

                visualItem.MoveCustomEffect(sourceIndex, index);
            }

            /// <summary>
            /// Same three checks as the audio helper's IsValidateDragData.
            /// </summary>
            private bool IsValidateDragData(IDataObject data)
            {
                if (data == null)
                {
                    return false;
                }

                if (!data.GetDataPresent(typeof(PropertyEffectItemViewModel)))
                {
                    return false;
                }

                if (!(data.GetData(typeof(PropertyEffectItemViewModel)) is PropertyEffectItemViewModel))
                {
                    return false;
                }
                return true;
            }
            #endregion

        }

        #endregion
    }
}
