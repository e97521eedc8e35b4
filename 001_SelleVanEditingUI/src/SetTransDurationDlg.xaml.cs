/*
 * Tool window, owned by the main window, that hosts the transition-duration editor. Once it is
 * loaded, pressing the mouse on its Container clears keyboard focus, so a focused input loses
 * focus when empty space is clicked.
 */
using System.Windows;
using System.Windows.Input;
using SelleVan.Common;
using Ellemex.Framework.UXLibrary.Controls;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for SetTransDurationDlg.xaml
    /// </summary>
    public partial class SetTransDurationDlg : ToolWindow
    {
        public SetTransDurationDlg()
        {
            InitializeComponent();
            Owner = AppSolution.MainWindow;
            Loaded += SetTransDurationDlg_Loaded;
        }

        void SetTransDurationDlg_Loaded(object sender, RoutedEventArgs e)
        {
            Container.MouseDown += Container_MouseDown;
        }

        private void Container_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Input.Keyboard.ClearFocus();
        }
    }

}
