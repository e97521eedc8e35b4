/*
 * Asks a handler whether data dragged over a Selector may be dropped. The constructor fixes the
 * target, the raw IDataObject and whether the call comes from a drag enter. The handler answers
 * through IsAllowed and can pass back a converted item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SelleVan.Common
{
    public class ProcessIsAllowedDropEventArgs<ItemType> : EventArgs where ItemType : ViewModeBase
    {
        private Selector _listView;
        private IDataObject _dataItem;
        /// <summary>
        /// Defaults to false, so the answer is no until a handler sets it.
        /// </summary>
        private bool _isAllowed;
        /// <summary>
        /// Null until a handler stores the dragged data converted to ItemType.
        /// </summary>
        private ItemType _convertedItem;
        private bool _isDragEnter;


        public IDataObject DataItem
        {
            get { return _dataItem; }          
        }

        public Selector ListView
        {
            get { return _listView; }
        }

        public bool IsAllowed
        {
            get { return _isAllowed; }
            set { _isAllowed = value; }
        }

        public ItemType ConvertedItem
        {
            get { return _convertedItem; }
            set { _convertedItem = value; }
        }

        public bool IsDragEnter
        {
            get { return _isDragEnter; }
        }

        public ProcessIsAllowedDropEventArgs(Selector listView, IDataObject dataItem, bool isDragEnter)
        {
            _listView = listView;
            _dataItem = dataItem;
            _isDragEnter = isDragEnter;
        }
    }

}
