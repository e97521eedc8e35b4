/*
 * Holds one colour as a packed uint and exposes it to WPF bindings as a Media Color through
 * SelectedColor, along with preset brushes and commands for choosing, previewing, applying and
 * cancelling a colour. A preview overwrites the live colour, so the colour and fill mode are first
 * saved with RememberOriginalColors and later rolled back with ResetColor; the store command and
 * the picker dialog both do the saving. When built with a font property view model it also tracks
 * a text fill mode, which is forced to Pure when a solid colour is applied or chosen from the
 * presets. The picker window's PickingColor, PickedColor and AdjustingColor each ignore their
 * first assignment after the dialog command clears their flags.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.EditingUI
{
    public sealed class ColorValueViewModel : TreeViewItemViewModel, IRealTimeApply
    {
        private FontPropertyViewModel _fontPropertyViewModel;
        private bool _isOutlineViewModel;
        private bool _isShadowViewModel;

        private bool _isPersetColorsPopUp;

        /// <summary>
        /// The committed colour, kept in the int form that ColorTranslator converts to and from a
        /// Media Color.
        /// </summary>
        public uint _color;
        /// <summary>
        /// Assigned only in the constructor, so DefaultValue keeps reporting the starting colour
        /// after any edits.
        /// </summary>
        private uint _defaultColor;
        private bool _isColorPicking;

        /// <summary>
        /// Raised only while the AdjustingColor setter runs; while it is true, SelectedColor reads
        /// back the saved original colour instead of the live one.
        /// </summary>
        private bool isShowPickingColor = false;
        /// <summary>
        /// Each of these three flags swallows the first value set on its colour property; the
        /// picker command clears all three before every dialog.
        /// </summary>
        private bool isPickingColorSettingStart = false;
        private bool isPickedColorSettingStart = false;
        private bool isAdjustingColorSettingStart = false;

        private History _history;
        private bool isOnlyShowPureColor = false;

        /// <summary>
        /// The constructor parses each hex string with ColorConverter into a brush, in the same
        /// order, so an entry it cannot parse throws during construction.
        /// </summary>
        private List<string> colorStrings = new List<string>() { "#FFFFFF", "#000000", "#F23030", "#0000FF", "#00E500", "#FFFF00", "#FF6600", "#00CCCC", "#FF3385", "#B26B00", "#E5E5E5", "#666666", "#991F1F", "#000099", "#006600", "#997A00", "#993D00", "#336666", "#991F4F", "#593500", "#CCCCCC", "#4B4C4D", "#CC2929", "#0000CC", "#009900", "#CCA300", "#CC5200", "#009999", "#CC296A", "#8C5400", "#B2B2B2", "#332E33", "#FF3333", "#3333FF", "#00CC00", "#FFE533", "#FFA640", "#00CCCC", "#FF3399", "#CCA329", "#999599", "#1A1A1A", "#FF8080", "#8080FF", "#66FF66", "#FFFF66", "#FFB280", "#66FFDC", "#FF66CC", "#E5B75C", "#808080", "#000000", "#FFCCCC", "#CCCCFF", "#99FF99", "#FFFFB2", "#FFD9B2", "#99FFCC", "#FFB2E5", "#F2DA91" };
        private List<SolidColorBrush> _presetColors = new List<SolidColorBrush>();
        private Color _pickingColor = Colors.Black;
        private Color _pickedColor = Colors.Black;

        private Color _originalSelectedColor = Colors.Black;
        private Color _adjustingColor = Colors.Black;
        /// <summary>
        /// Receives writes to SelectedColor while IsColorPicking is on, so picking leaves _color
        /// untouched.
        /// </summary>
        private Color penPickingColor = Colors.Black;

        /// <summary>
        /// -1 marks that no fill mode was read, which stays so without a font property view model;
        /// oriFillMode is what ResetColor returns to, currentFillMode is what the view reads.
        /// </summary>
        private TextFillMode oriFillMode = (TextFillMode)(-1);
        private TextFillMode currentFillMode = (TextFillMode)(-1);

        public ColorValueViewModel(uint color, TextPropertyViewModel propertyItem,
            FontPropertyViewModel fontPropertyViewModel = null, bool isOutlineViewModel = false, bool isShadowViewModel = false)
            : base(propertyItem)
        {
            this._fontPropertyViewModel = fontPropertyViewModel;
            this._isOutlineViewModel = isOutlineViewModel;
            this._isShadowViewModel = isShadowViewModel;

            if (_fontPropertyViewModel != null)
            {
                if (_isShadowViewModel)
                {
                    // A shadow colour reads the shadow fill mode; the other two cases read either
                    // the outline or the text fill mode.
                    oriFillMode = _fontPropertyViewModel.ShadowFillMode;
                }
                else
                {
                    oriFillMode = currentFillMode = _isOutlineViewModel ? _fontPropertyViewModel.OutlineFillMode : _fontPropertyViewModel.FillMode;
                }
            }

            //设置初始颜色
            this._color = color;
            this._defaultColor = this._color;
            //获得预设颜色，并转换为color           
            foreach (string colorString in colorStrings)
            {
                // Brushes are built per instance, so each view model owns its own preset list.
                var presetColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorString));
                _presetColors.Add(presetColor);
            }
        }

        public bool IsOnlyShowPureColor
        {
            set
            {
                isOnlyShowPureColor = value;
            }
            get
            {
                return isOnlyShowPureColor;
            }
        }

        /// <summary>
        /// True only when a font property view model was given; the picker and cancel commands use
        /// it to decide whether to switch IsOnlyShowPureColor.
        /// </summary>
        public bool IsNeedStoreData
        {
            get
            {
                return _fontPropertyViewModel != null;
            }
        }

        /// <summary>
        /// While the picker restricts the view to solid colours this reports Pure whatever is
        /// stored; otherwise it can return the -1 marker when no fill mode was read.
        /// </summary>
        public TextFillMode CurrentFillMode
        {
            get
            {
                if (isOnlyShowPureColor)
                {
                    return TextFillMode.Pure;
                }
                return currentFillMode;
            }
        }

        /// <summary>
        /// Both flags are false when the parent is not a TextPropertyViewModel.
        /// </summary>
        public bool IsHideShadowText
        {
            get
            {
                return this.Parent is TextPropertyViewModel && (this.Parent as TextPropertyViewModel).IsHideShadowText;
            }
        }

        public bool IsMultiLine
        {
            get
            {
                return this.Parent is TextPropertyViewModel && (this.Parent as TextPropertyViewModel).IsMultiLine;
            }
        }

        public Color SelectedColor
        {
            // Read priority: the saved original while an AdjustingColor change runs, then the pen
            // colour while picking, and only otherwise the committed _color.
            get
            {
                if (isShowPickingColor)
                {
                    return this._originalSelectedColor;
                }
                if (IsColorPicking)
                {
                    return this.penPickingColor;
                }

                return ColorTranslator.TranslateWin32ColorToMediaColor((int)this._color);
            }
            set
            {
                // Outside picking a write commits to _color; while picking it only updates
                // penPickingColor. Both paths raise the SelectedColor change.
                if (!IsColorPicking)
                {
                    this._color = (uint)ColorTranslator.TranslateMediaColorToWin32Color(value);
                    OnPropertyChanged("SelectedColor");
                }
                else
                {
                    penPickingColor = value;
                    OnPropertyChanged("SelectedColor");
                }
            }
        }
        public Color DefaultValue
        {
            get
            {
                return ColorTranslator.TranslateWin32ColorToMediaColor((int)this._defaultColor);
            }
        }

        public List<SolidColorBrush> PresetColors
        {
            get
            {
                return this._presetColors;
            }
        }

        public History History
        {
            get { return _history; }
            private set
            {
                _history = value;
            }
        }

        public bool IsPersetColorsPopUp
        {
            set
            {
                _isPersetColorsPopUp = value;
                OnPropertyChanged("IsPersetColorsPopUp");
            }
            get
            {
                return this._isPersetColorsPopUp;
            }
        }

        public Color PickingColor
        {
            private get
            {
                return this._pickingColor;
            }
            set
            {
                _pickingColor = value;
                // The first value after the flag is cleared is only stored; the second and later
                // values are also written to SelectedColor.
                if (isPickingColorSettingStart)
                {
                    this.SelectedColor = _pickingColor;
                }
                else
                {
                    isPickingColorSettingStart = true;
                }
            }
        }

        public Color PickedColor
        {
            private get
            {
                return this._pickedColor;
            }
            set
            {
                _pickedColor = value;
                // Same first-value rule as PickingColor, with its own flag.
                if(isPickedColorSettingStart)
                {
                    this.SelectedColor = _pickedColor;
                }
                else
                {
                    isPickedColorSettingStart = true;
                }                
            }
        }

        public bool IsColorPicking
        {
            private get
            {
                return this._isColorPicking;
            }
            set
            {
                _isColorPicking = value;
                OnPropertyChanged("Value");
            }
        }

        public Color AdjustingColor
        {
            private get
            {
                return this._adjustingColor;
            }
            set
            {
                _adjustingColor = value;
                // The flag is up around the write, so any read of SelectedColor during its change
                // notification returns _originalSelectedColor; the new colour is still written to
                // _color, or to the pen colour while picking.
                isShowPickingColor = true;
                if (isAdjustingColorSettingStart)
                {
                    this.SelectedColor = _adjustingColor;
                }
                else
                {
                    isAdjustingColorSettingStart = true;
                }                
                isShowPickingColor = false;
            }
        }

        /// <summary>
        /// Saves the fill mode, when one is tracked, and the committed colour so ResetColor can
        /// undo later previews; it has to run before a preview starts.
        /// </summary>
        internal void RememberOriginalColors()
        {
            if (_fontPropertyViewModel != null)
            {
                if (_isShadowViewModel)
                {
                    currentFillMode = oriFillMode = _fontPropertyViewModel.ShadowFillMode;
                }
                else
                {
                    currentFillMode = oriFillMode = _isOutlineViewModel ? _fontPropertyViewModel.OutlineFillMode : _fontPropertyViewModel.FillMode;
                }
            }
            // Read from _color, not SelectedColor, so a pen colour set during picking is not
            // saved.
            this._originalSelectedColor = ColorTranslator.TranslateWin32ColorToMediaColor((int)this._color);
        }

        internal void ResetColor()
        {
            // Restores what RememberOriginalColors saved; if that never ran, the colour falls back
            // to the field's initial Black. The write goes through the setter, so while picking it
            // lands in the pen colour.
            currentFillMode = oriFillMode;
            this.SelectedColor = this._originalSelectedColor;
        }

        internal void ApplyFillMode()
        {
            // Setting both modes makes Pure stick: a later ResetColor keeps Pure.
            oriFillMode = currentFillMode = TextFillMode.Pure;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// ColorSelectCommand sets this to true; nothing in this class sets it back.
        /// </summary>
        public bool ClickApplied
        {
            set;
            get;
        }

        /// <summary>
        /// ColorOverCommand previews only while this is true; this class never sets it.
        /// </summary>
        public bool MouseEntered
        {
            set;
            get;
        }

        /// <summary>
        /// Each get builds a new command bound to this view model.
        /// </summary>
        public ICommand IColorSelectCommand
        {
            get
            {
                return new ColorSelectCommand(this);
            }
        }

        public ICommand IColorOverCommand
        {
            get
            {
                return new ColorOverCommand(this);
            }
        }

        public ICommand IStoreColorCommand
        {
            get
            {
                return new StoreColorCommand(this);
            }
        }

        public ICommand IRestoreColorCommand
        {
            get
            {
                return new RestoreColorCommand(this);
            }
        }

        public ICommand IOpenColorPickerDialogCommand
        {
            get {
                return new OpenColorPickerDialogCommand(this);
            }
        }

        public ICommand IApplyColorCommand
        {
            get
            {
                return new ApplyColorCommand(this);
            }
        }

        public ICommand ICancelColorApplyCommand
        {
            get
            {
                return new CancelColorApplyCommand(this);
            }
        }

        private class ApplyColorCommand : ViewModelCommandBase<ColorValueViewModel>
        {
            public ApplyColorCommand(ColorValueViewModel viewModel)
                : base(viewModel)
            {
            }

            public override void Execute(object parameter)
            {
                // The parameter must be a boxed Color; any other type throws InvalidCastException.
                var selectedColor = (Color)parameter;

                // The fill mode is made Pure before the colour is written, so a later cancel does
                // not bring back the previous fill mode.
                viewModel.ApplyFillMode();

                viewModel.SelectedColor = selectedColor;
            }
        }

        private class ColorSelectCommand : ViewModelCommandBase<ColorValueViewModel>
        {
            public ColorSelectCommand(ColorValueViewModel viewModel)
                : base(viewModel)
            {
            }

            public override void Execute(object parameter)
            {
                // Expects a SolidColorBrush, like the entries in PresetColors.
                var selectedColor = (SolidColorBrush)parameter;

                // Both modes become Pure, so this choice survives a later ResetColor, unlike a
                // hover preview.
                viewModel.currentFillMode = viewModel.oriFillMode = TextFillMode.Pure;

                viewModel.SelectedColor = selectedColor.Color;

                viewModel.IsPersetColorsPopUp = false;

                viewModel.ClickApplied = true;
            }
        }

        private class StoreColorCommand : ViewModelCommandBase<ColorValueViewModel>
        {
            public StoreColorCommand(ColorValueViewModel viewModel)
                : base(viewModel)
            {
            }

            public override void Execute(object parameter)
            {
                viewModel.RememberOriginalColors();
            }
        }

        private class RestoreColorCommand : ViewModelCommandBase<ColorValueViewModel>
        {
            public RestoreColorCommand(ColorValueViewModel viewModel)
                : base(viewModel)
            {
            }

            public override void Execute(object parameter)
            {
                viewModel.ResetColor();
            }
        }

        private class ColorOverCommand : ViewModelCommandBase<ColorValueViewModel>
        {
            public ColorOverCommand(ColorValueViewModel viewModel)
                : base(viewModel)
            {
            }

            public override void Execute(object parameter)
            {
                if (viewModel.MouseEntered)
                {
                    // Only the current mode changes, so ResetColor restores the earlier fill mode
                    // together with the colour.
                    viewModel.currentFillMode = TextFillMode.Pure;
                    var selectedColor = (SolidColorBrush)parameter;
                    viewModel.SelectedColor = selectedColor.Color;
                }
            }
        }

        //事件处理类，负责打开颜色选取框窗口
        private class OpenColorPickerDialogCommand : ViewModelCommandBase<ColorValueViewModel>
        {
            public OpenColorPickerDialogCommand(ColorValueViewModel viewModel)
                : base(viewModel)
            {
                
            }
            public override void Execute(object parameter)
            {
                //create new color picker window frame
                SelleVan.EditingUI.ColorPickerWindow colorPickerWindow = new SelleVan.EditingUI.ColorPickerWindow();
                // Instances that track a fill mode show only solid colours while the dialog is
                // open.
                if (viewModel.IsNeedStoreData)
                {
                    viewModel.IsOnlyShowPureColor = true;
                }
                // Each new window's bindings push their first colours again, so those are
                // skipped again.
                viewModel.isPickingColorSettingStart = false;
                viewModel.isPickedColorSettingStart = false;
                viewModel.isAdjustingColorSettingStart = false;
                colorPickerWindow.DataContext = viewModel;

                //store origion color to ColorValueViewModel

                viewModel.RememberOriginalColors();

                //show color picker window
                colorPickerWindow.ShowDialog();

                // ShowDialog blocks until the window closes, so the solid-only view is turned off
                // however the window was closed.
                if (viewModel.IsNeedStoreData)
                {
                    viewModel.IsOnlyShowPureColor = false;
                }
            }
        }

        private class CancelColorApplyCommand : ViewModelCommandBase<ColorValueViewModel>
        {
            public CancelColorApplyCommand(ColorValueViewModel viewModel)
                : base(viewModel)
            {
            }

            public override void Execute(object parameter)
            {
                // Turns off the solid-only view, then rolls the colour and fill mode back to the
                // last saved values.
                if (viewModel.IsNeedStoreData)
                {
                    viewModel.IsOnlyShowPureColor = false;
                }
                viewModel.ResetColor();
            }
        }
    }
}
