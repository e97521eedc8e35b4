/*
 * Edits a SliderValue from 0 to 2 as a whole-number position from 0 to 100, using a slider plus a
 * display text block and text box found by name inside the slider. User changes to either control
 * convert into SliderValue, and SliderValue changes convert back and refresh both controls. Two
 * suppress flags keep each handler from reacting to updates the code makes itself. Clicking the
 * display text swaps in the text box, and Enter or a click on the grid swaps it back.
 */
using DTTextEdit;
using SelleVan.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelleVan.EditingUI.UICommon
{
    /// <summary>
    /// Interaction logic for SliderBarWithTextBox.xaml
    /// </summary>
    public partial class SliderBarWithTextBox : UserControl
    {
        public SliderBarWithTextBox()
        {
            InitializeComponent();
            // Template parts can only be looked up once loaded, so that setup waits for Loaded.
            Loaded += SliderBarWithTooltip_Loaded;
            // The slider works in position units from 0 to 100, not in SliderValue units.
            sliderbar.Minimum = MinValue;
            sliderbar.Maximum = MaxValueOnSlider;
        }

        #region private methods
        /// <summary>
        /// Checks only the newly typed text and accepts it only when it parses as an integer from 0
        /// to 100; anything else, such as a letter or minus sign, is blocked by marking the input
        /// handled. The range of the whole value is checked in txtValue_TextChanged.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("[0-9]+");
            bool bKeyIn = false;
            if (r.IsMatch(e.Text))
            {
                try
                {
                    int val = Int32.Parse(e.Text);
                    bKeyIn =  val >= 0 && val <= MaxValueOnSlider;
                }
                catch
                {
                    bKeyIn = false;
                }
            }
            e.Handled = !bKeyIn;
        }

        private void SliderBarWithTooltip_Loaded(object sender, RoutedEventArgs e)
        {
            var child = sliderbar.FindChildByName("txtValue");
            if (child != null && child is TextBox)
            {
                mTxtValue = child as TextBox;
                mTxtValue.Visibility = Visibility.Collapsed;
            }

            child = sliderbar.FindChildByName("tbShowValue");
            if (child != null && child is TextBlock)
            {
                mTbShowValue = child as TextBlock;
                mTbShowValue.Visibility = Visibility.Visible;
            }

            // Converts SliderValue to a position: 1.5 gives (1.5 - 0) * 100 / 2 = 75, and the int
            // cast truncates, so 0.99 gives 49.
            int sliderValue = (int)(((double)SliderValue - MinValue) * MaxValueOnSlider / (MaxValue - MinValue));
            sliderbar.Value = sliderValue;
            if (mTxtValue != null)
            {
                // The text block is written whenever the text box was found, so the two template
                // parts are expected together.
                mTxtValue.Text = "" + sliderValue;
                mTbShowValue.Text = "" + sliderValue;
            }
        }

        public double SliderValue
        {
            get
            {
                return (double)GetValue(SliderValueProperty);
            }
            set
            {
                SetValue(SliderValueProperty, value);
            }
        }

        private static void OnSliderValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as SliderBarWithTextBox).OnSliderValueChanged(args);
        }

        protected void OnSliderValueChanged(DependencyPropertyChangedEventArgs e)
        {
            int sliderValue = (int)(((double)e.NewValue - MinValue) * MaxValueOnSlider / (MaxValue - MinValue));
            // Both flags are raised before the controls are touched, so the slider and text
            // handlers ignore these updates instead of writing SliderValue back.
            mDisableSliderBarEvent = true;
            mDisableTextBoxEvent = true;
            sliderbar.Value = sliderValue;
            if (mTxtValue != null)
            {
                mTxtValue.Text = "" + sliderValue;
                mTbShowValue.Text = "" + sliderValue;
            }
            mDisableTextBoxEvent = false;
            mDisableSliderBarEvent = false;
        }

        private void txtValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (mTxtValue != null && !mDisableTextBoxEvent)
            {
                // A parse failure, such as empty text, is swallowed and leaves the value
                // unchanged.
                try
                {
                    double value = double.Parse(mTxtValue.Text);
                    // Out-of-range text reverts to the slider's current position with the caret at
                    // the end; text in range moves the slider under suppression, so 40 becomes
                    // SliderValue 40 * 2 / 100 = 0.8.
                    if (value < MinValue || value > MaxValueOnSlider)
                    {
                        mTxtValue.Text = "" + sliderbar.Value;
                        var elem = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this));
                        mTxtValue.Focus();
                        mTxtValue.Select(mTxtValue.Text.Length, 0);
                        mTxtValue.Focus();                
                    }
                    else
                    {
                        mDisableSliderBarEvent = true;
                        sliderbar.Value = (int)value;
                        mTxtValue.Text = "" + value;
                        mDisableSliderBarEvent = false;

                        SliderValue = value * (MaxValue - MinValue) / MaxValueOnSlider;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Shows the truncated position but converts the raw one: 37.6 shows 37 and sets
        /// SliderValue 0.752, whose callback then snaps the slider to 37.
        /// </summary>
        private void sliderbar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!mDisableSliderBarEvent)
            {
                try
                {
                    double value = e.NewValue;
                    mDisableTextBoxEvent = true;
                    if (mTxtValue != null)
                    {
                        mTbShowValue.Text = "" + (int)value;
                        mTxtValue.Text = "" + (int)value;
                    }

                    mDisableTextBoxEvent = false;

                    SliderValue = value * (MaxValue - MinValue) / MaxValueOnSlider;
                }
                catch { }
            }
        }

        /// <summary>
        /// Shows the editable box with all its text selected; marking the event handled stops
        /// further routed handlers acting on this click.
        /// </summary>
        private void tbShowValue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mTxtValue != null)
            {
                mTbShowValue.Visibility = Visibility.Collapsed;
                mTxtValue.Visibility = Visibility.Visible;
                mTxtValue.Select(0, mTxtValue.Text.Length);
                mTxtValue.Focus();
            }
            e.Handled = true;
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            HideTextEdit();
        }

        /// <summary>
        /// Returns to display mode; nothing is committed here because edits apply on each text
        /// change.
        /// </summary>
        private void HideTextEdit()
        {
            if (mTbShowValue != null)
            {
                mTbShowValue.Visibility = Visibility.Visible;
                mTxtValue.Visibility = Visibility.Collapsed;
            }
        }

        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                HideTextEdit();
            }
        }
        #endregion

        #region private Fields

        /// <summary>
        /// Stay null if the template lacks these parts, and the handlers check for that.
        /// </summary>
        private TextBox mTxtValue;
        private TextBlock mTbShowValue;
        /// <summary>
        /// Raised while code sets the slider or the text, so the matching handler ignores that
        /// change.
        /// </summary>
        private bool mDisableSliderBarEvent = false;
        private bool mDisableTextBoxEvent = false;
        #endregion

        public static readonly DependencyProperty SliderValueProperty =
            DependencyProperty.Register("SliderValue", typeof(double), typeof(SliderBarWithTextBox),
            new PropertyMetadata(0.0, new PropertyChangedCallback(OnSliderValueChanged)));

        #region const
        /// <summary>
        /// SliderValue maps linearly from 0 to 2 onto positions 0 to 100, so one position step is
        /// 0.02.
        /// </summary>
        const int MaxValueOnSlider = 100;
        const double MinValue = 0.0;
        const double MaxValue = 2.0;
        #endregion
    }
}
