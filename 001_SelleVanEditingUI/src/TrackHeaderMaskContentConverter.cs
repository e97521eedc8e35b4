/*
 * Two multi-value converters build a track-header content control from the track's TrackType and
 * an element that is used to look up styles. For Background, VideoEffect and Title tracks,
 * TrackHeaderInvisibleContentConverter resolves ItemsInvisibleContentStyle and
 * TrackHeaderVisibleContentConverter resolves ItemsVisibleContentStyle. For VideoOverlay tracks
 * they resolve ItemsMuteContentStyle and ItemsVoiceContentStyle. Any other track type, a missing
 * element, a missing style or an exception gives DependencyProperty.UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    public class TrackHeaderInvisibleContentConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (Enum.IsDefined(typeof(TrackType), values[0]))
                {
                    // The second value is where resource lookup starts; TryFindResource walks up
                    // from this element to the application resources and returns null, rather than
                    // throwing, when the key is absent.
                    FrameworkElement fe = values[1] as FrameworkElement;

                    if (fe != null)
                    {
                        Style style = null;

                        switch ((TrackType)values[0])
                        {
                            case TrackType.Background:
                            case TrackType.VideoEffect:
                            case TrackType.Title:
                                style = fe.TryFindResource("ItemsInvisibleContentStyle") as Style;
                                break;
                            case TrackType.VideoOverlay:
                                style = fe.TryFindResource("ItemsMuteContentStyle") as Style;
                                break;
                        }

                        // A fresh Control is created on each conversion so that the style's
                        // template can render as the header content; track types the switch does
                        // not handle leave style null and fall through to UnsetValue.
                        if (style != null)
                        {
                            return new Control() { Style = style };
                        }
                    }
                }
            }
            catch
            {
            }

            // UnsetValue lets the binding use its fallback instead of showing empty content.
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("TimelineScrollViewerWidthConverter only support OneWay Binding");
        }
    }

    public class TrackHeaderVisibleContentConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (Enum.IsDefined(typeof(TrackType), values[0]))
                {
                    // This is the same lookup as in the invisible converter, with the visible and
                    // voice style keys in place of the invisible and mute ones.
                    FrameworkElement fe = values[1] as FrameworkElement;

                    if (fe != null)
                    {
                        Style style = null;

                        switch ((TrackType)values[0])
                        {
                            case TrackType.Background:
                            case TrackType.VideoEffect:
                            case TrackType.Title:
                                style = fe.TryFindResource("ItemsVisibleContentStyle") as Style;
                                break;
                            case TrackType.VideoOverlay:
                                style = fe.TryFindResource("ItemsVoiceContentStyle") as Style;
                                break;
                        }

                        if (style != null)
                        {
                            return new Control() { Style = style };
                        }
                    }
                }
            }
            catch
            {
            }

            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("TimelineScrollViewerWidthConverter only support OneWay Binding");
        }
    }
}
