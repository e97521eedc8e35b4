/*
 * Presents one audio item on the easy-mode timeline. It wraps the audio data model and works on
 * the view elements it finds once the view has loaded. The constructor builds a fade-in transition
 * view model and copies the item's beat markers into BeatMarkers, and BeatMarker_CollectionChanged
 * keeps that copy in step afterwards. OnLoaded attaches mouse and volume-button handlers, and
 * OnUnLoaded detaches them. Update and Model_PropertyChanged keep the fade-in and fade-out views
 * in line with neighbouring items, which are found through the parent clip. Drag handlers accept
 * audio-type assets and add a custom effect on drop. Edits are wrapped in History.Start/Commit so
 * that each one is a single undo step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using SelleVan.Common;
using SelleVan.AssetsManager;
using SelleVan.Editing;
using SelleVan.NVResources;
using SelleVan.Assets.Interface;
using SelleVan.Movie.Interface;

namespace SelleVan.EditingUI
{
	/// <summary>
	/// Also serves as its own drag-drop handler. Across one drag, the five handler methods share
	/// _dragStatus, _isAllowDrop and _isValidDropObjects.
	/// </summary>
	public class EasyModeAudioItemViewModel : EasyModeVisualItemViewModel, IDragDropHandler
	{
		/// <summary>
		/// Not null once construction is done. Update and Model_PropertyChanged swap its DataModel
		/// and keep the same instance.
		/// </summary>
		private EasyModeTransitionItemViewModel _fadeTransitionModel;
		/// <summary>
		/// Mask tested against the first dragged asset's type in OnDragEnter.
		/// </summary>
		static readonly AssetType AllowAssetTypes = AssetType.Audio;
		/// <summary>
		/// View root, set by OnLoaded and cleared by OnUnLoaded. UpdateItemDragOverHighlightBorder
		/// and OpenAudioSlider look up elements and the mouse position through it.
		/// </summary>
		protected FrameworkElement _view;
		/// <summary>
		/// OnDrop inserts an effect only while this is DragNow. OnDragEnter sets it back to DragNow
		/// whenever the drag carries DragAssets.
		/// </summary>
		private DragStatus _dragStatus = DragStatus.DragNow;
		/// <summary>
		/// True from OnDragEnter to OnDragLeave when the first dragged asset matches
		/// AllowAssetTypes. It chooses Copy over Link and gates the insert in OnDrop.
		/// </summary>
		private bool _isAllowDrop;
		/// <summary>
		/// False when the drag carries no DragAssets at all. OnDragOver then shows no drop effect.
		/// </summary>
		private bool _isValidDropObjects;
		private Button _audioSliderButton;
		private FrameworkElement _audioBorder;
		/// <summary>
		/// Set on a plain left press over a clip that is already selected. If it is still set on
		/// the plain left release, the selection narrows to this clip alone. A press on a
		/// multi-selection therefore leaves the selection intact, and a click narrows it.
		/// </summary>
		private bool _removeOtherSelectors = false;
		/// <summary>
		/// Holds one view model per entry of BeatMarkerManager.ReadOnlyMarkers, in the same order.
		/// Created on first read.
		/// </summary>
		private ObservableCollection<EasyModeBeatMarkerViewModel> _beatMarkers;
		private DelegateCommand<Object> _previousBeatMarkerCommand;
		private DelegateCommand<Object> _nextBeatMarkerCommand;
		private DelegateCommand<Object> _deleteBeatMarkerCommand;
		private DelegateCommand<Object> _deleteAllBeatMarkersCommand;

		#region Constructor and Properties
		public EasyModeAudioItemViewModel(VisualItem item, TreeViewItemViewModel parent)
			: base(item, parent)
		{
			// Shows the item's own fade-in if it has one. Otherwise it starts from an empty
			// transition view model that Update can fill later.
			if (item is SourceItem && (item as SourceItem).FadeInTransition != null)
			{
				_fadeTransitionModel = new EasyModeTransitionItemViewModel((item as SourceItem).FadeInTransition, this);
			}
			else
			{
				_fadeTransitionModel = new EasyModeTransitionItemViewModel(this);
			}

			// Only an AudioItem has beat markers. The subscription is removed again in
			// SetAudioItem and Dispose.
			AudioItem audioItem = item as AudioItem;
			if (audioItem != null)
			{
				foreach (Marker marker in audioItem.BeatMarkerManager.ReadOnlyMarkers)
				{
					BeatMarkers.Add(new EasyModeBeatMarkerViewModel(this, marker));
				}
				audioItem.BeatMarkerManager.ReadOnlyMarkers.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(BeatMarker_CollectionChanged);
			}
		}

		/// <summary>
		/// Built once. The trim action is registered under this object's hash code, and Dispose
		/// unregisters it.
		/// </summary>
		private CompositeCommand _audioPreTrimCommand;
		public ICommand IAudioPreTrimCommand
		{
			get
			{
				if (_audioPreTrimCommand == null)
				{
					_audioPreTrimCommand = new CompositeCommand();
					_audioPreTrimCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
					{
						TrimAudio();
					}));
				}
				return _audioPreTrimCommand;
			}
		}
		/// <summary>
		/// 清除所有音频效果
		/// </summary>
		public ICommand DeleteAllAudioEffectCommand
		{
			get
			{
				// A new command is built on each read. Execute removes the custom effects from the
				// audio of every selected clip that has any, all inside one undo unit. CanExecute
				// is true as soon as one such clip is found.
				return new DelegateCommand<object>((param) =>
				{
					History.Start("UndoUnit_DeleteAllAudioEffect", EditingViewSolution.OnTimelineChanged);

					// Only selected EasyModeNoEasyItemViewModel clips whose audio data is a
					// SourceItem are considered. Other selections are skipped.
					foreach (EasyModeVisualItemViewModel item in EditingViewSolution.EditViewModel.CurrentEasyModel.SelectedItems)
					{
						EasyModeNoEasyItemViewModel noEasyItem = item as EasyModeNoEasyItemViewModel;
						if (noEasyItem != null && noEasyItem.AudioItem != null
							&& noEasyItem.AudioItem.DataModel is SourceItem
							&& (noEasyItem.AudioItem.DataModel as SourceItem).ReadOnlyCustomEffects.Count > 0)
						{
							(noEasyItem.AudioItem.DataModel as SourceItem).RemoveAllCustomEffects();
						}
					}

					History.Commit();
				}, param =>
				{
					foreach (EasyModeVisualItemViewModel item in EditingViewSolution.EditViewModel.CurrentEasyModel.SelectedItems)
					{
						EasyModeNoEasyItemViewModel noEasyItem = item as EasyModeNoEasyItemViewModel;
						if (noEasyItem != null && noEasyItem.AudioItem != null
							&& noEasyItem.AudioItem.DataModel is SourceItem
							&& (noEasyItem.AudioItem.DataModel as SourceItem).ReadOnlyCustomEffects.Count > 0)
						{
							return true;
						}
					}
					return false;
				});
			}
		}
		public ICommand ILoadedCommand
		{
			get
			{
				// The view passes itself as the parameter, which OnLoaded takes as the view root.
				return new DelegateCommand<Object>(OnLoaded);

			}
		}

		public ICommand IUnLoadedCommand
		{
			get
			{
				return new DelegateCommand<Object>(OnUnLoaded);
			}
		}

		#region Marker command

		public ICommand IPreviousBeatMarkerCommand
		{
			get
			{
				// Created on first read and then cached. CanExecute runs the same marker query as
				// the execute method.
				if (_previousBeatMarkerCommand == null)
				{
					_previousBeatMarkerCommand = new DelegateCommand<Object>(
						param =>
						{
							PreviousBeatMarkerCommandExecute(param);
						},
						param =>
						{
							return CanPreviousBeatMarkerCommandExecute(param);
						});
				}
				return _previousBeatMarkerCommand;
			}
		}
		public ICommand INextBeatMarkerCommand
		{
			get
			{
				if (_nextBeatMarkerCommand == null)
				{
					_nextBeatMarkerCommand = new DelegateCommand<Object>(
						param =>
						{
							NextBeatMarkerCommandExecute(param);
						},
						param =>
						{
							return CanNextBeatMarkerCommandExecute(param);
						});
				}
				return _nextBeatMarkerCommand;
			}
		}
		public ICommand IDeleteBeatMarkerCommand
		{
			get
			{
				if (_deleteBeatMarkerCommand == null)
				{
					_deleteBeatMarkerCommand = new DelegateCommand<Object>(
						param =>
						{
							DeleteBeatMarkerCommandExecute(param);
						},
						param =>
						{
							return CanDeleteBeatMarkerCommandExecute(param);
						});
				}
				return _deleteBeatMarkerCommand;
			}
		}
		public ICommand IDeleteAllBeatMarkersCommand
		{
			get
			{
				if (_deleteAllBeatMarkersCommand == null)
				{
					_deleteAllBeatMarkersCommand = new DelegateCommand<Object>(
						param =>
						{
							DeleteAllBeatMarkersCommandExecute(param);
						},
						param =>
						{
							return CanDeleteAllBeatMarkersCommandExecute(param);
						});
				}
				return _deleteAllBeatMarkersCommand;
			}
		}

		#endregion

		public bool IsValid
		{
			// The setter ignores its value: any assignment only raises PropertyChanged so that
			// bindings read this getter again, as SetAudioItem and Update rely on.
			get { return DataModel != null; }
			set
			{
				OnPropertyChanged("IsValid");
			}
		}

		public EasyModeNoEasyItemViewModel NoEasyItem
		{
			get
			{
				// Null when the parent is not a clip item. In that case NextItem and PreviousItem
				// fall back to the base class's neighbours.
				return Parent as EasyModeNoEasyItemViewModel;
			}
		}

		/// <summary>
		/// the next audio item
		/// </summary>
		public EasyModeAudioItemViewModel NextItem
		{
			get
			{
				// Neighbours are found through the parent's video item, so audio order follows
				// video order. A music or narration item has no clip: its neighbours are on its track.
				if (NoEasyItem == null)
				{
					return base.NextItem as EasyModeAudioItemViewModel;
				}
				// The next clip's audio view model. It is null when the next sibling is not a clip
				// item.
				EasyModeNoEasyItemViewModel nextVideoItem = NoEasyItem.VideoItem.NextItem as EasyModeNoEasyItemViewModel;
				if (nextVideoItem != null)
				{
					return nextVideoItem.AudioItem;
				}

				return null;
			}
		}

		/// <summary>
		/// Audio volume value
		/// </summary>
		public double VolumeValue
		{
			// The volume is stored as the first property of the first base effect, as a double in
			// the range Min to Max.
			get { return ((_model as AudioItem).ReadOnlyBaseEffects[0].EffectProperty.Properties[0] as FXPropertyDouble).Value; }
			set { ((_model as AudioItem).ReadOnlyBaseEffects[0].EffectProperty.Properties[0] as FXPropertyDouble).Value = value; }
		}

		/// <summary>
		/// Min Volume Value
		/// </summary>
		public double Min { get { return 0; } }

		/// <summary>
		/// Max Volume Value
		/// </summary>
		public double Max { get { return 2; } }

		// <summary>
		/// the menu items of audio
		/// </summary>
		public ObservableCollection<MenuItemSource> MenuActions
		{
			// The menu is rebuilt on every read, so the stream check marks reflect the current
			// StreamIndex.
			get { return ConstructMenu(); }
		}

		// <summary>
		/// the previous Audio Item
		/// </summary>
		public EasyModeAudioItemViewModel PreviousItem
		{
			get
			{
				if (NoEasyItem == null)
				{
					return base.PreviousItem as EasyModeAudioItemViewModel;
				}
				// Found through the previous clip in the same way as NextItem. It is null at the
				// first clip.
				EasyModeNoEasyItemViewModel preVideoItem = NoEasyItem.VideoItem.PreviousItem as EasyModeNoEasyItemViewModel;
				if (preVideoItem != null)
				{
					return preVideoItem.AudioItem;
				}

				return null;
			}
		}

		/// <summary>
		/// the fade in transition
		/// </summary>
		public EasyModeTransitionItemViewModel FadeInTransition
		{
			get { return _fadeTransitionModel; }
		}

		/// <summary>
		/// determine if can add transition
		/// available all the time
		/// </summary>
		public bool CanAddTransition
		{
			get { return true; }
		}

		/// <summary>
		/// determine if that the transition is shown
		/// </summary>
		public bool IsShowTransition
		{
			// False only when both this item and the previous one have no data, or when there is
			// no previous item and this one has no data. Example: previous valid, this empty gives
			// true.
			get
			{
				if (PreviousItem != null)
				{
					if (!PreviousItem.IsValid && !this.IsValid)
					{
						return false;
					}
					else
						return true;
				}
				else if (this.IsValid)
				{
					return true;
				}

				return false;
			}
			set
			{
				OnPropertyChanged("IsShowTransition");
			}
		}

		public override Brush Label2
		{
			// Always null, and the setter discards its value.
			get
			{
				return null;
			}
			set
			{
			}
		}

		public ObservableCollection<EasyModeBeatMarkerViewModel> BeatMarkers
		{
			get
			{
				if (_beatMarkers == null)
				{
					_beatMarkers = new ObservableCollection<EasyModeBeatMarkerViewModel>();
				}

				return _beatMarkers;
			}
		}

		public bool CanUseBeatMarker
		{
			// The feature is on when the license limitation value read here is positive. The false
			// argument is passed through as given.
			get { return LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.Dire_Medit_L_Easym_C_MInfo, false) > 0; }
		}

		#endregion

		#region IDragDropHandler Members

		public void OnCancelDragLeave(DragEventArgs e)
		{
			// Explorer drags return without setting Handled, so they go on to other handlers. The
			// same check opens every drag handler here.
			if (DragDropHelper.IsFromWindowsExplorer(e))
			{
				return;
			}

			// Shows the Link cursor while leaving with an asset that was not accepted, unless
			// dragging is unavailable.
			if (_dragStatus != DragStatus.DragUnAvailable && !_isAllowDrop)
			{
				e.Effects = DragDropEffects.Link;
			}
		}

		public void OnDragEnter(object sender, DragEventArgs e)
		{
			if (DragDropHelper.IsFromWindowsExplorer(e))
			{
				return;
			}

			// A drag without DragAssets is marked invalid, so OnDragOver refuses it until the next
			// enter.
			if (!e.Data.GetDataPresent(typeof(DragAssets)))
			{
				_isValidDropObjects = false;
				return;
			}

			_isValidDropObjects = true;
			// Cleared on each enter, so the result left by a previous drag cannot carry over.
			_isAllowDrop = false;

			if (e.Data.GetDataPresent(typeof(DragAssets)))
			{
				DragAssets dragAssets = e.Data.GetData(typeof(DragAssets)) as DragAssets;
				if (dragAssets != null)
				{
					var assets = dragAssets.Assets;
					// Only the first asset decides. For example, [audio, video] is accepted and
					// [video, audio] is not.
					if (assets != null && assets.Count > 0
						 && (assets[0].Type & AllowAssetTypes) != AssetType.Unknown)
					{
						_isAllowDrop = true;
					}
				}

				_dragStatus = DragStatus.DragNow;
			}

			// Copy shows that a drop will add something. Link is shown for anything that will be
			// refused.
			if (_dragStatus != DragStatus.DragUnAvailable)
			{
				if (_isAllowDrop)
				{
					e.Effects = DragDropEffects.Copy;
				}
				else
				{
					e.Effects = DragDropEffects.Link;
				}
			}
			else
			{
				e.Effects = DragDropEffects.Link;
			}

			e.Handled = true;
		}

		public void OnDragLeave(object sender, DragEventArgs e)
		{
			if (DragDropHelper.IsFromWindowsExplorer(e))
			{
				return;
			}

			// Hides the highlight and forgets acceptance, so a later drop without a new enter does
			// nothing.
			UpdateItemDragOverHighlightBorder(false);

			_isAllowDrop = false;
			e.Handled = true;
		}

		public void OnDragOver(object sender, DragEventArgs e)
		{
			if (DragDropHelper.IsFromWindowsExplorer(e))
			{
				return;
			}

			// Refuses outright when OnDragEnter found no DragAssets.
			if (!_isValidDropObjects)
			{
				e.Effects = DragDropEffects.None;
				e.Handled = true;
				return;
			}

			// Shows the highlight on every move, because DragLeave may have hidden it while the
			// pointer passed over child elements.
			if (_dragStatus != DragStatus.DragUnAvailable && _isAllowDrop)
			{
				//refresh the border if needed;
				UpdateItemDragOverHighlightBorder(true);
			}

			if (_dragStatus != DragStatus.DragUnAvailable)
			{
				if (_isAllowDrop)
				{
					e.Effects = DragDropEffects.Copy;
				}
				else
				{
					e.Effects = DragDropEffects.Link;
				}
			}

			e.Handled = true;
		}

		public void OnDrop(object sender, DragEventArgs e)
		{
			if (DragDropHelper.IsFromWindowsExplorer(e))
			{
				return;
			}

			// A refused drop only sets the cursor effect. It does not set Handled and leaves the
			// highlight as it is.
			if (!_isAllowDrop)
			{
				e.Effects = DragDropEffects.Link;
				return;
			}

			if (_dragStatus == DragStatus.DragNow)
			{
				// Only the first visual item in the drag data is used, as an EffectItem.
				List<VisualItem> items = TimelineHelper.GetVisualItemFromDataObject(e.Data);
				if (items != null && items.Count > 0)
				{
					History.Start("UndoUnit_InsertEffectItems", EditingViewSolution.OnTimelineChanged);

					EffectItem effectItem = items[0] as EffectItem;
					//Check if there is free position to insert a new clip/effect.
					bool canAdded = AddCustomEffect(effectItem);
					if (!canAdded)
					{
						canAdded = ReplaceCustomEffect(ref effectItem);
					}

					// Properties are loaded only for custom effects that were actually added or
					// replaced.
					if (canAdded && effectItem != null && effectItem.IsCustom)
					{
						effectItem.LoadMyProperties();
					}
					// The commit comes before the seek, so the insert is one undo step and the
					// seek is not part of it.
					History.Commit();
					SelectAndSeekToItem();
				}
			}

			UpdateItemDragOverHighlightBorder(false);

			// Focus moves to the drop target so keyboard input reaches the item that was just
			// edited.
			System.Windows.Input.Keyboard.Focus(sender as IInputElement);
			e.Handled = true;
		}
		#endregion

		#region private method
		private void UpdateItemDragOverHighlightBorder(bool isShow)
		{
			// The adorner is looked up by name in the view each time, so it works only after
			// OnLoaded has set _view.
			FrameworkElement borderAdorner = _view.FindName("DragOverAdorner") as FrameworkElement;
			if (borderAdorner != null)
			{
				if (isShow)
				{
					borderAdorner.Visibility = Visibility.Visible;
				}
				else
				{
					borderAdorner.Visibility = Visibility.Collapsed;
				}
			}
		}

		/// <summary>
		/// construct the hook menu of audio
		/// </summary>
		/// <returns></returns>
		protected virtual ObservableCollection<MenuItemSource> ConstructMenu()
		{
			// Order: trim, volume, separator, delete linked audio, the audio-stream submenu if
			// there are any streams, separator, clear effects. Null entries act as separators.
			// With no model the menu is empty.
			ObservableCollection<MenuItemSource> menuSource = new ObservableCollection<MenuItemSource>();
			if (_model == null)
			{
				return menuSource;
			}

			//trim
			menuSource.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemTrim,
				IAudioPreTrimCommand, false));

			//volume
			menuSource.Add(new MenuItemSource(Strings.EditingUIEasymodeMenuItemChangeVolume,
				new DelegateCommand<Object>(OpenAudioSlider), false));

			//seperator
			menuSource.Add(null);

			//delete Linked Audio
			menuSource.Add(new MenuItemSource(Strings.EditingUIStoryboardMenuItemDeleteLinkedAudio,
				NoEasyItem.DeleteLinkedAudioCommand, false));

			//Audio Stream
			MenuItemSource rootSubMenuSource = new MenuItemSource(Strings.EditingUIClipMenuAudioStream);
			// The count is zero when the asset, media asset or stream index list is missing, so
			// the submenu is left out.
			int streamcount = _model.AssetID != null && _model.AssetID.MediaAsset != null && _model.AssetID.MediaAsset.AudioStreamIndexList != null ? _model.AssetID.MediaAsset.AudioStreamCount : 0;
			for (int i = 0; i < streamcount; ++i)
			{
				string menuHeader = String.Format("{0} {1}", Strings.EditingAudio, i + 1);
				int indextmp = _model.AssetID.MediaAsset.AudioStreamIndexList[i];
				// Each entry's parameter is the stream index from the list, not the position i.
				// Example: list [2,5] with StreamIndex 5 gives a second entry labelled 2 that is
				// checked and carries 5.
				rootSubMenuSource.Items.Add(new CheckableMenuItemSource(menuHeader, SelectAudioStreamCommand, true, (_model as AVFileItem).StreamIndex == indextmp, indextmp));
			}
			if (rootSubMenuSource.Items.Count > 0)
			{
				menuSource.Add(rootSubMenuSource);
			}

			//seperator
			menuSource.Add(null);

			//clear effect
			menuSource.Add(new MenuItemSource(SelleVan.NVResources.Strings.EditingUIStoryboardMenuItemDeleteAllEffects,
							this.DeleteAllAudioEffectCommand, false));

			return menuSource;
		}

		/// <summary>
		/// open the audio volume slider
		/// </summary>
		/// <param name="sender"></param>
		private void OpenAudioSlider(object sender)
		{
			// Reuses the volume button's context menu as a popup above the whole item view, at the
			// mouse's x position. If the menu is already open, it only moves. The Closed handler
			// later anchors it back to the button.
			if (_audioSliderButton != null)
			{
				_audioSliderButton.ContextMenu.PlacementTarget = _view;
				_audioSliderButton.ContextMenu.Placement = PlacementMode.Top;
				if (!_audioSliderButton.ContextMenu.IsOpen)
				{
					_audioSliderButton.ContextMenu.IsOpen = true;
					double x = Mouse.GetPosition(_view).X;
					_audioSliderButton.ContextMenu.HorizontalOffset = x;
					_audioSliderButton.ContextMenu.VerticalOffset = 0;
				}
				else
				{
					double x = Mouse.GetPosition(_view).X;
					_audioSliderButton.ContextMenu.HorizontalOffset = x;
					_audioSliderButton.ContextMenu.VerticalOffset = 0;
				}
			}
		}

		/// <summary>
		/// when the audio item is loaded
		/// </summary>
		/// <param name="sender"></param>
		private void OnLoaded(object sender)
		{
			// Named parts are found only when the sender is a FrameworkElement. Update runs in
			// every case so that transitions are in sync once the view appears.
			FrameworkElement root = sender as FrameworkElement;
			if (root != null)
			{
				_view = root;

				_audioSliderButton = root.FindName("AudioLevelButton") as Button;
				if (_audioSliderButton != null)
				{
					_audioSliderButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(SliderButtn_MouseLeftButtonDown);
					_audioSliderButton.PreviewMouseRightButtonUp += new MouseButtonEventHandler(SliderButtn_MouseRightButtonUp);
					_audioSliderButton.ContextMenu.Opened += new RoutedEventHandler(_audioSliderButton_ContextMenu_Opened);
					_audioSliderButton.ContextMenu.Closed += new RoutedEventHandler(_audioSliderButton_ContextMenu_Closed);
				}

				// Found by a child search rather than by namescope name. Its three mouse handlers
				// drive selection.
				_audioBorder = root.FindChildByName("AudioItemGrid");
				_audioBorder.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(_audioBorder_PreviewMouseLeftButtonDown);
				_audioBorder.PreviewMouseRightButtonDown += new MouseButtonEventHandler(_audioBorder_PreviewMouseRightButtonDown);
				_audioBorder.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(_audioBorder_PreviewMouseLeftButtonUp);
			}

			Update();
		}

		/// <summary>
		/// Anchors the menu back to the button, so the next button press opens it in the usual
		/// place.
		/// </summary>
		private void _audioSliderButton_ContextMenu_Closed(object sender, RoutedEventArgs e)
		{
			(sender as ContextMenu).Placement = PlacementMode.Top;
			(sender as ContextMenu).PlacementTarget = _audioSliderButton;
			(sender as ContextMenu).HorizontalOffset = 0;
			(sender as ContextMenu).VerticalOffset = 0;

			// Commits the undo unit opened in the Opened handler. Every volume change made while
			// the menu was open becomes a single undo step.
			if (this.History != null && this.History.IsStarted)
			{
				this.History.Commit();
			}
		}

		private void _audioSliderButton_ContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			History.Start("VolumeValue");
		}

		private void _audioBorder_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Empty clip placeholders take no part in selection.
			if (NoEasyItem is EasyModeEmptyVideoItemViewModel)
			{
				return;
			}

			EasyModeViewModel easyModeViewModel = EditingViewSolution.EditViewModel.CurrentEasyModel;
			// A release with Ctrl or Shift keeps the multi-selection. A plain release after a
			// press on an already selected clip narrows the selection to this clip and points the
			// effect editor at this data.
			if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0 && (Keyboard.Modifiers & ModifierKeys.Shift) <= 0 && _removeOtherSelectors)
			{
				easyModeViewModel.ClearAllSelectors();
				NoEasyItem.IsSelected = true;
				_removeOtherSelectors = false;

				if (EffectEditorDlg.Instance != null)
				{
					EffectEditorDlg.Instance.ResetItem(DataModel);
				}
			}
		}

		private void _audioBorder_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			SelectAndSeekToItem();
		}

		private void _audioBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (NoEasyItem is EasyModeEmptyVideoItemViewModel)
			{
				return;
			}

			_removeOtherSelectors = false;
			EasyModeViewModel easyModeViewModel = EditingViewSolution.EditViewModel.CurrentEasyModel;
			// Clears the text, transition, music and narration selections, so the press selects
			// clips only.
			easyModeViewModel.ClearTextTransMusicNarrSelectors();
			if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
			{
				// Ctrl toggles this clip and leaves the rest of the selection as it is.
				NoEasyItem.IsSelected = !NoEasyItem.IsSelected;
			}
			else if ((Keyboard.Modifiers & ModifierKeys.Shift) > 0)
			{
				EasyModeVisualItemViewModel lastSelected = easyModeViewModel.GetlastSelectedVideo();
				if (lastSelected != null)
				{
					// Selects every video-track item that starts inside the span covering both
					// clips. Example: last selected at 100 with duration 50, and this at 300 with
					// duration 40, gives [100, 340). Items starting from 100 up to 339 are
					// selected.
					long startTime = Math.Min(lastSelected.StartTime, StartTime);
					long endTime = Math.Max(lastSelected.StartTime + lastSelected.Duration, StartTime + Duration);
					foreach (TreeViewItemViewModel item in easyModeViewModel.VideoTrack.Children)
					{
						EasyModeVisualItemViewModel tmp = item as EasyModeVisualItemViewModel;
						if (tmp != null && tmp.StartTime >= startTime && tmp.StartTime < endTime)
						{
							tmp.IsSelected = true;
						}
					}
				}
				else
				{
					// With nothing selected before, Shift acts as a plain select.
					NoEasyItem.IsSelected = true;
				}
			}
			else if (!NoEasyItem.IsSelected)
			{
				easyModeViewModel.ClearAllSelectors();
				NoEasyItem.IsSelected = true;
			}
			else
			{
				// A press on a clip that is already selected leaves the selection to the release
				// handler through _removeOtherSelectors.
				_removeOtherSelectors = true;
			}

			// Seeks on every press, including Ctrl toggles that deselect.
			SeekToItem();
		}

		/// <summary>
		/// when the audio item is unloaded
		/// </summary>
		/// <param name="sender"></param>
		private void OnUnLoaded(object sender)
		{
			if (_audioSliderButton != null)
			{
				// Removal with a new delegate works, because delegates compare equal by target and
				// method. Each handler attached in OnLoaded is removed here.
				_audioSliderButton.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(SliderButtn_MouseLeftButtonDown);
				_audioSliderButton.PreviewMouseRightButtonUp -= new MouseButtonEventHandler(SliderButtn_MouseRightButtonUp);
				_audioSliderButton.ContextMenu.Opened -= new RoutedEventHandler(_audioSliderButton_ContextMenu_Opened);
				_audioSliderButton.ContextMenu.Closed -= new RoutedEventHandler(_audioSliderButton_ContextMenu_Closed);
			}
			_audioSliderButton = null;

			if (_audioBorder != null)
			{
				_audioBorder.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(_audioBorder_PreviewMouseLeftButtonDown);
				_audioBorder.PreviewMouseRightButtonDown -= new MouseButtonEventHandler(_audioBorder_PreviewMouseRightButtonDown);
				_audioBorder.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(_audioBorder_PreviewMouseLeftButtonUp);
			}
			_audioBorder = null;

			_view = null;
		}

		private void SliderButtn_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Marks the right-button release as handled at the preview stage, so it goes no
			// further. The volume menu is opened by the left button.
			e.Handled = true;
		}

		/// <summary>
		/// during the mouse down of the slider button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SliderButtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (_audioSliderButton != null)
			{
				if (!_audioSliderButton.ContextMenu.IsOpen)
				{
					// PlacementTarget is reset to the button, because OpenAudioSlider may have
					// anchored the menu to the view.
					_audioSliderButton.ContextMenu.PlacementTarget = _audioSliderButton;
					_audioSliderButton.ContextMenu.IsOpen = true;
					_audioSliderButton.ContextMenu.Placement = PlacementMode.Top;
				}
				else
				{
					_audioSliderButton.ContextMenu.IsOpen = false;
				}
			}
		}

		/// <summary>
		/// Trim the  audio item
		/// </summary>
		private void TrimAudio()
		{
			PreTrimType _type = PreTrimType.Audio;

			// Only an AudioItem can be trimmed. Any other model returns without showing a dialog.
			if (_model is AudioItem)
			{
				_type = PreTrimType.Audio;
			}
			else
			{
				return;
			}

			SourceItem fatestItem = _model as SourceItem;
			// Audio linked to a clip opens the easy-mode dialog through the video track operation.
			// Standalone audio opens the storyboard variant.
			if (fatestItem != null && fatestItem.LinkedItem != null)
			{
				PreTrimHelper.ShowPreTrimDlg(EditingViewSolution.EditViewModel.CurrentEasyModel.VideoTrack.ExpressTrackOperation, _model, _type, PreTrimPlace.EasyMode);
			}
			else
			{
				PreTrimHelper.ShowPreTrimDlg(_model, _type, PreTrimPlace.Storyboard);
			}
		}

		/// <summary>
		/// get item information
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="startTime"></param>
		/// <param name="offset"></param>
		/// <param name="duration"></param>
		/// <param name="nativeDuration"></param>
		public void GetItemInfo(ref string filePath, ref long startTime, ref long offset, ref long duration, ref long nativeDuration)
		{
			// Copies the file path and the model's timing values into the caller's variables, with
			// no null checks on the asset chain.
			filePath = _model.AssetID.MediaAsset.FullName;
			startTime = _model.StartTime;
			offset = _model.LeftOffset;
			duration = _model.Duration;
			nativeDuration = _model.NativeMediaDuration;

		}

		/// <summary>
		/// set audio
		/// </summary>
		/// <param name="audio"></param>
		public void SetAudioItem(VisualItem audio)
		{
			// Unhooks from the old model first, so that its events stop reaching this view model
			// before the marker copy is thrown away.
			if (_model != null)
			{
				(_model as SourceItem).ReadOnlyCustomEffects.CollectionChanged -= EasyModeItemViewModel_CollectionChanged;
				((DataModel)_model).PropertyChanged -= Model_PropertyChanged;
				AudioItem oldAudio = _model as AudioItem;
				if (oldAudio != null)
				{
					oldAudio.BeatMarkerManager.ReadOnlyMarkers.CollectionChanged -= BeatMarker_CollectionChanged;
				}
			}

			// Disposes and removes markers from the end, so the remaining indexes stay valid
			// during removal.
			for (int i = BeatMarkers.Count - 1; i >= 0; i--)
			{
				BeatMarkers[i].Dispose();
				BeatMarkers.RemoveAt(i);
			}

			// A null audio leaves the item empty. IsValid then reads false and no events are
			// attached.
			_model = audio;

			if (_model != null)
			{
				(_model as SourceItem).ReadOnlyCustomEffects.CollectionChanged += EasyModeItemViewModel_CollectionChanged;
				((DataModel)_model).PropertyChanged += Model_PropertyChanged;
				AudioItem newAudio = _model as AudioItem;
				if (newAudio != null)
				{
					foreach (Marker marker in newAudio.BeatMarkerManager.ReadOnlyMarkers)
					{
						BeatMarkers.Add(new EasyModeBeatMarkerViewModel(this, marker));
					}
					newAudio.BeatMarkerManager.ReadOnlyMarkers.CollectionChanged += BeatMarker_CollectionChanged;
				}
			}

			// Assigning only notifies, so bindings read IsValid again for the new model.
			IsValid = true;

			Update();
		}

		/// <summary>
		/// refresh item
		/// </summary>
		public void Update()
		{
			// Steps, in order. First, remove a DirectUsed fade-in shown on the next item (this
			// item's old fade-out). Second, show the previous item's fade-out as this fade-in.
			// Third, drop a non-Fade fade-in when no fade-out comes before it. Fourth, let this
			// item's own fade-in win. Fifth, show this fade-out on the next item again.
			if (NextItem != null)
			{
				if (NextItem.FadeInTransition.DataModel != null
					&& (NextItem.FadeInTransition.DataModel as TransitionItem).TransitionType == TransitionType.DirectUsed)
					NextItem.FadeInTransition.DataModel = null;
			}

			if (PreviousItem != null && PreviousItem.DataModel is SourceItem && (PreviousItem.DataModel as SourceItem).FadeOutTransition != null)
			{
				FadeInTransition.DataModel = (PreviousItem.DataModel as SourceItem).FadeOutTransition;
			}

			if (PreviousItem == null || (PreviousItem != null && PreviousItem.DataModel is SourceItem && (PreviousItem.DataModel as SourceItem).FadeOutTransition == null))
			{
				if (FadeInTransition.DataModel != null && (FadeInTransition.DataModel as TransitionItem).TransitionType != TransitionType.Fade)
				{
					FadeInTransition.DataModel = null;
				}
			}

			// Runs after the previous item's fade-out has been applied, so this item's own fade-in
			// takes precedence.
			if (DataModel is SourceItem && (DataModel as SourceItem).FadeInTransition != null)
			{
				FadeInTransition.DataModel = (DataModel as SourceItem).FadeInTransition;
			}

			if (NextItem != null && DataModel is SourceItem && (DataModel as SourceItem).FadeOutTransition != null)
			{
				NextItem.FadeInTransition.DataModel = (DataModel as SourceItem).FadeOutTransition;
			}

			// Assigning only raises PropertyChanged, so the view reads the visibility again.
			IsShowTransition = true;
		}

		public override void SelectAndSeekToItem()
		{
			// Does nothing for audio outside a clip or under an empty placeholder.
			if (NoEasyItem == null || NoEasyItem is EasyModeEmptyVideoItemViewModel)
			{
				return;
			}

			EasyModeViewModel easyModeViewModel = EditingViewSolution.EditViewModel.CurrentEasyModel;
			if (!NoEasyItem.IsSelected)
			{
				easyModeViewModel.ClearAllSelectors();
				NoEasyItem.IsSelected = true;
			}

			SeekToItem();
		}

		public override void SeekToItem()
		{
			base.SeekToItem();
			// Refreshes the effect editor only when the movie view reports an OnlySelectedItem and
			// this clip is selected.
			if (((IMovieView)EditingViewSolution.EditViewModel.CurrentEasyModel).Selected.OnlySelectedItem != null && NoEasyItem.IsSelected && EffectEditorDlg.Instance != null)
				EffectEditorDlg.Instance.ResetItem(DataModel);
		}

		/// <summary>
		/// Remove itself
		/// </summary>
		/// <param name="mode"></param>
		public override void RemoveItSelf(TrackOperateMode mode)
		{
			// Lets SetTransDurationViewModel react to this fade-in before the base class removes
			// the item.
			if (FadeInTransition != null && FadeInTransition.DataModel != null)
			{
				SetTransDurationViewModel.CheckDeleted(FadeInTransition.DataModel as TransitionItem);
			}

			base.RemoveItSelf(mode);
		}
		#endregion

		#region ViewModelBase
		protected override void Dispose(bool disposing)
		{
			// Drops the trim action registered under this object's hash code.
			if (_audioPreTrimCommand != null)
			{
				_audioPreTrimCommand.UnregisterAllCommand();
			}

			FadeInTransition.Dispose();

			base.Dispose(disposing);

			AudioItem audioItem = _model as AudioItem;
			if (audioItem != null)
			{
				// Uses the model still held after base disposal, so the marker subscription from
				// the constructor or SetAudioItem is removed.
				audioItem.BeatMarkerManager.ReadOnlyMarkers.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(BeatMarker_CollectionChanged);
			}
		}

		public override void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.Model_PropertyChanged(sender, e);

			// A new Cross fade-in on this item removes the previous item's fade-out, because a
			// cross fade replaces both ends. This item's view then shows its own fade-in, or none.
			if (string.Equals("FadeInTransition", e.PropertyName))
			{
				if (PreviousItem != null)
				{
					SourceItem preSourceItem = PreviousItem.DataModel as SourceItem;
					if (preSourceItem != null && preSourceItem.FadeOutTransition != null)
					{
						if ((DataModel as SourceItem).FadeInTransition != null
							&& (DataModel as SourceItem).FadeInTransition.TransitionType == TransitionType.Cross)
						{
							preSourceItem.FadeOutTransition = null;
						}
					}
				}

				FadeInTransition.DataModel = (DataModel as SourceItem).FadeInTransition;
			}
			else if (string.Equals("FadeOutTransition", e.PropertyName))
			{
				// When this fade-out changes, the next item's fade-in view shows it. When it is
				// removed, the view falls back to the next item's own fade-in, or to none if that
				// item is not a SourceItem.
				if (NextItem != null)
				{
					if ((DataModel as SourceItem).FadeOutTransition != null)
					{
						NextItem.FadeInTransition.DataModel = (DataModel as SourceItem).FadeOutTransition;
					}
					else
					{
						if (NextItem.DataModel is SourceItem)
						{
							NextItem.FadeInTransition.DataModel = (NextItem.DataModel as SourceItem).FadeInTransition;
						}
						else
						{
							NextItem.FadeInTransition.DataModel = null;
						}
					}
				}
			}
		}
		#endregion

		#region When transition is updated
		/// <summary>
		/// Add a transition before the item
		/// </summary>
		/// <param name="transitionItem"></param>
		public virtual void AddTransition(TransitionItem transitionItem)
		{
			if (transitionItem == null)
			{
				throw new ArgumentNullException("item", "item and transition can't be null!");
			}

			SourceItem sourceItem = DataModel as SourceItem;
			// The cap for every case: the configured audio transition length converted by
			// RefTime.DurationToFrameCount at the project frame rate.
			long maxDuration = RefTime.DurationToFrameCount(AssetConfiguration.AudioTransitionDuration * RefTime.UNIT_PER_SECOND, EditingViewSolution.Current.Setting.FrameRate.DoubleValue);
			long leftTimeLimit = 0;
			long rightTimeLimit = 0;
			SourceItem sourceItemPre = PreviousItem != null ? PreviousItem.DataModel as SourceItem : null;
			// Fade-in on this item: a Fade starting at the item's start. Example: start 1000,
			// right limit 1300 and cap 500 give a duration of 300. It is stored only if the
			// duration is positive.
			if (transitionItem.AudioFadeType == AudioFadeType.FadeIn && sourceItem != null)
			{
				transitionItem.TransitionType = TransitionType.Fade;
				transitionItem.StartTime = sourceItem.StartTime;
				TransitionItem.QueryLimitedTime(ref leftTimeLimit, ref rightTimeLimit, sourceItem, transitionItem.TransitionType, false);
				transitionItem.Duration = Math.Min((rightTimeLimit - sourceItem.StartTime), maxDuration);
				if (transitionItem.Duration > 0)
				{
					sourceItem.FadeInTransition = transitionItem;
				}
			}
			else if (transitionItem.AudioFadeType == AudioFadeType.FadeOut)
			{
				// A fade-out belongs to the previous item, so there must be one.
				if (sourceItemPre == null)
				{
					return;
				}

				//if have fadeIn,can't set fadeout
				if (sourceItem != null && sourceItem.FadeInTransition != null && sourceItem.FadeInTransition.TransitionType == TransitionType.Cross)
				{
					sourceItem.FadeInTransition = null;
				}

				transitionItem.TransitionType = TransitionType.DirectUsed;
				sourceItem = sourceItemPre;
				TransitionItem.QueryLimitedTime(ref leftTimeLimit, ref rightTimeLimit, sourceItem, transitionItem.TransitionType, true);
				// The fade ends at the previous item's end and starts no earlier than the left
				// limit. Example: previous item spanning 0 to 2000, cap 500 and left limit 1800
				// give a start of 1800 and a duration of 200.
				transitionItem.StartTime = Math.Max(leftTimeLimit, sourceItem.StartTime + sourceItem.Duration - maxDuration);
				transitionItem.Duration = Math.Min(sourceItem.StartTime + sourceItem.Duration - transitionItem.StartTime, maxDuration);
				if (transitionItem.Duration > 0)
				{
					sourceItem.FadeOutTransition = transitionItem;
				}
			}
			else// CrossFade
			{
				if (sourceItem == null)
				{
					return;
				}

				// A cross fade needs the previous item to end exactly where this one starts. It
				// then replaces the previous item's fade-out.
				if (sourceItemPre != null && sourceItemPre.StartTime + sourceItemPre.Duration == sourceItem.StartTime)
				{
					sourceItemPre.FadeOutTransition = null;

					transitionItem.TransitionType = TransitionType.Cross;
					transitionItem.CrossItem = sourceItemPre;

					// Queries the limits on both sides of the cut and keeps the smaller span.
					TransitionItem.QueryLimitedTime(ref leftTimeLimit, ref rightTimeLimit, sourceItem, transitionItem.TransitionType, true);
					long rightOFFSet = (rightTimeLimit - leftTimeLimit);

					long leftTimeLimit2 = 0;
					long rightTimeLimit2 = 0;
					TransitionItem.QueryLimitedTime(ref leftTimeLimit2, ref rightTimeLimit2, sourceItem, transitionItem.TransitionType, false);
					long leftOFFset = (rightTimeLimit2 - leftTimeLimit2);

					transitionItem.Duration = Math.Min(Math.Min(rightOFFSet, leftOFFset), maxDuration);
					// Centres the cross fade on the cut, clamped to the left limit. Example: spans
					// 600 and 400 with cap 500 give 400, and a cut at 1000 gives a start of 800.
					transitionItem.StartTime = Math.Max(leftTimeLimit, sourceItem.StartTime - transitionItem.Duration / 2);
				}
				else
				{
					// Without an adjacent previous item, a cross-fade request becomes a plain
					// fade-in, limited the same way as the fade-in case.
					transitionItem.TransitionType = TransitionType.Fade;
					transitionItem.StartTime = sourceItem.StartTime;
					TransitionItem.QueryLimitedTime(ref leftTimeLimit, ref rightTimeLimit, sourceItem, transitionItem.TransitionType, false);
					transitionItem.Duration = Math.Min((rightTimeLimit - sourceItem.StartTime), maxDuration);
				}

				if (transitionItem.Duration > 0)
				{
					sourceItem.FadeInTransition = transitionItem;
				}
			}
		}

		/// <summary>
		/// remove directly
		/// </summary>
		public virtual void RemoveTransition()
		{
			// Clears both ends that can appear before this item: its own fade-in and the previous
			// item's fade-out.
			if (DataModel != null)
			{
				SourceItem sourceItem = DataModel as SourceItem;
				if (sourceItem != null && sourceItem.FadeInTransition != null)
				{
					sourceItem.FadeInTransition = null;
				}
			}

			if (PreviousItem != null && PreviousItem.DataModel != null)
			{
				SourceItem preItem = PreviousItem.DataModel as SourceItem;
				if (preItem != null && preItem.FadeOutTransition != null)
				{
					preItem.FadeOutTransition = null;
				}
			}
		}

		public List<EasyModeTransitionItemViewModel> SelectTransitions
		{
			get
			{
				// Collects the fade-in view models of children that are valid and selected.
				return
					Children.Where<TreeViewItemViewModel>(item => (item as EasyModeVideoItemViewModel).FadeInTransition.IsValid && ((item as EasyModeVideoItemViewModel).FadeInTransition.IsSelected == true))
					.Select<TreeViewItemViewModel, EasyModeTransitionItemViewModel>(item => (item as EasyModeVideoItemViewModel).FadeInTransition).ToList() as List<EasyModeTransitionItemViewModel>;
			}
		}
		#endregion

		private void BeatMarker_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// Only the first new marker is inserted, at the source's index, so the copy
					// keeps the source order.
					if (e.NewItems.Count > 0)
					{
						Marker beatMaker = e.NewItems[0] as Marker;
						if (beatMaker != null)
						{
							BeatMarkers.Insert(e.NewStartingIndex, new EasyModeBeatMarkerViewModel(this, beatMaker));
						}
					}
					break;

				case NotifyCollectionChangedAction.Remove:
					// The index bound keeps a removal inside the copy's range.
					if (e.OldItems.Count > 0 && e.OldStartingIndex < BeatMarkers.Count)
					{
						BeatMarkers[e.OldStartingIndex].Dispose();
						BeatMarkers.RemoveAt(e.OldStartingIndex);
					}
					break;

				case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
					// Disposes every marker view model from the end. Actions not handled here
					// leave the copy unchanged.
					for (int i = BeatMarkers.Count - 1; i >= 0; i--)
					{
						BeatMarkers[i].Dispose();
						BeatMarkers.RemoveAt(i);
					}
					break;
			}
		}

		protected void PreviousBeatMarkerCommandExecute(Object param)
		{
			EasyModeViewModel viewModel = this.FindParent<EasyModeViewModel>();
			if (viewModel != null)
			{
				Int64 currentTime = viewModel.CurrentTime;
				// Marker times are relative to the item, so the item's start is added. Example:
				// start 1000, positions 100, 400 and 900, playhead at 1500: the candidates are
				// 1100 and 1400, and the playhead moves to 1400.
				var previousBeatMarker = from marker in BeatMarkers
										 let easymodeTime = this.StartTime + marker.Position
										 where marker.IsValid && easymodeTime < currentTime
										 orderby easymodeTime
										 select easymodeTime;
				if (previousBeatMarker.Count() > 0)
				{
					viewModel.CurrentTime = previousBeatMarker.Last();
				}
			}
		}

		protected bool CanPreviousBeatMarkerCommandExecute(Object param)
		{
			EasyModeViewModel viewModel = this.FindParent<EasyModeViewModel>();
			if (viewModel != null)
			{
				Int64 currentTime = viewModel.CurrentTime;
				// Same query as the execute method, so the command is enabled exactly when a jump
				// would move the playhead.
				var previousBeatMarker = from marker in BeatMarkers
										 let easymodeTime = this.StartTime + marker.Position
										 where marker.IsValid && easymodeTime < currentTime
										 orderby easymodeTime
										 select easymodeTime;
				if (previousBeatMarker.Count() > 0)
				{
					return true;
				}
			}
			return false;
		}

		protected void NextBeatMarkerCommandExecute(Object param)
		{
			EasyModeViewModel viewModel = this.FindParent<EasyModeViewModel>();
			if (viewModel != null)
			{
				Int64 currentTime = viewModel.CurrentTime;
				// The comparison is strict, so a marker exactly at the playhead is skipped and
				// repeated presses keep moving on. The earliest later marker wins.
				var nextBeatMarker = from marker in BeatMarkers
										 let easymodeTime = this.StartTime + marker.Position
										 where marker.IsValid && easymodeTime > currentTime
										 orderby easymodeTime
										 select easymodeTime;
				if (nextBeatMarker.Count() > 0)
				{
					viewModel.CurrentTime = nextBeatMarker.First();
				}
			}
		}

		protected bool CanNextBeatMarkerCommandExecute(Object param)
		{
			EasyModeViewModel viewModel = this.FindParent<EasyModeViewModel>();
			if (viewModel != null)
			{
				Int64 currentTime = viewModel.CurrentTime;
				var nextBeatMarker = from marker in BeatMarkers
									 let easymodeTime = this.StartTime + marker.Position
									 where marker.IsValid && easymodeTime > currentTime
									 orderby easymodeTime
									 select easymodeTime;
				if (nextBeatMarker.Count() > 0)
				{
					return true;
				}
			}
			return false;
		}

		protected void DeleteBeatMarkerCommandExecute(Object param)
		{
			// The parameter is the marker's view model. Its model is removed, and the copy updates
			// through BeatMarker_CollectionChanged.
			EasyModeBeatMarkerViewModel marker = param as EasyModeBeatMarkerViewModel;
			if (marker != null)
			{
				RemoveBeatMarker(marker.Model);
			}
		}
		protected bool CanDeleteBeatMarkerCommandExecute(Object param)
		{
			return true;
		}

		protected void DeleteAllBeatMarkersCommandExecute(Object param)
		{
			RemoveAllBeatMarkers();
		}

		protected bool CanDeleteAllBeatMarkersCommandExecute(Object param)
		{
			return true;
		}

		public void AddBeatMarker(Marker marker)
		{
			// A null marker is ignored, and no undo unit is opened.
			if (marker == null)
			{
				return;
			}

			// One undo unit per marker. BeatMarkers follows through the collection event rather
			// than being changed here.
			this.History.Start("Add Beat Marker");
			(_model as AudioItem).BeatMarkerManager.Add(marker);
			this.History.Commit();
		}

		public void RemoveBeatMarker(Marker marker)
		{
			if (marker == null)
			{
				return;
			}

			this.History.Start("Remove Beat Marker");
			(_model as AudioItem).BeatMarkerManager.Remove(marker);
			this.History.Commit();
		}

		public void RemoveAllBeatMarkers()
		{
			// Removes every marker in one undo unit. The copy is then updated through the
			// collection event.
			this.History.Start("Remove All Beat Marker");
			(_model as AudioItem).BeatMarkerManager.RemoveAll();
			this.History.Commit();
		}
	}
}
