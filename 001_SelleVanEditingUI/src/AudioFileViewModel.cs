/*
 * View model for an audio file asset. It exposes album, artist, genre and format from the
 * AudioFile model, plus the grouping and filter values the media library view reads. UpdateGroup
 * applies the container group's filter mode to the default collection view of Children through
 * IsItemVisible. It then sets sort descriptions from the group's current group, sort and direction
 * settings. The constructor runs UpdateGroup once when the item already belongs to a container
 * group.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.NVResources;
using SelleVan.Assets.Interface;

namespace SelleVan.EditingUI {
	public class AudioFileViewModel : AVFileViewModel, IAudioGroupItems, IAudioFilterItems {

		public AudioFileViewModel(AudioFile asset, TreeViewItemViewModel parent)
			: base(asset, parent) {
			if (this.ContainerGroup != null) {
				this.UpdateGroup(this.ContainerGroup.CurrentGroupMode);
			}
		}

		public string Album {
			get { return ((AudioFile)this._model).Album; }
		}
		public string Artist {
			get { return ((AudioFile)this._model).Artist; }
		}
		public string Genre {
			get { return ((AudioFile)this._model).Genre; }
		}
		public string GroupName {
			get { return ((AudioFile)this._model).GroupName; }
		}

		/// <summary>
		/// Falls back to the base description when the model is not an AudioFile.
		/// </summary>
		public override string FormatDescription {
			get {
				var audio = this._model as AudioFile;
				if (audio != null) {
					return audio.AudioFormat.StreamFormat.DisplayString;
				}
				return base.FormatDescription;
			}
		}

		public override string AutomationId {
			get {
				return "Audio." + this.Name;
			}
		}

		internal override FrameSource DefaultThumbnail {
			get {
				return AudioFile.DefaultAudioThumbnail;
			}
		}
		protected override List<MenuItemSource> ConstructMenu() {
			// Null entries sit between the groups of commands; the favorite item is checkable and
			// starts from IsAllMyFavorites.
			var menu = new List<MenuItemSource> {
				new MenuItemSource(Strings.EditingUIAssetMenuPretrim, IPretrimCommand),
				new MenuItemSource(Strings.EditingUIAssetMenuOpenWithExplorer, IOpenWithExplorer),
				null,
				new MenuItemSource(Strings.EditingUIAssetMenuDuplicate, IDuplicateCommand),
				new MenuItemSource(Strings.EditingUIAssetMenuDelete, IDeleteCommand),
				new MenuItemSource(Strings.EditingUIAssetMenuRename, IRenameCommand),
				null,
				new CheckableMenuItemSource(Strings.AssetsManagerMenuItemMyFavorites, SetFavoriteCommand, true, this.IsAllMyFavorites),
				null,
				new ColorMenuItemSource(Strings.EditingUIAssetMenuLabel, IChangeLabelCommand)
			};
			return menu;
		}

		internal void UpdateGroup(GroupMode groupingMode) {
			if (this.ContainerGroup == null) {
				return;
			}
			var view = CollectionViewSource.GetDefaultView(this.Children);
			if (view != null) {
				// Setting Filter on a collection view refreshes it, so clearing and reassigning it
				// makes each child be tested again against the current filter mode.
				view.Filter = null;
				view.Filter = IsItemVisible;
			}
			// Sort descriptions are built from ContainerGroup's current filter, group and sort
			// settings and their directions.
			MediaDataGroupSortHelper.SetAudioSortDescription(ref view, this.ContainerGroup.CurrentFilterMode,
				this.ContainerGroup.CurrentGroupMode, this.ContainerGroup.CurrentGroupbyDirection,
				this.ContainerGroup.CurrentSortMode, this.ContainerGroup.CurrentSortbyDirection);
		}
		/// <summary>
		/// Hides every item when there is no container group. Each item is read through
		/// IAudioFilterItems, and any filter mode not listed shows everything.
		/// </summary>
		bool IsItemVisible(object obj) {
			if (this.ContainerGroup == null) {
				return false;
			}
			var filterMode = this.ContainerGroup.CurrentFilterMode;
			var item = obj as IAudioFilterItems;
			switch (filterMode) {
			case FilterMode.LastImport:
				return item.FilterAudioLastImported;
			case FilterMode.Used:
				return item.FilterAudioUsed;
			case FilterMode.NotUsed:
				return (item.FilterAudioUsed == false);
			case FilterMode.FavoriteMedia:
				return item.FilterAudioFavorite;
			case FilterMode.MyMusic:
				return item.FilterAudioMyMusic;
			case FilterMode.SampleMusic:
				return item.FilterAudioSampleMusic;
			default:
				return true;
			}
		}


		#region IAudioGroupItems

		public string GroupAudioName {
			get {
				return this.Name;
			}
		}
		/// <summary>
		/// Grouping by type uses the runtime type, so a subclass instance groups separately from a
		/// plain AudioFileViewModel.
		/// </summary>
		public Type GroupAudioType {
			get {
				return this.GetType();
			}
		}
		public string GroupAudioAlbum {
			get {
				return this.Album;
			}
		}
		public string GroupAudioArtist {
			get {
				return this.Artist;
			}
		}
		public string GroupAudioGenre {
			get {
				return this.Genre;
			}
		}
		public long GroupAudioDuration {
			get {
				// Duration is read from the inner sub-clip model, or from the file when there is none.
				return base._innerClipVM != null ? ((SubClip)base._innerClipVM.Model).Duration : base.LongDuration;
			}
		}
		public LabelType GroupAudioColorLabel {
			get {
				return (((this._model) as FileAsset).Label2);
			}
		}

		#endregion

		#region IAudioFilterItems

		/// <summary>
		/// True only for imports within the last seven days up to now. An import 3 days ago gives
		/// true, one 8 days ago false, and a future import time also false.
		/// </summary>
		public bool FilterAudioLastImported {
			get {
				var now = DateTime.Now;
				var past = now.AddDays(-7d);
				if (now >= this.ImportTime && this.ImportTime >= past) {
					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Counts as used when at least one reference to the file exists.
		/// </summary>
		public bool FilterAudioUsed {
			get {
				return this.ReferenceCount > 0;
			}
		}
		public bool FilterAudioFavorite {
			get {
				return this.IsFavorite;
			}
		}
		/// <summary>
		/// No audio file here is reported as sample music.
		/// </summary>
		public bool FilterAudioSampleMusic {
			get {
				return false;
			}
		}
		public bool FilterAudioMyMusic {
			get {
				return this != null;
			}
		}

		#endregion

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		// default audio thumbnail
		static FrameSource _defaultThumbnail;
	}


}
