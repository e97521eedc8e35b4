/*
 * Represents one detected segment whose IsAd flag the user can flip from a two-entry context menu;
 * each change is reported to the parent DetectViewModel so its ad count stays current.
 */
using SelleVan.Common;
using SelleVan.NVResources;
using System.Collections.Generic;
using System.Windows.Input;

namespace SelleVan.EditingUI
{
    public class AdItemViewModel : DetectItemViewModel
    {
        private bool _isAd;
        public AdItemViewModel(string fileName, DetectViewModel parentViewModel)
            : base(fileName, parentViewModel)
        {
            
        }
        /// <summary>
        /// The parent is notified after the change event, so the count it recomputes already sees
        /// the new value.
        /// </summary>
        public override bool IsAd
        {
            get
            {
                return _isAd;
            }
            set
            {
                _isAd = value;
                OnPropertyChanged("IsAd");
                if (_parentViewModel != null)
                {
                    _parentViewModel.UpdateDetectedNum();
                }
            }
        }
        /// <summary>
        /// Built fresh on each read, so the check marks always follow the current IsAd.
        /// </summary>
        public override List<MenuItemSource> MenuActions
        {
            get
            {
                return ConstructMenu();
            }
        }
        protected List<MenuItemSource> ConstructMenu()
        {
            // Both entries share one command that toggles IsAd, so choosing either one flips the
            // flag.
            List<MenuItemSource> _menuActions = new List<MenuItemSource>()
            {
                new CheckableMenuItemSource(Strings.GetString("idsCommercial"), SetCommericialCommand,true, this.IsAd),
                new CheckableMenuItemSource(Strings.GetString("idsProgram"), SetCommericialCommand,true, !this.IsAd),
            };
            return _menuActions;
        }
        public ICommand SetCommericialCommand
        {
            get
            {
                // A new command is created on every read, and it can always run.
                return new DelegateCommand<object>(
                    param =>
                    {
                        this.IsAd = !_isAd;
                    },
                    param =>
                    {
                        return true;
                    });
            }
        }
    }
}
