/*
 * Wraps one media source for a debug view and tracks which of its items is selected. The source is
 * also exposed as a one-element list so that controls expecting a collection can bind to it. A
 * refresh command is enabled only while an item is selected. Running it changes no state; it
 * re-announces SelectedItem so that bindings read the item again.
 */
using System.Collections.Generic;

using Ellemex.Recode.CommonContracts;
using System.Windows.Input;
using Ellemex.Recode.Helper;

namespace Ellemex.Recode.ViewModels
{
    internal class MediaSourceDebugVM : NotifyPropertyBase
    {
        private IMediaSource _mediaSource;
        private IItem _selectedItem;
        private RelayCommand _refreshCommand;
        public MediaSourceDebugVM(IMediaSource mediaSource)
        {
            MediaSource = mediaSource;
        }
        public IEnumerable<IMediaSource> MediaSourceEnumerable
        {
            // A new list is built on every read, and a null MediaSource gives a list holding a
            // single null.
            get { return new List<IMediaSource> { MediaSource }; }
        }
        public IMediaSource MediaSource
        {
            get
            {
                return _mediaSource;
            }
            protected set
            {
                _mediaSource = value;
                ReportPropertyChanged("MediaSource");
                // MediaSourceEnumerable is derived from MediaSource, so its change must be raised
                // as well or bound lists would keep the old source.
                ReportPropertyChanged("MediaSourceEnumerable");
            }
        }
        public IItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                (RefreshCommand as RelayCommand).RaiseCanExecuteChanged();
                ReportPropertyChanged("SelectedItem");
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                {
                    // Refresh only re-raises the SelectedItem notification, which makes views
                    // re-read the current item's values.
                    _refreshCommand = new RelayCommand((p) => ReportPropertyChanged("SelectedItem"),
                                             (p) => SelectedItem != null);
                }
                return _refreshCommand;
            }
        }
    }
}
