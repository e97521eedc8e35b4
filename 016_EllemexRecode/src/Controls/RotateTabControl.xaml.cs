/*
 * Code-behind for the rotate tab view, which only loads the XAML-defined layout.
 */
using System.Windows.Controls;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Controls
{
    /// <summary>
    /// Interaktionslogik für RotateTabControl.xaml
    /// </summary>
    public partial class RotateTabControl
    {
        public RotateTabControl()
        {
            InitializeComponent();
        }
    }
}
