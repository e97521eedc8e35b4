/*
 * Hosts one effect category: it picks a list style from the data context and keeps a DataGrid
 * sorted by the column the user last chose. The sort is tracked by header text and direction in
 * SelectedColumnName and SelectedColumnSortDirection, which the Loaded, Sorting and
 * ItemsSource-change handlers share. Loaded subscribes to ItemsSource changes and sets a
 * first-column ascending default. Sorting toggles the direction and installs a custom comparer in
 * place of the grid's own sort. When the grid gets a new ItemsSource, the remembered sort is
 * applied again, and Unloaded removes the subscription. The control also mirrors the width of its
 * filter area as ActualFilterControlWidth.
 */
using SelleVan.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.ComponentModel;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for EditEffectCategory.xaml
    /// </summary>
    public partial class EditEffectCategory : UserControl
    {

        /// <summary>
        /// The sort column is remembered by its header text, so it still matches after the grid's
        /// items are replaced.
        /// </summary>
        public string SelectedColumnName { get; set; }
        public ListSortDirection? SelectedColumnSortDirection { get; set; }
        /// <summary>
        /// Mirrors FilterContainer's ActualWidth one way and stays 0 when that element is absent.
        /// </summary>
        public static readonly DependencyProperty ActualFilterControlWidthProperty = DependencyProperty.Register("ActualFilterControlWidth", typeof(double), typeof(EditEffectCategory), new UIPropertyMetadata(0.0));
        public double ActualFilterControlWidth
        {
            get { return (double)GetValue(ActualFilterControlWidthProperty); }
            set { SetValue(ActualFilterControlWidthProperty, value); }
        }
        public EditEffectCategory()
        {
            InitializeComponent();
            // FindName returns null when no element has this name; the binding is then skipped.
            object filterContainer = this.FindName("FilterContainer");
            if (filterContainer != null)
            {
                // ActualWidth is read-only and cannot be a binding target, so this property binds
                // to it as its source instead.
                Binding binding = new Binding(nameof(StackPanel.ActualWidth));
                binding.Source = filterContainer;
                binding.Mode = BindingMode.OneWay;
                this.SetBinding(ActualFilterControlWidthProperty, binding);
            }

        }

        /// <summary>
        /// The category shown (a tab's content is reused for the next tab) shows its first group until the
        /// user picks another (EffectCategoryViewModel.Onloaded through its Loaded command).
        /// </summary>
        private void Category_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CategoryViewModel category = DataContext as CategoryViewModel;
            if (category != null)
            {
                // Only a CategoryViewModel context runs the command, and it passes this control as
                // the parameter.
                category.Loaded.Execute(this);
            }
        }

        /// <summary>
        /// The style follows the type of the new context: a CategoryGroupViewModel gets
        /// TransitionPackStyle, a collection of TreeViewItemViewModel gets GroupDivideStyle, and
        /// anything else, including null, gets AssetsListStyle.
        /// </summary>
        private void AssetsList_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Control control = sender as Control;
            object obj = e.NewValue;
            if (obj is CategoryGroupViewModel)
            {
                control.Style = FindResource("TransitionPackStyle") as Style;
            }
            else if (obj is ObservableCollection<TreeViewItemViewModel>)
            {
                control.Style = FindResource("GroupDivideStyle") as Style;
            }
            else
            {
                control.Style = FindResource("AssetsListStyle") as Style;
            }
        }

        private void DataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }
            EffectAssetViewModel effectAsset = dataGrid.CurrentItem as EffectAssetViewModel;
            // The menu is suppressed only for an asset that cannot be used; rows of other types
            // and an empty selection still get it.
            if ((effectAsset != null) && !effectAsset.CanUse)
            {
                e.Handled = true;
            }
        }

        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }
            // DataGrid has no ItemsSource-changed event, so the property descriptor supplies one.
            // The descriptor keeps the handler alive, which is why Unloaded removes it; each
            // Loaded and Unloaded pair adds and removes the handler once.
            DependencyPropertyDescriptor propDescriptor = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));
            if (propDescriptor != null)
            {
                propDescriptor.AddValueChanged(dataGrid, DataGrid_ItemsSourceChanged);
            }
            // The default is applied only once: a grid that already has a current column, for
            // example after reloading, keeps the user's sort.
            if (dataGrid.Columns.Count <= 0 || dataGrid.CurrentColumn != null)
            {
                return;
            }
            dataGrid.CurrentColumn = dataGrid.Columns[0];
            dataGrid.CurrentColumn.SortDirection = ListSortDirection.Ascending;
            SelectedColumnSortDirection = ListSortDirection.Ascending;
            // With a first column headed by the name string, the remembered state becomes that
            // header with Ascending, and later item swaps restore it.
            SelectedColumnName = dataGrid.Columns[0].Header as string;
            if (dataGrid.ItemsSource != null)
            {
                // The cast expects a list-backed default view. CustomSort replaces any
                // SortDescriptions-based ordering on that view.
                ListCollectionView view = (ListCollectionView)CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
                if (view != null)
                {
                    // The default always sorts by name, whatever the first column is.
                    MediaNameCompare comparer = new MediaNameCompare();
                    comparer.Direction = ListSortDirection.Ascending;
                    view.CustomSort = comparer;
                }
            }
        }

        private void DataGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }
            DependencyPropertyDescriptor propDescriptor = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));
            if (propDescriptor != null)
            {
                propDescriptor.RemoveValueChanged(dataGrid, DataGrid_ItemsSourceChanged);
            }
        }

        /// <summary>
        /// A new ItemsSource gets its own default view without the earlier comparer. This handler
        /// finds the column whose header matches the remembered name, takes the first match, and
        /// applies the remembered direction again.
        /// </summary>
        private void DataGrid_ItemsSourceChanged(object sender, EventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                if ((column.Header as string) == SelectedColumnName)
                {
                    column.SortDirection = SelectedColumnSortDirection;
                    dataGrid.CurrentColumn = column;
                    break;
                }
            }
            // A header with no comparer leaves the new view in its source order.
            IComparer comparer = GetColumComparer(dataGrid.CurrentColumn.Header as string, dataGrid.CurrentColumn.SortDirection);
            if (comparer != null)
            {
                ListCollectionView view = (ListCollectionView)CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
                if (view != null)
                {
                    view.CustomSort = comparer;
                }
            }
        }

        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }
            DataGridColumn column = e.Column;
            // The direction toggles: a column that is unsorted or descending becomes Ascending,
            // and an ascending one becomes Descending. For example, the first click on Category
            // sorts it ascending, and a second click sorts it descending.
            ListSortDirection sortDirection = (column.SortDirection != ListSortDirection.Ascending) ? ListSortDirection.Ascending : ListSortDirection.Descending;
            column.SortDirection = new ListSortDirection?(sortDirection);
            SelectedColumnSortDirection = new ListSortDirection?(sortDirection);
            SelectedColumnName = column.Header as string;
            IComparer comparer = GetColumComparer(column.Header as string, new ListSortDirection?(sortDirection));
            if (comparer != null)
            {
                ListCollectionView view = (ListCollectionView)CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
                if (view != null)
                {
                    view.CustomSort = comparer;
                }
            }
            // Marking the event handled stops DataGrid's built-in sort, so only the custom
            // comparer orders the items.
            e.Handled = true;
        }

        /// <summary>
        /// Matches the header text against the localized column names, so these columns need plain
        /// string headers equal to those resources. The direction is passed on to the comparer
        /// unchanged, and any other header gets null.
        /// </summary>
        private static IComparer GetColumComparer(string columnHeader, ListSortDirection? direction)
        {
            if (columnHeader == Strings.AssetsManagerArrangeByName)
            {
                MediaNameCompare comparer = new MediaNameCompare();
                comparer.Direction = direction;
                return comparer;
            }
            if (columnHeader == Strings.AssetsManagerColumnCategory)
            {
                EffectCategoryCompare categoryComparer = new EffectCategoryCompare();
                categoryComparer.Direction = direction;
                return categoryComparer;
            }
            if (columnHeader == Strings.AssetsManagerColumnFavorite)
            {
                EffectFavoriteCompare favoriteComparer = new EffectFavoriteCompare();
                favoriteComparer.Direction = direction;
                return favoriteComparer;
            }
            return null;
        }
    }
}
