/*
 * Drives an audio/video preview player for the currently previewed asset. When the view loads,
 * InitializeUI finds the "PART_TemplateRoot" container and an IPlaybackControl named "Player" in
 * the visual tree and subscribes to their events. FinalizeUI undoes this on unload. TryPlay opens
 * the asset's file as a playback source, and the IsPlaying flag then follows the player's own
 * state events rather than being set by TryPlay. Playback stops when the asset changes, the tab is
 * deselected, or the container is hidden or clicked. It also stops when a DataContext change hands
 * the view to another view model instance.
 */
namespace SelleVan.EditingUI {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using SelleVan.AssetsManager;
	using SelleVan.Common;

	public class AVFilePreviewViewModel : AssetPreviewViewModel {

		public AVFilePreviewViewModel(TreeViewItemViewModel parent, MediaTypes type)
			: base(parent, type) {

		}
		/// <summary>
		/// Passes false, so the finalizer path never closes the player; only Dispose(true) does.
		/// </summary>
		~AVFilePreviewViewModel() {
			this.Dispose(false);
		}

		#region Properties

		/// <summary>
		/// Each read builds a new command bound to OnPlayCommandExecuted, which calls TryPlay and
		/// ignores its result.
		/// </summary>
		public ICommand IPlayCommand {
			get {
				return new DelegateCommand<object>(this.OnPlayCommandExecuted);
			}
		}
		public bool IsPlaying {
			get {
				return this._isPlaying;
			}
			set {
				if (this._isPlaying != value) {
					this._isPlaying = value;
					this.OnPropertyChanged("IsPlaying");
				}
			}
		}

		/// <summary>
		/// Derives the display ratio from the video's aspect setting. It falls back to 4:3 when
		/// there is no asset, when the media is not video, or when the aspect maps to SD. Any other
		/// unlisted aspect uses the raw resolution, so a 1920x1080 video gives 1920:1080 rather
		/// than a reduced ratio.
		/// </summary>
		public VMDResolution DisplayAspectRatio {
			get {
				// default value 4:3.
				int width = 4;
				int height = 3;

				if (this.Asset != null) {
					var media = this.Asset.Asset.AssetID.MediaAsset;
					if (media?.Type == Assets.Interface.AssetType.Video) {
						var aspect = media.AspectRatio.ToAspectRatio();
						switch (aspect) {
						case AspectRatio.SD:
							break;
						case AspectRatio.HD:
							width = 16;
							height = 9;
							break;
						case AspectRatio.ImaxDigial:
							width = 221;
							height = 100;
							break;
						case AspectRatio.Horizontal:
							width = 2;
							height = 1;
							break;
						default:
							width = media.Resolution.Width;
							height = media.Resolution.Height;
							break;
						}
					}
				}
				return VMDResolution.FromInt(width, height);
			}
		}
		#endregion


		protected override void OnLoaded(object sender) {
			base.OnLoaded(sender);
			this.InitializeUI(sender as FrameworkElement);
		}
		protected override void OnUnloaded(object sender) {
			base.OnUnloaded(sender);

			this.FinalizeUI();
		}
		/// <summary>
		/// A player still running for the old asset is stopped and the flag cleared, so it does not
		/// keep playing while the new asset is shown.
		/// </summary>
		protected override void OnCurrentAssetChanged(IAssetPreviewer oldValue, IAssetPreviewer newValue) {
			base.OnCurrentAssetChanged(oldValue, newValue);

			if (this.IsPlaying) {
				this.IsPlaying = false;
				this.Stop();
			}
		}
		/// <summary>
		/// Leaving the tab stops a running playback; selecting the tab again does not restart it.
		/// </summary>
		internal override void OnTabChanged(bool isSelected) {
			base.OnTabChanged(isSelected);

			if (!isSelected) {
				if (this.fileAssetPreview != null) {
					if (this._isPlaying) {
						this.Stop();
					}
				}
			}
		}

		void _container_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
			// Only a visible-to-hidden transition stops the player; becoming visible again does
			// nothing.
			if ((bool)e.NewValue == false && (bool)e.OldValue == true) {
				// invisible
				if (this.fileAssetPreview != null) {
					this.Stop();
				}
			}
		}

		void InitializeUI(FrameworkElement view) {
			if (view != null) {
				this._view = view;

				// [rule: property name of preview control should be "PART_TemplateRoot"]
				this._container = this._view.FindChildByName("PART_TemplateRoot");
				this.fileAssetPreview = this._view.FindChildByName("Player") as IPlaybackControl;

				this._view.DataContextChanged += this._view_DataContextChanged;
				if (this.fileAssetPreview != null) {
					// IsAutoPlay is set here, so TryPlay only opens the source, and IsPlaying is
					// raised later by the Playing state event.
					this.fileAssetPreview.IsAutoPlay = true;
					this.fileAssetPreview.EventHappened += this.fileAssetPreview_EventHappened;
				}

				if (this._container != null) {
					// A tunneling left click anywhere in the container stops a running playback
					// before child controls see the click.
					this._container.PreviewMouseLeftButtonDown += this.Container_PreviewMouseLeftButtonDown;
					this._container.IsVisibleChanged += this._container_IsVisibleChanged;
				}
			}
		}
		void fileAssetPreview_EventHappened(object sender, PlaybackEventArgs e) {
			switch (e.Event) {
			// Playing sets the flag and Paused clears it; any other reported state also clears it.
			case PlaybackEvent.StateChanged:
				var state = (PlaybackState)e.Data;
				if (state == PlaybackState.Playing) {
					this.IsPlaying = true;
				}
				else if (state == PlaybackState.Paused) {
					this.IsPlaying = false;
				}
				else if (this.IsPlaying) {
					this.IsPlaying = false;
				}
				break;
			// When the media ends, the player is closed as well as the flag cleared, so the next
			// play starts by reopening the source in TryPlay.
			case PlaybackEvent.MediaEnded:
				this.IsPlaying = false;
				if (this.fileAssetPreview != null) {
					this.fileAssetPreview.Close();
				}
				break;
			case PlaybackEvent.MediaFailed:
				this.IsPlaying = false;
				break;
			}
		}

		/// <summary>
		/// Stops playback and detaches every handler InitializeUI attached; fileAssetPreview itself
		/// is kept, so Dispose can still close the player later.
		/// </summary>
		void FinalizeUI() {
			if (this.fileAssetPreview != null) {
				if (this.IsPlaying) {
					this.IsPlaying = false;
					this.Stop();
				}
			}
			// Handlers are removed only when a view was attached, because InitializeUI subscribes
			// only when it receives a non-null view.
			if (this._view != null) {
				this._view.DataContextChanged -= this._view_DataContextChanged;
				if (this._container != null) {
					this._container.PreviewMouseLeftButtonDown -= this.Container_PreviewMouseLeftButtonDown;
					this._container.IsVisibleChanged -= this._container_IsVisibleChanged;
				}
				if (this.fileAssetPreview != null) {
					this.fileAssetPreview.EventHappened -= this.fileAssetPreview_EventHappened;
				}
			}
			this._view = null;
			this._container = null;
		}
		/// <summary>
		/// Handles a view that keeps its element but gets a new AVFilePreviewViewModel as
		/// DataContext: the old model releases the view and the new one takes it over. A change to
		/// or from any other kind of value is ignored.
		/// </summary>
		void _view_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
			var currentOld = e.OldValue as AVFilePreviewViewModel;
			var currentNew = e.NewValue as AVFilePreviewViewModel;
			if (currentOld == null || currentNew == null) {
				return;
			}

			// The view is read before FinalizeUI because FinalizeUI sets _view to null.
			var viewOld = currentOld._view;
			currentOld.FinalizeUI();
			currentNew.InitializeUI(viewOld);
		}

		/// <summary>
		/// Returns false without touching the player when there is no asset or its source file is
		/// missing. Otherwise it opens the file with the asset's Start and Stop bounds and the
		/// audio stream index.
		/// </summary>
		public bool TryPlay() {
			if (base.Asset == null) {
				return false;
			}
			if (base.Asset.IsSourceFileExist == false) {
				return false;
			}
			// When MediaAsset is null, the index left by an earlier call, or the initial -1, is
			// used.
			var media = this.Asset.Asset.AssetID.MediaAsset;
			if (media != null) {
				this.audioStreamIndex = media.AudioStreamIndex;
			}

			this.fileAssetPreview.OpenSource(PlayBackSource.CreateAVSource(base.Asset.FullName, this.audioStreamIndex, base.Asset.Start, base.Asset.Stop));
			return true;
		}
		public void Pause() {
			this.fileAssetPreview.Pause();
		}
		/// <summary>
		/// Clears IsPlaying and closes the source, so a later TryPlay has to reopen it.
		/// </summary>
		public void Stop() {
			this.IsPlaying = false;
			this.fileAssetPreview.Close();
		}
		void Container_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			if (this._isPlaying == true) {
				this.Stop();
			}
		}

		void OnPlayCommandExecuted(object sender) {
			this.TryPlay();
		}

		/// <summary>
		/// Closes the player on the first call only, when disposing. Later calls do nothing.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (this._disposed) {
				return;
			}
			if (disposing && this.fileAssetPreview != null) {
				this.fileAssetPreview.Close();
			}
			this._disposed = true;
		}

		#region Fileds

		private IPlaybackControl fileAssetPreview = null;

		const int PlayerWidth = 160;
		const int PlayerHeight = 120;

		bool _isPlaying = false;
		IntPtr _handle = IntPtr.Zero;
		/// <summary>
		/// Starts at -1 and is overwritten by TryPlay whenever the asset has a MediaAsset.
		/// </summary>
		int audioStreamIndex = -1;

		bool _disposed = false;

		FrameworkElement _view;
		FrameworkElement _container;
		#endregion
	}
}
