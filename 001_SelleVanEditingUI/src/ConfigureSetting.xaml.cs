/*
 * Code-behind for a user control that does nothing beyond loading its XAML-defined content in the
 * constructor.
 */
using SelleVan.Common;
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for ConfigureSetting.xaml
    /// </summary>
    public partial class ConfigureSetting : UserControl
    {
        public ConfigureSetting()
        {
            InitializeComponent();
        }
    }
}
