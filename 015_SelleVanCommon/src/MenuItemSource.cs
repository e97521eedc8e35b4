using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace SelleVan.Common
{
    /// <summary>
    /// The data of one context-menu or drop-down entry: its text, command and parameter, whether it
    /// shows the upgrade icon, and its sub-entries. Menus bind their items to these.
    /// </summary>
    public class MenuItemSource : INotifyPropertyChanged
    {
        private readonly ObservableCollection<MenuItemSource> _items = new ObservableCollection<MenuItemSource>();
        private string _header;
        private ICommand _command;
        private object _commandParameter;
        private bool _showUpgradeIcon;
        private bool _isEnabled = true;

        public MenuItemSource(bool showUpgradeIcon)
        {
            _showUpgradeIcon = showUpgradeIcon;
        }

        public MenuItemSource(string header)
            : this(header, null, null, false)
        {
        }

        public MenuItemSource(string header, ICommand command)
            : this(header, command, null, false)
        {
        }

        public MenuItemSource(string header, ICommand command, bool showUpgradeIcon)
            : this(header, command, null, showUpgradeIcon)
        {
        }

        public MenuItemSource(string header, ICommand command, object commandParameter)
            : this(header, command, commandParameter, false)
        {
        }

        public MenuItemSource(string header, ICommand command, object commandParameter, bool showUpgradeIcon)
        {
            _header = header;
            _command = command;
            _commandParameter = commandParameter;
            _showUpgradeIcon = showUpgradeIcon;
        }

        /// <summary>
        /// An entry of the start page's menus, known by its id.
        /// </summary>
        public MenuItemSource(string header, ICommand command, object commandParameter, MenuItemID id)
            : this(header, command, commandParameter, false)
        {
            ID = id;
        }

        /// <summary>
        /// An entry of the start page's menus, known by its id.
        /// </summary>
        public MenuItemSource(string header, ICommand command, MenuItemID id, bool showUpgradeIcon)
            : this(header, command, null, showUpgradeIcon)
        {
            ID = id;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public MenuItemID ID { get; private set; }

        public string Header
        {
            get { return _header; }
            set { _header = value; OnPropertyChanged("Header"); }
        }

        public ICommand Command
        {
            get { return _command; }
            set { _command = value; OnPropertyChanged("Command"); }
        }

        public object CommandParameter
        {
            get { return _commandParameter; }
            set { _commandParameter = value; OnPropertyChanged("CommandParameter"); }
        }

        public bool ShowUpgradeIcon
        {
            get { return _showUpgradeIcon; }
            set { _showUpgradeIcon = value; OnPropertyChanged("ShowUpgradeIcon"); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; OnPropertyChanged("IsEnabled"); }
        }

        public ObservableCollection<MenuItemSource> Items
        {
            get { return _items; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
