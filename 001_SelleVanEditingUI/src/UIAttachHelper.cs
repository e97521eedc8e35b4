using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// help provides a set of fields for accessing some of the frame child bind property.
    /// </summary>
    public class UIAttachHelper
    {
        /// <summary>
        /// Identifies the ContainThumbnail property.
        /// </summary>
        public static readonly DependencyProperty ContainThumbnailProperty =
            DependencyProperty.RegisterAttached("ContainThumbnail", typeof(bool), typeof(UIAttachHelper), new UIPropertyMetadata(false, OnContainThumbnailChanged));

        /// <summary>
        /// Gets whether contain thumbnail or not.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <returns>whether contain thumbnail or not</returns>
        public static bool GetContainThumbnail(DependencyObject obj)
        {
            return (bool)obj.GetValue(ContainThumbnailProperty);
        }

        /// <summary>
        /// Sets whether contain thumbnail or not.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <param name="value">whether contain thumbnail or not.</param>
        public static void SetContainThumbnail(DependencyObject obj, bool value)
        {
            obj.SetValue(ContainThumbnailProperty, value);
        }

        /// <summary>
        /// the callback of ContainThumbnail dependency property.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The event args.</param>
        private static void OnContainThumbnailChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only decorators are handled because the thumbnail is placed as the single Child.
            if (d is Decorator)
            {
                Decorator container = (Decorator)d;
                if ((bool)e.NewValue)
                {
                    // An existing child is kept, so setting the property true twice never replaces
                    // content that is already there.
                    if (container.Child == null)
                    {
                        Image image = new Image();
                        image.Stretch = System.Windows.Media.Stretch.Uniform;
                        image.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                        Binding binding = new Binding("FirstFrame");
                        // The source is the DataContext at the time the flag turns on; a later
                        // DataContext change does not update this binding.
                        binding.Source = container.DataContext;
                        binding.Converter = new ThumbnailSourceConverter();
                        image.SetBinding(Image.SourceProperty, binding);
                        container.Child = image;
                    }
                }
                else
                {
                    if (container.Child != null)
                    {
                        // Bindings are cleared before detaching so the removed image stops
                        // tracking the old data context.
                        BindingOperations.ClearAllBindings(container.Child);
                        container.Child = null;
                    }
                }
            }
        }
    }
}
