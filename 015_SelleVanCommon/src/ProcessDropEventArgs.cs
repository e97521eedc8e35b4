/*
 * Carries one drop to a handler: the collection, the moved item, its old and new index, and the
 * effects the drag source allows. All of these are fixed at construction; only Effects can be
 * written.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;

namespace SelleVan.Common
{
    public class ProcessDropEventArgs<ItemType> : EventArgs where ItemType : ViewModeBase
    {
        private ObservableCollection<ItemType> itemsSource;
        private ItemType dataItem;
        private int oldIndex;
        private int newIndex;
        private DragDropEffects allowedEffects;

        /// <summary>
        /// Not set by the constructor, so it stays DragDropEffects.None until a handler assigns the
        /// effect it applied.
        /// </summary>
        private DragDropEffects effects;


        /// <summary>
        /// Internal, so instances come only from this assembly; no indexes are checked against
        /// itemsSource here.
        /// </summary>
        internal ProcessDropEventArgs(
            ObservableCollection<ItemType> itemsSource,
            ItemType dataItem,
            int oldIndex,
            int newIndex,
            DragDropEffects allowedEffects)
        {
            this.itemsSource = itemsSource;
            this.dataItem = dataItem;
            this.oldIndex = oldIndex;
            this.newIndex = newIndex;
            this.allowedEffects = allowedEffects;
        }

        public ObservableCollection<ItemType> ItemsSource
        {
            get { return itemsSource; }
        }

        public ItemType DataItem
        {
            get { return dataItem; }
        }

        public int OldIndex
        {
            get { return oldIndex; }
        }

        public int NewIndex
        {
            get { return newIndex; }
        }

        public DragDropEffects AllowedEffects
        {
            get { return allowedEffects; }
        }

        public DragDropEffects Effects
        {
            get { return effects; }
            set { effects = value; }
        }
    }
}
