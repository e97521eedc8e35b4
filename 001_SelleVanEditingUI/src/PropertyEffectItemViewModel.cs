/*
 * Presents one effect in the property panel as a tree node that wraps an EffectItemViewModel and
 * mostly forwards its properties. The constructor builds the child property view models, either
 * one replacement property or one per effect property, and subscribes to the model's
 * PropertyChanged so model changes are re-raised here. Keyframe navigation reads and writes a
 * current time that is stored on the parent PropertyManager, and UpdataKeyFrameStatus re-raises
 * the derived keyframe flags whenever that time or the keyframes change. Edits run inside History
 * Start/Commit pairs so they can be undone. OnLoaded and OnUnLoaded attach and detach
 * license-gating handlers on named controls of the view.
 */
using System;
using System.Linq;

namespace SelleVan.EditingUI {
    using System.Windows;
using System.Windows.Input;

using Ellemex.License;
using SelleVan.NVResources;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;

/// <summary>
/// The constructor rejects any model that is not an EffectItemViewModel, so the many `model as
/// EffectItemViewModel` casts in the getters below rely on that check and do not re-test for null.
/// </summary>
public class PropertyEffectItemViewModel : PropertyItemBaseViewModel {
    /// <summary>
    /// Deletes the wrapped effect inside one undo transaction, so that the removal and any
    /// follow-up panel refresh undo together.
    /// </summary>
    private class RemoveSelfCommand : ViewModelCommandBase<PropertyEffectItemViewModel> {
        public RemoveSelfCommand(PropertyEffectItemViewModel viewModel) : base(viewModel) { }

        public override void Execute(object parameter) {
            // Outside easy mode, removal is blocked when the keyframe-support license limit is
            // zero or less; the command then returns before any history entry is opened.
            if (!EditingViewSolution.EditViewModel.IsEasyModeView && LicenseHelper.GetLimitationValue(LicenseLimitationId.LimitaitonID_KeyframeSupport, false, true) <= 0)
                return;

            // The undo label defaults to "Remove"; a visible pillar-box filler effect gets its own
            // label and also triggers the black-bars refresh after removal.
            bool isPillarBoxFillerEffect = false;
            string name = "Remove";
            if (viewModel != null) {
                if (viewModel.Item != null) {
                    if (viewModel.Item.DataModel != null && viewModel.Item.DataModel is EffectItem) {

                        // Both conditions must hold, so a hidden filler effect is removed like any
                        // other effect, with the plain label and no refresh.
                        if ((viewModel.Item.DataModel as EffectItem).NeeGuid.Equals(EffectGuids.PillarBoxFiller) && (viewModel.Item.DataModel as EffectItem).IsVisible) {
                            name = "UndoRidBlackBars";
                            isPillarBoxFillerEffect = true;
                        }
                    }
                }
            }

            // History must be started before RemoveSelf so that the removal is recorded in the
            // transaction; OnTimelineChanged is handed to History along with the label.
            viewModel.History.Start(name, EditingViewSolution.OnTimelineChanged);

            viewModel.RemoveSelf();

            // The refresh runs after the removal and before Commit, so the panel update lands in
            // the same undo unit as the removal.
            if (isPillarBoxFillerEffect && EditingViewSolution.EditViewModel.PropertyViewModel != null) {              
                EditingViewSolution.EditViewModel.PropertyViewModel.UpdatePropertiesForRidBlackBars(false, true);
            }

            viewModel.History.Commit();
        }
    }

    private class SaveSelfCommand : ViewModelCommandBase<PropertyEffectItemViewModel> {
        public SaveSelfCommand(PropertyEffectItemViewModel viewModel) : base(viewModel) { }

        public override void Execute(object parameter) {
            // The license check, name prompt and history handling all live in SaveSelf, so this
            // command adds nothing around it.
            viewModel.SaveSelf();
        }
    }

    /// <summary>
    /// 创建指定属性关键的命令.
    /// </summary>
    private class CreateKeyframeCommand : ViewModelCommandBase<PropertyEffectItemViewModel> {
        public CreateKeyframeCommand(PropertyEffectItemViewModel viewModel) : base(viewModel) { }

        public override void Execute(object parameter) {
            // Each keyframe command here calls NotifyStartPropertyChange before changing anything,
            // then delegates to the view model method.
            viewModel.NotifyStartPropertyChange();
            viewModel.CreateKeyFrame();
        }
    }

    /// <summary>
    /// 删除指定属性关键帧命令.
    /// </summary>
    private class RemoveKeyframeCommand : ViewModelCommandBase<PropertyEffectItemViewModel> {
        public RemoveKeyframeCommand(PropertyEffectItemViewModel viewModel) : base(viewModel) { }

        public override void Execute(object parameter) {
            viewModel.NotifyStartPropertyChange();
            viewModel.RemoveKeyFrame();
        }
    }

    /// <summary>
    /// 移动当前时间到下一个关键位置.
    /// </summary>
    private class MoveNextKeyframeCommand : ViewModelCommandBase<PropertyEffectItemViewModel> {
        public MoveNextKeyframeCommand(
            PropertyEffectItemViewModel viewModel) : base(viewModel, true) { }

        public override void Execute(object parameter) {
            viewModel.NotifyStartPropertyChange();
            viewModel.MoveNextKeyFrame();
        }

        /// <summary>
        /// The command is available only when at least one keyframe lies strictly after the current
        /// time.
        /// </summary>
        public override bool CanExecuteExternal(object parameter) {
            return viewModel.CanMoveNextKeyFrame;
        }
    }

    /// <summary>
    /// 移动当前时间到上一个关键位置.
    /// </summary>
    private class MovePreviousKeyframeCommand : ViewModelCommandBase<PropertyEffectItemViewModel> {
        public MovePreviousKeyframeCommand(
            PropertyEffectItemViewModel viewModel) : base(viewModel, true) { }

        public override void Execute(object parameter) {
            viewModel.NotifyStartPropertyChange();
            viewModel.MovePreviousKeyFrame();
        }

        /// <summary>
        /// The command is available only when at least one keyframe lies strictly before the
        /// current time.
        /// </summary>
        public override bool CanExecuteExternal(object parameter) {
            return viewModel.CanMovePreviousKeyFrame;
        }
    }

    /// <summary>
    /// Created empty in the constructor and exposed only through KeyFrameChildren; nothing in this
    /// class adds items to it.
    /// </summary>
    private System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel> _keyFrameChildren;

    public PropertyEffectItemViewModel(
        VisualItemViewModel model, TreeViewItemViewModel parent) : base(model, parent) {
        // Guard for the assumption every getter makes: the wrapped model must be an effect view
        // model.
        if (!(model is EffectItemViewModel)) {
            throw new System.NotSupportedException("Create PropertyEffectItemViewModel from EffectItemViewModel Only.");
        }
        _keyFrameChildren = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel>();
        
            // Subscribed here and removed in Dispose; while subscribed,
            // OnEffectItemViewModelPropertyChanged re-raises model changes on this view model.
            model.PropertyChanged += OnEffectItemViewModelPropertyChanged;

            // When NeedWrapEffectToProperty returns a property, that single property stands for
            // the whole effect and no per-property children are built.
            PropertyBaseViewModel replaceProperty = ViewModelCreater.NeedWrapEffectToProperty(model as EffectItemViewModel, this);
            if (replaceProperty != null)
            {
                Children.Add(replaceProperty);
            }
            else
            {
                // Otherwise one child is built per entry in EffectProperty.Properties, with the
                // index i passed along; null results are skipped, so Children can hold fewer
                // entries than Properties.
                for (int i = 0; i < (model as EffectItemViewModel).EffectProperty.Properties.Count; ++i)
                {
                    PropertyBaseViewModel prop = ViewModelCreater.CreatePropertyViewModel((model as EffectItemViewModel).ID, i,
                        (model as EffectItemViewModel).EffectProperty.Properties[i], this);
                    if (prop != null)
                    {
                        Children.Add(prop);
                    }
                }
            }

        // Each flag is true when its bit is set in the supported mask; for example, a mask of
        // Bezier | Linear gives Bezier true, Linear true and Jump false.
        IsBezierMethodSupport = (SupportedInterpolateMethods & InterpolateMethod.Bezier) > 0;
        IsLinearMethodSupport = (SupportedInterpolateMethods & InterpolateMethod.Linear) > 0;
        IsJumpMethodSupport = (SupportedInterpolateMethods & InterpolateMethod.Jump) > 0;
        // When only one method is supported, the ValueToVisibilityConverter is meaningless.
        IsOnlySupportOneMethod = (SupportedInterpolateMethods == InterpolateMethod.None)
            || (SupportedInterpolateMethods == InterpolateMethod.Bezier)
            || (SupportedInterpolateMethods == InterpolateMethod.Linear)
            || (SupportedInterpolateMethods == InterpolateMethod.Jump);
    }

        /// <summary>
        /// Each read creates a new command object bound to this view model; none is cached.
        /// </summary>
        public System.Windows.Input.ICommand IRemoveSelfCommand
            => new RemoveSelfCommand(this);

        public System.Windows.Input.ICommand ISaveSelfCommand
            => new SaveSelfCommand(this);

        public ICommand CreateKeyFrameCommond
            => new CreateKeyframeCommand(this);

        public ICommand RemoveKeyFrameCommond
            => new RemoveKeyframeCommand(this);

        public ICommand MoveNextKeyFrameCommand
            => new MoveNextKeyframeCommand(this);

        public ICommand MovePreviousKeyFrameCommand
            => new MovePreviousKeyframeCommand(this);

        /// <summary>
        /// Delegates to the model; the type check mirrors the constructor guard.
        /// </summary>
        public void CreateKeyFrame() {
            if (model is EffectItemViewModel) {
                (model as EffectItemViewModel).CreateKeyFrame();
            }
        }

        public void RemoveKeyFrame() {
            if (model is EffectItemViewModel) {
                (model as EffectItemViewModel).RemoveKeyFrame();
            }
        }

        public void MoveNextKeyFrame() {
            if (model is EffectItemViewModel) {
                // Keeps keyframes strictly after CurrentTime, sorts them ascending and takes the
                // first, i.e. the nearest later one. With keyframes at 10, 40 and 70 and
                // CurrentTime 40, only 70 qualifies, so the cursor moves to 70; a keyframe at
                // exactly the current time is skipped.
                var keyframe = (model as EffectItemViewModel).KeyFrames.Where(kf => kf.TimelinePosition > CurrentTime).ToList().OrderBy(kf => kf.TimelinePosition).First();
                if (keyframe != null) {
                    // Setting CurrentTime writes through to the parent PropertyManager and
                    // re-raises the keyframe status flags.
                    CurrentTime = keyframe.TimelinePosition;
                    // The root of the tree is cast to PropertyManager to reach its timeline, which
                    // is scrolled so the moved time cursor stays in view.
                    var timeline = ((PropertyManager)GetRootElement())._timeline;
                    if (timeline != null && timeline.TimelineEventHelper != null)
                        timeline.TimelineEventHelper.ScrollKeepTimeCursorVisible();
                }
            }
        }

        public void MovePreviousKeyFrame() {
            if (model is EffectItemViewModel) {
                // Keeps keyframes strictly before CurrentTime, sorts them ascending and takes the
                // last, i.e. the nearest earlier one. With keyframes at 10, 40 and 70 and
                // CurrentTime 55, the candidates are 10 and 40, so the cursor moves to 40.
                var keyframe = (model as EffectItemViewModel).KeyFrames.Where(kf => kf.TimelinePosition < CurrentTime).ToList().OrderBy(kf => kf.TimelinePosition).Last();
                if (keyframe != null) {
                    CurrentTime = keyframe.TimelinePosition;
                    var timeline = ((PropertyManager)GetRootElement())._timeline;
                    if (timeline != null && timeline.TimelineEventHelper != null)
                        timeline.TimelineEventHelper.ScrollKeepTimeCursorVisible();
                }
            }
        }

        /// <summary>
        /// The removal path depends on where the effect lives: an effect on an effect track removes
        /// itself, while an effect attached to a source item is detached from that item. A parent
        /// of any other type leaves the effect in place.
        /// </summary>
        private void RemoveSelf() {
            if (model is EffectItemViewModel) {
                if (model.Parent is EffectTrackViewModel) {
                    model.RemoveItSelf();
                }
                else if (model.Parent is SourceItemViewModel) {
                    (model as EffectItemViewModel).RemoveSelfFromSourceItem();
                }
            }
        }

        private void SaveSelf() {
            // The license gate comes first, so no analytics event is sent and no dialog opens when
            // the saved-effects limit is zero or less.
            if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LimitationID_MyEffects, true, true) <= 0) return;

            // Analytics events are sent for video and audio effects only; other asset types go
            // straight on to the dialog.
            if (this.model.AssetType == AssetType.Asset_Effect_Video) {
                GAnalyticsHelper.Instance.TrackEvent("Level 3", "Save own template", "General", "Editing screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 4", "Save video effect to my effects", "Save own template", "Editing screen");
            }
            else if (this.model.AssetType == AssetType.Asset_Effect_Audio) {
                GAnalyticsHelper.Instance.TrackEvent("Level 3", "Save own template", "General", "Editing screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 4", "Save audio effect to my effects", "Save own template", "Editing screen");
            }
            EffectItemViewModel target = this.model as EffectItemViewModel;
            // The analytics events above have already been sent by the time this check runs.
            if (target == null) return;
            var dlg = new SaveCustomEffectDlg(
                Strings.AssetsManagerGroupMyEffect,
                Strings.AssetsEffectName,
                target.AssetType,
                target.ID,
                String.Empty);

            // The dialog opens prefilled with a default name built from the effect's custom flag,
            // type, ID and current name.
            dlg.EffectName = CustomEffectHelper.GetDefaultEffectName(
                target.IsCustom, target.AssetType, target.ID, target.Name, String.Empty);
            // ShowDialog returns a nullable bool, so only an explicit true proceeds; a cancelled
            // dialog or an empty name saves nothing.
            if (dlg.ShowDialog() == true) {
                var name = dlg.EffectName;
                if (!String.IsNullOrEmpty(name)) {
                    try {
                        EffectItem item = target.DataModel as EffectItem;
                        if (item != null) {
                            // This save uses the history of EditingViewSolution.Current rather
                            // than this view model's History property.
                            EditingViewSolution.Current.History.Start("SaveMyProperties");
                                item.SaveMyProperties(name);
                            EditingViewSolution.Current.History.Commit();
                        }
                    }
                    catch (Exception ex) {
                        // Any exception thrown while saving is logged through NVTrace and not
                        // rethrown to the caller.
                        NVTrace.ExceptionOutput(ex);
                    }
                }
            }
        }
        
        /// <summary>
        /// 触发关键帧更新.
        /// </summary>
        internal void UpdataKeyFrameStatus() {
            // The four flags below have no backing fields and are recomputed on each read, so
            // bindings refresh only when this method raises their names. It is called when
            // CurrentTime is set, after IsKeyFrameEnable changes and when the model reports
            // IsKeyFramePoint.
            OnPropertyChanged("IsLocateAtKeyFrame");
            OnPropertyChanged("IsCreateKeyFrameEnabled");
            OnPropertyChanged("CanMoveNextKeyFrame");
            OnPropertyChanged("CanMovePreviousKeyFrame");
        }

        /// <summary>
        /// 关键帧列表.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel>
            KeyFrameChildren {
            get { return _keyFrameChildren; }
        }

        /// <summary>
        /// 指定属性是否启用关键帧动画.
        /// </summary>
        public bool IsKeyFrameEnable {
            // Reads straight from the model; notifications for this name reach the view through
            // the default branch of the model change handler.
            get {
                return (model as EffectItemViewModel).IsKeyFrameEnable;
            }
            // A write of the current value does nothing. Audio effects open a plain history entry;
            // other effects attach an undo unit that calls OnEffectPropertiesChanged for the range
            // from StartTime over Duration. The keyframe flags are refreshed after the commit.
            set {
                EffectItemViewModel viewModel = (model as EffectItemViewModel);
                if (viewModel.IsKeyFrameEnable != value) {
                    if (viewModel.AssetType == AssetType.Asset_Effect_Audio) {
                        History.Start("IsKeyFrameEnable");
                    }
                    else {
                        History.Start("IsKeyFrameEnable",
                            new ActionUndoUnit<TimelineRange>(
                            EditingViewSolution.OnEffectPropertiesChanged,
                            new TimelineRange(viewModel.StartTime, viewModel.Duration)));
                    }
                    viewModel.IsKeyFrameEnable = value;
                    History.Commit();
                    UpdataKeyFrameStatus();
                }
            }
        }

        /// <summary>
        /// Forwards to the model with no history entry; any change notification has to come from
        /// the model's own PropertyChanged, which the handler below re-raises.
        /// </summary>
        public bool IsVisible {
            get {
                return (model as EffectItemViewModel).IsVisible;
            }
            set {
                EffectItemViewModel viewModel = (model as EffectItemViewModel);
                if (viewModel.IsVisible != value) {
                    viewModel.IsVisible = value;
                }
            }
        }

        /// <summary>
        /// 当前时间的位置是否能跳转到下一个关键帧.
        /// </summary>
        public bool CanMoveNextKeyFrame {
            // True when any keyframe lies strictly after CurrentTime; a keyframe at exactly the
            // current time does not count.
            get {
                return (model as EffectItemViewModel).KeyFrames.Any(
                    k => k.TimelinePosition > CurrentTime);
            }
        }

        /// <summary>
        /// 当前时间的位置是否能跳转到上一个关键帧.
        /// </summary>
        public bool CanMovePreviousKeyFrame {
            get {
                return (model as EffectItemViewModel).KeyFrames.Any(
                    k => k.TimelinePosition < CurrentTime);
            }
        }

        /// <summary>
        /// 当前在指定属性的关键帧上.
        /// </summary>
        public bool IsLocateAtKeyFrame {
            // True only on an exact position match with CurrentTime.
            get {
                return (model as EffectItemViewModel).KeyFrames.Any(
                    k => k.TimelinePosition == CurrentTime);
            }
            // The setter discards the value; the getter always recomputes from the keyframes.
            set { /* nothing to do */ }
        }

        /// <summary>
        /// 指定的属性是否能创建关键帧.
        /// </summary>
        public bool IsCreateKeyFrameEnabled {
            // A keyframe can be created only strictly inside the effect, excluding its first and
            // last tick. For StartTime 100 and Duration 50 the test is 100 < t and 149 > t, so t
            // must be between 101 and 148.
            get {
                EffectItemViewModel vm = model as EffectItemViewModel;

                return vm.StartTime < CurrentTime &&
                    (vm.StartTime + vm.Duration - 1) > CurrentTime;
            }
        }

        public bool IsEffectTemplate {
            get {
                return (model as EffectItemViewModel).IsEffectTemplate;
            }
        }

        public bool IsEnabled {
            get {
                return !(model as EffectItemViewModel).IsReadOnly;
            }
        }

        /// <summary>
        /// True only when the data model is an EffectItem whose GUID equals the pillar-box filler
        /// GUID.
        /// </summary>
        public bool IsPillarBoxFillerEffect {
            get {
                return model.DataModel is EffectItem && 
                    (model.DataModel as EffectItem).NeeGuid == EffectGuids.PillarBoxFiller;
            }
        }

        /// <summary>
        /// 当前时间，用于计算关键帧.
        /// </summary>
        public long CurrentTime {
            // The time is stored on the parent PropertyManager, so every item whose Parent is that
            // manager reads and writes the same value.
            get {
                return (this.Parent as PropertyManager).CurrentTime;
            }
            // After storing the value the keyframe flags are re-raised, because they all depend on
            // the current time.
            set {
                (this.Parent as PropertyManager).CurrentTime = value;
                UpdataKeyFrameStatus();
            }
        }

        /// <summary>
        /// 是否是基础属性/可移动、可缩放.
        /// </summary>
        public bool IsBaseEffect {
            get {
                return (model as EffectItemViewModel).IsBaseEffect;
            }
        }

        /// <summary>
        /// 指定属性是否支持关键帧.
        /// </summary>
        public bool IsKeyFrameSupport {
            // Tilt-shift effects report no keyframe support whatever the model says; for other
            // effects the model decides.
            get {
                if (EffectGuids.IsTiltShift((model as EffectItemViewModel).AssetID.EffectAsset.NeeGuid)) {
                    return false;
                }
                return (model as EffectItemViewModel).IsKeyFrameSupport;
            }
        }

        /// <summary>
        /// 资产类型.
        /// </summary>
        public AssetType AssetType {
            get {
                return (model as EffectItemViewModel).AssetType;
            }
        }

        /// <summary>
        /// 当前Effect类型.
        /// </summary>
        public EffectType EffectType {
            get {
                return (model as EffectItemViewModel).EffectType;
            }
        }

        /// <summary>
        /// 当前所支持的属性的关键帧动画类型.
        /// </summary>
        public InterpolateMethod SupportedInterpolateMethods {
            get {
                return (model as EffectItemViewModel).SupportedInterpolateMethods;
            }
        }

        /// <summary>
        /// 当前所支持的属性的关键帧动画类型.
        /// </summary>
        public InterpolateMethod InterpolateMethod {
            // Reads and writes go straight to the model; there is no local copy.
            get {
                return (model as EffectItemViewModel).InterpolateMethod;
            }
            // Same pattern as IsKeyFrameEnable: no-op when unchanged, a plain history entry for
            // audio, and for other effects an undo unit over the effect's time range.
            // NotifyStartPropertyChange runs after History.Start and before the value is assigned,
            // and the keyframe flags are not refreshed afterwards.
            set {
                if (value != InterpolateMethod) {
                    if ((model as EffectItemViewModel).AssetType == AssetType.Asset_Effect_Audio) {
                        History.Start("InterpolateMethod");
                    }
                    else {
                        History.Start(
                            "InterpolateMethod",
                            new ActionUndoUnit<TimelineRange>(
                            EditingViewSolution.OnEffectPropertiesChanged,
                            new TimelineRange((model as EffectItemViewModel).StartTime, (model as EffectItemViewModel).Duration)));
                    }
                    NotifyStartPropertyChange();
                    (model as EffectItemViewModel).InterpolateMethod = value;
                    History.Commit();
                }
            }
        }

        /// <summary>
        /// 关键帧是否受限.
        /// </summary>
        public bool IsKeyFrameLimited {
            get {
                return (model as EffectItemViewModel).IsKeyFrameLimited;
            }
        }

        /// <summary>
        /// Gives the nested commands access to the wrapped model, which is otherwise reached only
        /// through the inherited model field.
        /// </summary>
        internal VisualItemViewModel Item {
            get {
                return model;
            }
        }


        #region IsExpanded
        public override bool IsExpanded {
            // Reading this property has a side effect: while a view is attached, each read loads
            // either the expanded or the normal resources, chosen by the model's expansion state.
            get {
                // 扩展资源的加载
                if (view != null) {
                    if ((model as EffectItemViewModel).IsPropertyExpanded) {
                        LoadExpandResource();
                    }
                    else {
                        LoadNormalResource();
                    }
                }
                return (model as EffectItemViewModel).IsPropertyExpanded;

            }
            // The state is stored on the model; IsExpanded is raised here only when the value
            // actually changes.
            set {
                if ((model as EffectItemViewModel).IsPropertyExpanded != value) {
                    (model as EffectItemViewModel).IsPropertyExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }
        #endregion

        public System.Guid ID {
            get { return (model as EffectItemViewModel).ID; }
        }

        #region Bezier支持
        /// <summary>
        /// 当前属性是否支持Bezier方式的路径槽值
        /// </summary>
        public bool IsBezierMethodSupport {
            // These four flags are dependency properties written once in the constructor from
            // SupportedInterpolateMethods; they are not updated if the supported methods change
            // later.
            get { return (bool)GetValue(IsBezierMethodSupportProperty); }
            set { SetValue(IsBezierMethodSupportProperty, value); }
        }

        /// <summary>
        /// 线性是否可见
        /// </summary>
        public bool IsLinearMethodSupport {
            get { return (bool)GetValue(IsLinearMethodSupportProperty); }
            set { SetValue(IsLinearMethodSupportProperty, value); }
        }
        /// <summary>
        /// 跳转是否可见
        /// </summary>
        public bool IsJumpMethodSupport {
            get { return (bool)GetValue(IsJumpMethodSupportProperty); }
            set { SetValue(IsJumpMethodSupportProperty, value); }
        }
        /// <summary>
        /// 支持的插值方式是否只有一种
        /// </summary>
        public bool IsOnlySupportOneMethod {
            get { return (bool)GetValue(IsOnlySupportOneMethodProperty); }
            set { SetValue(IsOnlySupportOneMethodProperty, value); }
        }

        /// <summary>
        /// The registered defaults (true for the three methods, false for the single-method flag)
        /// apply only until the constructor overwrites them.
        /// </summary>
        public static readonly DependencyProperty IsBezierMethodSupportProperty =
            DependencyProperty.Register("IsBezierMethodSupport", typeof(bool), typeof(PropertyEffectItemViewModel),
            new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsLinearMethodSupportProperty =
            DependencyProperty.Register("IsLinearMethodSupport", typeof(bool), typeof(PropertyEffectItemViewModel),
            new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsJumpMethodSupportProperty =
            DependencyProperty.Register("IsJumpMethodSupport", typeof(bool), typeof(PropertyEffectItemViewModel),
            new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsOnlySupportOneMethodProperty =
            DependencyProperty.Register("IsOnlySupportOneMethod", typeof(bool), typeof(PropertyEffectItemViewModel),
            new UIPropertyMetadata(false));
        #endregion

        /// <summary>
        /// On disposal, the model subscription is removed and every non-null child is disposed.
        /// Each child is cast to PropertyBaseViewModel, which is the type the constructor adds to
        /// Children.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                model.PropertyChanged -= OnEffectItemViewModelPropertyChanged;

                if (Children != null)
                {
                    foreach (PropertyBaseViewModel child in Children)
                    {
                        if (child != null)
                            child.Dispose();
                    }
                }
                 
            }
            // The base class is disposed after this class's own cleanup.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Looks up controls in the view by name and skips any that are not found. The checkbox
        /// gets the upgrade-prompt handler, and each toggle button gets a preview mouse-down
        /// handler.
        /// </summary>
        protected override void OnLoaded(object sender) {
            base.OnLoaded(sender);
            if (view != null) {
                LicensableCheckBox keyFrameEnableCheckBox = view.FindName("KeyFrameEnableCheckBox") as LicensableCheckBox;
                if (keyFrameEnableCheckBox != null) {
                    keyFrameEnableCheckBox.TriggerUpgrade += new RoutedEventHandler(keyFrameEnableCheckBox_TriggerUpgrade);
                }
                //绑定按钮事件
                System.Windows.Controls.Primitives.ToggleButton BezierButton = view.FindName("BezierInterpolationMethodButton") as System.Windows.Controls.Primitives.ToggleButton;
                if (BezierButton != null) {
                    BezierButton.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(toggleButtonKeyframeHandling_PreviewMouseLeftButtonDown);
                }
                System.Windows.Controls.Primitives.ToggleButton LinearButton = view.FindName("LinearInterpolationMethodButton") as System.Windows.Controls.Primitives.ToggleButton;
                if (LinearButton != null) {
                    LinearButton.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(toggleButtonKeyframeHandling_PreviewMouseLeftButtonDown);
                }
                System.Windows.Controls.Primitives.ToggleButton JumpButton = view.FindName("JumpInterpolationMethodButton") as System.Windows.Controls.Primitives.ToggleButton;
                if (JumpButton != null) {
                    JumpButton.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(toggleButtonKeyframeHandling_PreviewMouseLeftButtonDown);
                }
                System.Windows.Controls.Primitives.ToggleButton KeyframeButton = view.FindName("KeyframeButton") as System.Windows.Controls.Primitives.ToggleButton;
                if (KeyframeButton != null) {
                    KeyframeButton.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(toggleTwoStatusButtonKeyframeHandling_PreviewMouseLeftButtonDown);
                }
            }
        }

        /// <summary>
        /// Mirrors OnLoaded. The handlers are removed with fresh delegate instances, which works
        /// because delegate removal matches on target and method rather than on the instance.
        /// </summary>
        protected override void OnUnLoaded(object sender) {
            if (view != null) {
                LicensableCheckBox keyFrameEnableCheckBox = view.FindName("KeyFrameEnableCheckBox") as LicensableCheckBox;
                if (keyFrameEnableCheckBox != null) {
                    keyFrameEnableCheckBox.TriggerUpgrade -= new RoutedEventHandler(keyFrameEnableCheckBox_TriggerUpgrade);
                }
                //解除按钮事件
                System.Windows.Controls.Primitives.ToggleButton BezierButton = view.FindName("BezierInterpolationMethodButton") as System.Windows.Controls.Primitives.ToggleButton;
                if (BezierButton != null) {
                    BezierButton.PreviewMouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(toggleButtonKeyframeHandling_PreviewMouseLeftButtonDown);
                }
                System.Windows.Controls.Primitives.ToggleButton LinearButton = view.FindName("LinearInterpolationMethodButton") as System.Windows.Controls.Primitives.ToggleButton;
                if (LinearButton != null) {
                    LinearButton.PreviewMouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(toggleButtonKeyframeHandling_PreviewMouseLeftButtonDown);
                }
                System.Windows.Controls.Primitives.ToggleButton JumpButton = view.FindName("JumpInterpolationMethodButton") as System.Windows.Controls.Primitives.ToggleButton;
                if (JumpButton != null) {
                    JumpButton.PreviewMouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(toggleButtonKeyframeHandling_PreviewMouseLeftButtonDown);

                }
                System.Windows.Controls.Primitives.ToggleButton KeyframeButton = view.FindName("KeyframeButton") as System.Windows.Controls.Primitives.ToggleButton;
                if (KeyframeButton != null) {
                    KeyframeButton.PreviewMouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(toggleTwoStatusButtonKeyframeHandling_PreviewMouseLeftButtonDown);
                }
            }

            // The base class is unloaded only after the handlers are detached.
            base.OnUnLoaded(sender);
        }

        /// <summary>
        /// Setting Handled in this preview handler stops the click before the button toggles
        /// whenever the license check fails. Color effects are checked against the keyframe-support
        /// limit and all other effects against the keyframe-path limit, while easy mode skips both
        /// checks. A sender that is not a ToggleButton throws.
        /// </summary>
        protected virtual void toggleTwoStatusButtonKeyframeHandling_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            var toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;
            if (toggleButton == null)
                throw new System.NotSupportedException("sender must be ToggleButton control!");
            if (!EditingViewSolution.EditViewModel.IsEasyModeView) {
                if (this.EffectType == EffectType.EffectType_Color) {
                    if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LimitaitonID_KeyframeSupport, false, true) <= 0) {
                        e.Handled = true;
                        return;
                    }
                }
                else {
                    if (LicenseHelper.GetLimitationValue(LicenseLimitationId.LimitationID_KeyframePath, false, true) <= 0) {
                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the keyframe-path license message only when the model reports keyframes as
        /// limited; otherwise the upgrade trigger does nothing.
        /// </summary>
        private void keyFrameEnableCheckBox_TriggerUpgrade(object sender, RoutedEventArgs e) {
            if (this.IsKeyFrameLimited) {
                LicenseHelper.ShowLimitationMessage(
                    LicenseLimitationId.LimitationID_KeyframePath, IntPtr.Zero);
            }
        }

        /// <summary>
        /// 响应Effect数据模型属性变化.
        /// </summary>
        private void OnEffectItemViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Re-raises model changes on this view model. The model's expansion name is mapped to
            // IsExpanded, a keyframe-point change refreshes the four derived keyframe flags, and
            // every other name is forwarded unchanged, which works because the wrapper properties
            // share their names with the model.
            switch (e.PropertyName) {
                case "IsPropertyExpanded":
                    OnPropertyChanged("IsExpanded");
                    break;
                case "IsKeyFramePoint":
                    UpdataKeyFrameStatus();
                    break;
                default:
                    OnPropertyChanged(e.PropertyName);
                    break;
            }
        }

    }

}
