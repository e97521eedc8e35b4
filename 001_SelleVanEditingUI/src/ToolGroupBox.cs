using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The timeline's tool buttons (standard, cutter, slip, roll, marquee, magnet): keeps the
    /// selected tool and tells when it changes.
    /// </summary>
    public class ToolGroupBox : ContentControl
    {
        public delegate void SelectToolChangedEventHandler(DependencyObject sender, DependencyPropertyChangedEventArgs e);

        public static readonly DependencyProperty SelectedToolProperty = DependencyProperty.Register("SelectedTool", typeof(ToolButtonValue),
            typeof(ToolGroupBox), new FrameworkPropertyMetadata(ToolButtonValue.Standard, OnSelectedToolChanged));

        public event SelectToolChangedEventHandler SelectToolChanged;

        public ToolButtonValue SelectedTool
        {
            get { return (ToolButtonValue)GetValue(SelectedToolProperty); }
            set { SetValue(SelectedToolProperty, value); }
        }

        private static void OnSelectedToolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolGroupBox box = (ToolGroupBox)d;
            if (box.SelectToolChanged != null)
            {
                box.SelectToolChanged(box, e);
            }
        }
    }
}
