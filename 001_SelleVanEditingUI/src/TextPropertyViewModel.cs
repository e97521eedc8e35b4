/*
 * Presents a text effect's properties to the editor UI and writes user edits back to the
 * `FXPropertyText` model held in the inherited `model` field. Getters convert model units to
 * display units: fractions become percentages, the angle goes through `AnglePropertyHelper`, and
 * colours go through `ColorTranslator`. Setters reverse those conversions and wrap each change in
 * an undo action on `History`, opened with `Start` and closed with `Commit`. When a value-editor
 * drag is running, or a text box has focus, the event handlers open one action for the whole
 * gesture. The setters then skip their own `Start`/`Commit`, so the gesture becomes a single undo
 * step. `OnDataTypeUILoaded` and `OnDataTypeUIUnLoaded` attach and detach those handlers on the
 * named controls of the loaded template.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SelleVan.Editing;
using SelleVan.Common;

using FontStyles = System.Windows.FontStyles;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.EditingUI
{
    public sealed class TextPropertyViewModel : PropertyBaseViewModel
    {
        /// <summary>
        /// Scale between the model's fractional values and the percentages shown in the UI: a model
        /// value of 0.35 is shown as 35, and an entered 35 is stored as 0.35.
        /// </summary>
        private const double PERCENT                        = 100.0;

        /// <summary>
        /// True from the first focus event of a text box until the matching lost-focus handler
        /// commits the undo action.
        /// </summary>
        private bool                                        _isEditing  = false;

        /// <summary>
        /// Cached colour view models, rebuilt by the `ShadowColor` and `OutlineColor` getters
        /// whenever the model's colour no longer matches the cached `_color`.
        /// </summary>
        private ColorValueViewModel                         _shadowColor;
        private ColorValueViewModel                         _outlineColor;
        private readonly double PerRadianDegree = 180 / Math.PI;
        private readonly double TwoPIValue = 2 * Math.PI;

        #region constructor
        public TextPropertyViewModel(FXPropertyText property, TreeViewItemViewModel propertyEffectItem) : base(property, propertyEffectItem)
        {
        }
        #endregion
       
        #region property change event handler
        /// <summary>
        /// Fires when the cached shadow colour view model changes. Only a `SelectedColor` change is
        /// acted on: it re-enters the `ShadowColor` setter with the same instance, which writes its
        /// `_color` to the model as a new undo action.
        /// </summary>
        private void _shadowColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ColorValueViewModel color = sender as ColorValueViewModel;
            if (color == null) return;

            switch (e.PropertyName)
            {
                case "SelectedColor":
                    this.ShadowColor = color;
                    break;
            }
        }
        /// <summary>
        /// Counterpart of `_shadowColor_PropertyChanged` for the outline colour. A `SelectedColor`
        /// change routes through the `OutlineColor` setter and becomes its own undo action.
        /// </summary>
        private void _outlineColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ColorValueViewModel color = sender as ColorValueViewModel;
            if (color == null) return;

            switch (e.PropertyName)
            {
                case "SelectedColor":
                    this.OutlineColor = color;
                    break;
            }
        }
        #endregion
        #region properties
        /// <summary>
        /// Text content of the effect. The setter opens no undo action of its own: while a text box
        /// has focus, `textTextBox_GotFocus` has already opened the action that records these
        /// writes.
        /// </summary>
        public string Value
        {
            get
            {
                return (model as FXPropertyText).Value;
            }
            set
            {
                // An unchanged string is not written back to the model.
                if (Value != value)
                {
                    (model as FXPropertyText).Value = value;
                }
            }
        }

        /// <summary>
        /// The setter writes only when the font name, size or style differs. It records no undo
        /// step itself; `fontButton_Click` wraps it together with `Color` in one action.
        /// </summary>
        public FXFontInfo FontInfo
        {
            get
            {
                return (model as FXPropertyText).FontInfo;
            }
            set
            {
                if(FontInfo.fontName != value.fontName || 
                    FontInfo.fontSize != value.fontSize || 
                    FontInfo.fontStyle != value.fontStyle)
                    (model as FXPropertyText).FontInfo = value;
            }
        }

        /// <summary>
        /// Text colour. The model keeps it as a `uint`, which is cast to `int` and translated to a
        /// `System.Drawing.Color`; the setter does the reverse and writes only on a real change.
        /// </summary>
        public System.Drawing.Color Color
        {
            get
            {                
                return ColorTranslator.TranslateWin32ColorToDrawingColor((int)(model as FXPropertyText).Color);
            }
            set
            {
                if (Color != value)
                {
                    (model as FXPropertyText).Color = (uint)ColorTranslator.TranslateDrawingColorToWin32Color(value);
                }
            }
        }

        public bool IsMultiLine
        {
            get
            {
                return (model as FXPropertyText).IsMultiLine;
            }
        }

        /// <summary>
        /// Returns the cached view model while its `_color` still equals the model's shadow colour.
        /// Otherwise the stale instance is unsubscribed and disposed, and a fresh one is built from
        /// the model and subscribed.
        /// </summary>
        public ColorValueViewModel ShadowColor
        {
            get
            {
                if (_shadowColor != null)
                {
                    if ((model as FXPropertyText).ShadowColor != _shadowColor._color)
                    {
                        //Release the ViewModel if we need to reinitalize it
                        _shadowColor.PropertyChanged -= new PropertyChangedEventHandler(_shadowColor_PropertyChanged);
                        _shadowColor.Dispose();
                    }
                    else
                    {
                        return _shadowColor;
                    }
                }

                
                _shadowColor = new ColorValueViewModel((model as FXPropertyText).ShadowColor, this);
                _shadowColor.PropertyChanged += new PropertyChangedEventHandler(_shadowColor_PropertyChanged);

                return _shadowColor;
            }
            // The setter has no equality check or `isPartOfAction` test, so every assignment
            // creates its own undo action. The cache is replaced before the model is written, so
            // the next getter call finds matching colours and reuses `value`.
            set
            {
                //Start a new atomic undo action, then start recording the 
                //property change
                this.History.Start("ShadowColor", this.GetEffectPropertiesChangedAction(), true);
                _shadowColor = value;
                NotifyStartPropertyChange();

                (model as FXPropertyText).ShadowColor = _shadowColor._color;
                this.History.Commit();
            }
        }

        /// <summary>
        /// Same caching and rebuild scheme as `ShadowColor`, keyed on the model's outline colour.
        /// </summary>
        public ColorValueViewModel OutlineColor
        {
            get
            {
                if (_outlineColor != null)
                {
                    if ((model as FXPropertyText).OutlineColor != _outlineColor._color)
                    {
                        //Release the ViewModel if we need to reinitalize it
                        _outlineColor.PropertyChanged -= new PropertyChangedEventHandler(_outlineColor_PropertyChanged);
                        _outlineColor.Dispose();
                    }
                    else
                    {
                        return _outlineColor;
                    }
                }


                _outlineColor = new ColorValueViewModel((model as FXPropertyText).OutlineColor, this);
                _outlineColor.PropertyChanged += new PropertyChangedEventHandler(_outlineColor_PropertyChanged);

                return _outlineColor;
            }
            // As with `ShadowColor`, every assignment is recorded as a separate undo action.
            set
            {
                //Start a new atomic undo action, then start recording the 
                //property change
                this.History.Start("OutlineColor", this.GetEffectPropertiesChangedAction(), true);
                _outlineColor = value;
                NotifyStartPropertyChange();

                (model as FXPropertyText).OutlineColor = _outlineColor._color;
                this.History.Commit();
            }
        }

        /// <summary>
        /// The UI works in whatever angle unit `AnglePropertyHelper.ConvertToUIAngle` returns. The
        /// comparison below is done in those units, and the value is converted back before it is
        /// stored.
        /// </summary>
        public double ShadowAngle
        {
            get
            {
                return AnglePropertyHelper.ConvertToUIAngle((model as FXPropertyText).ShadowAngle);
            }
            set
            {
                // Skipping equal values keeps empty undo actions out of the history.
                if (ShadowAngle != value)
                {
                    // During a drag, the drag-start handler has already opened the action and set
                    // `isPartOfAction`, so per-step setter calls only write the model; the
                    // drag-complete handler commits.
                    if (!isPartOfAction)
                    {
                        History.Start("ShadowAngle", this.GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    (model as FXPropertyText).ShadowAngle = AnglePropertyHelper.ConvertToEERadian(value);

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Example: a model distance of 0.2 reads as 20; setting 50 stores 0.5. The same
        /// start/notify/write/commit pattern as `ShadowAngle` applies.
        /// </summary>
        public double ShadowDistance
        {
            get
            {
                return (model as FXPropertyText).ShadowDistance * PERCENT;
            }
            set
            {
                if (ShadowDistance != value)
                {
                    if (!isPartOfAction)
                    {
                        History.Start("ShadowDistance", this.GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    (model as FXPropertyText).ShadowDistance = value / PERCENT;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// Percentage view of the shadow opacity, driven during drags by the editor named
        /// "OpacityValueEditor".
        /// </summary>
        public double ShadowOpacity
        {
            get
            {
                return (model as FXPropertyText).ShadowOpacity * PERCENT;
            }
            set
            {
                if (ShadowOpacity != value)
                {
                    if (!isPartOfAction)
                    {
                        History.Start("ShadowOpacity", this.GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    (model as FXPropertyText).ShadowOpacity = value / PERCENT;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Percentage view of the shadow smoothing, with the same undo pattern as the other scaled
        /// properties.
        /// </summary>
        public double ShadowSmooth
        {
            get
            {
                return (model as FXPropertyText).ShadowSmooth * PERCENT;
            }
            set
            {
                if (ShadowSmooth != value)
                {
                    if (!isPartOfAction)
                    {
                        History.Start("ShadowSmooth", this.GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    (model as FXPropertyText).ShadowSmooth = value / PERCENT;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Percentage view of the outline opacity.
        /// </summary>
        public double OutlineOpacity
        {
            get
            {
                return (model as FXPropertyText).OutlineOpacity * PERCENT;
            }
            set
            {
                if (OutlineOpacity != value)
                {
                    if (!isPartOfAction)
                    {
                        History.Start("OutlineOpacity", this.GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    (model as FXPropertyText).OutlineOpacity = value / PERCENT;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Percentage view of the outline thickness. It is scaled by 100 like the opacity values,
        /// so a model value of 0.03 reads as 3.
        /// </summary>
        public double OutlineThickness
        {
            get
            {
                
                return (model as FXPropertyText).OutlineThickness * PERCENT;
            }
            set
            {
                if (OutlineThickness != value)
                {
                    if (!isPartOfAction)
                    {
                        History.Start("OutlineThickness", this.GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    (model as FXPropertyText).OutlineThickness = value / PERCENT;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Opacity of the text body, edited by the control named "BodyOpacityValueEditor".
        /// </summary>
        public double Opacity
        {
            get
            {
                return (model as FXPropertyText).Opacity * PERCENT;
            }
            set
            {
                if (Opacity != value)
                {
                    if (!isPartOfAction)
                    {
                        History.Start("Opacity", this.GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    (model as FXPropertyText).Opacity = value / PERCENT;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// False whenever the parent is not a `PropertyTextItemViewModel`; otherwise it mirrors
        /// that parent's flag.
        /// </summary>
        public bool IsHideShadowText
        {
            get
            {
                 return (this.Parent is PropertyTextItemViewModel && (this.Parent as PropertyTextItemViewModel).IsHideShadowText);
            }
        }
        #endregion
        #region protected methods

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called with the root element of the loaded template. Each control is looked up by name,
        /// and a control absent from the template is simply not hooked.
        /// </summary>
        protected override void OnDataTypeUILoaded(object sender)
        {
            FrameworkElement element = (FrameworkElement)sender;
            TextBox textTextBox = element.FindName("SingleLineTextBox") as TextBox;
            Button fontButton = element.FindName("FontButton") as Button;

            ValueEditor angleValueEditor = element.FindName("AngleValueEditor") as ValueEditor;
            ValueEditor distanceValueEditor = element.FindName("DistanceValueEditor") as ValueEditor;
            ValueEditor opacityValueEditor = element.FindName("OpacityValueEditor") as ValueEditor;
            ValueEditor smoothValueEditor = element.FindName("SmoothValueEditor") as ValueEditor;
            ValueEditor outlineOpacityValueEditor = element.FindName("OutlineOpacityValueEditor") as ValueEditor;
            ValueEditor outlineThicknessValueEditor = element.FindName("OutlineThicknessValueEditor") as ValueEditor;
            ValueEditor bodyOpacityValueEditor = element.FindName("BodyOpacityValueEditor") as ValueEditor;

            TextBox multiLineTestBox = element.FindName("MultiLineTextBox") as TextBox;
            // Both the logical focus and keyboard focus events are hooked to the same handlers;
            // _isEditing lets Start run once per edit session, matched by one Commit.
            if (textTextBox != null)
            {
                textTextBox.GotFocus += new RoutedEventHandler(textTextBox_GotFocus);
                textTextBox.LostFocus += new RoutedEventHandler(textTextBox_LostFocus);
                textTextBox.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(textTextBox_GotFocus);
                textTextBox.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(textTextBox_LostFocus);
            }

            if (fontButton != null)
            {
                fontButton.Click += new RoutedEventHandler(fontButton_Click);
            }

            // Each value editor gets the shared `OnPreValueEdit` plus its own drag pair. The drag
            // pair opens and commits the undo action named after the property that editor drives.
            if (angleValueEditor != null)
            {
                angleValueEditor.PreValueEdit += OnPreValueEdit;
                angleValueEditor.ValueDragStarted += angleValueEditor_ValueDragStarted;
                angleValueEditor.ValueDragCompleted += angleValueEditor_ValueDragCompleted;
            }

            if (distanceValueEditor != null)
            {
                distanceValueEditor.PreValueEdit += OnPreValueEdit;
                distanceValueEditor.ValueDragStarted += distanceValueEditor_ValueDragStarted;
                distanceValueEditor.ValueDragCompleted += distanceValueEditor_ValueDragCompleted;
            }

            // "OpacityValueEditor" drives `ShadowOpacity`, not the body `Opacity`; its drag
            // handlers use the "ShadowOpacity" action name.
            if (opacityValueEditor != null)
            {
                opacityValueEditor.PreValueEdit += OnPreValueEdit;
                opacityValueEditor.ValueDragStarted += opacityValueEditor_ValueDragStarted;
                opacityValueEditor.ValueDragCompleted += opacityValueEditor_ValueDragCompleted;
            }

            if (smoothValueEditor != null)
            {
                smoothValueEditor.PreValueEdit += OnPreValueEdit;
                smoothValueEditor.ValueDragStarted += smoothValueEditor_ValueDragStarted;
                smoothValueEditor.ValueDragCompleted += smoothValueEditor_ValueDragCompleted;
            }

            if (outlineOpacityValueEditor != null)
            {
                outlineOpacityValueEditor.PreValueEdit += OnPreValueEdit;
                outlineOpacityValueEditor.ValueDragStarted += outlineOpacityValueEditor_ValueDragStarted;
                outlineOpacityValueEditor.ValueDragCompleted += outlineOpacityValueEditor_ValueDragCompleted;
            }

            if (outlineThicknessValueEditor != null)
            {
                outlineThicknessValueEditor.PreValueEdit += OnPreValueEdit;
                outlineThicknessValueEditor.ValueDragStarted += outlineThicknessValueEditor_ValueDragStarted;
                outlineThicknessValueEditor.ValueDragCompleted += outlineThicknessValueEditor_ValueDragCompleted;
            }

            // "BodyOpacityValueEditor" drives the body `Opacity` property.
            if (bodyOpacityValueEditor != null)
            {
                bodyOpacityValueEditor.PreValueEdit += OnPreValueEdit;
                bodyOpacityValueEditor.ValueDragStarted += bodyOpacityValueEditor_ValueDragStarted;
                bodyOpacityValueEditor.ValueDragCompleted += bodyOpacityValueEditor_ValueDragCompleted;
            }

            // The multi-line box shares the single-line box's handlers, and with them the
            // `_isEditing` session flag.
            if (multiLineTestBox != null)
            {
                multiLineTestBox.GotFocus += new RoutedEventHandler(textTextBox_GotFocus);
                multiLineTestBox.LostFocus += new RoutedEventHandler(textTextBox_LostFocus);
                multiLineTestBox.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(textTextBox_GotFocus);
                multiLineTestBox.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(textTextBox_LostFocus);
            }
        }

        /// <summary>
        /// Detaches every handler attached in `OnDataTypeUILoaded`. Removing with a newly created
        /// delegate works because delegates compare equal by target and method.
        /// </summary>
        protected override void OnDataTypeUIUnLoaded(object sender)
        {
            FrameworkElement element = (FrameworkElement)sender;
            Button fontButton = element.FindName("FontButton") as Button;
            TextBox textTextBox = element.FindName("SingleLineTextBox") as TextBox;
            TextBox multiLineTestBox = element.FindName("MultiLineTextBox") as TextBox;
            if (textTextBox != null)
            {
                textTextBox.GotFocus -= new RoutedEventHandler(textTextBox_GotFocus);
                textTextBox.LostFocus -= new RoutedEventHandler(textTextBox_LostFocus);
                textTextBox.GotKeyboardFocus -= new KeyboardFocusChangedEventHandler(textTextBox_GotFocus);
                textTextBox.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(textTextBox_LostFocus);
            }
            if (fontButton != null)
            {
                fontButton.Click -= new RoutedEventHandler(fontButton_Click);
            }

            ValueEditor angleValueEditor = element.FindName("AngleValueEditor") as ValueEditor;
            ValueEditor distanceValueEditor = element.FindName("DistanceValueEditor") as ValueEditor;
            ValueEditor opacityValueEditor = element.FindName("OpacityValueEditor") as ValueEditor;
            ValueEditor smoothValueEditor = element.FindName("SmoothValueEditor") as ValueEditor;
            ValueEditor outlineOpacityValueEditor = element.FindName("OutlineOpacityValueEditor") as ValueEditor;
            ValueEditor outlineThicknessValueEditor = element.FindName("OutlineThicknessValueEditor") as ValueEditor;
            ValueEditor bodyOpacityValueEditor = element.FindName("BodyOpacityValueEditor") as ValueEditor;

            if (angleValueEditor != null)
            {
                angleValueEditor.PreValueEdit -= OnPreValueEdit;
                angleValueEditor.ValueDragStarted -= angleValueEditor_ValueDragStarted;
                angleValueEditor.ValueDragCompleted -= angleValueEditor_ValueDragCompleted;
            }

            if (distanceValueEditor != null)
            {
                distanceValueEditor.PreValueEdit -= OnPreValueEdit;
                distanceValueEditor.ValueDragStarted -= distanceValueEditor_ValueDragStarted;
                distanceValueEditor.ValueDragCompleted -= distanceValueEditor_ValueDragCompleted;
            }

            if (opacityValueEditor != null)
            {
                opacityValueEditor.PreValueEdit -= OnPreValueEdit;
                opacityValueEditor.ValueDragStarted -= opacityValueEditor_ValueDragStarted;
                opacityValueEditor.ValueDragCompleted -= opacityValueEditor_ValueDragCompleted;
            }

            if (smoothValueEditor != null)
            {
                smoothValueEditor.PreValueEdit -= OnPreValueEdit;
                smoothValueEditor.ValueDragStarted -= smoothValueEditor_ValueDragStarted;
                smoothValueEditor.ValueDragCompleted -= smoothValueEditor_ValueDragCompleted;
            }

            if (outlineOpacityValueEditor != null)
            {
                outlineOpacityValueEditor.PreValueEdit -= OnPreValueEdit;
                outlineOpacityValueEditor.ValueDragStarted -= outlineOpacityValueEditor_ValueDragStarted;
                outlineOpacityValueEditor.ValueDragCompleted -= outlineOpacityValueEditor_ValueDragCompleted;
            }

            if (outlineThicknessValueEditor != null)
            {
                outlineThicknessValueEditor.PreValueEdit -= OnPreValueEdit;
                outlineThicknessValueEditor.ValueDragStarted -= outlineThicknessValueEditor_ValueDragStarted;
                outlineThicknessValueEditor.ValueDragCompleted -= outlineThicknessValueEditor_ValueDragCompleted;
            }

            if (bodyOpacityValueEditor != null)
            {
                bodyOpacityValueEditor.PreValueEdit -= OnPreValueEdit;
                bodyOpacityValueEditor.ValueDragStarted -= bodyOpacityValueEditor_ValueDragStarted;
                bodyOpacityValueEditor.ValueDragCompleted -= bodyOpacityValueEditor_ValueDragCompleted;
            }

            if (multiLineTestBox != null)
            {
                multiLineTestBox.GotFocus -= new RoutedEventHandler(textTextBox_GotFocus);
                multiLineTestBox.LostFocus -= new RoutedEventHandler(textTextBox_LostFocus);
                multiLineTestBox.GotKeyboardFocus -= new KeyboardFocusChangedEventHandler(textTextBox_GotFocus);
                multiLineTestBox.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(textTextBox_LostFocus);
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Also attached to `GotKeyboardFocus`. `KeyboardFocusChangedEventArgs` derives from
        /// `RoutedEventArgs`, so this signature serves both events.
        /// </summary>
        private void textTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // A second focus event in the same session lands here and does nothing, so only one
            // undo action stays open.
            if (_isEditing) return;

            //Start a new atomic undo action, then start recording the 
            //property change
            this.History.Start("Value", this.GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();

            _isEditing = true;
        }

        /// <summary>
        /// Closes the session opened on focus. Any further lost-focus event finds `_isEditing`
        /// false and does nothing.
        /// </summary>
        private void textTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_isEditing)
            {
                History.Commit();
                _isEditing = false;
            }
        }
        /// <summary>
        /// Seeds a Windows Forms font dialog with the current font and colour. On acceptance, the
        /// new font and colour are written inside one "FontAndColor" undo action.
        /// </summary>
        private void fontButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FontDialog fontDialog = new System.Windows.Forms.FontDialog();
            fontDialog.ShowColor = true;
            // The stored `fontStyle` is cast straight to `System.Drawing.FontStyle`, and
            // `fontSize` to `float`.
            System.Drawing.Font font = new System.Drawing.Font(new System.Drawing.FontFamily(this.FontInfo.fontName), (float)this.FontInfo.fontSize, (System.Drawing.FontStyle)this.FontInfo.fontStyle);

            fontDialog.Font = font;
            fontDialog.Color = this.Color;

            // Any result other than `Cancel` is applied. A cancelled dialog leaves the model and
            // the history untouched.
            if (fontDialog.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
            {
                //Start a new atomic undo action, then start recording the 
                //property change
                this.History.Start("FontAndColor", this.GetEffectPropertiesChangedAction(), true);
                NotifyStartPropertyChange();

                System.Drawing.Font fd = fontDialog.Font;

                FXFontInfo destinationDict = new FXFontInfo();
                // `GetName(0)` asks for the family name under language identifier 0.
                destinationDict.fontName = fd.FontFamily.GetName(0);
                // The cast truncates fractional sizes: a chosen size of 10.5 is stored as 10.
                destinationDict.fontSize = (uint)fd.Size;
                destinationDict.fontStyle = (uint)fd.Style;
                // `FontInfo` and `Color` still skip writes for unchanged values, so an accepted
                // dialog with no changes commits an action that recorded only the start
                // notification.
                this.FontInfo = destinationDict;
                
                this.Color = fontDialog.Color;

                this.History.Commit();

            }
        }

        /// <summary>
        /// The flag is set before `Start` so that every `ShadowAngle` setter call during the drag
        /// skips its own `Start`/`Commit`, leaving one undo step for the whole drag.
        /// </summary>
        private void angleValueEditor_ValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("ShadowAngle", this.GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commit comes before the flag is cleared, so a setter call cannot open a second action
        /// while the first is still open.
        /// </summary>
        private void angleValueEditor_ValueDragCompleted(object sender, RoutedEventArgs e)
        {
            this.History.Commit();
            isPartOfAction = false;
        }

        private void distanceValueEditor_ValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("ShadowDistance", this.GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        private void distanceValueEditor_ValueDragCompleted(object sender, RoutedEventArgs e)
        {
            this.History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Opens the "ShadowOpacity" action for drags on the control named "OpacityValueEditor".
        /// </summary>
        private void opacityValueEditor_ValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("ShadowOpacity", this.GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        private void opacityValueEditor_ValueDragCompleted(object sender, RoutedEventArgs e)
        {
            this.History.Commit();
            isPartOfAction = false;
        }

        private void smoothValueEditor_ValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("ShadowSmooth", this.GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        private void smoothValueEditor_ValueDragCompleted(object sender, RoutedEventArgs e)
        {
            this.History.Commit();
            isPartOfAction = false;
        }

        private void outlineOpacityValueEditor_ValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("OutlineOpacity", this.GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        private void outlineOpacityValueEditor_ValueDragCompleted(object sender, RoutedEventArgs e)
        {
            this.History.Commit();
            isPartOfAction = false;
        }

        private void outlineThicknessValueEditor_ValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("OutlineThickness", this.GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        private void outlineThicknessValueEditor_ValueDragCompleted(object sender, RoutedEventArgs e)
        {
            this.History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Opens the "Opacity" action for drags on "BodyOpacityValueEditor".
        /// </summary>
        private void bodyOpacityValueEditor_ValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("Opacity", this.GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        private void bodyOpacityValueEditor_ValueDragCompleted(object sender, RoutedEventArgs e)
        {
            this.History.Commit();
            isPartOfAction = false;
        }
        #endregion
    }
}
