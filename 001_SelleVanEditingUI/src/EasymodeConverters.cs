/*
 * Multi-value converters for the easy-mode timeline turn bound times, widths and view models into
 * marker visibility, left margins and transition background brushes. Several of them position
 * elements by taking the difference of two EasyModeConstant.GetMarginFromTime results, which gives
 * a pixel offset relative to an item's start. Each converter reads its inputs from fixed positions
 * in the values array, so the binding order in the markup must match the casts here. Every
 * ConvertBack throws, so the converters can only be used with one-way bindings.
 */
using SelleVan.Assets.Interface;
using SelleVan.Common;
using System;
using System.Globalization;
using System.Windows;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Shows the video cut marker only when the local playhead time lies strictly inside the item's
    /// span. Expects values[0] to be the item view model and values[1] a long time.
    /// </summary>
    public class EasyModeVideoCutVisibilityConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Starts true and is cleared for composite items and movie themes, which never show
            // the marker whatever the time is.
            bool bCondition = true;
            EasyModeVisualItemViewModel viewModel = (EasyModeVisualItemViewModel)value[0];

            if (viewModel == null)
                return Visibility.Collapsed;

            if (viewModel.DataModel is SelleVan.Editing.CompositeItem || viewModel.IsMovieTheme)
                bCondition = false;

            long localStartTime = (long)value[1];

            // The bounds are strict. For example, with StartTime 1000 and Duration 500 the marker
            // is visible for times 1001 to 1499 and collapsed at exactly 1000 or 1500, so no cut
            // is offered at an item edge.
            return bCondition && localStartTime > viewModel.StartTime && localStartTime < (viewModel.StartTime + viewModel.Duration) ? Visibility.Visible : Visibility.Collapsed;
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException("EasyModeVideoCutEnabledConverter only support OneWay Binding");
        }
    }

    /// <summary>
    /// The music-item counterpart of the video cut visibility converter. It also requires the
    /// selection flag in values[2], and it excludes only movie themes, not composite items.
    /// </summary>
    public class EasyModeMusicCutVisibilityConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            bool bCondition = true;
            EasyModeVisualItemViewModel viewModel = (EasyModeVisualItemViewModel)value[0];
            // This is unboxed before the null check, so values[2] must already be a bool even when
            // the view model is null.
            bool bIsSelected = (bool)value[2];

            if (viewModel == null || !bIsSelected)
                return Visibility.Collapsed;

            if (viewModel.IsMovieTheme)
                bCondition = false;

            long localStartTime = (long)value[1];

            return bCondition && localStartTime > viewModel.StartTime && localStartTime < (viewModel.StartTime + viewModel.Duration) ? Visibility.Visible : Visibility.Collapsed;
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException("EasyModeMusicCutVisibilityConverter only support OneWay Binding");
        }
    }

    /// <summary>
    /// Gives the cut line's left margin in pixels relative to the item's own left edge. values[2]
    /// is the width that GetMarginFromTime scales against.
    /// </summary>
    public class EasyModeMusicCutLineMarginConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            EasyModeVisualItemViewModel viewModel = (EasyModeVisualItemViewModel)value[0];

            if(viewModel == null)
                return new Thickness(0);

            long localStartTime = (long)value[1];
            double actualWidth = (double)value[2];
            long lineTimestamp = localStartTime;

            // A time outside the item moves the line to the item's midpoint instead of hiding it.
            // For example, StartTime 1000, Duration 500 and time 2000 place the line at 1250.
            if (localStartTime <= viewModel.StartTime || localStartTime >= (viewModel.StartTime + viewModel.Duration))
                lineTimestamp = viewModel.StartTime + viewModel.Duration / 2;

            // Subtracting the item start's margin makes the result relative to the item. The extra
            // 11 pixels shift the line left, by the same amount as the video cut margin.
            return new Thickness(EasyModeConstant.GetMarginFromTime(lineTimestamp, actualWidth) - EasyModeConstant.GetMarginFromTime(viewModel.StartTime, actualWidth) - 11d, 0, 0, 0);
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException("EasyModeVideoCutEnabledConverter only support OneWay Binding");
        }
    }

    /// <summary>
    /// Positions the video cut marker in proportion to the item's own width rather than through
    /// GetMarginFromTime. The values are start time, duration, width and local time, in that order.
    /// </summary>
    public class EasyModeVideoCutMarginConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            long startTime = (long)value[0];
            long duration = (long)value[1];
            double actualWidth = (double)value[2];
            long localStartTime = (long)value[3];

            // A zero duration always lands here, because every time is either at most startTime or
            // at least startTime plus zero. The division below therefore never sees a zero
            // duration.
            if (localStartTime <= startTime || localStartTime >= (startTime + duration))
            {
                return new Thickness(0);
            }

            // Example: start 1000, duration 500, width 200 and local time 1250 give 0.5 × 200 − 11
            // = 89 pixels.
            return new Thickness((((double)(localStartTime - startTime) / (double)duration) * actualWidth) - 11d, 0, 0, 0);
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException("EasyModeVideoCutEnabledConverter only support OneWay Binding");
        }
    }

    /// <summary>
    /// Places the time cursor by converting values[0] to pixels against the width in values[2]. It
    /// then subtracts the scroll offset in values[1], so the cursor is measured from the visible
    /// left edge.
    /// </summary>
    public class EasymodeTimeCursorMarginConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double margin = 0d;

            try
            {
                // The current easy model is read from shared static state. It is only checked for
                // null and is not otherwise used here.
                EasyModeViewModel model = EditingViewSolution.EditViewModel.CurrentEasyModel;
                long time = (long)values[0];
                double scrollWidth = (double)values[1];
                double width = (double)values[2];

                // With no width or no model, the method returns early without computing a
                // position.
                if (width <= 0 || model == null)
                    return margin;

                margin = EasyModeConstant.GetMarginFromTime(time, width);
                margin -= scrollWidth;
            }
            catch
            {
                //not need to do anything, just make sure no exception is thrown
            }
            // The long cast truncates toward zero, so 123.9 becomes 123. The top and bottom
            // margins are fixed at 20. After a swallowed exception, whatever margin was computed
            // so far is used, which is usually 0.
            return new Thickness((long)margin, 20d, 0, 20d);
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException("StoryboardAudioItemWidthConverter only support OneWay Binding");
        }
    }

    /// <summary>
    /// Picks a transition background brush by looking up a resource key from the element in
    /// values[2]. The key depends on the DataContext view model's IsValid, AudioFadeType and
    /// IsSelected.
    /// </summary>
    public class EasyModeAudioTransitionBackgroundConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns a null brush while any binding is still unresolved.
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue || values[2] == DependencyProperty.UnsetValue)
            {
                return null;
            }

            // The bound flags are unboxed, but the branches below read IsSelected from the view
            // model. Because these flags are part of the multibinding, a change to either one
            // re-runs the converter.
            bool isPreSelected = (bool)values[0];
            bool isSelected = (bool)values[1];
            FrameworkElement element = values[2] as FrameworkElement;

            EasyModeTransitionItemViewModel pTransitionItemViewModel = element.DataContext as EasyModeTransitionItemViewModel;
            AudioFadeType tmpAudioFadeType = pTransitionItemViewModel.AudioFadeType;

            // An invalid transition takes priority over both fade type and selection.
            if (!pTransitionItemViewModel.IsValid)
                return element.TryFindResource("AudioTransitionInValidBackgroundBrush");

            if (tmpAudioFadeType == AudioFadeType.eFadeIn)
            {
                if (pTransitionItemViewModel.IsSelected)
                    return element.TryFindResource("AudioFadeInSelectedBackgroundBrush");
                else
                    return element.TryFindResource("AudioFadeInValidBackgroundBrush");
            }
            else if (tmpAudioFadeType == AudioFadeType.eFadeOut)
            {
                if (pTransitionItemViewModel.IsSelected)
                    return element.TryFindResource("AudioFadeOutSelectedBackgroundBrush");
                else
                    return element.TryFindResource("AudioFadeOutValidBackgroundBrush");
            }
            else if (tmpAudioFadeType == AudioFadeType.eFadeInAndOut)
            {
                if (pTransitionItemViewModel.IsSelected)
                    return element.TryFindResource("AudioFadeOutAndInSelectedBackgroundBrush");
                else
                    return element.TryFindResource("AudioFadeOutAndInValidBackgroundBrush");
            }
            else if (tmpAudioFadeType == AudioFadeType.eDefault)
            {
                if (pTransitionItemViewModel.IsSelected)
                    return element.TryFindResource("AudioCrossFadeSelectedBackgroundBrush");
                else
                    return element.TryFindResource("AudioCrossFadeValidBackgroundBrush");
            }
            else
            {
                // Any other fade type falls back to the fade-in brushes.
                if (pTransitionItemViewModel.IsSelected)
                    return element.TryFindResource("AudioFadeInSelectedBackgroundBrush");
                else
                    return element.TryFindResource("AudioFadeInValidBackgroundBrush");
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException("EasyModeAudioItemWidthConverter only support OneWay Binding");
        }
    }

    /// <summary>
    /// Applies the same decision order as EasyModeAudioTransitionBackgroundConverter, but with
    /// audio-track resource keys. An invalid transition uses the track cross-fade invalid brush.
    /// </summary>
    public class EasyModeAudioTrackDoubleTransitionBackgroundConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue || values[2] == DependencyProperty.UnsetValue)
            {
                return null;
            }

            bool isPreSelected = (bool)values[0];
            bool isSelected = (bool)values[1];
            FrameworkElement element = values[2] as FrameworkElement;

            EasyModeTransitionItemViewModel pTransitionItemViewModel = element.DataContext as EasyModeTransitionItemViewModel;
            AudioFadeType tmpAudioFadeType = pTransitionItemViewModel.AudioFadeType;

            if (!pTransitionItemViewModel.IsValid)
                return element.TryFindResource("AudioTrackCrossFadeInValidBackgroundBrush");
            if (tmpAudioFadeType == AudioFadeType.eFadeIn)
            {
                if (pTransitionItemViewModel.IsSelected)
                    return element.TryFindResource("AudioTrackDoubleFadeInSelectedBackgroundBrush");
                else
                    return element.TryFindResource("AudioTrackDoubleFadeInValidBackgroundBrush");
            }
            else if (tmpAudioFadeType == AudioFadeType.eFadeOut)
            {
                if (pTransitionItemViewModel.IsSelected)
                    return element.TryFindResource("AudioTrackDoubleFadeOutSelectedBackgroundBrush");
                else
                    return element.TryFindResource("AudioTrackDoubleFadeOutValidBackgroundBrush");
            }
            else if (tmpAudioFadeType == AudioFadeType.eFadeInAndOut)
            {
                if (pTransitionItemViewModel.IsSelected)
                    return element.TryFindResource("AudioTrackFadeOutAndInSelectedBackgroundBrush");
                else
                    return element.TryFindResource("AudioTrackFadeOutAndInValidBackgroundBrush");
            }
            else if (tmpAudioFadeType == AudioFadeType.eDefault)
            {
                if (pTransitionItemViewModel.IsSelected)
                    return element.TryFindResource("AudioTrackCrossFadeSelectedBackgroundBrush");
                else
                    return element.TryFindResource("AudioTrackCrossFadeValidBackgroundBrush");
            }
            else
            {
                // Unlisted fade types fall back to the fade-out-and-in track brushes, not to the
                // fade-in ones.
                if (pTransitionItemViewModel.IsSelected)
                    return element.TryFindResource("AudioTrackFadeOutAndInSelectedBackgroundBrush");
                else
                    return element.TryFindResource("AudioTrackFadeOutAndInValidBackgroundBrush");
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException("EasyModeAudioItemWidthConverter only support OneWay Binding");
        }
    }

    /// <summary>
    /// Returns a bool rather than a Visibility. It is true only when the mouse is over a music item
    /// that is not a movie theme and whose right edge lies inside the scroll viewer's viewport.
    /// </summary>
    public class FunctionButtonsVisibilityConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null)
            {
                try
                {
                    EasyModeMusicItemViewModel viewModel = (EasyModeMusicItemViewModel)values[0];
                    System.Windows.Controls.Primitives.Popup popup = (System.Windows.Controls.Primitives.Popup)values[1];
                    bool isMouseOver = (bool)values[2];

                    if (viewModel.IsMovieTheme)
                    {
                        return false;
                    }

                    // Walks up the visual tree from the popup to the named item grid and then to
                    // the named scroll viewer. If either one is missing, the exception is caught
                    // below and the result is false.
                    FrameworkElement parent = popup.FindParentByName("EasyModeMusicItemGrid");
                    System.Windows.Controls.ScrollViewer viewer = parent.FindParentByName("EasyModeContentScrollViewer") as System.Windows.Controls.ScrollViewer;

                    // This is the item's right edge in viewer coordinates. For example, an item
                    // whose left edge is at −50 with width 120 gives 70, which is visible when the
                    // viewport is wider than 70.
                    double itemRightX = parent.TransformToVisual(viewer).Transform(new Point(0, 0)).X + parent.ActualWidth;

                    if (isMouseOver && itemRightX > 0 && itemRightX < viewer.ViewportWidth)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    // Any cast, lookup or transform failure hides the buttons rather than throwing
                    // from a binding.
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("FunctionButtonsVisibilityConverter only support OneWay Binding");
        }
    }

    /// <summary>
    /// Gives the pixel offset of the next beat from the current marker. The inputs are width,
    /// marker time, beat offset and marker interval, in that order.
    /// </summary>
    public class MusicItemBeatMarkerPositionConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double margin = 0d;
            try
            {
                double actualWidth = (double)values[0];

                long currentMarkerTime = (long)values[1];
                long nextBeatOffset = (long)values[2];
                long markerInterval = (long)values[3];

                // A beat that falls exactly on a marker, with an offset of 0 or a full interval,
                // gets a fixed −5 pixel margin instead of a computed one.
                if (nextBeatOffset == 0 || nextBeatOffset == markerInterval)
                {
                    margin = -5d;
                }
                else
                {
                    // The difference of the two margins is the pixel length of the offset span
                    // starting at the marker.
                    margin = EasyModeConstant.GetMarginFromTime(currentMarkerTime + nextBeatOffset, actualWidth) - EasyModeConstant.GetMarginFromTime(currentMarkerTime, actualWidth);
                }
            }
            catch (Exception)
            {
            }
            // The result is truncated to whole pixels. A failed cast leaves the margin at 0.
            return new Thickness((long)margin, 0, 0, 0);
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException("MusicItemBeatMarkerPositionConverter only support OneWay Binding");
        }
    }
}
