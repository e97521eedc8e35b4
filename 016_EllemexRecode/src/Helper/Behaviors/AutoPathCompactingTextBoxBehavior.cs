/*
 * Shows a shortened form of a TextBox's text in an overlay TextBlock while the box is not focused,
 * and shows the real text while it is being edited. On Loaded it finds the ScrollViewer and the
 * Grid inside it in the box's visual tree, then adds the overlay to that Grid with its Background
 * bound to the box's own. TextChanged and SizeChanged recompute the overlay text and the tooltip.
 * GotFocus and LostFocus switch the overlay on and off. Until Loaded has created the overlay,
 * every update does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Ellemex.Recode.Helper.Behaviors
{
    class AutoPathCompactingTextBoxBehavior : System.Windows.Interactivity.Behavior<TextBox>
    {
        /// <summary>
        /// Stays null if the template has no ScrollViewer or Grid, and every update method checks
        /// it first.
        /// </summary>
        private TextBlock _textBlock = null;

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.Loaded += AssociatedObject_Loaded;
            this.AssociatedObject.GotFocus += AssociatedObject_GotFocus;
            this.AssociatedObject.LostFocus += AssociatedObject_LostFocus;
            this.AssociatedObject.TextChanged += AssociatedObject_TextChanged;
            this.AssociatedObject.SizeChanged += AssociatedObject_SizeChangedEventHandler;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
            this.AssociatedObject.GotFocus -= AssociatedObject_GotFocus;
            this.AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
            this.AssociatedObject.TextChanged -= AssociatedObject_TextChanged;
            this.AssociatedObject.SizeChanged -= AssociatedObject_SizeChangedEventHandler;

            base.OnDetaching();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox textBox = this.AssociatedObject;

            // Loaded can be raised more than once, so this guard stops a second overlay from being
            // added to the Grid.
            if (this._textBlock != null)
                return;

            // If either the ScrollViewer or the Grid is missing, no overlay is created and the
            // behavior has no visible effect.
            ScrollViewer scrollViewer = UIHelper.Utils.FindChild<ScrollViewer>(textBox);

            if (scrollViewer != null)
            {
                Grid grid = UIHelper.Utils.FindChild<Grid>(scrollViewer);

                if (grid != null)
                {
                    _textBlock = new TextBlock();
                    _textBlock.Margin = new Thickness(2, 1, 0, 0);
                    // Mouse clicks pass through the overlay to the TextBox, so clicking it still
                    // focuses the box for editing.
                    _textBlock.IsHitTestVisible = false;
                    _textBlock.Name = "CompactedPathTextBlock";

                    // The overlay copies the box's background, so the text of the box is covered
                    // behind it.
                    Binding myBinding = new Binding("Background");
                    myBinding.Source = textBox;
                    _textBlock.SetBinding(TextBlock.BackgroundProperty, myBinding);

                    grid.Children.Add(_textBlock);

                    // Earlier TextChanged and SizeChanged events were ignored while _textBlock was
                    // null, so the text and visibility are set here once.
                    this.UpdateText();
                    this.UpdateVisibility();
                }
            }
        }

        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            this.UpdateVisibility();
        }

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            this.UpdateVisibility();
        }

        private void AssociatedObject_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.UpdateText();
        }

        private void AssociatedObject_SizeChangedEventHandler(object sender, SizeChangedEventArgs e)
        {
            this.UpdateText();
        }

        private void UpdateVisibility()
        {
            if (this._textBlock != null && this.AssociatedObject != null)
            {
                // While the box is focused the overlay is collapsed, so the user sees and edits
                // the full text.
                this._textBlock.Visibility = this.AssociatedObject.IsFocused ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void UpdateText()
        {
            if (this._textBlock != null && this.AssociatedObject != null)
            {
                // The shortened string is built from the box's current typeface, text, flow
                // direction and font size, so a font change takes effect on the next text or size
                // change.
                this._textBlock.Text = PathHelper.GetCompactedPath(this.AssociatedObject, new Typeface(this.AssociatedObject.FontFamily, this.AssociatedObject.FontStyle, this.AssociatedObject.FontWeight, this.AssociatedObject.FontStretch), this.AssociatedObject.Text, this.AssociatedObject.FlowDirection, this.AssociatedObject.FontSize);
                // The tooltip shows the full text only when the overlay differs from it. If the
                // shortened text equals the full text, the tooltip is cleared to null.
                this.AssociatedObject.ToolTip = this.AssociatedObject.Text != this._textBlock.Text ? this.AssociatedObject.Text : null;
            }
        }
    }
}
