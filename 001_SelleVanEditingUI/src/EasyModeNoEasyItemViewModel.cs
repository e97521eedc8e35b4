/*
 * Joins a video item view model with an audio child and a text child, so that one tree node
 * exposes all three. The audio child follows the video's linked item and its selection state
 * through model property changes. The text child always starts with no model. Disposal releases
 * both children after the base.
 */
using SelleVan.Common;
using SelleVan.Editing;
using System.ComponentModel;

namespace SelleVan.EditingUI
{
	public class EasyModeNoEasyItemViewModel : EasyModeVideoItemViewModel
	{
		private EasyModeAudioItemViewModel _audioItem = null;
		private EasyModeTextItemViewModel _textItem = null;

		public EasyModeAudioItemViewModel AudioItem
		{
			get { return _audioItem; }
		}

		public EasyModeTextItemViewModel TextItem
		{
			get { return _textItem; }
		}

		public EasyModeVideoItemViewModel VideoItem
		{
			get { return this; }
		}

		public EasyModeNoEasyItemViewModel(VisualItem videoItem, TreeViewItemViewModel parent)
			: base(videoItem, parent)
		{
			// With no video model, both children are still created with null models, so AudioItem
			// and TextItem are never null.
			if (videoItem == null)
			{
				_audioItem = new EasyModeAudioItemViewModel(null, this);
				_textItem = new EasyModeTextItemViewModel(null, this);
				return;
			}

			// The video model is cast to SourceItem, and its linked item becomes the audio child's
			// model when it is an AudioItem; otherwise that model is null.
			AudioItem audioItem = ((videoItem as SourceItem).LinkedItem as AudioItem);
			_audioItem = new EasyModeAudioItemViewModel(audioItem, this);
			_textItem = new EasyModeTextItemViewModel(null, this);
		}

		public override void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.Model_PropertyChanged(sender, e);
			if (e.PropertyName == "LinkedItem")
			{
				_audioItem.SetAudioItem((DataModel as SourceItem).LinkedItem);
				var noEasyItem = NextItem as EasyModeNoEasyItemViewModel;
				if (noEasyItem != null)
				{
					noEasyItem.AudioItem.Update();
				}
			}
			else if( e.PropertyName == "IsSelected")
			{
				_audioItem.IsSelected = this.DataModel.IsSelected;
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			_audioItem.Dispose();
			_textItem.Dispose();
		}
	}
}
