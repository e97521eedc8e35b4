/*
 * Detected-music list item whose context menu, rebuilt on each read, has a single delete entry.
 * That entry removes the item through its parent's RemoveDetectItem, which also moves the
 * selection and refreshes the has-items flag.
 */
using System.Windows.Input;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
	public class MusicDetectItemViewModel : DetectItemViewModel
	{
		public MusicDetectItemViewModel(string fileName, DetectViewModel parentViewModel)
			: base(fileName, parentViewModel)
		{
		}

		public override System.Collections.Generic.List<MenuItemSource> MenuActions
		{
			get
			{
				return ConstructMenu();
			}
		}

		protected System.Collections.Generic.List<MenuItemSource> ConstructMenu()
		{
			var menuItemList = new System.Collections.Generic.List<MenuItemSource>()
			{
				new MenuItemSource(NVResources.Strings.GetString("EditingUI.FavoriteEffectDelete"), DeleteItemCommand, false)
			};
			return menuItemList;
		}

		public ICommand DeleteItemCommand
		{
			get
			{
				// A new command object is built on each read and can always execute; nothing
				// happens when there is no parent.
				return new DelegateCommand<object>(
					param =>
					{
						if (_parentViewModel != null)
						{
							_parentViewModel.RemoveDetectItem(this);
						}
					},
					 param =>
					 {
						 return true;
					 });
			}
		}
	}
}
