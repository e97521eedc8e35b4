/*
 * Presents a normalized position model as pixel coordinates of the timeline frame and keeps two
 * centre-alignment toggles in step with it. Each getter multiplies the model's fraction by the
 * parent PropertyManager's TimelineResolutionWidth or TimelineResolutionHeight, and each setter
 * divides back, so at a width of 1920 a stored ValueX of 0.25 reads as 480. A single edit opens
 * and commits its own undo unit. A drag on a value editor instead opens one unit at drag start and
 * commits it at drag end, and isPartOfAction tells the setters which case applies. Model change
 * notifications refresh the toggles, and the isFromXInput and isFromYInput flags stop that refresh
 * from writing a centred value back.
 */
namespace SelleVan.EditingUI
{
    using SelleVan.Common;
    using SelleVan.Editing;
    using System.Windows;
    using System.Windows.Controls;
    using SelleVan.Utilities.UndoRedo;

    public sealed class PositionPositionPropertyViewModel : PositionPropertyViewModel
    {
        /// <summary>
        /// True only while the horizontal toggle is being refreshed from data, so the toggle's
        /// change callback does not write a centred ValueX back into the model.
        /// </summary>
        private bool isFromXInput = false;

        /// <summary>
        /// The same guard as isFromXInput, for the vertical toggle and ValueY.
        /// </summary>
        private bool isFromYInput = false;

        /// <summary>
        /// The fraction of the timeline width treated as the horizontal centre, so 0.5 of 1920
        /// gives 960.
        /// </summary>
        private readonly double HorizontalCenterAlignment = 0.5;

        private readonly double VerticalCenterAlignment = 0.5;

        /// <summary>
        /// Create an instance of the PositionPositionPropertyViewModel class
        /// </summary>
        /// <param name="property"></param>
        /// <param name="propertyEffectItem"></param>
        public PositionPositionPropertyViewModel(FXPropertyPosition property, TreeViewItemViewModel propertyEffectItem)
            : base(property, propertyEffectItem)
        {
        }

        /// <summary>
        /// PositionX
        /// </summary>
        public override double ValueX
        {
            get
            {
                // The model stores a fraction of the width, and scaling it here means bound
                // editors see pixels: a width of 1280 and a stored 0.5 read as 640. The parent
                // PropertyManager is looked up on every access, so a resolution change shows on
                // the next read.
                return (((FXPropertyPosition)model).ValueX * this.FindParent<PropertyManager>().TimelineResolutionWidth);
            }

            set
            {
                // The comparison is made in pixel space, so writing back the value just read opens
                // no undo unit and leaves the model untouched.
                if ((((FXPropertyPosition)model).ValueX * this.FindParent<PropertyManager>().TimelineResolutionWidth) != value)
                {
                    /// Start unit undo/redo action
                    if (!isPartOfAction)
                    {
                        // Outside a drag, each edit becomes its own undo unit. During a drag,
                        // OnValueXDragStarted has already opened one and set isPartOfAction, so
                        // nothing is started here.
                        History.Start("ValueX", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    // Converts pixels back to a fraction, so 960 on a 1920 width stores 0.5. With
                    // a zero width, this double division gives infinity or NaN rather than
                    // throwing.
                    var actualValue = (value / this.FindParent<PropertyManager>().TimelineResolutionWidth);
                    ((FXPropertyPosition)model).ValueX = actualValue;

                    // This Commit pairs with the Start above. The isPartOfAction test is repeated
                    // so that a drag's unit stays open for OnValueXDragCompleted.
                    if (!isPartOfAction)
                    {
                        // Set current Undo/Redo Task Status and Notify PropertyChanged Event
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// PositionY
        /// </summary>
        public override double ValueY
        {
            get
            {
                return (((FXPropertyPosition)model).ValueY * this.FindParent<PropertyManager>().TimelineResolutionHeight);
            }

            set
            {
                // Works like ValueX but against the height: at 1080, writing 540 stores 0.5, and
                // setting the current value again changes nothing.
                if ((((FXPropertyPosition)model).ValueY * this.FindParent<PropertyManager>().TimelineResolutionHeight) != value)
                {
                    /// Start unit undo/redo action
                    if (!isPartOfAction)
                    {
                        History.Start("ValueY", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    var actualValue = ((double)value / this.FindParent<PropertyManager>().TimelineResolutionHeight);
                    ((FXPropertyPosition)model).ValueY = actualValue;

                    if (!isPartOfAction)
                    {                        
                        // Set current Undo/Redo Task Status and Notify PropertyChanged Event
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Minimum X
        /// </summary>
        public override double MinX
        {
            get
            {
                // The bounds are scaled the same way as ValueX, so an editor limited by MinX and
                // MaxX stays consistent in pixels; at 1920, a model range of 0 to 1 would span 0
                // to 1920.
                return ((FXPropertyPosition)model).MinX * this.FindParent<PropertyManager>().TimelineResolutionWidth;
            }
        }

        /// <summary>
        /// Maximum X
        /// </summary>
        public override double MaxX
        {
            get
            {
                return ((FXPropertyPosition)model).MaxX * this.FindParent<PropertyManager>().TimelineResolutionWidth;
            }
        }

        /// <summary>
        /// Minimum Y
        /// </summary>
        public override double MinY
        {
            get
            {
                // The vertical bounds are scaled by the height, matching ValueY.
                return ((FXPropertyPosition)model).MinY * this.FindParent<PropertyManager>().TimelineResolutionHeight;
            }
        }

        /// <summary>
        /// Maximum Y
        /// </summary>
        public override double MaxY
        {
            get
            {
                return ((FXPropertyPosition)model).MaxY * this.FindParent<PropertyManager>().TimelineResolutionHeight;
            }
        }

        /// <summary>
        /// IsHorizontalCenterAlignmentProperty
        /// </summary>
        public static readonly DependencyProperty IsHorizontalCenterAlignmentProperty =
            DependencyProperty.Register("IsHorizontalCenterAlignment", typeof(bool),
                typeof(PositionPositionPropertyViewModel), new UIPropertyMetadata(false, OnIsHorizontalCenterAlignmentPropertyChanged));

        /// <summary>
        /// IsHorizontalCenterAlignment
        /// </summary>               
        public bool IsHorizontalCenterAlignment
        {
            get
            {
                return (bool)GetValue(IsHorizontalCenterAlignmentProperty);
            }
            set
            {
                SetValue(IsHorizontalCenterAlignmentProperty, value);
            }
        }

        /// <summary>
        /// IsHorizontalCenterAlignmentPropertyChanged event
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void OnIsHorizontalCenterAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (PositionPositionPropertyViewModel)d;
            // Skips the write while the toggle is being set from data; otherwise, syncing the
            // button to the model would itself edit the model and open an undo unit.
            if (!o.isFromXInput)
            {
                // Only switching the toggle on moves the position; switching it off leaves ValueX
                // where it is.
                if (o.IsHorizontalCenterAlignment)
                {
                    // Goes through the ValueX setter, so the write gets undo handling and pixel
                    // conversion. The int cast truncates: 0.5 × 1920 gives 960, and 0.5 × 1921 =
                    // 960.5 becomes 960.
                    o.ValueX = (int)(o.HorizontalCenterAlignment * o.FindParent<PropertyManager>().TimelineResolutionWidth);
                }
            }
        }

        /// <summary>
        /// IsVerticalCenterAlignmentProperty
        /// </summary>
        public static readonly DependencyProperty IsVerticalCenterAlignmentProperty =
            DependencyProperty.Register("IsVerticalCenterAlignment", typeof(bool),
                typeof(PositionPositionPropertyViewModel), new UIPropertyMetadata(false, OnIsVerticalCenterAlignmentPropertyChanged));

        /// <summary>
        /// IsVerticalCenterAlignment
        /// </summary>               
        public bool IsVerticalCenterAlignment
        {
            get
            {
                return (bool)GetValue(IsVerticalCenterAlignmentProperty);
            }
            set
            {
                SetValue(IsVerticalCenterAlignmentProperty, value);
            }
        }

        /// <summary>
        /// OnIsVerticalCenterAlignmentPropertyChanged event
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void OnIsVerticalCenterAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (PositionPositionPropertyViewModel)d;
            // Skips the write while the vertical toggle is being set from data, for the same
            // reason as the horizontal callback.
            if (!o.isFromYInput)
            {
                if (o.IsVerticalCenterAlignment)
                {
                    // Writes the vertical centre through the ValueY setter, truncated: 0.5 × 1080
                    // gives 540.
                    o.ValueY = (int)(o.VerticalCenterAlignment * o.FindParent<PropertyManager>().TimelineResolutionHeight);
                }
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Adds nothing to base disposal; event handlers are detached in OnDataTypeUIUnLoaded
            // instead.
            base.Dispose(disposing);
        }

        /// <summary>
        /// OnTimelineFormatChanged
        /// </summary>
        /// <param name="formatName"></param>
        public override void OnTimelineFormatChanged(string formatName)
        {
            base.OnTimelineFormatChanged(formatName);

            // After the base handling, only the pixel-scaled members tied to the changed dimension
            // are re-announced. Their stored fractions stay the same while their displayed values
            // move: a width change from 1920 to 1280 turns a ValueX of 960 into 640.
            if (formatName == "TimelineResolutionWidth")
            {
                OnPropertyChanged("MinX");
                OnPropertyChanged("MaxX");
                OnPropertyChanged("ValueX");
            }
            else if (formatName == "TimelineResolutionHeight")
            {
                OnPropertyChanged("MinY");
                OnPropertyChanged("MaxY");
                OnPropertyChanged("ValueY");
            }
        }

        /// <summary>
        /// OnDataTypeUILoaded
        /// </summary>
        /// <param name="sender"></param>
        protected override void OnDataTypeUILoaded(object sender)
        {
            // sender is cast directly, so it must be a FrameworkElement. Each named part found by
            // FindName is optional, and any that is missing is skipped.
            FrameworkElement contentControl = (FrameworkElement)sender;
            var valueXEditor = contentControl.FindName("ValueXEditor") as ValueEditor;
            var valueYEditor = contentControl.FindName("ValueYEditor") as ValueEditor;
            var horizontalCenterButton = contentControl.FindName("HorizontalCenterButton") as RadioButton;
            var verticalCenterButton = contentControl.FindName("VerticalCenterButton") as RadioButton;

            if (valueXEditor != null)
            {
                // Both editors share OnPreValueEdit, but each has its own drag handlers so that
                // the undo unit is labelled with the right property name.
                valueXEditor.PreValueEdit += OnPreValueEdit;
                valueXEditor.ValueDragStarted += OnValueXDragStarted;
                valueXEditor.ValueDragCompleted += OnValueXDragCompleted;
            }

            if (valueYEditor != null)
            {
                valueYEditor.PreValueEdit += OnPreValueEdit;
                valueYEditor.ValueDragStarted += OnValueYDragStarted;
                valueYEditor.ValueDragCompleted += OnValueYDragCompleted;
            }

            if (horizontalCenterButton != null)
            {
                // Both centre buttons share one preview mouse handler.
                horizontalCenterButton.PreviewMouseLeftButtonDown += toggleStatusButton_PreviewMouseLeftButtonDown;
            }

            if (verticalCenterButton != null)
            {
                verticalCenterButton.PreviewMouseLeftButtonDown += toggleStatusButton_PreviewMouseLeftButtonDown;
            }

            // Once the template exists, the toggles are set from the current model. Going through
            // the FromData wrappers means this sync does not move the position.
            UpdateHorizontalAlignmentSetingButtonStatusFromData(ValueX);
            UpdateVerticalAlignmentSetingButtonStatusFromData(ValueY);
        }

        /// <summary>
        /// OnDataTypeUIUnLoaded
        /// </summary>
        /// <param name="sender"></param>
        protected override void OnDataTypeUIUnLoaded(object sender)
        {
            // Looks up the same named parts as OnDataTypeUILoaded and removes exactly the handlers
            // added there, so a later load does not attach them twice.
            FrameworkElement contentControl = (FrameworkElement)sender;
            var valueXEditor = contentControl.FindName("ValueXEditor") as ValueEditor;
            var valueYEditor = contentControl.FindName("ValueYEditor") as ValueEditor;

            var horizontalCenterButton = contentControl.FindName("HorizontalCenterButton") as RadioButton;
            var verticalCenterButton = contentControl.FindName("VerticalCenterButton") as RadioButton;

            if (valueXEditor != null)
            {
                valueXEditor.PreValueEdit -= OnPreValueEdit;
                valueXEditor.ValueDragStarted -= OnValueXDragStarted;
                valueXEditor.ValueDragCompleted -= OnValueXDragCompleted;
            }

            if (valueYEditor != null)
            {
                valueYEditor.PreValueEdit -= OnPreValueEdit;
                valueYEditor.ValueDragStarted -= OnValueYDragStarted;
                valueYEditor.ValueDragCompleted -= OnValueYDragCompleted;
            }

            if (horizontalCenterButton != null)
            {
                horizontalCenterButton.PreviewMouseLeftButtonDown -= toggleStatusButton_PreviewMouseLeftButtonDown;
            }

            if (verticalCenterButton != null)
            {
                verticalCenterButton.PreviewMouseLeftButtonDown -= toggleStatusButton_PreviewMouseLeftButtonDown;
            }
        }

        /// <summary>
        /// PropertyPropertyChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void PropertyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.PropertyPropertyChanged(sender, e);
            // Only position changes matter here. Both toggles are refreshed whichever axis
            // changed.
            if ("ValueX" == e.PropertyName || "ValueY" == e.PropertyName)
            {
               
                UpdateHorizontalAlignmentSetingButtonStatusFromData(ValueX);
                UpdateVerticalAlignmentSetingButtonStatusFromData(ValueY);
                // After every position change, the scale view model is fetched through the parent
                // PropertyManager and told to refresh its selection state from data. A null result
                // is skipped, but a non-null property of another type makes the cast throw.
                var scaleViewModel = (ScalePropertyViewModel)this.FindParent<PropertyManager>().GetBaseProperty(EffectType.Scale);
                if (scaleViewModel != null)
                {
                    scaleViewModel.UpdateSelectedItemStatusFromData();
                }
            }
        }

        /// <summary>
        /// OnValueXDragStarted event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnValueXDragStarted(object sender, RoutedEventArgs e)
        {
            // The flag is raised before Start so that every ValueX set during the drag joins this
            // one unit instead of opening its own, and a single undo reverts the whole drag.
            isPartOfAction = true;
            History.Start("ValueX", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// OnValueXDragCompleted event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnValueXDragCompleted(object sender, RoutedEventArgs e)
        {
            // Commits the unit opened at drag start. The flag is cleared only afterwards, so later
            // single edits again open their own units.
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// OnValueYDragStarted event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnValueYDragStarted(object sender, RoutedEventArgs e)
        {
            // Groups a vertical drag into one undo unit named "ValueY", in the same order as the
            // horizontal drag.
            isPartOfAction = true;
            History.Start("ValueY", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// OnValueYDragCompleted event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnValueYDragCompleted(object sender, RoutedEventArgs e)
        {
            // Ends the vertical drag's unit before clearing the flag.
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Writes the stored fractions directly, with no pixel conversion, no equality check and no
        /// History unit, so callers pass model-space values such as 0.5, not 960.
        /// </summary>
        internal void SetPositionExternal(double x, double y)
        {
            ((FXPropertyPosition)model).ValueX = x;
            ((FXPropertyPosition)model).ValueY = y;
        }

        /// <summary>
        /// Updates the horizontal alignment button status according to the value from data
        /// </summary>
        /// <param name="valueX"></param>
        private void UpdateHorizontalAlignmentSetingButtonStatusFromData(double valueX)
        {
            // The flag brackets the update because OnIsHorizontalCenterAlignmentPropertyChanged
            // runs inside SetValue; seeing the flag, it leaves ValueX alone.
            isFromXInput = true;
            UpdateHorizontalAlignmentSetingButtonStatus(valueX);
            isFromXInput = false;
        }

        /// <summary>
        /// Updates the vertical alignment button status according to the value from data
        /// </summary>
        /// <param name="valueY"></param>
        private void UpdateVerticalAlignmentSetingButtonStatusFromData(double valueY)
        {
            // Brackets the vertical toggle update in the same way, so the change callback leaves
            // ValueY alone.
            isFromYInput = true;
            UpdateVerticalAlignmentSetingButtonStatus(valueY);
            isFromYInput = false;
        }

        /// <summary>
        /// Updates the horizontal alignment button status
        /// </summary>
        /// <param name="valueX"></param>
        private void UpdateHorizontalAlignmentSetingButtonStatus(double valueX)
        {
            // The toggle is on only when the pixel value exactly equals half the width, for
            // example 960 at 1920. An exact double comparison means 959.5 leaves it off.
            IsHorizontalCenterAlignment = valueX == (HorizontalCenterAlignment*this.FindParent<PropertyManager>().TimelineResolutionWidth);
        }

        /// <summary>
        /// Updates the vertical alignment button status
        /// </summary>
        /// <param name="valueY"></param>
        private void UpdateVerticalAlignmentSetingButtonStatus(double valueY)
        {
            // The vertical toggle is on only at exactly half the height, for example 540 at 1080.
            IsVerticalCenterAlignment = valueY == (VerticalCenterAlignment*this.FindParent<PropertyManager>().TimelineResolutionHeight);
        }
    }
}
