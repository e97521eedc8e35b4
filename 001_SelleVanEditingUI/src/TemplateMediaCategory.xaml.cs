/*
 * Code-behind for a WPF media category control with three jobs. It mirrors the rendered width of
 * its FilterContainer element into a dependency property through a one-way binding. When its data
 * context moves from one media group to another, it hands the old group's list or thumbnail view
 * container to the new group. It also pushes a toggle button's checked state onto every asset in
 * the group. The checkbox handlers only log and let their events keep routing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Microsoft.VisualBasic.FileIO;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for TemplateMediaCategory.xaml
    /// </summary>
    public partial class TemplateMediaCategory : System.Windows.Controls.UserControl
    {

        #region Resource

        /// <summary>
        /// Defaults to 0.0 and stays there until the binding set up in the constructor supplies a
        /// width.
        /// </summary>
        public static readonly DependencyProperty ActualFilterControlWidthProperty =
            DependencyProperty.Register("ActualFilterControlWidth", typeof(double), typeof(TemplateMediaCategory), new UIPropertyMetadata(0.0));
        public double ActualFilterControlWidth
        {
            get { return (double)this.GetValue(ActualFilterControlWidthProperty); }
            set { this.SetValue(ActualFilterControlWidthProperty, value); }
        }

       
        #endregion
        public TemplateMediaCategory()
        {
            // Must run before FindName, because named XAML elements exist only after
            // InitializeComponent.
            this.InitializeComponent();

            //--Monitor FilterContainer size change
            object o = this.FindName("FilterContainer");

            // When no FilterContainer is in the namescope, no binding is made and
            // ActualFilterControlWidth stays 0.0.
            if(o != null)
            {
                Binding bd = new Binding("ActualWidth");
                bd.Source = o;
                bd.Mode = BindingMode.OneWay;
                this.SetBinding(TemplateMediaCategory.ActualFilterControlWidthProperty, bd);
            }
        }

        private void SwitchableControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The first assignment (old value null) and a clear (new value null) have no container
            // to carry over.
            if (e.OldValue == null || e.NewValue == null)
                return;

            IMediaGroupViewModel oldGroup = e.OldValue as IMediaGroupViewModel;
            if (oldGroup == null)
                return;

            IMediaGroupViewModel newGroup = e.NewValue as IMediaGroupViewModel;
            if (newGroup == null)
                return;

            if (newGroup.MediaDataViewModel == null)
                return;

            AssetsViewMode mode = newGroup.MediaDataViewModel.ViewMode;
            if (mode == AssetsViewMode.Unknown)
                return;

            // Only the container for the active mode is carried over. For example, in ListMode an
            // old ListViewContainer is reused, and the new group's ThumbnailViewContainer is left
            // as it was.
            if (mode == AssetsViewMode.ListMode)
            {
                if (oldGroup.ListViewContainer != null)
                    newGroup.ListViewContainer = oldGroup.ListViewContainer;
            }
            else//ThumbnailMode
            {
                if (oldGroup.ThumbnailViewContainer != null)
                    newGroup.ThumbnailViewContainer = oldGroup.ThumbnailViewContainer;
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            MediaGroupViewModel media = this.DataContext as MediaGroupViewModel;
            // IsItemSelected is set to true whether the toggle is being checked or unchecked.
            media.IsItemSelected = true;
            foreach (AssetViewModel o in media.Children)
            {
                o.IsSelected = ((ToggleButton)sender).IsChecked.Value;
            }
        }

        private void ItemsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("select all");
            // Leaving Handled false lets the routed event keep bubbling to other handlers.
            e.Handled = false;
        }

        private void ItemsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("unselect all");

            e.Handled = false;
        }
    }
}
