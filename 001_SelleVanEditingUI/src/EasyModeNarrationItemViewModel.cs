/*
 * Narration item view model that reuses the music item's behavior through inheritance.
 */
namespace SelleVan.EditingUI
{
	public class EasyModeNarrationItemViewModel : EasyModeMusicItemViewModel
	{
		public EasyModeNarrationItemViewModel(Editing.VisualItem item, Common.TreeViewItemViewModel parent)
			: base(item, parent)
		{
		}
	}
}
