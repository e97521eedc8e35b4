/*
 * Holds the top and bottom colors and the angle of a gradient, together with the selection state
 * for eight preset angles shown by a picker. Changes on the two ColorValueViewModel children are
 * raised again from this object, with "SelectedColor" renamed to TopColor or BottomColor.
 * Selecting a preset index sets Angle and switches both fill modes to Gradient. The private store,
 * hover and restore commands let a hover change the angle and the current fill mode and then put
 * back the stored index and the original mode. The fromInner flag marks changes made by code, so
 * that they do not set ClickApplied and so that Angle works out the index again.
 */
using System;
using System.Collections.Generic;

using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    public sealed class GradientColorViewModel : Common.ViewModelBase, IRealTimeApply
    {
        #region Fields

        /// <summary>
        /// Eight angles in 45-degree steps. Each position lines up with the tooltip list built in
        /// the constructor, so index 2 is 90 and pairs with EditingUIGradientDownToolTip.
        /// </summary>
        private List<Double> _defaultAngleList = new List<Double> { 0, 45, 90, 135, 180, 225, 270, 315 };
        private List<String> _defaultAngleToolTipList;
        private double _angle;
        private ColorValueViewModel _topColor;
        private ColorValueViewModel _bottomColor;

        /// <summary>
        /// When this is false, SelectedAngleIndex reads -1 whatever index is stored.
        /// </summary>
        private bool _isNeedCheckIndex;
        private bool isFromGradientMoreDlg;
        private int _selectedAngleIndex = -1;

        private int storeIndex = -1;
        private bool fromInner;
        /// <summary>
        /// oriFillMode is the mode that RestoreColorCommand returns to. currentFillMode is the mode
        /// now in effect, and it drives SelectedAngleIndex and CurrentFillMode.
        /// </summary>
        private TextFillMode oriFillMode = (TextFillMode)(-1);
        private TextFillMode currentFillMode = (TextFillMode)(-1);
        #endregion
        #region constructions

        public GradientColorViewModel(ColorValueViewModel topColor,
                                        ColorValueViewModel bottomColor,
                                        double angle,
                                        bool isGradient = true,
                                        TextFillMode fillMode = (TextFillMode)(-1),
                                        bool isNeedCheckIndex = false)
        {
            _isNeedCheckIndex = isNeedCheckIndex;
            _topColor = topColor;
            _bottomColor = bottomColor;
            _angle = angle;
            // IndexOf returns -1 for an angle outside the list, so an angle of 30 stores -1 and no
            // preset is selected.
            _selectedAngleIndex = DefaultAngleList.IndexOf(_angle);
            this.oriFillMode = fillMode;
            this.currentFillMode = fillMode;

            // For a gradient, the setter runs with fromInner set. For a preset angle this also
            // sets both fill modes to Gradient, and it does so without setting ClickApplied.
            if (isGradient)
            {
                fromInner = true;
                SelectedAngleIndex = DefaultAngleList.IndexOf(_angle);
                fromInner = false;
            }

            if (_topColor != null)
            { _topColor.PropertyChanged += _topColor_PropertyChanged; }
            if (_bottomColor != null)
            { _bottomColor.PropertyChanged += _bottomColor_PropertyChanged; }

            _defaultAngleToolTipList = new List<string>
            {
                NVResources.Strings.EditingUIGradientLeftToolTip,
                NVResources.Strings.EditingUIGradientTopLeftToBottomRightToolTip,
                NVResources.Strings.EditingUIGradientDownToolTip,
                NVResources.Strings.EditingUIGradientTopRightToBottomLeftToolTip,
                NVResources.Strings.EditingUIGradientRightToolTip,
                NVResources.Strings.EditingUIGradientBottomRightToTopLeftToolTip,
                NVResources.Strings.EditingUIGradientUpToolTip,
                NVResources.Strings.EditingUIGradientBottomLeftToTopRightToolTip,
            };
        }
        public bool IsFromGradientMoreDlg
        {
            get { return isFromGradientMoreDlg; }
            set { isFromGradientMoreDlg = value; }
        }
        public TextFillMode CurrentFillMode
        {
            // ShadowValueViewModel sets IsFromGradientMoreDlg while its gradient picker dialog is
            // shown, so the mode reads as Gradient during that time.
            get { return isFromGradientMoreDlg ? TextFillMode.Gradient : this.currentFillMode; }
        }
        #endregion

        #region  properties

        public ColorValueViewModel TopColor
        {
            get { return _topColor; }
            set
            {
                // Moves the PropertyChanged subscription from the old child to the new one, so
                // only the current child's changes are forwarded. Either side may be null.
                if (_topColor != null)
                { _topColor.PropertyChanged -= _topColor_PropertyChanged; }

                _topColor = value;
                if (_topColor != null)
                { _topColor.PropertyChanged += _topColor_PropertyChanged; }

                OnPropertyChanged("TopColor");
            }
        }

        public ColorValueViewModel BottomColor
        {
            get { return _bottomColor; }
            set
            {
                if (_bottomColor != null)
                { _bottomColor.PropertyChanged -= _bottomColor_PropertyChanged; }

                _bottomColor = value;

                if (_bottomColor != null)
                { _bottomColor.PropertyChanged += _bottomColor_PropertyChanged; }

                OnPropertyChanged("BottomColor");
            }
        }

        public double Angle
        {
            get { return _angle; }
            set
            {
                _angle = value;
                // Only changes made by code work out the index again. For example, 135 gives 3 and
                // 100 gives -1. An Angle set from outside leaves _selectedAngleIndex as it was.
                if (fromInner)
                {
                    _selectedAngleIndex = DefaultAngleList.IndexOf(_angle);
                }
                OnPropertyChanged("Angle");
                if (fromInner)
                {
                    OnPropertyChanged("SelectedAngleIndex");
                }
            }
        }

        public List<Double> DefaultAngleList
        {
            get { return _defaultAngleList; }
        }
        /// <summary>
        /// A negative index, which is what IndexOf returns for an unknown angle, leaves Angle
        /// unchanged.
        /// </summary>
        public void UpdateSelectedAngle(int index)
        {
            if (index >= 0)
                this.Angle = DefaultAngleList[index];
        }
        /// <summary>
        /// Stores the index, then sets Angle from the list, then optionally sets both fill modes to
        /// Gradient. It raises SelectedAngleIndex even when the value is negative, in which case
        /// nothing else changes. When the call is not driven by code, it sets ClickApplied so that
        /// ColorPresetGrid skips its next leave command.
        /// </summary>
        public void UpdateSelectedAngleIndex(int value, bool isNeedUpdateFillMode = true)
        {
            _selectedAngleIndex = value;
            if (_selectedAngleIndex >= 0)
            {
                Angle = DefaultAngleList[_selectedAngleIndex];
                if (isNeedUpdateFillMode)
                {
                    oriFillMode = currentFillMode = TextFillMode.Gradient;
                }
            }
            OnPropertyChanged("SelectedAngleIndex");
            if (!fromInner)
            {
                ClickApplied = true;
            }
        }
        public int SelectedAngleIndex
        {
            get
            {
                // Reports the stored index only when index checking is on and the current mode is
                // Gradient. With a solid fill the picker shows no selection, even if the stored
                // index is 2.
                return ((_isNeedCheckIndex && currentFillMode == TextFillMode.Gradient) ? _selectedAngleIndex : -1);
            }

            set
            {
                UpdateSelectedAngleIndex(value);
            }
        }

        public List<String> DefaultAngleToolTipList
        {
            get { return _defaultAngleToolTipList; }
        }
        #endregion

        #region ICommands

        public System.Windows.Input.ICommand IColorOverCommand
        {
            // Each read creates a new command bound to this view model.
            get { return new ColorOverCommand(this); }
        }
        public System.Windows.Input.ICommand IStoreColorCommand
        {
            get { return new StoreColorCommand(this); }
        }
        public System.Windows.Input.ICommand IRestoreColorCommand
        {
            get { return new RestoreColorCommand(this); }
        }
        #endregion
        private class StoreColorCommand : Common.ViewModelCommandBase<GradientColorViewModel>
        {
            public StoreColorCommand(GradientColorViewModel viewModel)
                : base(viewModel)
            { }
            public override void Execute(object parameter)
            {
                // currentFillMode is set to Gradient first, so the index saved through
                // SelectedAngleIndex is the stored index when index checking is on, and -1 when it
                // is off.
                this.viewModel.currentFillMode = TextFillMode.Gradient;
                this.viewModel.storeIndex = viewModel.SelectedAngleIndex;
            }
        }
        private class RestoreColorCommand : Common.ViewModelCommandBase<GradientColorViewModel>
        {
            public RestoreColorCommand(GradientColorViewModel viewModel)
                : base(viewModel)
            { }
            public override void Execute(object parameter)
            {
                // Puts the current mode back to the original and applies the stored index again
                // without changing the fill modes. fromInner keeps ClickApplied unset and makes
                // Angle work out the index again.
                this.viewModel.currentFillMode = this.viewModel.oriFillMode;
                this.viewModel.fromInner = true;
                this.viewModel.UpdateSelectedAngleIndex(this.viewModel.storeIndex, false);
                this.viewModel.fromInner = false;
            }
        }
        private class ColorOverCommand : Common.ViewModelCommandBase<GradientColorViewModel>
        {
            public ColorOverCommand(GradientColorViewModel viewModel)
                : base(viewModel)
            { }
            public override void Execute(object parameter)
            {
                // Acts only while the pointer is over the grid. The parameter is expected to be a
                // boxed double. The angle is changed, but the stored index is not, because
                // fromInner is false here. A value outside the list gives -1, and the angle stays
                // as it was.
                if (viewModel.MouseEntered)
                {
                    viewModel.currentFillMode = TextFillMode.Gradient;
                    int index = this.viewModel.DefaultAngleList.IndexOf((double)parameter);
                    viewModel.UpdateSelectedAngle(index);
                }
            }
        }
        #region method

        public void RefreshUI()
        {
            // Raises only TopColor. A listener such as ShadowValueViewModel treats that as a color
            // change and copies both colors and the angle to its parent.
            this.OnPropertyChanged("TopColor");
        }

        public void CopyFrom(GradientColorViewModel color)
        {
            // Takes the source's CurrentFillMode, so a source with IsFromGradientMoreDlg set gives
            // Gradient. The color children are shared and not copied, and the subscriptions move
            // to them. The stored index is finally overwritten with the source's reported index,
            // which is -1 when the source hides its index.
            this.currentFillMode = this.oriFillMode = color.CurrentFillMode;
            this.IsFromGradientMoreDlg = color.IsFromGradientMoreDlg;
            this.TopColor = color.TopColor;
            this.BottomColor = color.BottomColor;
            this.fromInner = true;
            this.Angle = color.Angle;
            this.fromInner = false;
            this._selectedAngleIndex = color.SelectedAngleIndex;
         }
        #endregion
        #region privates
        private void _topColor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // "SelectedColor" is raised again as TopColor, and any other name is raised again
            // unchanged from this object.
            if (e.PropertyName == "SelectedColor")
            {
                OnPropertyChanged("TopColor");
            }
            else
            {
                OnPropertyChanged(e.PropertyName);
            }
        }

        private void _bottomColor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedColor")
            {
                OnPropertyChanged("BottomColor");
            }
            else
            {
                OnPropertyChanged(e.PropertyName);
            }
        }
        #endregion

        /// <summary>
        /// These flags are shared with ColorPresetGrid through IRealTimeApply. MouseEntered gates
        /// ColorOverCommand, and ClickApplied makes the grid skip one leave command.
        /// </summary>
        public bool ClickApplied { get; set; }
        public bool MouseEntered { get; set; }
    }
}
