/*
 * Code-behind for the list-mode asset grid. It passes row and name-editor mouse and keyboard
 * events to each row's MediaAssetViewModel, and grid-level mouse events to the MediaGroupViewModel
 * in DataContext. Each header click stores the sort column and direction in the
 * IMediaGroupViewModel. DataGrid_Loaded reads them back, so a recreated view reapplies the last
 * sort as a custom comparer on the default collection view. Up and Down arrive as strings through
 * DirectionKeyDownCommand and become a target index next to the view model's last focused item.
 * That index goes back to the view model for selection, and then the grid scrolls to it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using SelleVan.Common;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
	public partial class EditAssetGroup
    {
        /// <summary>
        /// Backing field for the command. It is created on the first get and then reused, so every
        /// binding shares one instance.
        /// </summary>
        private DelegateCommand<object> _directionKeyDownCommand;
        public DelegateCommand<object> DirectionKeyDownCommand
        {
            get
            {
                if (_directionKeyDownCommand == null)
                {
                    // The parameter is compared as text after ToString, so only "Up" and "Down"
                    // act and any other value is ignored. The can-execute delegate always returns
                    // true.
                    _directionKeyDownCommand = new DelegateCommand<object>((param) =>
                        {
                            string direction = param.ToString();
                            if (direction == "Up")
                            {
                                SelectByKey(Key.Up);
                            }
                            else if (direction == "Down")
                            {
                                SelectByKey(Key.Down);
                            }
                        }, (param) => { return true; });
                }
                return _directionKeyDownCommand;
            }
        }

		 public EditAssetGroup()
		 {
            this.InitializeComponent();
		}
        /// <summary>
        /// Walks up the visual tree starting with the element itself and returns the first match of
        /// type T. It returns null for a null element, at the root, or when a parent is not a
        /// UIElement, because the as-cast then ends the loop.
        /// </summary>
        private static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            UIElement parent = element;
            while (parent != null)
            {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }
                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }

        /// <summary>
        /// Replaces the grid's own sorting. Ascending becomes Descending, and any other state,
        /// including unsorted (null), becomes Ascending. For example, clicks on an unsorted column
        /// go Ascending, Descending, Ascending.
        /// </summary>
        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            DataGridColumn column = e.Column;
            var newDir = (column.SortDirection == ListSortDirection.Ascending) ? ListSortDirection.Descending : ListSortDirection.Ascending;
            column.SortDirection = newDir;

            // Store sort condition in MediaDataGroupViewModel, so that we could restore last sort condition when recreate EditAssetGroup
            var mediaDataGridViewModel = DataContext as IMediaGroupViewModel;
            if (mediaDataGridViewModel != null)
            {
                mediaDataGridViewModel.SelectedColumnSortDirection = newDir;
                // The header text is the key DataGrid_Loaded matches against later. A header that
                // is not a string stores null.
                mediaDataGridViewModel.SelectedColumnName = column.Header as string;
            }

            // The comparer is picked from the header text. If the helper returns null, the row
            // order stays unchanged, but the column arrow and the view model still show the new
            // direction.
            var customSort = MediaDataGroupSortHelper.GetListColumnSortDescription(column.Header as string, newDir);
            if (customSort != null)
            {
                // CustomSort is a member of ListCollectionView, so the default view of ItemsSource
                // is cast to that type before the comparer is assigned.
                var cv = (ListCollectionView)CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
                if (cv != null)
                {
                    cv.CustomSort = customSort;
                }
            }
            // Marking the event handled stops the DataGrid's built-in sort, which would otherwise
            // apply its own SortDescriptions instead of this comparer.
            e.Handled = true;
        }

        /// <summary>
        /// Does nothing unless the sender is a DataGrid and DataContext is an IMediaGroupViewModel.
        /// It either sets up a first sort or restores the stored one, then hides columns by group
        /// type.
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            var mediaDataGridViewModel = DataContext as IMediaGroupViewModel;
            if (mediaDataGridViewModel == null)
            {
                return;
            }

            // A null direction means no sort has been stored yet for this view model.
            if (mediaDataGridViewModel.SelectedColumnSortDirection == null)
            {
                // If null, init to default sort column which is sorted Ascending.
                if (dataGrid.Columns.Count > 0)
                {
                    dataGrid.CurrentColumn = dataGrid.Columns[0];
                    // The chained assignment sets the column arrow and the stored direction to the
                    // same Ascending value.
                    mediaDataGridViewModel.SelectedColumnSortDirection = dataGrid.CurrentColumn.SortDirection = ListSortDirection.Ascending;
                    mediaDataGridViewModel.SelectedColumnName = dataGrid.Columns[0].Header as string;

                    var cv = (ListCollectionView)CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
                    var customSort = MediaDataGroupSortHelper.GetListColumnSortDescription(dataGrid.CurrentColumn.Header as string, ListSortDirection.Ascending);
                    if (cv != null && customSort != null)
                    {
                        cv.CustomSort = customSort;
                    }
                }
            }
            else
            {
                // Refresh last sort condition when recreate this EditAssetGroup.
                foreach (DataGridColumn column in dataGrid.Columns)
                {
                    // Columns are matched by header text. If none matches, CurrentColumn keeps its
                    // previous value and its own SortDirection is used below, and no comparer is
                    // applied when CurrentColumn is null.
                    if (column.Header as string == mediaDataGridViewModel.SelectedColumnName)
                    {
                        column.SortDirection = mediaDataGridViewModel.SelectedColumnSortDirection;
                        dataGrid.CurrentColumn = column;
                        break;
                    }
                }

                var cv = (ListCollectionView)CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
                var customSort = dataGrid.CurrentColumn == null ? null : MediaDataGroupSortHelper.GetListColumnSortDescription(dataGrid.CurrentColumn.Header as string, dataGrid.CurrentColumn.SortDirection);
                if (cv != null && customSort != null)
                {
                    cv.CustomSort = customSort;
                }
            }

            // Type is tested bitwise against the mask 20. A Type of 4 gives 4 & 20 = 4 and takes
            // the else branch, while a Type of 1 gives 0 and hides the album, artist and genre
            // columns.
            if (((int)mediaDataGridViewModel.Type & 20) == 0)
            {
                // Remove "Album" and "Artist" and "Genre" columns for non-audio group.
                foreach (DataGridColumn column in dataGrid.Columns)
                {
                    string headerString = column.Header as string;
                    // Headers are compared with the localized Strings resources, so column headers
                    // must use the same resource text for these checks to match.
                    if (headerString == Strings.AssetsManagerArrangeByAlbum || headerString == Strings.AssetsManagerArrangeByArtist || headerString == Strings.AssetsManagerArrangeByGenre)
                    {
                        column.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                // Remove "FileSize" column for audio group.
                foreach (DataGridColumn column in dataGrid.Columns)
                {
                    if (column.Header as string == Strings.AssetsManagerColumnSize)
                    {
                        column.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        private void DataGrid_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Marking the event handled stops it bubbling past the row, so the DataGrid's own
        /// mouse-down selection does not also run.
        /// </summary>
        private void Row_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = sender as DataGridRow;
            if (row == null)
            {
                return;
            }

            MediaAssetViewModel rowViewModel = row.Item as MediaAssetViewModel;
            if (rowViewModel != null)
            {
                rowViewModel.View_MouseLeftButtonDown(sender, e);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Handling a preview event also marks its paired bubbling MouseRightButtonDown as handled
        /// for this row and everything inside it.
        /// </summary>
        private void Row_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = sender as DataGridRow;
            if (row == null)
            {
                return;
            }

            MediaAssetViewModel rowViewModel = row.Item as MediaAssetViewModel;
            if (rowViewModel != null)
            {
                rowViewModel.View_PreviewMouseRightButtonDown(sender, e);
            }

            e.Handled = true;
        }

        private void Row_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = sender as DataGridRow;
            if (row == null)
            {
                return;
            }

            // Ctrl+click on a selected row deselects it.
            if (row.IsSelected && (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                row.IsSelected = false;
            }

            MediaAssetViewModel rowViewModel = row.Item as MediaAssetViewModel;
            if (rowViewModel != null)
            {
                rowViewModel.View_MouseLeftButtonUp(sender, e);
            }

            e.Handled = true;
        }

        private void Row_MouseMove(object sender, MouseEventArgs e)
        {
            // Mute the event.
            e.Handled = true;
        }

        /// <summary>
        /// Acts only when the row holding the name text is already selected. A click on an
        /// unselected row's name stays unhandled and keeps bubbling, so the row handlers can select
        /// it.
        /// </summary>
        private void nameBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);
            if (row != null && row.IsSelected)
            {
                MediaAssetViewModel rowViewModel = row.Item as MediaAssetViewModel;
                if (rowViewModel != null)
                {
                    rowViewModel.nameBlock_MouseLeftButtonDown(sender, e);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// The row is found from OriginalSource rather than sender. This handler and the
        /// name-editor handlers below are attached per cell in ContentControl_Loaded.
        /// </summary>
        private void NameEditor_KeyDown(object sender, KeyEventArgs e)
        {
            DataGridRow row = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);
            if (row != null)
            {
                MediaAssetViewModel rowViewModel = row.Item as MediaAssetViewModel;
                if (rowViewModel != null)
                {
                    rowViewModel.NameEditor_KeyDown(sender, e);
                }
            }
        }

        /// <summary>
        /// Also attached to LostKeyboardFocus, so the view model may receive this call twice when
        /// both focus events fire.
        /// </summary>
        private void NameEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            DataGridRow row = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);
            if (row != null)
            {
                MediaAssetViewModel rowViewModel = row.Item as MediaAssetViewModel;
                if (rowViewModel != null)
                {
                    rowViewModel.NameEditor_LostFocus(sender, e);
                }
            }
        }

        private void nameEditor_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);
            if (row != null)
            {
                MediaAssetViewModel rowViewModel = row.Item as MediaAssetViewModel;
                if (rowViewModel != null)
                {
                    rowViewModel.nameEditor_MouseRightButtonUp(sender, e);
                }
            }
        }

        /// <summary>
        /// Looks up the named parts of the cell template and subscribes to them.
        /// ContentControl_Unloaded removes the same subscriptions, so each load/unload pair leaves
        /// none behind.
        /// </summary>
        private void ContentControl_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement contentControl = sender as FrameworkElement;

            FrameworkElement nameBlock = contentControl.FindChildByName("NameBlock") as FrameworkElement;
            if (nameBlock != null)
            {
                nameBlock.MouseLeftButtonDown += nameBlock_MouseLeftButtonDown;
            }

            FrameworkElement nameEditor = contentControl.FindChildByName("NameEditor") as FrameworkElement;
            if (nameEditor != null)
            {
                nameEditor.KeyDown += NameEditor_KeyDown;
                nameEditor.LostFocus += NameEditor_LostFocus;
                // KeyboardFocusChangedEventArgs derives from RoutedEventArgs, which lets
                // LostKeyboardFocus share the LostFocus handler.
                nameEditor.LostKeyboardFocus += NameEditor_LostFocus;
                nameEditor.MouseRightButtonUp += nameEditor_MouseRightButtonUp;
            }
        }

        /// <summary>
        /// Mirrors ContentControl_Loaded, detaching every handler it attached so unloaded cells
        /// keep no subscriptions.
        /// </summary>
        private void ContentControl_Unloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement contentControl = sender as FrameworkElement;

            FrameworkElement nameBlock = contentControl.FindChildByName("NameBlock") as FrameworkElement;
            if (nameBlock != null)
            {
                nameBlock.MouseLeftButtonDown -= nameBlock_MouseLeftButtonDown;
            }

            FrameworkElement nameEditor = contentControl.FindChildByName("NameEditor") as FrameworkElement;
            if (nameEditor != null)
            {
                nameEditor.KeyDown -= NameEditor_KeyDown;
                nameEditor.LostFocus -= NameEditor_LostFocus;
                nameEditor.LostKeyboardFocus -= NameEditor_LostFocus;
                nameEditor.MouseRightButtonUp -= nameEditor_MouseRightButtonUp;
            }
        }

        /// <summary>
        /// Each time a new IMediaGroupViewModel becomes the grid's DataContext, it gets a reference
        /// to the grid element. A previous view model keeps its old reference.
        /// </summary>
        private void DataGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is DataGrid))
            {
                return;
            }

            var mediaGroupViewModel = e.NewValue as IMediaGroupViewModel;
            if (mediaGroupViewModel != null)
            {
                mediaGroupViewModel.ListViewContainer = sender as FrameworkElement;
            }
        }

        /// <summary>
        /// Checks run in order. A click inside a row goes to that row's view model and returns
        /// unhandled. A click on a column header is ignored. A click on the ScrollViewer's empty
        /// area clears the selection and notifies the group view model. Other sources get no
        /// action.
        /// </summary>
        private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);
            if (row != null)
            {
                MediaAssetViewModel rowViewModel = row.Item as MediaAssetViewModel;
                if (rowViewModel != null)
                {
                    // The row is passed as sender, matching Row_MouseLeftButtonDown, where the
                    // sender is also the DataGridRow.
                    rowViewModel.View_MouseLeftButtonDown(row, e);
                    return;
                }
            }

            // Do nothing if click in column header
            if (FindVisualParent<System.Windows.Controls.Primitives.DataGridColumnHeader>(e.OriginalSource as UIElement) != null)
            {
                return;
            }

            // OriginalSource is the ScrollViewer itself only when the click lands on its
            // background, away from any row or header.
            if (e.OriginalSource is ScrollViewer)
            {
                // Clear the selection if clicked on the empty area of the grid
                DataGrid grid = sender as DataGrid;
                if (grid != null)
                {
                    grid.SelectedItem = null;
                }

                // These calls go only to the concrete MediaGroupViewModel, so other
                // IMediaGroupViewModel implementations do not receive mouse-down, move or up
                // notifications.
                MediaGroupViewModel groupViewModel = DataContext as MediaGroupViewModel;
                if (groupViewModel != null)
                {
                    groupViewModel.OnMouseLeftButtonDown(sender);
                }
            }
        }

        /// <summary>
        /// Forwards every mouse move with the grid as sender and leaves the event unhandled, so
        /// normal routing continues.
        /// </summary>
        private void DataGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            MediaGroupViewModel groupViewModel = DataContext as MediaGroupViewModel;
            if (groupViewModel != null)
            {
                groupViewModel.OnMouseMove(sender);
            }
        }

        /// <summary>
        /// Forwards the button release with the grid as sender and leaves the event unhandled.
        /// </summary>
        private void DataGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MediaGroupViewModel groupViewModel = DataContext as MediaGroupViewModel;
            if (groupViewModel != null)
            {
                groupViewModel.OnMouseLeftButtonUp(sender);
            }
        }

        /// <summary>
        /// Moves selection one row relative to the view model's last focused index. Nothing happens
        /// when DataContext is not an IDirectionKeySelector or the target falls outside the grid's
        /// items.
        /// </summary>
        private void SelectByKey(Key key)
        {
            if (key == Key.Up || key == Key.Down)
            {
                IDirectionKeySelector directionKeySelector = DataContext as IDirectionKeySelector;
                if (directionKeySelector != null)
                {
                    int latestFocusedIndex = directionKeySelector.GetLastestFocusedItemIndex();
                    int targetIndex = GetTargetIndexForKeyNavigation(key, latestFocusedIndex);
                    // There is no wrap-around. Up from index 0 gives -1, and Down from the last
                    // row gives Items.Count, and both return early. A focused index of -1 with
                    // Down would give 0, the first row.
                    if (targetIndex < 0 || targetIndex > ListModeDataGrid.Items.Count - 1)
                    {
                        return;
                    }

                    // The index counts positions in ListModeDataGrid.Items, the grid's view in its
                    // current sorted order.
                    directionKeySelector.SelectByDirectionKey(targetIndex);
                    // A hidden subclip is made visible by expanding its parent, but only when that
                    // parent is an AVFileViewModel. This happens before ScrollIntoView so the row
                    // can be brought into view.
                    if(ListModeDataGrid.Items[targetIndex] is SubClipViewModel && !(ListModeDataGrid.Items[targetIndex] as SubClipViewModel).IsVisible)
                    {
                        var subClip = ListModeDataGrid.Items[targetIndex] as SubClipViewModel;
                        if(subClip.Parent != null)
                        {
                            if(subClip.Parent as AVFileViewModel != null)
                                (subClip.Parent as AVFileViewModel).IsSubClipExpanded = true;
                        }
                    }
                    // Clear the previous selected item.
                    ListModeDataGrid.SelectedItem = null;
                    // Scrolling happens after the grid's selection is cleared, bringing the row
                    // chosen through the view model on screen.
                    ListModeDataGrid.ScrollIntoView(ListModeDataGrid.Items[targetIndex]);
                }
            }
        }

        /// <summary>
        /// Up maps to one less and Down to one more than the focused index. Any other key yields
        /// -1, which SelectByKey rejects as out of range.
        /// </summary>
        private int GetTargetIndexForKeyNavigation(Key key, int latestFocusedIndex)
        {
            int itemCount = ListModeDataGrid.Items.Count;
            switch (key)
            {
                case Key.Up:
                    return latestFocusedIndex - 1;
                case Key.Down:
                    return latestFocusedIndex + 1;
                default:
                    break;
            }
            return -1;
        }
	 }
}
