/*
 * Code-behind for a debug window that copies the tree view's selection into the MediaSourceDebugVM
 * held as the grid's DataContext.
 */
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.ViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// Interaction logic for MediaSourceDebugDlg.xaml
    /// </summary>
    public partial class MediaSourceDebugDlg : Window
    {
        
        public MediaSourceDebugDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless the grid's DataContext is a MediaSourceDebugVM and the new selection
        /// is an IItem. Selecting any other kind of node leaves the previous SelectedItem in place.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            MediaSourceDebugVM vm = this.grid.DataContext as MediaSourceDebugVM;

            if (vm != null)
            {
                IItem item = e.NewValue as IItem;

                if (item != null)
                {
                    vm.SelectedItem = item;
                }
            }
        }
    }
}
