/*
 * Picks the background brush of a transition item from its audio fade type and its selection
 * state. The view model is read from the bound element's DataContext, not from the binding values.
 * Each fade type maps to a pair of resource keys, one for selected and one for unselected, and the
 * brush is looked up with TryFindResource on that element.
 */
using SelleVan.Assets.Interface;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    public class TransitionItemBackgroundConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Extensibility Notice: Do not Change the Order of the parameters
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                // While either input is still unset, null is returned and no brush is applied.
                return null;
            }

            _ = (bool)values[0];
            FrameworkElement frameworkElement = (FrameworkElement)values[1];
            TransitionItemViewModel itemViewModel = frameworkElement.DataContext as TransitionItemViewModel;
            if (itemViewModel == null)
            {
                // A DataContext that is not a transition item view model gets a transparent brush.
                return Brushes.Transparent;
            }

            AudioFadeType audioFadeType = itemViewModel.AudioFadeType;
            // FadeIn, FadeOut, FadeOutAndFadeIn and CrossFade each have their own pair of keys. If
            // a key is not found, TryFindResource returns null.
            switch (audioFadeType)
            {
                case AudioFadeType.FadeIn:
                    if (itemViewModel.IsSelected)
                    {
                        return frameworkElement.TryFindResource("TransitionAudioFadeInSelectedBackgroundBrush");
                    }
                    else
                    {
                        return frameworkElement.TryFindResource("TransitionAudioFadeInBackgroundBrush");
                    }
                case AudioFadeType.FadeOut:
                    if (itemViewModel.IsSelected)
                    {
                        return frameworkElement.TryFindResource("TransitionAudioFadeOutSelectedBackgroundBrush");
                    }
                    else
                    {
                        return frameworkElement.TryFindResource("TransitionAudioFadeOutBackgroundBrush");
                    }
                case AudioFadeType.FadeOutAndFadeIn:
                    if (itemViewModel.IsSelected)
                    {
                        return frameworkElement.TryFindResource("TransitionAudioFadeOutAndFadeInSelectedBackgroundBrush");
                    }
                    else
                    {
                        return frameworkElement.TryFindResource("TransitionAudioFadeOutAndFadeInBackgroundBrush");
                    }
                case AudioFadeType.CrossFade:
                    if (itemViewModel.IsSelected)
                    {
                        return frameworkElement.TryFindResource("TransitionAudioCrossFadeSelectedBackgroundBrush");
                    }
                    else
                    {
                        return frameworkElement.TryFindResource("TransitionAudioCrossFadeBackgroundBrush");
                    }
                // Every other AudioFadeType value uses the plain transition brushes.
                default:
                    if (itemViewModel.IsSelected)
                    {
                        return frameworkElement.TryFindResource("TransitionSelectedBackgroundBrush");
                    }
                    else
                    {
                        return frameworkElement.TryFindResource("TransitionBackgroundBrush");
                    }
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("TransitionItemBackgroundConverter only support OneWay Binding");
        }

        #endregion

    }
}
