/*
 * Backs the settings page of the PIP wizard: it works out how long the inserted template should be
 * and how it is placed relative to the gap that follows the current timeline time. All durations
 * are frame counts. The gap comes from GetGapDuration, the minimum and default come from the
 * preview model's current template, and the maximum is either the gap or a two-hour limit.
 * UpdateRange clamps TemplateDuration into that range after construction, after a StretchType
 * change and after the preview model reports a new template.
 */
using System;
using SelleVan.Common;
using System.Windows;
using SelleVan.Editing;
using System.Linq;
using System.Collections.Generic;

namespace SelleVan.EditingUI
{
	public class PipWizardSettingsModel : ViewModeBase
	{
		private long Duration;
		private PipWizardPreviewModel PreviewModel;
		/// <summary>
		/// Result of GetGapDuration at construction: 0 when an item covers the current time, -1
		/// when no item starts later, otherwise the distance to the next item start.
		/// </summary>
		private long GapDuration;
		private StretchType _stretchType;
		private StretchOption _stretchOption;
		/// <summary>
		/// Seconds: 2 * 60 * 60 = 7200; multiplied by 10,000,000 it gives 72,000,000,000 before the
		/// frame-rate conversion.
		/// </summary>
		private const long MAXGAPDURATION = 2 * 60 * 60;        // 2 hours
		private long MaxGapDuration;
		private long MinGapDuration;

		public PipWizardSettingsModel(PipWizardPreviewModel previousModel)
		{
			PreviewModel = previousModel;
			if (PreviewModel != null)
			{
				PreviewModel.IsTemplateSelectedChanged += IsTemplateSelectedChanged;
			}

			// The gap is read once here and not re-read when the template changes.
			GapDuration = GetGapDuration();
			MaxGapDuration = RefTime.DurationToFrameCount(MAXGAPDURATION * 10000000L, FrameRate);
			// PreviewModel may be null, as the line above allows.
			if (PreviewModel != null && PreviewModel.CurrentPipVM != null)
			{
				MinGapDuration = RefTime.DurationToFrameCount((long)(PreviewModel.CurrentPipVM.MinimalDuration * 10000000L), FrameRate);
				TemplateDuration = RefTime.DurationToFrameCount((long)(PreviewModel.CurrentPipVM.DefaultDuration * 10000000L), FrameRate);
				// The default is shortened to the gap only when the gap is known and lies strictly
				// between the minimum and the default: default 150, minimum 30, gap 90 gives 90,
				// while gap 20 keeps 150.
				if ((GapDuration < TemplateDuration)
					  && (GapDuration > MinDuration)
					  && (GapDuration != -1))
				{
					TemplateDuration = GapDuration;
				}
			}
			else
			{
				TemplateDuration = 0;
			}
			// Fitting into the gap is preferred, then overwriting, and filling the gap is the
			// fallback.
			if (IsUseGapEnabled)
			{
				_stretchType = StretchType.InGap;
			}
			else if (IsOverWriteEnabled)
			{
				_stretchType = StretchType.OverWrite;
			}
			else
			{
				_stretchType = StretchType.FillGap;
			}

			_stretchOption = StretchOption.TrimEnd;

			UpdateRange();
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (PreviewModel != null)
				{
					PreviewModel.IsTemplateSelectedChanged -= IsTemplateSelectedChanged;
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Recomputes the minimum for the new template. Under InGap, the default length is
		/// reapplied if fitting into the gap is still allowed; otherwise the stretch type moves to
		/// OverWrite or FillGap, whose setter runs UpdateRange before the call below.
		/// </summary>
		private void IsTemplateSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			MinDuration = RefTime.DurationToFrameCount((long)(PreviewModel.CurrentPipVM.MinimalDuration * 10000000L), FrameRate);
			if (StretchType == StretchType.InGap)
			{
				if (IsUseGapEnabled)
				{
					TemplateDuration = RefTime.DurationToFrameCount((long)(PreviewModel.CurrentPipVM.DefaultDuration * 10000000L), FrameRate);
					if ((GapDuration < TemplateDuration)
						 && (GapDuration > MinDuration)
						 && (GapDuration != -1))
					{
						TemplateDuration = GapDuration;
					}
				}
				else if (IsOverWriteEnabled)
				{
					// The property is set so that a StretchType change notification is raised.
					StretchType = StretchType.OverWrite;
				}
				else
				{
					StretchType = StretchType.FillGap;
				}
			}

			UpdateRange();
		}

		public StretchType StretchType
		{
			get
			{
				return _stretchType;
			}
			set
			{
				if (_stretchType != value)
				{
					var oldValue = _stretchType;
					_stretchType = value;

					OnPropertyChanged("StretchType");
					// A new stretch type can change the maximum, so the duration is clamped again.
					UpdateRange();
				}
			}
		}

		public StretchOption StretchOption
		{
			get
			{
				return _stretchOption;
			}
			set
			{
				if (_stretchOption != value)
				{
					var oldValue = _stretchOption;
					_stretchOption = value;

					OnPropertyChanged("StretchOption");
				}
			}
		}

		public bool IsAdvanceMode
		{
			get { return !EditingViewSolution.EditViewModel.IsEasyModeView; }
		}

		public long MinDuration
		{
			get
			{
				return MinGapDuration;
			}

			set
			{
				if (MinGapDuration != value)
				{

					MinGapDuration = value;
					OnPropertyChanged("MinDuration");
				}
			}
		}

		public long MaxDuration
		{
			get
			{
				return MaxGapDuration;
			}

			set
			{
				if (MaxGapDuration != value)
				{
					MaxGapDuration = value;
					OnPropertyChanged("MaxDuration");
				}
			}
		}

		public long TemplateDuration
		{
			get
			{
				return Duration;
			}

			set
			{
				if (Duration != value)
				{
					Duration = value;
					OnPropertyChanged("TemplateDuration");
				}
			}
		}

		public double FrameRate
		{
			get
			{
				return EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
			}
		}

		/// <summary>
		/// True when no item follows the current time (-1) or when the gap is at least the
		/// template's minimum.
		/// </summary>
		public bool IsUseGapEnabled
		{
			get
			{
				return ((GapDuration == -1) || (GapDuration >= MinDuration));
			}
		}

		public bool IsOverWriteEnabled
		{
			get
			{
				return CheckOverWriteEnabled();
			}
		}

		public bool IsAutoFillGapEnabled
		{
			get
			{
				return ((GapDuration == -1) || (GapDuration >= MinDuration));
			}
		}
		public override string ToString()
		{
			return SelleVan.NVResources.Strings.GetString("PIPWizard.Settings");
		}

		/// <summary>
		/// Clamps the duration to the minimum first and to the maximum second. Under InGap, a
		/// positive gap becomes the maximum, while a gap of 0 or -1 keeps the previous maximum; the
		/// other stretch types use the two-hour limit.
		/// </summary>
		private void UpdateRange()
		{
			if (TemplateDuration < MinDuration)
			{
				TemplateDuration = MinDuration;
			}
			if (StretchType == StretchType.InGap)
			{
				if (GapDuration > 0)
				{
					MaxDuration = GapDuration;
				}
			}
			else
			{
				MaxDuration = RefTime.DurationToFrameCount(MAXGAPDURATION * 10000000L, FrameRate);
			}

			if (TemplateDuration > MaxDuration)
			{

				TemplateDuration = MaxDuration;
			}
		}

		/// <summary>
		/// Easy mode always allows overwrite. Otherwise overwrite is refused when a chroma clip or
		/// composite item starts exactly at the current time.
		/// </summary>
		private bool CheckOverWriteEnabled()
		{
			if (!EditingViewSolution.EditViewModel.IsEasyModeView)
			{
				TimelineViewModel timelineViewModel = EditingViewSolution.EditViewModel.CurrentTimeline;
				List<VisualItemViewModel> allItems = timelineViewModel.GetAllItems();
				List<VisualItemViewModel> chromaItems = new List<VisualItemViewModel>();
				foreach (VisualItemViewModel item in allItems)
				{
					if (item.GroupType == ItemGroupType.ChromaClip ||
							item.DataModel is CompositeItem)
						chromaItems.Add(item);
				}

				if (chromaItems.Count > 0)
				{
					long currentTime = timelineViewModel.CurrentTime;
					if (chromaItems.Count(i => i.StartTime == currentTime) > 0)
						return false;
				}
			}

			return true;
		}
		internal long GetGapDuration()
		{
			Timeline currentTimeline = EditingViewSolution.Current.Movie as Timeline;
			// Takes all tracks plus the audio track attached to each video track; Union drops any
			// track listed twice.
			IEnumerable<Track> tracks = (from Track track in currentTimeline.ReadOnlyTracks
										 select track).Union
										 (from Track vTrack in currentTimeline.ReadOnlyTracks
										  where (vTrack is VideoTrack) && ((vTrack as VideoTrack).AudioTrack != null)
										  select (vTrack as VideoTrack).AudioTrack);
			// An item covers the current time when it starts at or before it and ends after it,
			// for example start 50 and duration 60 at time 100.
			if (
				(from Track track in tracks
				 from item in track.ReadOnlyItems
				 where (item.StartTime <= currentTimeline.CurrentTime)
						&& (item.StartTime + item.Duration > currentTimeline.CurrentTime)
				 select item.StartTime).Count() > 0)
			{
				return 0;
			}

			// Otherwise the gap runs to the earliest later start: at time 100 with items starting
			// at 250 and 400 the result is 150.
			IEnumerable<long> gapStarts = from Track track in tracks
										  from item in track.ReadOnlyItems
										  where item.StartTime > currentTimeline.CurrentTime
										  select item.StartTime;
			if (gapStarts.Count() > 0)
			{
				return (gapStarts.Min() - currentTimeline.CurrentTime);
			}
			else
			{
				return -1;
			}
		}
	}
}
