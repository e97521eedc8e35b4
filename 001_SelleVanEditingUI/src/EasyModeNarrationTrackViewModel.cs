/*
 * Narration track view model that passes its audio track and parent to the music track base.
 */
namespace SelleVan.EditingUI
{
	public class EasyModeNarrationTrackViewModel : EasyModeMusicTrackViewModel
	{
		public EasyModeNarrationTrackViewModel(Editing.AudioTrack track, Common.TreeViewItemViewModel parent)
			: base(track, parent)
		{
		}
	}
}
