/*
 * Holds the state behind a detection review view: a list of detected item view models, the
 * selection among them, mark-in, mark-out and current-time positions, and detection progress.
 * Positions held here are frame counts at the timeline frame rate, measured from _leftOffset. Item
 * MarkIn and MarkOut values are absolute durations, and SelectedItem, Seek and the
 * SetSelectedItemMark methods convert between the two forms. MarkIn, MarkOut and TotalDuration
 * also set the playback window that CurrentTime is clamped into. A player given through SetPlayer
 * is seeked when the time changes from the UI, but not when UpdateCurrentTime reports the player's
 * own position.
 */
using System;
using System.Collections.ObjectModel;
using SelleVan.Common;
using SelleVan.Assets.Interface;
using SelleVan.NVResources;
using System.Runtime;
using System.Windows;
using System.Collections.Generic;

namespace SelleVan.EditingUI
{
	public class DetectViewModel : ViewModeBase
	{
		private bool _isCombine;
		private Collection<ClipInfo> _clips;
		private double _detectProgress;
		private bool _isDetectFinish;
		protected string _fileName = string.Empty;
		private bool _isRunning;
		private string _detectMarksNum;
		protected ObservableCollection<DetectItemViewModel> _AdItems;
		protected int _thumbnailWidth;
		protected int _thumbnailHeight;
		protected Collection<AdDetectionInfo> _detectResults;
		private string _statusDescription = string.Empty;
		private DetectItemViewModel _selectedItem;
		private AssetId _assetId;
		private long _markIn;
		private long _markOut;
		private bool _canDetect = true;
		private double _sensitivity = 50;
		/// <summary>
		/// These two bound CurrentTime: MarkIn sets the start, while MarkOut and TotalDuration set
		/// the end.
		/// </summary>
		private long _playBackStart;
		private long _playBackEnd;
		private long _totalDuration;
		private PlaybackState playbackState;
		private long _currentTime;
		/// <summary>
		/// True while the player pushes its own time in, so CurrentTime does not seek the player
		/// back to where it already is.
		/// </summary>
		private bool _isUpdatingByPlayer;
		private GrabberPlayer _player;
		/// <summary>
		/// Start of the reviewed range as an absolute duration; it is added when frame positions
		/// become item or player times and subtracted the other way.
		/// </summary>
		private long _leftOffset;
		private bool _hasDetectItems;
		private long _playBackStartTime;
		private long _playBackDuration;

		public static readonly DependencyProperty IsSeekSliderEnableProperty =
	        DependencyProperty.Register("IsSeekSliderEnable", typeof(bool), typeof(DetectViewModel), new UIPropertyMetadata(false));

		public DetectViewModel(AssetId assetId, string fileName, int thumbnailWidth, int thumbnailHeight, long leftOffset, long duration)
		{
			this._assetId = assetId;
			this._fileName = fileName;
			this._thumbnailWidth = thumbnailWidth;
			this._thumbnailHeight = thumbnailHeight;
			
			this._AdItems = new ObservableCollection<DetectItemViewModel>();
			this._isCombine = false;
			this._playBackStart = 0;
			this._leftOffset = leftOffset;
			this._statusDescription = Strings.GetString("idsDetecting");

			this._playBackStartTime = leftOffset;
			this._playBackDuration = duration;

			var fps = EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
			// The length is converted to frames at the timeline rate. Through TotalDuration this
			// also ends the playback window at that frame and enables the seek slider when the
			// count is above zero. A length of zero frames leaves the slider at its default of
			// disabled, because the setter acts only on a change.
			TotalDuration = RefTime.DurationToFrameCount(duration, fps);
		}

		public void SetPlayer(GrabberPlayer player)
		{
			this._player = player;
		}

		public bool IsSeekSliderEnable
		{
			get { return (bool)GetValue(IsSeekSliderEnableProperty); }
			set { SetValue(IsSeekSliderEnableProperty, value); }
		}

		private DelegateCommand<object> _selectAllCommand;
		public DelegateCommand<object> SelectAllCommand
		{
			get
			{
				// Built once on first read; CanExecute follows CanMultiSelect, which is false
				// unless a subclass overrides it.
				if(_selectAllCommand == null)
				{
					_selectAllCommand = new DelegateCommand<object>(
						param =>
					{
						SelectAllItems();
					},
						param =>
					{
						return CanMultiSelect;
					});
				}
				return _selectAllCommand;
			}
		}

		public string FileName
		{
			get
			{
				return this._fileName;
			}
		}

		public double Zoom
		{
			get
			{
				return 1.0;
			}
		}

		public virtual bool CanMultiSelect
		{
			get
			{
				return false;
			}
		}

		//run for detect state
		public bool IsRunning
		{
			get
			{
				return this._isRunning;
			}
			set
			{
				this._isRunning = value;

				OnPropertyChanged("IsRunning");
			}
		}

		public long PlayBackStartTime
		{
			get
			{
				return this._playBackStartTime;
			}
		}

		public long PlayBackDuration
		{
			get
			{
				return this._playBackDuration;
			}
		}

		public bool CanDetect
		{
			get
			{
				return _canDetect;
			}
			set
			{
				this._canDetect = value;

				OnPropertyChanged("CanDetect");
			}
		}

		public string StatusDescription
		{
			get
			{
				return _statusDescription;
			}
			set
			{
				this._statusDescription = value;
				OnPropertyChanged("StatusDescription");
			}
		}

		public bool HasDetectItem
		{
			get
			{
				return _hasDetectItems;
			}
			set
			{
				_hasDetectItems = value;
				OnPropertyChanged("HasDetectItem");
			}
		}

		public long CurrentTime
		{
			get
			{
				return _currentTime;
			}
			set
			{
				// The value is clamped to the playback window, upper bound first. With a window of
				// 10 to 100, 150 becomes 100 and 5 becomes 10, and if the start passes the end,
				// the start wins.
				value = Math.Min(_playBackEnd, value);
				value = Math.Max(_playBackStart, value);
				if (_currentTime != value)
				{
					// The player is seeked only when the change comes from the UI, not when the
					// player reported the time itself.
					if (!_isUpdatingByPlayer && null != _player)
					{
						Seek(value);
					}
					_currentTime = value;
					OnPropertyChanged("CurrentTime");
				}
			}
		}

		public long PlaybackStart
		{
			get
			{
				return _playBackStart;
			}
		}

		public long PlaybackEnd
		{
			get
			{
				return _playBackEnd;
			}
		}

		public void UpdateCurrentTime(long time)
		{
			// The flag brackets the setter so the player is not asked to seek to the time it just
			// reported.
			_isUpdatingByPlayer = true;
			CurrentTime = time;
			_isUpdatingByPlayer = false;
		}

		public bool IsUpdatingByPlayer
		{
			get
			{
				return _isUpdatingByPlayer;
			}
			set
			{
				_isUpdatingByPlayer = value;
			}
		}

		public IMediaAsset MediaAsset
		{
			get
			{
				if (this._assetId != null)
				{
					return this._assetId.MediaAsset;
				}
				return null;
			}
		}

		public int AudioStreamIndex
		{
			get
			{
				if (this._assetId != null)
				{
					IMediaAsset asset = MediaAsset;
					return asset.AudioStreamIndex;
				}
				return -1;
			}
		}
		public FrameStruct VideoFrameStruct
		{
			get
			{
				if (this._assetId != null)
				{
					if (this._assetId.Type == AssetType.Video)
					{
						IMediaAsset asset = MediaAsset;
						return asset.FrameStruct.ToFrameStruct();
					}
				}
				return 0;
			}
		}

		public PlaybackState PlaybackState
		{
			get
			{
				return playbackState;
			}
			set
			{
				playbackState = value;
				OnPropertyChanged("PlaybackState");
			}
		}

		public long TotalDuration
		{
			get
			{
				return _totalDuration;
			}
			set
			{
				if(_totalDuration != value)
				{
					_totalDuration = value;
					_playBackEnd = value;
					OnPropertyChanged("TotalDuration");

					IsSeekSliderEnable = _totalDuration > 0;
				}
			}
		}

		public double Sensitivity
		{
			get
			{
				return _sensitivity;
			}
			set
			{
				_sensitivity = value;
				OnPropertyChanged("Sensitivity");
			}
		}

		public long MarkIn
		{
			get
			{
				return _markIn;
			}

			set
			{
				// Negative marks clamp to zero; MarkIn also moves the playback start, so
				// CurrentTime cannot go before it.
				if (value < 0)
				{
					value = 0;
				}
				_markIn = value;
				_playBackStart = value;
				OnPropertyChanged("MarkIn");
			}
		}

		public long MarkOut
		{
			get
			{
				return _markOut;
			}

			set
			{
				if (value < 0)
				{
					value = 0;
				}
				// MarkOut replaces the end of the playback window, the same end TotalDuration
				// sets, so after a selection CurrentTime stays within that item's range.
				_playBackEnd = value;
				_markOut = value;
				OnPropertyChanged("MarkOut");
			}
		}

		public ObservableCollection<DetectItemViewModel> AdItems
		{
			get
			{
				return _AdItems;
			}
		}

		public virtual bool IsCombine
		{
			get
			{
				return _isCombine;
			}
			set
			{
				_isCombine = value;
				OnPropertyChanged("IsCombine");
			}
		}

		public bool IsDetectFinish
		{
			get
			{
				return _isDetectFinish;
			}
			set
			{
				_isDetectFinish = value;
				OnPropertyChanged("IsDetectFinish");
			}
		}

		public string DetectMarksNum
		{
			get
			{
				return _detectMarksNum;
			}
			set
			{
				_detectMarksNum = value;
				OnPropertyChanged("DetectMarksNum");
			}
		}

		public double DetectProgress
		{
			get
			{
				return _detectProgress;
			}
			set
			{
				_detectProgress = value;
				OnPropertyChanged("DetectProgress");
			}
		}

		public Collection<ClipInfo> Clips
		{
			get
			{
				if (this._clips == null)
				{
					this._clips = new Collection<ClipInfo>();
				}
				// Rebuilt on every read into the same collection instance, so a reference taken
				// earlier is emptied and refilled too. Only items not flagged IsAd are kept, in
				// absolute units: MarkIn 40 and MarkOut 100 give StartTime 40 and Duration 60.
				this._clips.Clear();

				foreach (var item in _AdItems)
				{
					if (!item.IsAd)
					{
						this._clips.Add(new ClipInfo() { StartTime = item.MarkIn, Duration = item.MarkOut - item.MarkIn });
					}
				}
				return this._clips;
			}
		}

		public virtual Collection<AdDetectionInfo> DetectResults
		{
			get
			{
				return _detectResults;
			}
			set
			{
				_detectResults = value;
			}
		}

		public DetectItemViewModel SelectedItem
		{
			get
			{
				return this._selectedItem;
			}
			set
			{
				this._selectedItem = value;

				if (null != _selectedItem)
				{
					// _leftOffset is removed before converting to frames, so an item starting at
					// _leftOffset plus d gets a MarkIn equal to the frame count of d. The player
					// is then seeked to the new mark-in directly, and CurrentTime is left
					// unchanged here.
					MarkIn = RefTime.DurationToFrameCount(_selectedItem.MarkIn - _leftOffset, TimelineFrameRate);
					MarkOut = RefTime.DurationToFrameCount(_selectedItem.MarkOut - _leftOffset, TimelineFrameRate);
					if (null != _player)
					{
						Seek(MarkIn);
					}
				}
				else
				{
					// Clearing the selection zeroes both marks, which also shrinks the playback
					// window to 0..0.
					MarkIn = MarkOut = 0;
				}
			}
		}

		private void Seek(long time)
		{
			if (null == _player) return;

			// This reverses the conversion in SelectedItem: frames go back to a duration, and the
			// offset is added to get the absolute player position.
			long duration = RefTime.FrameCountToDuration(time, TimelineFrameRate);
			_player.Seek(duration + _leftOffset, true);
		}

		public void StartDetect()
		{
			IsDetectFinish = false;
			DetectProgress = 0;
		}

		public void FinishDetect()
		{
			IsDetectFinish = true;
			DetectProgress = 100;

			// Progress runs from 0 to 100; finishing sets it full and refreshes HasDetectItem from
			// the list.
			UpdateDetectedNum();
		}

		public virtual void UpdateDetectedNum()
		{
			this.HasDetectItem = (_AdItems.Count == 0 ? false : true);
		}

		public void RemoveDetectItem(DetectItemViewModel itemViewModel)
		{
			// The flag is read before removal because only a removed selected item hands the
			// selection to the first remaining item; an emptied list clears SelectedItem and the
			// marks.
			bool selectStatus = itemViewModel.IsSeleted;
			_AdItems.Remove(itemViewModel);
			if (selectStatus)
			{
				if (_AdItems.Count > 0)
				{
					SelectedAdItemChanged(_AdItems[0]);
					_AdItems[0].IsSeleted = true;
				}
			}
			if (_AdItems.Count == 0)
			{
				this.SelectedItem = null;
			}

			UpdateDetectedNum();
		}

		public virtual bool IsMusicDetect
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsAdDetect
		{
			get
			{
				return false;
			}
		}

		public void SelectedAdItemChanged(DetectItemViewModel adItemViewModel)
		{
			// Single selection: every flag is cleared first, then this item is flagged and becomes
			// SelectedItem, which moves the marks and seeks the player.
			foreach (DetectItemViewModel item in _AdItems)
			{
				if (item.IsSeleted)
				{
					item.IsSeleted = false;
				}
			}

			if (!adItemViewModel.IsSeleted)
			{
				adItemViewModel.IsSeleted = true;
			}

			this.SelectedItem = adItemViewModel;
		}

		public void AddSelectedItem(DetectItemViewModel adItemViewModel)
		{
			// Without multi-select this is a plain single selection. With it, the item is only
			// flagged, and SelectedItem, the anchor for shift ranges, stays where it was.
			if (!CanMultiSelect)
			{
				SelectedAdItemChanged(adItemViewModel);
				return;
			}

			adItemViewModel.IsSeleted = true;
		}

		public int GetSelectedCount()
		{
			int selectedNum = 0;
			foreach(DetectItemViewModel item in _AdItems)
			{
				if(item.IsSeleted)
				{
					selectedNum ++;
				}
			}
			return selectedNum;
		}

		public void ShiftSelectItem(DetectItemViewModel adItemViewModel)
		{
			if (!CanMultiSelect)
			{
				SelectedAdItemChanged(adItemViewModel);
				return;
			}

			// The current SelectedItem is the anchor; if either item is not in the list, IndexOf
			// gives -1 and nothing is selected.
			int firstIndex = _AdItems.IndexOf(SelectedItem);
			int lastIndex = _AdItems.IndexOf(adItemViewModel);
			AddSelectedItems(firstIndex, lastIndex);
		}

		private void AddSelectedItems(int firstIndex, int lastIndex)
		{
			if (firstIndex < 0 || lastIndex < 0)
			{
				return;
			}

			// Indexes are capped to the last item, and the range is taken in either direction,
			// inclusive; an anchor of 4 and a click on 1 flag items 1 through 4.
			firstIndex = Math.Min(firstIndex, _AdItems.Count - 1);
			lastIndex = Math.Min(lastIndex, _AdItems.Count - 1);

			int startIndex = Math.Min(firstIndex, lastIndex);
			int endIndex = Math.Max(firstIndex, lastIndex);

			for (int i = startIndex; i <= endIndex; i++)
			{
				AddSelectedItem(_AdItems[i]);
			}
		}

		public double FileFrameRate
		{
			get
			{
				if (_assetId != null)
				{
					if (this._assetId.Type == AssetType.Video)
					{
						IMediaAsset asset = MediaAsset;
						return asset.FrameRate.DoubleValue;
					}
				}
				return 0;
			}
		}

		public double TimelineFrameRate
		{
			get
			{
				return EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
			}
		}

		public void SetCurrentTimeAsMarkIn()
		{
			if (SelectedItem == null)
			{
				return;
			}

			// MarkIn keeps the frame position while the item gets the absolute duration; the
			// thumbnail is reloaded because the item's first frame changed.
			MarkIn = this.CurrentTime;
			long duration = RefTime.FrameCountToDuration(this.CurrentTime, TimelineFrameRate);
			SelectedItem.MarkIn = duration + _leftOffset;
			SelectedItem.LoadThumbnail(_thumbnailWidth, _thumbnailHeight);
		}

		public void SetSelectedItemMarkIn()
		{
			if (null == this.SelectedItem) return;
			// Pushes the current MarkIn, as edited in the view, onto the selected item with the
			// same frame-to-absolute conversion.
			long duration = RefTime.FrameCountToDuration(this.MarkIn, TimelineFrameRate);
			SelectedItem.MarkIn = duration + _leftOffset;
			SelectedItem.LoadThumbnail(_thumbnailWidth, _thumbnailHeight);
		}

		public void SetCurrentTimeAsMarkOut()
		{
			if (SelectedItem == null)
			{
				return;
			}
			
			// Unlike the mark-in versions, changing the end does not reload the thumbnail.
			MarkOut = this.CurrentTime;
			long duration = RefTime.FrameCountToDuration(this.CurrentTime, TimelineFrameRate);
			SelectedItem.MarkOut = duration + _leftOffset;
		}

		public void SetSelectedItemMarkOut()
		{
			if (null == this.SelectedItem) return;
			
			long duration = RefTime.FrameCountToDuration(this.MarkOut, TimelineFrameRate);
			SelectedItem.MarkOut = duration + _leftOffset;
		}

		public void SelectAllItems()
		{
			// Does nothing unless multi-select is on; only the flags change, and SelectedItem
			// stays.
			if (!this.CanMultiSelect) return;
			
			foreach (var item in _AdItems)
			{
				item.IsSeleted = true;
			}
		}
	}
}
