using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace SelleVan.Common
{
    /// <summary>
    /// Drag and drop inside (and into) a list whose ItemsSource is an ObservableCollection of view models:
    /// dragging a row carries the row's item (data format: typeof(ItemType)); while something is dragged
    /// over the list, ProcessIsAllowed asks the owner whether it may land (the owner can turn the dragged
    /// data into an item, ConvertedItem); on drop, ProcessDrop gets the item, its old index (-1 when it came
    /// from outside the list) and the index of the row it was dropped on (the end of the list below the rows).
    /// </summary>
    public class ListDragHelper<ItemType> where ItemType : ViewModeBase
    {
        private readonly Selector _listView;
        private Point _dragStart;
        private ItemType _pressedItem;
        private bool _isDragging;

        public event EventHandler<ProcessIsAllowedDropEventArgs<ItemType>> ProcessIsAllowed;

        public event EventHandler<ProcessDropEventArgs<ItemType>> ProcessDrop;

        public ListDragHelper(Selector listView)
        {
            if (listView == null)
            {
                throw new ArgumentNullException("listView");
            }
            _listView = listView;
            _listView.AllowDrop = true;
            _listView.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            _listView.PreviewMouseMove += OnPreviewMouseMove;
            _listView.DragEnter += OnDragEnter;
            _listView.DragOver += OnDragOver;
            _listView.Drop += OnDrop;
        }

        public Selector ListView
        {
            get { return _listView; }
        }

        private ObservableCollection<ItemType> ItemsSource
        {
            get { return _listView.ItemsSource as ObservableCollection<ItemType>; }
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStart = e.GetPosition(_listView);
            _pressedItem = ItemAt(e.OriginalSource as DependencyObject);
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging || _pressedItem == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector moved = e.GetPosition(_listView) - _dragStart;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            ItemType item = _pressedItem;
            _pressedItem = null;
            _isDragging = true;
            try
            {
                DataObject data = new DataObject(typeof(ItemType), item);
                DragDrop.DoDragDrop(_listView, data, DragDropEffects.Move);
            }
            finally
            {
                _isDragging = false;
            }
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            e.Effects = AskIsAllowed(e.Data, true) != null ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            e.Effects = AskIsAllowed(e.Data, false) != null ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            e.Handled = true;
            ItemType item = AskIsAllowed(e.Data, false);
            ObservableCollection<ItemType> items = ItemsSource;
            if (item == null || items == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            int oldIndex = items.IndexOf(item);
            ItemType target = ItemAt(e.OriginalSource as DependencyObject);
            int newIndex = target != null ? items.IndexOf(target) : items.Count;
            if (oldIndex >= 0 && newIndex >= items.Count)
            {
                newIndex = items.Count - 1;
            }
            ProcessDropEventArgs<ItemType> args = new ProcessDropEventArgs<ItemType>(items, item, oldIndex, newIndex, e.AllowedEffects);
            EventHandler<ProcessDropEventArgs<ItemType>> handler = ProcessDrop;
            if (handler != null)
            {
                handler(this, args);
            }
            e.Effects = args.Effects;
        }

        /// <summary>
        /// The item the dragged data stands for when the owner allows it to land, else null. Without an owner
        /// only the list's own item type may land.
        /// </summary>
        private ItemType AskIsAllowed(IDataObject data, bool isDragEnter)
        {
            ProcessIsAllowedDropEventArgs<ItemType> args = new ProcessIsAllowedDropEventArgs<ItemType>(_listView, data, isDragEnter);
            EventHandler<ProcessIsAllowedDropEventArgs<ItemType>> handler = ProcessIsAllowed;
            if (handler != null)
            {
                handler(this, args);
            }
            else if (data != null && data.GetDataPresent(typeof(ItemType)))
            {
                args.IsAllowed = true;
                args.ConvertedItem = data.GetData(typeof(ItemType)) as ItemType;
            }
            return args.IsAllowed ? args.ConvertedItem : null;
        }

        private ItemType ItemAt(DependencyObject element)
        {
            while (element != null && element != _listView)
            {
                FrameworkElement fe = element as FrameworkElement;
                if (fe != null && fe.DataContext is ItemType && ItemsControl.ItemsControlFromItemContainer(fe) == _listView)
                {
                    return (ItemType)fe.DataContext;
                }
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }
    }
}
