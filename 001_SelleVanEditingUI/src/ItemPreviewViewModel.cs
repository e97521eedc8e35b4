/*
 * Wraps one source item from a track as a selectable preview object. It reads the item's scale,
 * anchor, position and rotation effects and an optional tilt-shift custom effect, shows their
 * values in units the preview surface binds to, and writes edits back into those effect
 * properties. The constructor finds the effect properties and subscribes to their change events,
 * raising them again under prefixed names; Dispose removes the same subscriptions. The Loaded and
 * Unloaded commands attach and detach an event helper on the UI element and follow the model's
 * selection. A fit scale is worked out from the asset's aspect ratio against the parent preview's
 * ratio, and again whenever that ratio changes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SelleVan.AssetsManager;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.EditingUI
{
    public class ItemPreviewViewModel : TreeViewItemViewModel
    {
        #region Fields

        private SourceItem _model;
        private Track _modelTrack;
        private ItemId _itemID;
        private ItemPreviewEventHelper _eventHelper;
        private bool _isSelected;
        /// <summary>
        /// Fractional part of a rotation drag left over by AddRotateAngle, carried into the next
        /// call so small steps add up to whole degrees.
        /// </summary>
        private double _rotationDelta;
        /// <summary>
        /// Set as a side effect of CalculateNativeRatio; true only when an overscanned image
        /// matches the project aspect ratio and the project itself has no overscan.
        /// </summary>
        private bool _cropOverscan;
        private bool _isPositionEnabled;
        private bool _isAnchorPointEnabled;
        private bool _isScaleEnabled;
        private bool _isRotationEnabled;
        private TextEditPanelViewModel _textEditPanelViewModel;
        /// <summary>
        /// Fit scale factors; 1.0 means the item fills the preview on that axis with no extra
        /// shrink.
        /// </summary>
        private double _nativeHorizontalScale = 1.0;
        private double _nativeVerticalScale = 1.0;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The order matters. UpdateNativeScale and the parent subscription both use FindParent, so
        /// they rely on the base constructor having stored the parent. The effect handlers are
        /// attached only after InitializeModelProperty, because the Model* properties are null
        /// until that method fills them in.
        /// </summary>
        public ItemPreviewViewModel(SourceItem model, Track modelTrack, PreviewViewModel parent)
            : base(parent)
        {
            _model = model;
            _modelTrack = modelTrack;
            _itemID = model.ItemID;

            UpdateNativeScale();
            FindParent<PreviewViewModel>().PropertyChanged += ParentVM_PropertyChanged;

            this.IsSelected = false;

            InitializeModelProperty();

            // Each effect property may be missing from the item, so every subscription is guarded;
            // Dispose repeats the same null checks when it detaches.
            if (ModelScale != null)
            {
                ModelScale.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ModelScale_PropertyChanged);
            }
            if (ModelAnchorPoint != null)
            {
                ModelAnchorPoint.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ModelAnchorPoint_PropertyChanged);
            }
            if (ModelPosition != null)
            {
                ModelPosition.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ModelPosition_PropertyChanged);
            }
            if (ModelRotation != null)
            {
                ModelRotation.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ModelRotation_PropertyChanged);
            }
            if (ModelTiltShiftOvalCenter != null)
            {
                ModelTiltShiftOvalCenter.PropertyChanged += ModelTiltShiftOvalCenter_PropertyChanged;
            }
            if (ModelTiltShiftAngle != null)
            {
                ModelTiltShiftAngle.PropertyChanged += ModelTiltShiftAngle_PropertyChanged;

            }
            if (ModelTiltShiftOvalInside != null)
            {
                ModelTiltShiftOvalInside.PropertyChanged += ModelTiltShiftOvalInside_PropertyChanged;
            }
            if (ModelTiltShiftOvalOutside != null)
            {
                ModelTiltShiftOvalOutside.PropertyChanged += ModelTiltShiftOvalOutside_PropertyChanged;

            }
            if (ModelTiltShiftDistanceA != null)
            {
                ModelTiltShiftDistanceA.PropertyChanged += ModelTiltShiftDistanceA_PropertyChanged;

            }
            if (ModelTiltShiftDistanceB != null)
            {
                ModelTiltShiftDistanceB.PropertyChanged += ModelTiltShiftDistanceB_PropertyChanged;
            }
            if (ModelTiltShiftMode != null)
            {
                ModelTiltShiftMode.PropertyChanged += ModelTiltShiftMode_PropertyChanged;
            }
        }

        /// <summary>
        /// The tilt-shift mode, angle and distance handlers raise one fixed name whatever
        /// sub-property changed, while the oval handlers add the sub-property name as a suffix.
        /// </summary>
        private void ModelTiltShiftMode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged("TiltShiftMode");
        }

        private void ModelTiltShiftDistanceA_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged("TiltShiftDistanceA");
        }

        private void ModelTiltShiftDistanceB_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged("TiltShiftDistanceB");
        }

        private void ModelTiltShiftOvalOutside_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change to "ValueX" on the outer oval is raised as "TiltShiftOvalOutsideValueX",
            // which matches the bound property of that name.
            OnPropertyChanged("TiltShiftOvalOutside" + e.PropertyName);
        }

        private void ModelTiltShiftOvalInside_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged("TiltShiftOvalInside" + e.PropertyName);
        }

        private void ModelTiltShiftAngle_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged("TiltShiftAngle");
        }

        private void ModelTiltShiftOvalCenter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged("TiltShiftOvalCenter" + e.PropertyName);
        }

        private void ModelRotation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The prefix plus the sub-property name gives the bound name, for example "Position" +
            // "ValueX" becomes "PositionValueX" and "Scale" + "Horizontal" becomes
            // "ScaleHorizontal".
            OnBasicPropertyChanged("Rotation" + e.PropertyName);
        }

        private void ModelPosition_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnBasicPropertyChanged("Position" + e.PropertyName);
        }

        private void ModelAnchorPoint_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnBasicPropertyChanged("AnchorPoint" + e.PropertyName);
        }

        private void ModelScale_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnBasicPropertyChanged("Scale" + e.PropertyName);
        }

        /// <summary>
        /// Walks the base effects and keeps, for each of the four transform types, the first
        /// property of the matching kind. It copies the effect's visibility and keyframe flags and
        /// hooks Effect_PropertyChanged so later toggles are mirrored. If an effect has no property
        /// of the expected kind, the matching Model* property stays null.
        /// </summary>
        private void InitializeModelProperty()
        {
            foreach (EffectItem effect in _model.ReadOnlyBaseEffects)
            {
                switch (effect.EffectType)
                {
                    case EffectType.Scale:
                        // Both Anchor and Position effects hold a Position-typed property, so the
                        // effect type decides whether the match is stored as the anchor point or
                        // the position.
                        foreach (FXProperty prop in effect.EffectProperty.Properties)
                        {
                            if (prop.Type == FXPropertyType.Scale)
                            {
                                ModelScale = prop as FXPropertyScale;
                                break;
                            }
                        }
                        // Going through the setter raises notifications for the scale values,
                        // since those getters switch between the live value and the default.
                        this.IsScaleEnabled = effect.IsVisible;
                        this.IsScaleKeyframeEnabled = effect.IsKeyFrameEnable;
                        effect.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Effect_PropertyChanged);
                        break;

                    case EffectType.Anchor:
                        foreach (FXProperty prop in effect.EffectProperty.Properties)
                        {
                            if (prop.Type == FXPropertyType.Position)
                            {
                                ModelAnchorPoint = prop as FXPropertyPosition;
                                break;
                            }
                        }
                        this.IsAnchorPointEnabled = effect.IsVisible;
                        this.IsAnchorPointKeyframeEnabled = effect.IsKeyFrameEnable;
                        effect.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Effect_PropertyChanged);
                        break;

                    case EffectType.Position:
                        foreach (FXProperty prop in effect.EffectProperty.Properties)
                        {
                            if (prop.Type == FXPropertyType.Position)
                            {
                                ModelPosition = prop as FXPropertyPosition;
                                break;
                            }
                        }
                        this.IsPositionEnabled = effect.IsVisible;
                        this.IsPositionKeyframeEnabled = effect.IsKeyFrameEnable;
                        effect.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Effect_PropertyChanged);
                        break;

                    case EffectType.Rotation:
                        foreach (FXProperty prop in effect.EffectProperty.Properties)
                        {
                            if (prop.Type == FXPropertyType.Double)
                            {
                                ModelRotation = prop as FXPropertyDouble;
                                break;
                            }
                        }
                        this.IsRotationEnabled = effect.IsVisible;
                        this.IsRotationKeyframeEnabled = effect.IsKeyFrameEnable;
                        effect.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Effect_PropertyChanged);
                        break;

                    default:
                        break;
                }
            }
            // Each tilt-shift custom effect gets the handler, but the Model* properties are
            // overwritten on each match, so with more than one the last one's properties are the
            // ones kept.
            foreach (EffectItem effectItem in _model.ReadOnlyCustomEffects)
            {
                if (EffectGuids.IsTiltShift(effectItem.NeeGuid))
                {
                    TiltShiftEffectExisted = true;
                    // Properties are read by position. The base index is 0, unless the effect also
                    // counts as fast/slow motion; then it is the position of the property named
                    // "Modes" (compared without case), and the other properties follow at fixed
                    // offsets from it.
                    int index = 0;
                    if (EffectGuids.IsFastSlowMotion(effectItem.NeeGuid))
                    {
                        foreach (FXProperty prop in effectItem.EffectProperty.Properties)
                        {
                            if (string.Compare(prop.InternalName, "Modes", true) == 0)
                                break;
                            index++;
                        }
                    }
                    ModelTiltShiftOvalCenter = effectItem.EffectProperty.Properties[index + 4] as FXPropertyPosition;
                    ModelTiltShiftAngle = effectItem.EffectProperty.Properties[index + 5] as FXPropertyDouble;
                    ModelTiltShiftOvalInside = effectItem.EffectProperty.Properties[index + 8] as FXPropertyPosition;
                    ModelTiltShiftOvalOutside = effectItem.EffectProperty.Properties[index + 9] as FXPropertyPosition;
                    ModelTiltShiftDistanceA = effectItem.EffectProperty.Properties[index + 8] as FXPropertyPosition;
                    ModelTiltShiftDistanceB = effectItem.EffectProperty.Properties[index + 9] as FXPropertyPosition;
                    // The mode property may be stored as an enum or as a long. A long is wrapped
                    // in a new FXPropertyEnum that holds a copy of its value.
                    if (effectItem.EffectProperty.Properties[index] is FXPropertyEnum)
                    {
                        ModelTiltShiftMode = effectItem.EffectProperty.Properties[index] as FXPropertyEnum;
                    }
                    else if (effectItem.EffectProperty.Properties[index] is FXPropertyLong)
                    {
                        var modeProperty = effectItem.EffectProperty.Properties[index] as FXPropertyLong;
                        ModelTiltShiftMode = new FXPropertyEnum() { Value = modeProperty.Value };

                    }
                    ModelTiltShiftEnabled = effectItem.IsVisible;
                    this.ModelTiltShiftKeyframeEnabled = effectItem.IsKeyFrameEnable;
                    effectItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(tiltShiftEffect_PropertyChanged);
                }
            }
            // Once the properties are resolved, calls OnCurrentTimeChanged on every base effect.
            UpdateEffectProperty();
        }

        #endregion Constructors

        #region Properties
        FXPropertyScale ModelScale { get; set; }
        FXPropertyPosition ModelAnchorPoint { get; set; }
        FXPropertyPosition ModelPosition { get; set; }
        FXPropertyDouble ModelRotation { get; set; }
        /// <summary>
        /// Enabled flags are mirrored from each effect's IsVisible. Changing one raises the
        /// matching value properties, because their getters fall back to defaults while the effect
        /// is hidden.
        /// </summary>
        bool IsPositionEnabled
        {
            get { return _isPositionEnabled; }
            set
            {
                if (_isPositionEnabled != value)
                {
                    _isPositionEnabled = value;
                    this.OnPropertyChanged("PositionValueX");
                    this.OnPropertyChanged("PositionValueY");
                }
            }
        }
        bool IsAnchorPointEnabled
        {
            get { return _isAnchorPointEnabled; }
            set
            {
                if (_isAnchorPointEnabled != value)
                {
                    _isAnchorPointEnabled = value;
                    this.OnPropertyChanged("AnchorPointValueX");
                    this.OnPropertyChanged("AnchorPointValueY");
                }
            }
        }
        bool IsScaleEnabled
        {
            get { return _isScaleEnabled; }
            set
            {
                if (_isScaleEnabled != value)
                {
                    _isScaleEnabled = value;
                    this.OnPropertyChanged("ScaleHorizontal");
                    this.OnPropertyChanged("ScaleVertical");
                }
            }
        }
        bool IsRotationEnabled
        {
            get { return _isRotationEnabled; }
            set
            {
                if (_isRotationEnabled != value)
                {
                    _isRotationEnabled = value;
                    this.OnPropertyChanged("RotationValue");
                }
            }
        }
        public string Name
        {
            get { return _model.Name; }
        }

        /// <summary>
        /// Keyframe flags are copied from the effects and updated by Effect_PropertyChanged; unlike
        /// the enabled flags they raise no change notification.
        /// </summary>
        public bool IsAnchorPointKeyframeEnabled { get; set; }
        public bool IsPositionKeyframeEnabled { get; set; }
        public bool IsRotationKeyframeEnabled { get; set; }
        public bool IsScaleKeyframeEnabled { get; set; }

        /// <summary>
        /// Set only when InitializeModelProperty finds a tilt-shift custom effect; every tilt-shift
        /// getter and setter checks it before touching the Model* properties.
        /// </summary>
        public bool TiltShiftEffectExisted { get; set; }

        FXPropertyPosition ModelTiltShiftOvalCenter { get; set; }
        FXPropertyDouble ModelTiltShiftAngle { get; set; }
        FXPropertyPosition ModelTiltShiftOvalInside { get; set; }
        FXPropertyPosition ModelTiltShiftOvalOutside { get; set; }
        FXPropertyPosition ModelTiltShiftDistanceA { get; set; }
        FXPropertyPosition ModelTiltShiftDistanceB { get; set; }
        FXPropertyEnum ModelTiltShiftMode { get; set; }
        bool ModelTiltShiftEnabled { get; set; }
        bool ModelTiltShiftKeyframeEnabled { get; set; }

        /// <summary>
        /// The model stores scale in percent and the view uses a factor: a model value of 150 reads
        /// as 1.5, and writing 0.8 stores 80. While the scale effect is hidden the getter shows the
        /// default instead, but the setter still writes the live value.
        /// </summary>
        public double ScaleHorizontal
        {
            get
            {
                return IsScaleEnabled ? ModelScale.Horizontal / 100.0f : ModelScale.DefaultHorizontal / 100.0f;
            }
            set
            {
                ModelScale.Horizontal = value * 100;
            }
        }

        public double ScaleVertical
        {
            get
            {
                return IsScaleEnabled ? ModelScale.Vertical / 100.0f : ModelScale.DefaultVertical / 100.0f;
            }
            set
            {
                ModelScale.Vertical = value * 100;
            }
        }

        /// <summary>
        /// Read straight from the model, with no enabled check and no change notification of its
        /// own.
        /// </summary>
        public bool ScaleIsProportion
        {
            get
            {
                return ModelScale.IsProportion;
            }
        }

        /// <summary>
        /// Anchor and position values pass through unchanged; when their effect is hidden, the
        /// getters return the model defaults.
        /// </summary>
        public double AnchorPointValueX
        {
            get
            {
                return IsAnchorPointEnabled ? ModelAnchorPoint.ValueX : ModelAnchorPoint.DefaultValueX;
            }
            set
            {
                ModelAnchorPoint.ValueX = value;
            }
        }

        public double AnchorPointValueY
        {
            get
            {
                return IsAnchorPointEnabled ? ModelAnchorPoint.ValueY : ModelAnchorPoint.DefaultValueY;
            }
            set
            {
                ModelAnchorPoint.ValueY = value;
            }
        }

        public double PositionValueX
        {
            get
            {
                return IsPositionEnabled ? ModelPosition.ValueX : ModelPosition.DefaultValueX;
            }
            set
            {
                ModelPosition.ValueX = value;
            }
        }

        public double PositionValueY
        {
            get
            {
                return IsPositionEnabled ? ModelPosition.ValueY : ModelPosition.DefaultValueY;
            }
            set
            {
                ModelPosition.ValueY = value;
            }
        }

        /// <summary>
        /// The model holds rotation as a double, and it is cut to a whole number of degrees for the
        /// view, so 37.9 reads as 37.
        /// </summary>
        public int RotationValue
        {
            get
            {
                return IsRotationEnabled ? (int)ModelRotation.Value : (int)ModelRotation.DefaultValue;
            }
            set
            {
                ModelRotation.Value = value;
            }
        }

        public bool CropOverscan
        {
            get { return _cropOverscan; }
            set { _cropOverscan = value; }
        }

        /// <summary>
        /// Written by UpdateNativeScale through its helper setters. The exact-equality check stops
        /// repeat notifications when a recalculation gives the same ratio.
        /// </summary>
        public double NativeScaleHorizontal
        {
            get
            {
                return _nativeHorizontalScale;
            }
            set
            {
                if (!Object.Equals(_nativeHorizontalScale, value))
                {
                    _nativeHorizontalScale = value;
                    OnPropertyChanged("NativeScaleHorizontal");
                }
            }
        }

        public double NativeScaleVertical
        {
            get
            {
                return _nativeVerticalScale;
            }
            set
            {
                if (!Object.Equals(_nativeVerticalScale, value))
                {
                    _nativeVerticalScale = value;
                    OnPropertyChanged("NativeScaleVertical");
                }
            }
        }

        /// <summary>
        /// Tilt-shift values read 0 and ignore writes unless the effect exists and is visible, so
        /// the overlay gets neutral numbers while the effect is hidden.
        /// </summary>
        public double TiltShiftOvalCenterValueX
        {
            get
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    return ModelTiltShiftOvalCenter.ValueX;
                }
                return 0;
            }
            set
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    ModelTiltShiftOvalCenter.ValueX = value;
                }
            }
        }

        public double TiltShiftOvalCenterValueY
        {
            get
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    return ModelTiltShiftOvalCenter.ValueY;
                }
                return 0;
            }
            set
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    ModelTiltShiftOvalCenter.ValueY = value;
                }
            }
        }

        public double TiltShiftAngle
        {
            get
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    return ModelTiltShiftAngle.Value;
                }
                return 0;
            }
            set
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    ModelTiltShiftAngle.Value = value;
                }
            }
        }

        public double TiltShiftOvalInsideValueX
        {
            get
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    return ModelTiltShiftOvalInside.ValueX;
                }
                return 0;
            }
            set
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    ModelTiltShiftOvalInside.ValueX = value;
                }
            }
        }

        public double TiltShiftOvalInsideValueXMax
        {
            get
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    return ModelTiltShiftOvalInside.MaxX;
                }
                return 0;
            }
        }

        public double TiltShiftOvalInsideValueY
        {
            get
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    return ModelTiltShiftOvalInside.ValueY;
                }
                return 0;
            }
            set
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    ModelTiltShiftOvalInside.ValueY = value;
                }
            }
        }

        public double TiltShiftOvalInsideValueYMax
        {
            get
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    return ModelTiltShiftOvalInside.MaxY;
                }
                return 0;
            }
        }

        public double TiltShiftOvalOutsideValueX
        {
            get
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    return ModelTiltShiftOvalOutside.ValueX;
                }
                return 0;
            }
            set
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    ModelTiltShiftOvalOutside.ValueX = value;
                }
            }
        }

        /// <summary>
        /// When the effect is absent or hidden, the outer oval's maximum falls back to 2 and the
        /// inner oval's to 0.
        /// </summary>
        public double TiltShiftOvalOutsideValueXMax
        {
            get
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    return ModelTiltShiftOvalOutside.MaxX;
                }
                return 2;
            }
        }

        public double TiltShiftOvalOutsideValueY
        {
            get
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    return ModelTiltShiftOvalOutside.ValueY;
                }
                return 0;
            }
            set
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    ModelTiltShiftOvalOutside.ValueY = value;
                }
            }
        }

        public double TiltShiftOvalOutsideValueYMax
        {
            get
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    return ModelTiltShiftOvalOutside.MaxY;
                }
                return 2;
            }
        }

        /// <summary>
        /// Each distance is carried in the ValueY part of a position property.
        /// </summary>
        public double TiltShiftDistanceA
        {
            get
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    return ModelTiltShiftDistanceA.ValueY;
                }
                return 0;
            }
            set
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    ModelTiltShiftDistanceA.ValueY = value;
                }
            }
        }

        public double TiltShiftDistanceB
        {
            get
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    return ModelTiltShiftDistanceB.ValueY;
                }
                return 0;
            }
            set
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    ModelTiltShiftDistanceB.ValueY = value;
                }
            }
        }

        public int TiltShiftMode
        {
            get
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    return ModelTiltShiftMode.Value;
                }
                return 0;
            }
            set
            {
                if (this.TiltShiftEffectExisted && ModelTiltShiftEnabled)
                {
                    ModelTiltShiftMode.Value = value;
                }
            }
        }

        /// <summary>
        /// When set, the item's times are counted relative to this composite and scaled by its zoom
        /// ratio; see StartTime and EndTime.
        /// </summary>
        public CompositeItem ModelCompositeItem { get; set; }

        public ItemPreviewEventHelper EventHelper
        {
            get
            {
                return _eventHelper;
            }
        }

        /// <summary>
        /// Selecting also opens the text edit panel for editing and deselecting closes it. The
        /// panel is looked up through the lazy getter, so the first selection of a text item
        /// creates it.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    if (this.TextEditPanelViewModel != null)
                        this.TextEditPanelViewModel.CurrentStatus = value ? EditStatus.Edit : EditStatus.Close;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Created lazily on first access: it uses the model itself when the model is a text item,
        /// otherwise the first text item nested in a composite. Once found it is cached. While none
        /// exists the result stays null and the search runs again on every access.
        /// </summary>
        public TextEditPanelViewModel TextEditPanelViewModel
        {
            get
            {
                if (_textEditPanelViewModel == null)
                {
                    var textItem = _model as TextItem;
                    if (textItem == null && _model is CompositeItem)
                    {
                        var compositeItem = _model as CompositeItem;
                        if (compositeItem != null)
                        {
                            foreach (var item in compositeItem.NestedItems)
                            {
                                textItem = item as TextItem;
                                if (textItem != null)
                                    break;
                            }
                        }
                    }
                    if (textItem != null)
                    {
                        _textEditPanelViewModel = new TextEditPanelViewModel();
                        _textEditPanelViewModel.TextItem = textItem;
                    }
                }
                return _textEditPanelViewModel;
            }
        }

        public bool IsTextEdit
        {
            get { return this.TextEditPanelViewModel != null; }
        }

        /// <summary>
        /// A preview item can be picked only when it is editable and neither inside a composite nor
        /// part of a group.
        /// </summary>
        internal bool IsSelectable
        {
            get { return Editable && !IsCompositeMember && !IsGrouped; }
        }

        /// <summary>
        /// The track must show its items and not be locked; text items must also be visible
        /// themselves.
        /// </summary>
        internal bool Editable
        {
            get
            {
                var textItem = _model as TextItem;
                if (textItem != null)
                    return textItem.IsNeeVisible && _modelTrack.IsItemsVisible && !_modelTrack.IsItemsLocked;
                return _modelTrack.IsItemsVisible && !_modelTrack.IsItemsLocked;
            }
        }

        internal SourceItem Model
        {
            get
            {
                return _model;
            }
        }

        internal ItemId ItemID
        {
            get
            {
                return _itemID;
            }
        }

        /// <summary>
        /// For a nested item the local start is scaled into the composite's time: with a composite
        /// start of 1000, a nested start of 200 and a zoom ratio of 2.0, the result is 1000 + 400 =
        /// 1400.
        /// </summary>
        public long StartTime
        {
            get
            {
                if (ModelCompositeItem != null)
                {
                    return ModelCompositeItem.StartTime + (long)(_model.StartTime * ModelCompositeItem.ZoomRatio);
                }
                else
                {
                    return _model.StartTime;
                }
            }
        }

        /// <summary>
        /// Same scaling applied to the local end: with the numbers above and a duration of 300, the
        /// result is 1000 + (200 + 300) × 2.0 = 2000.
        /// </summary>
        public long EndTime
        {
            get
            {
                if (ModelCompositeItem != null)
                {
                    return ModelCompositeItem.StartTime + (long)((_model.StartTime + _model.Duration) * ModelCompositeItem.ZoomRatio);
                }
                else
                {
                    return _model.StartTime + _model.Duration;
                }
            }
        }

        public int Index
        {
            get;
            set;
        }

        public History History
        {
            get
            {
                return _model.UndoHistory;
            }
        }

        /// <summary>
        /// Set to true by the position, scale and rotation setters when they change a value;
        /// nothing in this class clears it.
        /// </summary>
        public bool IsPropertyChanged
        {
            get;
            set;
        }

        internal bool IsPlaceholder
        {
            get
            {
                return _model is PlaceholderItem;
            }
        }
        #endregion Properties

        #region Public Methods
        /// <summary>
        /// Runs from LoadedCommand. Each load builds a new event helper for that element and
        /// subscribes to the model's changes; OnUnLoaded undoes both.
        /// </summary>
        void OnLoaded(object sender)
        {
            Object uiElement = sender as FrameworkElement;
            PreviewViewModel previewVM = FindParent<PreviewViewModel>();

            if (uiElement != null)
            {
                _eventHelper = new ItemPreviewEventHelper(uiElement as FrameworkElement, this, previewVM);
                _eventHelper.AttachUIEvent(uiElement as FrameworkElement);
            }

            if (_model != null)
            {
                _model.PropertyChanged += Model_PropertyChanged;
            }
        }

        void OnUnLoaded(object sender)
        {
            Object uiElement = sender as FrameworkElement;
            if (uiElement != null && _eventHelper != null)
            {
                _eventHelper.DetachUIEvent(uiElement as FrameworkElement);
            }

            if (_model != null)
            {
                _model.PropertyChanged -= Model_PropertyChanged;
            }
        }

        /// <summary>
        /// When the model reports that it was deselected while this view model still thinks it is
        /// selected, the parent preview clears its selection so the two stay in step.
        /// </summary>
        void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(@"IsSelected") && !_model.IsSelected && IsSelected)
            {
                var previewVM = FindParent<PreviewViewModel>();
                if (previewVM != null)
                {
                    previewVM.ClearSelectedItem();
                }
            }
        }

        /// <summary>
        /// Keeps the tilt-shift visibility and keyframe flags in step with the effect. These are
        /// plain properties, so the change raises no notification for the tilt-shift values.
        /// </summary>
        void tiltShiftEffect_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var effect = sender as EffectItem;
            if (effect != null)
            {
                if (string.Equals(@"IsVisible", e.PropertyName))
                {
                    ModelTiltShiftEnabled = effect.IsVisible;
                }
                else if (string.Equals(@"IsKeyFrameEnable", e.PropertyName))
                {
                    this.ModelTiltShiftKeyframeEnabled = effect.IsKeyFrameEnable;
                }
            }
        }

        /// <summary>
        /// Mirrors visibility and keyframe toggles into the flags for the matching transform. The
        /// enabled setters then refresh the bound values between live and default.
        /// </summary>
        void Effect_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var effect = sender as EffectItem;
            if (effect != null)
            {
                if (string.Equals(@"IsVisible", e.PropertyName))
                {
                    switch (effect.EffectType)
                    {
                        case EffectType.Scale:
                            this.IsScaleEnabled = effect.IsVisible;
                            break;
                        case EffectType.Anchor:
                            this.IsAnchorPointEnabled = effect.IsVisible;
                            break;
                        case EffectType.Position:
                            this.IsPositionEnabled = effect.IsVisible;
                            break;
                        case EffectType.Rotation:
                            this.IsRotationEnabled = effect.IsVisible;
                            break;
                        default:
                            break;
                    }
                }
                else if (string.Equals(@"IsKeyFrameEnable", e.PropertyName))
                {
                    switch (effect.EffectType)
                    {
                        case EffectType.Scale:
                            this.IsScaleKeyframeEnabled = effect.IsKeyFrameEnable;
                            break;
                        case EffectType.Anchor:
                            this.IsAnchorPointKeyframeEnabled = effect.IsKeyFrameEnable;
                            break;
                        case EffectType.Position:
                            this.IsPositionKeyframeEnabled = effect.IsKeyFrameEnable;
                            break;
                        case EffectType.Rotation:
                            this.IsRotationKeyframeEnabled = effect.IsKeyFrameEnable;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        void OnBasicPropertyChanged(String propertyName)
        {
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Opens the text editor only for a selected text item that has a panel; a double-click on
        /// an unselected item does nothing.
        /// </summary>
        public void OnDoubleClick()
        {
            if (IsSelected == false)
                return;

            if (_model.AssetType == AssetType.Text && this.TextEditPanelViewModel != null)
            {
                this.TextEditPanelViewModel.SetEditStatus(EditStatus.Open);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Selects this item only when the playhead is inside its time span, taken as half-open, so
        /// a position equal to EndTime does not match, and only when the item is selectable.
        /// </summary>
        void TrySelectItem(object parameter)
        {
            PreviewViewModel previewVM = FindParent<PreviewViewModel>();
            if (previewVM != null)
            {
                long currentPos = previewVM.CurrentPlayPosition;
                if (currentPos >= this.StartTime && currentPos < this.EndTime && IsSelectable)
                {
                    previewVM.RefreshSelectedItem(this);
                }
            }
        }

        bool IsCompositeMember
        {
            get { return _model.FindParent<CompositeItem>() == null ? false : true; }
        }

        /// <summary>
        /// Counts as grouped only when the group type is not None and the group ID is not empty;
        /// either one alone is not enough.
        /// </summary>
        bool IsGrouped
        {
            get { return _model.GroupType == ItemGroupType.None || _model.GroupID == System.Guid.Empty ? false : true; }
        }

        #endregion Private Methods

        #region Calculate

        static readonly string AspectRatioPropertyName = @"RatioValue";

        /// <summary>
        /// A change to the parent's "RatioValue" recalculates the fit scale; other parent changes
        /// are ignored.
        /// </summary>
        private void ParentVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (String.Equals(e.PropertyName, AspectRatioPropertyName))
            {
                UpdateNativeScale();
            }
        }

        /// <summary>
        /// Returns the width-to-height ratio of the asset as it is displayed. For video, an
        /// orientation of 90 or 270 swaps the axes: a 1920×1080 clip turned 90° gives 1080/1920 =
        /// 0.5625. For other assets, a rotation near 90 or 270 returns the inverse aspect ratio at
        /// once, which skips the overscan steps below.
        /// </summary>
        private double CalculateNativeRatio()
        {
            double ar = 1;
            var media = _model.AssetID.MediaAsset;
            if (media.Type == Assets.Interface.AssetType.Video)
            {
                int width = media.Resolution.Width;
                int height = media.Resolution.Height;
                if (Math.Abs(media.Orientation) % 180 == 90)
                {
                    ar = (double)height / width;
                }
                else
                {
                    ar = (double)width / height;
                }
            }
            else
            {
                if (DoubleUtilities.AreClose((double)media.Rotation, 90) ||
                    DoubleUtilities.AreClose((double)media.Rotation, 270))
                {
                    return 1 / media.AspectRatio.DoubleValue;
                }
                _cropOverscan = false;
                // An overscanned asset uses its nominal aspect ratio only when that ratio matches
                // the project's and the project has no overscan; in all other cases the real
                // display ratio from the helper is used.
                if (VMDHelper.HasOverScan(media.Resolution, media.AspectRatio))
                {
                    var asset_ar = media.AspectRatio.DoubleValue;
                    var previewVM = FindParent<PreviewViewModel>();
                    if (previewVM != null)
                    {
                        var project_ar = EditingViewSolution.Current.Setting.AspectRatio.DoubleValue;
                        if (DoubleUtilities.AreClose(asset_ar, project_ar) &&
                            !VMDHelper.HasOverScan(EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio))
                        {
                            _cropOverscan = true;
                        }
                    }
                }
                if (_cropOverscan)
                {
                    ar = media.AspectRatio.DoubleValue;
                }
                else
                {
                    ar = VMDHelper.GetRealDisplayAspectRatio(media.Resolution, media.AspectRatio);
                }
            }
            return ar;
        }

        /// <summary>
        /// Turns the format's aspect-ratio enum into a number, for example 18:9 gives 2.0. Free
        /// uses the format's own width and height, and any other value falls back to the file's
        /// width and height.
        /// </summary>
        private double GetAspectRatioValue(VideoFile video)
        {
            double ar = 1.0;
            switch (video.VideoFormat.AspectRatio)
            {
                case Common.AspectRatio.AR_4X3:
                    ar = 4.0 / 3.0;
                    break;
                case Common.AspectRatio.AR_16X9:
                    ar = 16.0 / 9.0;
                    break;
                case Common.AspectRatio.AR_18X9:
                    ar = 18.0 / 9.0;
                    break;
                case Common.AspectRatio.AR_Free:
                    ar = video.VideoFormat.Width / (double)video.VideoFormat.Height;
                    break;
                default:
                    ar = video.Width / (double)video.Height;
                    break;
            }
            return ar;
        }

        public void UpdateEffectProperty()
        {
            foreach (EffectItem effect in _model.ReadOnlyBaseEffects)
            {
                effect.OnCurrentTimeChanged();
            }
        }

        /// <summary>
        /// Shrinks one axis so the asset fits the preview's ratio. With a project ratio of 16/9 ≈
        /// 1.778 and a native ratio of 4/3 ≈ 1.333, the horizontal scale becomes 0.75 and the
        /// vertical stays 1. A native ratio of 2.0 gives a vertical scale of 1.778/2 ≈ 0.889.
        /// Ratios that match exactly, or a visible pillar-box effect, leave both scales at 1.
        /// </summary>
        private void UpdateNativeScale()
        {
            if (_model != null)
            {
                var surceID = _model.AssetID;
                // Only image and video assets get a fit scale; for other items the native scales
                // keep their previous values.
                if (surceID != null && (surceID.Type == Assets.Interface.AssetType.Image || surceID.Type == Assets.Interface.AssetType.Video))
                {
                    var nativeRatio = CalculateNativeRatio();

                    var projectRatio = FindParent<PreviewViewModel>().RatioValue;
                    if (Object.Equals(nativeRatio, projectRatio) || _model.IsExistVisiablePillarBoxEffect)
                    {
                        SetNativeHorizontalScale(1);
                        SetNativeVerticalScale(1);
                    }
                    else if (nativeRatio < projectRatio)
                    {
                        SetNativeHorizontalScale(nativeRatio / projectRatio);
                        SetNativeVerticalScale(1);
                    }
                    else
                    {
                        SetNativeVerticalScale(projectRatio / nativeRatio);
                        SetNativeHorizontalScale(1);
                    }
                }
            }
        }

        private void SetNativeHorizontalScale(double value)
        {
            NativeScaleHorizontal = value;
        }

        private void SetNativeVerticalScale(double value)
        {
            NativeScaleVertical = value;
        }
        #endregion Calculate

        #region Externally Call Method

        /// <summary>
        /// Command object that forwards its execution to OnDoubleClick on the view model it wraps.
        /// </summary>
        private class DoubleClickCommand : ViewModelCommandBase<ItemPreviewViewModel>
        {
            public DoubleClickCommand(ItemPreviewViewModel viewModel)
                : base(viewModel)
            {
            }

            public override void Execute(object parameter)
            {
                viewModel.OnDoubleClick();
            }
        }

        /// <summary>
        /// A zero offset is skipped. Otherwise the new value goes through SetPositionX, so it is
        /// clamped and IsPropertyChanged is set only when the value really changes.
        /// </summary>
        public void MoveX(double xOffset)
        {
            if (xOffset != 0)
            {
                SetPositionX(PositionValueX + xOffset);
            }
        }

        public void MoveY(double yOffset)
        {
            if (yOffset != 0)
            {
                SetPositionY(PositionValueY + yOffset);
            }
        }

        public void SetScaleX(double xScale)
        {
            // Clamps to the model's limits before the percent conversion in the setter. The limits
            // are therefore converted from percent to factors before the comparison.
            double scaleX = Math.Min(Math.Max(ModelScale.MinHorizontal / 100.0, xScale), ModelScale.MaxHorizontal / 100.0);
            if (ScaleHorizontal != scaleX)
            {
                ScaleHorizontal = scaleX;
                IsPropertyChanged = true;
            }
        }

        /// <summary>
        /// Works like SetScaleX on the vertical limits: with a maximum of 500 percent, a request of
        /// 6.0 is clamped to 5.0, and the setter then stores 500.
        /// </summary>
        public void SetScaleY(double yScale)
        {
            double scaleY = Math.Min(Math.Max(ModelScale.MinVertical / 100.0, yScale), ModelScale.MaxVertical / 100.0);
            if (ScaleVertical != scaleY)
            {
                ScaleVertical = scaleY;
                IsPropertyChanged = true;
            }
        }

        /// <summary>
        /// Clamps the anchor to the model's range before writing; when the clamped value equals the
        /// current one, nothing is written.
        /// </summary>
        public void SetAnchorPointX(double xCenter)
        {
            double xCenterValue = Math.Min(Math.Max(ModelAnchorPoint.MinX, xCenter), ModelAnchorPoint.MaxX);
            if (AnchorPointValueX != xCenterValue)
            {
                AnchorPointValueX = xCenterValue;
            }
        }

        public void SetAnchorPointY(double yCenter)
        {
            double yCenterValue = Math.Min(Math.Max(ModelAnchorPoint.MinY, yCenter), ModelAnchorPoint.MaxY);
            if (AnchorPointValueY != yCenterValue)
            {
                AnchorPointValueY = yCenterValue;
            }
        }

        /// <summary>
        /// Clamps to the model's position range; the value and the change flag are written only
        /// when the clamped value differs from the current one.
        /// </summary>
        public void SetPositionX(double x)
        {
            double xValue = Math.Min(Math.Max(ModelPosition.MinX, x), ModelPosition.MaxX);
            if (PositionValueX != xValue)
            {
                PositionValueX = xValue;
                IsPropertyChanged = true;
            }
        }

        public void SetPositionY(double y)
        {
            double yValue = Math.Min(Math.Max(ModelPosition.MinY, y), ModelPosition.MaxY);
            if (PositionValueY != yValue)
            {
                PositionValueY = yValue;
                IsPropertyChanged = true;
            }
        }

        /// <summary>
        /// Adds up fractional drag angles and applies only whole degrees. With 0.4 then 0.3, the
        /// first call rounds 0.4 to 0 and keeps 0.4; the second sums to 0.7, applies 1 and keeps
        /// -0.3. Math.Round rounds halves to even, so 0.5 applies 0 and 1.5 applies 2.
        /// </summary>
        public void AddRotateAngle(double dAngle)
        {
            dAngle += _rotationDelta;

            int actual = Convert.ToInt32(Math.Round(dAngle));

            _rotationDelta = dAngle - actual;

            if (actual != 0)
            {
                double resultX = RotationValue + actual;

                // After clamping to the model's limits, the result is cut toward zero so a
                // fractional limit never pushes the angle past it, for example a clamped -12.5
                // becomes -12.
                resultX = Math.Min(Math.Max(ModelRotation.Min, resultX), ModelRotation.Max);

                int rotate;
                if (resultX >= 0)
                {
                    rotate = (int)Math.Floor(resultX);
                }
                else
                {
                    rotate = (int)Math.Ceiling(resultX);
                }

                if (RotationValue != rotate)
                {
                    RotationValue = rotate;
                    IsPropertyChanged = true;
                }
            }
        }

        /// <summary>
        /// Each access to one of these command properties returns a new command instance.
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnLoaded);
            }
        }

        public ICommand UnLoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnUnLoaded);
            }
        }

        public ICommand IDoubleClickCommand
        {
            get
            {
                return new DoubleClickCommand(this);
            }
        }

        public ICommand ISelectCommand
        {
            get
            {
                return new DelegateCommand<object>(TrySelectItem);
            }
        }

        #endregion Externally Call Method

        #region Protected Methods

        /// <summary>
        /// Undoes every subscription made in the constructor and InitializeModelProperty. A new
        /// delegate built from the same method and target removes the original, because delegates
        /// compare by target and method. Base-effect handlers are removed only for the four
        /// transform types that received them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_textEditPanelViewModel != null)
                {
                    _textEditPanelViewModel.Dispose();
                }

                FindParent<PreviewViewModel>().PropertyChanged -= ParentVM_PropertyChanged;

                if (ModelScale != null)
                {
                    ModelScale.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(ModelScale_PropertyChanged);
                }
                if (ModelAnchorPoint != null)
                {
                    ModelAnchorPoint.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(ModelAnchorPoint_PropertyChanged);
                }
                if (ModelPosition != null)
                {
                    ModelPosition.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(ModelPosition_PropertyChanged);
                }
                if (ModelRotation != null)
                {
                    ModelRotation.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(ModelRotation_PropertyChanged);
                }

                if (ModelTiltShiftOvalCenter != null)
                {
                    ModelTiltShiftOvalCenter.PropertyChanged -= ModelTiltShiftOvalCenter_PropertyChanged;
                }
                if (ModelTiltShiftAngle != null)
                {
                    ModelTiltShiftAngle.PropertyChanged -= ModelTiltShiftAngle_PropertyChanged;

                }
                if (ModelTiltShiftOvalInside != null)
                {
                    ModelTiltShiftOvalInside.PropertyChanged -= ModelTiltShiftOvalInside_PropertyChanged;
                }
                if (ModelTiltShiftOvalOutside != null)
                {
                    ModelTiltShiftOvalOutside.PropertyChanged -= ModelTiltShiftOvalOutside_PropertyChanged;

                }
                if (ModelTiltShiftDistanceA != null)
                {
                    ModelTiltShiftDistanceA.PropertyChanged -= ModelTiltShiftDistanceA_PropertyChanged;

                }
                if (ModelTiltShiftDistanceB != null)
                {
                    ModelTiltShiftDistanceB.PropertyChanged -= ModelTiltShiftDistanceB_PropertyChanged;
                }
                if (ModelTiltShiftMode != null)
                {
                    ModelTiltShiftMode.PropertyChanged -= ModelTiltShiftMode_PropertyChanged;
                }
                if (_model != null)
                {
                    foreach (EffectItem effect in _model.ReadOnlyBaseEffects)
                    {
                        switch (effect.EffectType)
                        {
                            case EffectType.Scale:
                            case EffectType.Anchor:
                            case EffectType.Position:
                            case EffectType.Rotation:
                                effect.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Effect_PropertyChanged);
                                break;
                            default:
                                break;
                        }
                    }
                    foreach (EffectItem effectItem in _model.ReadOnlyCustomEffects)
                    {
                        if (EffectGuids.IsTiltShift(effectItem.NeeGuid))
                        {
                            effectItem.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(tiltShiftEffect_PropertyChanged);
                        }
                    }
                }
            }
            base.Dispose(disposing);
        }

        #endregion Protected Methods
    }
}
