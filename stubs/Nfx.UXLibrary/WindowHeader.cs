// Stand-in for the Nfx UX library's window header: the caption strip of a borderless window, with the minimise, maximise (restore while the window is maximized) and close buttons of the window that holds it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Ellemex.Framework.UXLibrary.Controls
{
    public class WindowHeader : Control
    {
        public static readonly DependencyProperty IsMaximizedProperty = DependencyProperty.Register(
            "IsMaximized", typeof(bool), typeof(WindowHeader), new PropertyMetadata(false));

        static WindowHeader()
        {
            // The strip is hit everywhere, so the window's hit test finds its caption there.
            BackgroundProperty.OverrideMetadata(typeof(WindowHeader), new FrameworkPropertyMetadata(Brushes.Transparent));
            TemplateProperty.OverrideMetadata(typeof(WindowHeader), new FrameworkPropertyMetadata(CreateTemplate()));
        }

        public WindowHeader()
        {
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, delegate { SystemCommands.MinimizeWindow(Window.GetWindow(this)); }));
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, delegate { SystemCommands.MaximizeWindow(Window.GetWindow(this)); }));
            CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, delegate { SystemCommands.RestoreWindow(Window.GetWindow(this)); }));
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, delegate { SystemCommands.CloseWindow(Window.GetWindow(this)); }));
        }

        /// <summary>Whether the window the header belongs to is maximized.</summary>
        public bool IsMaximized
        {
            get { return (bool)GetValue(IsMaximizedProperty); }
            set { SetValue(IsMaximizedProperty, value); }
        }

        /// <summary>
        /// The strip with the caption buttons at its right, in the system's caption glyphs (Marlett);
        /// while IsMaximized the middle button restores instead of maximizing.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory buttons = new FrameworkElementFactory(typeof(StackPanel));
            buttons.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            buttons.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            // Clear of the window's resize edge at its right.
            buttons.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 10, 0));
            buttons.AppendChild(CreateButton("MinimizeButton", SystemCommands.MinimizeWindowCommand, "0"));
            buttons.AppendChild(CreateButton("MaximizeButton", SystemCommands.MaximizeWindowCommand, "1"));
            buttons.AppendChild(CreateButton("CloseButton", SystemCommands.CloseWindowCommand, "r"));

            FrameworkElementFactory strip = new FrameworkElementFactory(typeof(Border));
            strip.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            strip.AppendChild(buttons);

            Trigger maximized = new Trigger { Property = IsMaximizedProperty, Value = true };
            maximized.Setters.Add(new Setter(ButtonBase.CommandProperty, SystemCommands.RestoreWindowCommand, "MaximizeButton"));
            maximized.Setters.Add(new Setter(ContentControl.ContentProperty, "2", "MaximizeButton"));

            ControlTemplate template = new ControlTemplate(typeof(WindowHeader));
            template.VisualTree = strip;
            template.Triggers.Add(maximized);
            template.Seal();
            return template;
        }

        /// <summary>
        /// A caption button takes no keyboard focus, so keys keep going to the page.
        /// </summary>
        private static FrameworkElementFactory CreateButton(string name, RoutedCommand command, string glyph)
        {
            FrameworkElementFactory button = new FrameworkElementFactory(typeof(Button), name);
            button.SetValue(ButtonBase.CommandProperty, command);
            button.SetValue(ContentControl.ContentProperty, glyph);
            button.SetValue(Control.FontFamilyProperty, new FontFamily("Marlett"));
            button.SetValue(FrameworkElement.WidthProperty, 30.0);
            button.SetValue(FrameworkElement.HeightProperty, 28.0);
            button.SetValue(UIElement.FocusableProperty, false);
            return button;
        }
    }
}
