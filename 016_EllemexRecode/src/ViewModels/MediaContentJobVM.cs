/*
 * Abstract view model base for a media conversion job. It wraps a RecodeJob together with its
 * media source, encoder container and base profile, and exposes them to list item views. Profile
 * changes flow through CurrentBaseProfileInfo into OnCurrentProfileHasChanged, while UpdateEncoder
 * rebuilds or reconfigures the EncoderContainer per title and refreshes estimated size, quality
 * and cached bitrate modes. Before a job starts, CanStart chains the base check, IsSelectionOK
 * (which may trim audio and subtitle streams after asking), an encoder presence check and an
 * MP3Pro length limit. The job's BaseProfile object is shared state: most properties read it
 * directly, and the profile setter copies into it rather than replacing it.
 */
using System;
using System.IO;
using System.Linq;
using Ellemex.Framework.Toolkit;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Encoding.PTT;
using Ellemex.Recode.Encoding.PTT.Helpers;
using Ellemex.Recode.Encoding.PTT.MediaSource;
using Ellemex.Recode.Encoding.PTT.MediaSource.Implementation;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.Serializer;
using Ellemex.Recode.Helper.UIHelper;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.MediaInfo;
using Ellemex.Recode.Resources;
using Ellemex.License;
using Ellemex.Framework.UXLibrary.Dialogs;
using System.ComponentModel;
using System.Windows.Input;
using Resolution = Ellemex.Recode.CommonContracts.Resolution;
using ResolutionId = Ellemex.Recode.CommonContracts.Encoding.Resolution;

namespace Ellemex.Recode.ViewModels
{
	/// <summary>
	/// Subclasses supply PlaybackVM and may override the empty hooks UpdateState, OnQualityChanged,
	/// PreviewOrEditVideo(bool) and the validation indexer.
	/// </summary>
	public abstract class MediaContentJobVM : JobVMBase, IDataErrorInfo, INestedUpdate
	{
		private readonly object _syncObject = new object();

		#region Construction
		/// <summary>
		/// Resolves the master profile for the job's base profile, then marks the base profile
		/// available only if some profile in the job manager's list has the same GUID, compared
		/// ignoring case; with no match CurrentBaseProfileName shows the unavailable text.
		/// </summary>
		public MediaContentJobVM(RecodeJob job) : base(job)
		{
			CurrentMasterProfileInfo = RecodeJobManager.GetMasterProfile(Job.BaseProfile);
			string cachedBaseProfileGUID = Job.BaseProfile.GUID;
			// Reset first so that no match leaves it false; the loop stops at the first match.
			Job.BaseProfile.IsAvailable = false;
			foreach (RecodeBaseProfile baseProfile in JobStack.JobManager.AllBaseProfiles)
			{
				if (baseProfile.GUID.Equals(cachedBaseProfileGUID, StringComparison.InvariantCultureIgnoreCase))
				{
					Job.BaseProfile.IsAvailable = true;
					break;
				}
			}
		}

		#endregion

		#region Properties

		private RecodeBaseProfile _currentMasterProfileInfo;

		private TargetAudioAttributes _targetAudioAttributes;
		public TargetAudioAttributes TargetAudioAttributes
		{
			get
			{
				// When nothing has been assigned, a new instance is built from the current
				// MediaSource on every read and is not stored; RefreshTargetAudioAttributes is
				// what stores one.
				return _targetAudioAttributes ?? new TargetAudioAttributes(MediaSource);
			}
			set
			{
				// Reference comparison, so each RefreshTargetAudioAttributes call, which always
				// passes a new instance, raises the change notification.
				if (!ReferenceEquals(value, _targetAudioAttributes))
				{
					_targetAudioAttributes = value;
					ReportPropertyChanged("TargetAudioAttributes");
				}
			}
		}

		private bool _isSourceInfoExpanded;
		public bool IsSourceInfoExpanded
		{
			get { return _isSourceInfoExpanded; }
			set
			{
				if (_isSourceInfoExpanded != value)
				{
					_isSourceInfoExpanded = value;
					ReportPropertyChanged("IsSourceInfoExpanded");
				}
			}
		}

		#endregion

		#region Overrides of Object

		public override string ToString()
		{
			if (Job == null)
				return base.ToString();

			// Identity string is the prefix plus the job GUID; without a job the object default is
			// used.
			return "ListItem" + Job.GUID;
		}

		private bool _isManualSetQuality;
		public bool IsManualSetQuality
		{
			get
			{
				return _isManualSetQuality;
			}
			set
			{
				// Unlike the flag properties with change checks, this setter and the similar ones
				// below raise notification even when the value is unchanged.
				_isManualSetQuality = value;
				ReportPropertyChanged("IsManualSetQuality");
			}
		}

		private bool _isFitToTarget;
		public bool IsFitToTarget
		{
			get
			{
				return _isFitToTarget;
			}
			set
			{
				_isFitToTarget = value;
				ReportPropertyChanged("IsFitToTarget");
			}
		}

		IItem _selectedItem;
		public IItem SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				// A different item makes the encoder container reinitialise for it before the
				// change is announced; with no encoder yet only the selection is stored.
				if (!ReferenceEquals(_selectedItem, value))
				{
					_selectedItem = value;
					if (Encoder != null) { 
						Encoder.InitEncoderForItem(value);
					}
					ReportPropertyChanged("SelectedItem");
				}
			}
		}
		#endregion

		#region Media Content

		IMediaInfo _mediaInfo;
		public IMediaInfo MediaInfo
		{
			get { return _mediaInfo; }
			set { _mediaInfo = value; ReportPropertyChanged("MediaInfo"); }
		}

		bool _isMediaImported;
		public bool IsMediaImported
		{
			get
			{
				return _isMediaImported;
			}
			set
			{
				_isMediaImported = value;
				ReportPropertyChanged("IsMediaImported");
			}
		}

		EncoderContainer _encoder;
		public virtual EncoderContainer Encoder
		{
			get
			{
				return _encoder;
			}
			set
			{
				_encoder = value;
				ReportPropertyChanged("Encoder");
			}
		}

		public long VideoBitRate
		{
			get
			{
				// Zero when there is no encoder or default encoder, or when its video bitrate is
				// not supported.
				return Encoder != null && Encoder.Default != null && Encoder.Default.Video.Bitrate.IsSupported ? Encoder.Default.Video.Bitrate.Value : 0;
			}
		}

		IMediaSource _mediaSource;
		public IMediaSource MediaSource
		{
			get
			{
				return _mediaSource;
			}

			set
			{
				_mediaSource = value;
				ReportPropertyChanged("MediaSource");

				// Required to activate/deactivate subtitles if a new source is given.
				if (value != null)
				{
					// Null is skipped, so clearing the source in Dispose does not touch subtitle
					// streams; for a non-null source EnableDisableSubtitles reads
					// CurrentBaseProfileInfo, so the job must have a base profile by then.
					EnableDisableSubtitles();
				}
			}
		}

		public Resolution DesiredResolution
		{
			get
			{
				// NumValue holds width * 10000 + height, so 12800720 yields 1280 x 720; the
				// source-resolution case instead takes the default encoder's video width and
				// height, which requires Encoder to be set.
				if (CurrentBaseProfileInfo.ResolutionID.ID == ResolutionId.SourceResolution)
					return new Resolution(Encoder.Default.Video.Width.Value, Encoder.Default.Video.Height.Value);
				else
					return new Resolution(CurrentBaseProfileInfo.ResolutionID.NumValue / 10000, CurrentBaseProfileInfo.ResolutionID.NumValue % 10000);
			}
		}

		public string EstimatedResolution
		{
			get
			{
				//Show the true resolution as used by the encoder (it might differ from profile)
				//this information is currently available only in the pipeline
				string outResolution = StringLoader.Load("idsNotAvailable");
				// Without a profile or encoder the not-available text is returned as is.
				if (CurrentBaseProfileInfo != null && Encoder != null)
				{
					// The resolution counts as corrected when the desired size differs from the
					// profile's ResolutionX/ResolutionY; the text then shows the profile values
					// after the corrected-resolution label.
					bool resolutionCorrected = DesiredResolution.Horizontal != CurrentBaseProfileInfo.ResolutionX || DesiredResolution.Vertical != CurrentBaseProfileInfo.ResolutionY;

					if (resolutionCorrected)
					{
						outResolution = string.Format("{0} {1} x {2}", StringLoader.Load("idsCorrectedResolutionForCurrentMedia"), CurrentBaseProfileInfo.ResolutionX, CurrentBaseProfileInfo.ResolutionY);
					}
            		else if (CurrentBaseProfileInfo.ResolutionID.ID == ResolutionId.SourceResolution && CurrentBaseProfileInfo.ResolutionX == 0 && CurrentBaseProfileInfo.ResolutionY == 0)
            		{
            			// Source resolution with both profile dimensions at zero shows the
            			// localized source-resolution name instead of 0 x 0.
            			outResolution = ResolutionId.SourceResolution.GetLocalizedDescription();
            		}
            		else
            		{
            			outResolution = DesiredResolution.ToString();
            		}

					// A non-empty crop on the main title appends the localized cropped text in
					// square brackets after the resolution string.
					if (MediaSource.MainTitle != null && MediaSource.MainTitle.Crop != null && !MediaSource.MainTitle.Crop.IsEmpty)
					{
						return string.Format("{0} [{1}]", outResolution, StringLoader.Load("idsCropped"));
					}

					return outResolution;
				}
				
				return outResolution;
			}
		}

		public RecodeDevice CurrentDevice
		{
			get
			{
				// Reads and writes the job's device directly; no other property is refreshed.
				return Job.Device;
			}
			set
			{
				Job.Device = value;
				ReportPropertyChanged("CurrentDevice");
			}
		}

		public virtual RecodeBaseProfile CurrentBaseProfileInfo
		{
			get
			{
				return Job.BaseProfile;
			}
			set
			{
				if (value != null)
				{
					// The new profile's values are copied into the existing Job.BaseProfile
					// object, so code holding that object sees the change; the master profile is
					// then looked up again and the profile-changed hook clears cached bitrate
					// modes and re-evaluates subtitles.
					Job.BaseProfile.CopyFrom(value, true, true); 
					CurrentMasterProfileInfo = RecodeJobManager.GetMasterProfile(Job.BaseProfile);
					OnCurrentProfileHasChanged();
				}
				// Raised even for null, since name, description, DVD flag and extension all derive
				// from the profile.
				ReportPropertyChanged("CurrentBaseProfileInfo");
				ReportPropertyChanged("CurrentBaseProfileName");
				ReportPropertyChanged("JobDescription");
				ReportPropertyChanged("OutputIsDVD");
				ReportPropertyChanged("JobExtension");
			}
		}

		public string CurrentBaseProfileName
		{
			get
			{
				// Availability is decided in the constructor; an unavailable profile shows a
				// localized placeholder rather than its name.
				if (!CurrentBaseProfileInfo.IsAvailable)
					return StringLoader.Load("idsUnavailable");
				return CurrentBaseProfileInfo.ProfileName;
			}
		}

		public virtual RecodeBaseProfile CurrentMasterProfileInfo
		{
			get
			{
				return _currentMasterProfileInfo;
			}
			protected set
			{
				_currentMasterProfileInfo = value;
				ReportPropertyChanged("CurrentMasterProfileInfo");
			}
		}

		public virtual bool HasCustomVideoQuality
		{
			get
			{
				if (CurrentBaseProfileInfo == null)
				{
					return false;
				}
				return CurrentBaseProfileInfo.HasCustomVideoQuality;
			}
			set
			{
				if (value != HasCustomVideoQuality)
				{
					CurrentBaseProfileInfo.HasCustomVideoQuality = value;
					// Toggling custom quality also forces the output size type to user defined,
					// which makes CheckTargetSize skip the size check and UpdateEncoder skip
					// resetting quality.
					CurrentBaseProfileInfo.OutputSizeTypeID.ID = OutputSizeTypes.UserDefined;
					ReportPropertyChanged("HasCustomVideoQuality");

					// When the current view is a job list, all its job view models are asked to
					// update.
					JobListVMBase jobListVM = Locator.Instance.MasterVM.CurrentViewModel as JobListVMBase;
					if (jobListVM != null)
					{
						jobListVM.UpdateJobViewModels(true);
					}
				}
			}
		}

		public double CurrentVideoQuality
		{
			get
			{
				return CurrentBaseProfileInfo != null ? CurrentBaseProfileInfo.VideoQuality : 0;
			}
			set
			{
				// Only a real change writes the profile and calls OnQualityChanged, so setting the
				// same value again, as UpdateEncoder does with 0.5, triggers nothing.
				if (CurrentBaseProfileInfo.VideoQuality != value)
				{
					CurrentBaseProfileInfo.VideoQuality = value;
					ReportPropertyChanged("CurrentVideoQuality");
					OnQualityChanged();
				}
			}
		}

		public double CurrentVBRVideoQuality
		{
			get
			{
				return CurrentBaseProfileInfo != null ? CurrentBaseProfileInfo.VBRVideoQuality : 0;
			}
			set
			{
				if (CurrentBaseProfileInfo.VBRVideoQuality != value)
				{
					CurrentBaseProfileInfo.VBRVideoQuality = value;
					ReportPropertyChanged("CurrentVBRVideoQuality");
					OnQualityChanged();
				}
			}
		}

		public bool IsAudioOnlyProfile
		{
			get
			{
				// An empty GUID is treated as no profile, so a blank profile is never audio-only.
				return CurrentBaseProfileInfo != null && !string.IsNullOrEmpty(CurrentBaseProfileInfo.GUID) && CurrentBaseProfileInfo.VideoFormatID.ID == VideoEncoding.NoVideo;
			}
		}

		public virtual bool IsEditAvailable
		{
			get
			{
				// The Advertise state counts as available here; only Denied hides editing, and DVD
				// output never allows it.
				return !OutputIsDVD && Helper.LicenseHelper.CheckLimitationState(LicenseLimitationId.VideoEditingEnabled, true) != RecodeLimitationState.Denied;
			}
		}

		public bool IsEditAdvertised
		{
			get
			{
				return (Helper.LicenseHelper.CheckLimitationState(LicenseLimitationId.VideoEditingEnabled, true) == RecodeLimitationState.Advertise);
			}
		}

		protected bool IsSplittingEnabled
		{
		    get
		    {
		        // Splitting applies only when a split size above zero is set for MPEG-2 program
		        // stream output in VideoCD or SVCD format.
		        return ((CurrentBaseProfileInfo != null) &&
                        CurrentBaseProfileInfo.OutputSplitSizeID.NumValue > 0 &&
		                CurrentBaseProfileInfo.ContainerID.ID == ContainerFormats.MPEG2_PS &&
		                (CurrentBaseProfileInfo.VideoFormatID.ID == VideoEncoding.VideoCD ||
		                 CurrentBaseProfileInfo.VideoFormatID.ID == VideoEncoding.SVCD));
		    }
		}

		protected override void OnCurrentProfileHasChanged()
		{
			// Dropping the cached presenter makes the next VideoBitRateModes read rebuild it from
			// the new master and base profile values.
			_videoBitRateModes = null;
			ReportPropertyChanged("VideoBitRateModes");
			ReportPropertyChanged("IsAudioOnlyProfile");
			ReportPropertyChanged("IsEditAvailable");

			// Subtitle toggle rights depend on the container, so they are re-evaluated on every
			// profile change.
			EnableDisableSubtitles();
			base.OnCurrentProfileHasChanged();
		}

		protected virtual void OnQualityChanged()
		{
		}

		public virtual void OnVideoEdited()
		{
			// Size re-estimation needs both a source and an encoder; otherwise an edit changes
			// nothing here.
			if (MediaSource != null && Encoder != null)
			{
				MediaSource.UpdateEstimatedSize();
			}
		}

		#endregion

		#region Video Bitrate Modes

		ListPropertyPresenter<BitrateMode> _videoBitRateModes;
		public ListPropertyPresenter<BitrateMode> VideoBitRateModes
		{
			get
			{
				try
				{
					// Built lazily once an encoder exists and cached until a profile change or
					// UpdateEncoder clears it; before that, null is returned.
					if (_videoBitRateModes == null && Encoder != null)
					{
						// The change callback opens and immediately disposes a NestedUpdater on
						// this view model.
						_videoBitRateModes = ListPropertyPresenter<BitrateMode>.Create(CurrentMasterProfileInfo.VideoBitRateModeID, CurrentBaseProfileInfo.VideoBitRateModeID, Encoder.Default.Video.BitrateMode, param => { using (new NestedUpdater(this)) {} });
					}

					return _videoBitRateModes;
				}
				catch (Exception)
				{
					// Any exception while building yields null and leaves the cache empty, so the
					// next read tries again.
					return null;
				}
			}
		}

		#endregion

		#region Common JobListItemView Properties

		public bool IsPlaybackButtonShown
		{
			get { return Helper.LicenseHelper.CheckLimitationState(LicenseLimitationId.PlaybackEnabled, true) != RecodeLimitationState.Denied; }
    	}
    	
		public string JobDescription
		{
			get
			{
				// The target file name is used; when the path has no file name part the job title
				// is used instead, and with a profile its display name is appended after a dash.
				string fileName = Path.GetFileName(Job.TargetPath);
				if (string.IsNullOrEmpty(fileName))
				{
					fileName = Job.Title;
				}

				if (CurrentBaseProfileInfo != null)
				{
					return fileName + " - " + CurrentBaseProfileName;
				}
				return fileName;
			}
		}

		public bool OutputIsDVD
		{
			get
			{
				return CurrentBaseProfileInfo != null && CurrentBaseProfileInfo.VideoFormatID.ID == VideoEncoding.DVDVideo;
			}
		}

		#endregion

		#region Preview and Basic Edit

		protected virtual void PreviewOrEditVideo(bool edit)
		{
		}

		protected void PreviewOrEditVideo(string mode, bool edit)
		{
			// Does nothing without a source or playback view model; otherwise the playback view
			// model gets this job's source, this job becomes the current job, the view named by
			// mode is selected, and only then is edit mode set.
			MasterPlaybackVM playbackVM = PlaybackVM;
			if (MediaSource == null || playbackVM == null)
			{
				return;
			}

			playbackVM.MediaSource = MediaSource;

			Locator.Instance.MasterVM.CurrentJobViewModel = this;
			Locator.Instance.MasterVM.TrySelectView(mode);
			playbackVM.IsEditMode = edit;
		}

		private void StartPreviewOrEditVideo(bool edit)
		{
			// Both checks demand Granted, so an Advertise state, which still shows the edit
			// button, logs a warning and stops here; preview needs playback rights, and edit needs
			// editing rights as well.
			if (EncoderLicenseHandling.CheckLimitationID(LicenseLimitationId.PlaybackEnabled, true) != RecodeLimitationState.Granted
				|| (edit && EncoderLicenseHandling.CheckLimitationID(LicenseLimitationId.VideoEditingEnabled, true) != RecodeLimitationState.Granted))
			{
				Logger.Warn("Preview/Edit not allowed by license");
				return;
			}

			PreviewOrEditVideo(edit);
		}

		public ICommand EditVideoCommand
		{
			get
			{
				if (_editVideoCommand == null)
				{
					// Created on first read and reused; the lambda fixes whether the command edits
					// or previews.
					_editVideoCommand = new RelayCommand(param => StartPreviewOrEditVideo(true));
				}
				return _editVideoCommand;
			}
		}

		protected RelayCommand _editVideoCommand;

		public ICommand PreviewVideoCommand
		{
			get
			{
				if (_previewVideoCommand == null)
				{
					_previewVideoCommand = new RelayCommand(param => StartPreviewOrEditVideo(false));
				}
				return _previewVideoCommand;
			}
		}
    	protected RelayCommand _previewVideoCommand;

		#endregion

		#region RemoveJobCommand

		RelayCommand _removeJobCommand;
		public ICommand RemoveJobCommand
		{
			get
			{
				if (_removeJobCommand == null)
				{
					_removeJobCommand = new RelayCommand(param => Remove());
				}
				return _removeJobCommand;
			}
		}

		void Remove()
		{
			// Detaches from the parent's embedded job list and nulls that list when this was its
			// last entry, so an empty list is not left behind.
			if (ParentJob != null && ParentJob.EmbeddedJobs != null)
			{
				ParentJob.EmbeddedJobs.Remove(this);
				if (!ParentJob.EmbeddedJobs.Any())
				{
					ParentJob.EmbeddedJobs = null;
				}
			}
			EmbeddedJobs = null;

			// Drops the job from the stack, then tells the current list to re-check its start
			// button.
			JobStack.DeleteStackItem(this, false, true);
			var jobListVM = Locator.Instance.MasterVM.CurrentViewModel as JobListVMBase;
			if (jobListVM != null)
			{
				jobListVM.ReportPropertyChanged("IsStartJobsButtonEnabled");
			}

			// Totals are recomputed later on the dispatcher.
			UpdateTotalSizesCore(jobListVM);			
		}

		private void UpdateTotalSizesCore(JobListVMBase jobListVM)
		{
			DispatcherHelper.BeginInvokeAccessAction(Dispatcher, () =>
			{
				// Only the audio or video transcode lists are updated; a null or other list type
				// gets nothing.
				if (jobListVM is TranscodeAudioJobListVM)
				{
					Locator.Instance.TranscodeAudioJobListVM.UpdateTotalSizes();
				}
				else if (jobListVM is TranscodeVideoJobListVM)
				{
					Locator.Instance.TranscodeVideoJobListVM.UpdateTotalSizes();
				}
			});
		}

		#endregion

		#region Selection Check and DVD Constraints

		/// <summary>
		/// Check if the item selection is OK
		/// </summary>
		/// <returns></returns>
		public bool IsSelectionOK()
		{
			// Audio-only profiles need at least one enabled audio stream in any title; otherwise a
			// message names this source and false is returned.
			if (IsAudioOnlyProfile)
			{
				bool audioTrackSelected = MediaSource.MediaTitles(true)
					.SelectMany(title => title.Descendants(), (title, a) => new { title, a })
					.Where(a => a.a is IAudioStream && a.a.Enabled)
					.Select(a => (IAudioStream)a.a)
					.Any();

				if (!audioTrackSelected)
				{
					RecodeMessageBox.Show(string.Format(StringLoader.Load("idsMissingAudioTracks"), Name), StringLoader.Load("idsAudioSettings"), null);
					return false;
				}				
			}
			else
			{
				// Video profiles need an enabled video stream whose parent is also enabled; the
				// audio check above does not look at the parent.
				bool videoTrackSelected = MediaSource.MediaTitles(true)
					.SelectMany(title => title.Descendants(), (title, a) => new {title, a})
					.Where(a => a.a is IVideoStream && a.a.Enabled && a.a.Parent.Enabled)
					.Select(a => (IVideoStream)a.a)
					.Any();

				if (!videoTrackSelected)
				{
					RecodeMessageBox.Show(string.Format(StringLoader.Load("idsMissingVideoTracks"), Name), StringLoader.Load("idsVideoSettings"), null);
					return false;
				}
			}

			#region Correct Dvd Options

			// Set after the user confirms once, so further titles that exceed limits are corrected
			// without asking again.
			bool autoCorrectSurpressed = false;
			// Stream limits are checked per title only for non-DVD output with an encoder; titles
			// without an encoder are skipped.
			if (!OutputIsDVD && Encoder != null)
			{
				foreach (var title in MediaSource.MediaTitles(true))
				{
					IEncoder enc = Encoder[title];
					if (enc != null)
					{
						int nMaxSubstreams = 0; 
						bool substreamLimitExceeded = false;
						// Subtitle limits apply only to video profiles; for audio-only profiles
						// nMaxSubstreams stays 0 and subtitles never count as exceeding.
						if (CurrentBaseProfileInfo.VideoFormatID.ID != VideoEncoding.NoVideo)
						{
							nMaxSubstreams = enc.Video.MaxSubtitleStreamsSupported;
							substreamLimitExceeded = title.SelectedSubtitles() > nMaxSubstreams;
						}
						
						// SPECIAL CASE: iPhone does not really support multi-audio but will play the first track transcoded to Mpeg4/AAC.
						bool iPhoneProfile = CurrentBaseProfileInfo.DeviceGUID == "E570881B-DDF2-421F-A546-2D6BEFB9489E";
						// A profile whose device GUID matches this constant is capped at one audio
						// stream, others use the encoder's limit; e.g. three selected tracks
						// against a limit of two mark the audio limit as exceeded.
						int nMaxAudioStreams = iPhoneProfile ? 1 : enc.MaxAudioStreamsSupported;
						bool audioStreamLimitExceeded = title.SelectedAudioTracks() > nMaxAudioStreams;

						if (audioStreamLimitExceeded || substreamLimitExceeded)
						{
							string strMessage = string.Empty;
							string strCaption = string.Empty;
							// Build message box texts for "Too many audio streams and Subtitles", 
							// "Too many audio streams" and "Too many Subtitles" cases.
							if (audioStreamLimitExceeded && substreamLimitExceeded)
							{
								// With both limits exceeded, a zero subtitle limit switches to the
								// message variant without a subtitle count.
								if (nMaxSubstreams > 0)
								{
									strMessage = string.Format(StringLoader.Load("idsDlgMessageTooManyAudioSubStreams"), nMaxAudioStreams, nMaxSubstreams);
								}
								else
								{
									strMessage = string.Format(StringLoader.Load("idsDlgMessageTooManyAudioStreamsNoSubtitles"), nMaxAudioStreams);
								}
								strCaption = StringLoader.Load("idsDlgCaptionTooManyAudioSubStreams");
							}
							else if (audioStreamLimitExceeded)
							{
								strMessage = string.Format(StringLoader.Load("idsDlgMessageTooManyAudioStreams"), nMaxAudioStreams);
								strCaption = string.Format(StringLoader.Load("idsDlgCaptionTooManyAudioStreams"), nMaxAudioStreams);
							}
							else
							{
								strMessage = string.Format(StringLoader.Load("idsDlgMessageTooManySubStreams"),nMaxSubstreams);
								strCaption = string.Format(StringLoader.Load("idsDlgCaptionTooManySubStreams"),nMaxSubstreams);
							}
							// The source name goes above the specific message and the autocorrect
							// note below it.
							strMessage = Name + ":\n\n" + strMessage;
							strMessage = strMessage + "\n\n" + StringLoader.Load("idsDlgMessageTooManyStreamsAutocorrect");

							// The checkbox result is written back into the QuietRemoveExtraStreams
							// option by reference; confirming removes extra subtitles and audio
							// tracks down to the limits, and cancelling returns false so the user
							// goes back to selection.
							if (autoCorrectSurpressed || RecodeMessageBox.ShowOkCancelWithCheckbox(strMessage, strCaption, ref Locator.Options.Warnings.QuietRemoveExtraStreams, PredefinedButtonId.Ok, null))
							{
								autoCorrectSurpressed = true;
								if (substreamLimitExceeded)
								{
									DvdHelper.RemoveSubtitlesAutomatically(title, nMaxSubstreams);
								}
								if (audioStreamLimitExceeded)
								{
									DvdHelper.RemoveAudiostreamsAutomatically(title, nMaxAudioStreams);
								}
							}
							else
							{
								// Return to Selection.
								return false;
							}
						}
					}
				}
			}

			#endregion

			return true;
		}

		#endregion

		#region TargetFileSize handling

		public bool ExceedsTargetSize
		{
			get
			{
				bool outputIsFitToSize = (CurrentBaseProfileInfo != null) && (CurrentBaseProfileInfo.OutputSizeTypeID.ID == OutputSizeTypes.FitToMaxSize);

				if (IsAudioOnlyProfile)
				{
					// Don't check for size of audio only files.
					// Otherwise the validation would fail for titles with a really long length (like 12 hours)
					return false;
				}

				if (outputIsFitToSize)
				{
					// Target size is given in megabytes and converted to bytes; the estimate may
					// exceed it by 5 percent, at least 1 MiB. For 700 the limit is 734003200 +
					// 36700160 = 770703360 bytes; for 10 the 5 percent (524288) is below the
					// floor, so the limit is 10485760 + 1048576.
					long targetSize = CurrentBaseProfileInfo.OutputFitToTargetSizeID.NumValue * 1024L * 1024L;

					long sizeEstimation = MediaSource.CompressedSize;

					int percentage5 = (int)Math.Max(1048576, (targetSize*5)/100);

					return sizeEstimation > (targetSize + percentage5);
				}

				return false;
			}
		}


		public RecodeCanStart CheckTargetSize()
		{
			// User-defined output sizes are never checked against the target.
			bool outputIsCustom = ((CurrentBaseProfileInfo.OutputSizeTypeID.ID == OutputSizeTypes.UserDefined));
			if (!outputIsCustom && ExceedsTargetSize)
			{
				RecodeMessageBox.Show(StringLoader.Load("idsDlgMessageTargetSizeExceeded1") + "\n" + StringLoader.Load("idsDlgMessageTargetSizeExceeded2"),
									  StringLoader.Load("idsDlgCaptionTargetSizeExceeded"), null);
				return RecodeCanStart.Cancel;
			}

			return RecodeCanStart.Yes;
		}

		#endregion

		#region Overrides of JobVMBase

		public override RecodeCanStart CanStart()
		{
			// Checks run in order and stop at the first failure; IsSelectionOK runs before the
			// encoder check and may already have shown dialogs and removed streams.
			RecodeCanStart baseResult = base.CanStart();
			if (baseResult != RecodeCanStart.Yes)
			{
				return baseResult;
			}

			if (!IsSelectionOK())
				return RecodeCanStart.Cancel;

			if (Encoder == null)
			{
				RecodeMessageBox.Show("Encoder object was not created!", "Error", null);
				return RecodeCanStart.Cancel;
			}

			#region MP3pro encoder tests
			if (CurrentBaseProfileInfo.Audio.AudioFormatID.ID == AudioEncoding.MP3Pro)
			{
				// Takes the longest trimmed duration over all enabled audio streams, applying each
				// stream's parent media item trim.
				double lengthInMilliseconds = MediaSource.Descendants().Where(i => i is IAudioStream && i.Enabled)
					.Select(i => new { parent = i, audio = i as IAudioStream })
				.Max(a => (a.audio.Parent as IMediaItem).Trim.GetTrimmedDuration(a.audio.Duration).TotalMilliseconds);

				if (lengthInMilliseconds > 2700000 /* = 45 min in ms */)
				{
					RecodeMessageBox.ShowLocalized("idsDlgMessageMp3HdFileLimit", "idsDlgCaptionMp3HdFileLimit", null);
					return RecodeCanStart.Cancel;
				}
			}
			#endregion

			return RecodeCanStart.Yes;
		}

		#endregion
		#region TargetPath

		public virtual string CurrentTargetPath
		{
			get
			{
				// Reads are passed through DefaultPaths.MakePathValid with 0; the stored
				// Job.TargetPath itself is not changed.
				return DefaultPaths.MakePathValid(Job.TargetPath, 0);
			}
			set
			{
				// A value without a file name part, such as a folder ending in a separator, gets
				// the current output file name appended, or the job title if there is none; e.g.
				// "C:\Out\" with current name "a.mp4" becomes "C:\Out\a.mp4".
				if (string.IsNullOrEmpty(Path.GetFileName(value)))
				{
					value = Path.Combine(value, (string.IsNullOrEmpty(OutputFileName)) ? Title : OutputFileName);
				}

				Job.TargetPath = value;

				ReportPropertyChanged("OutputFileName");
				ReportPropertyChanged("CurrentTargetPath");
				ReportPropertyChanged("JobDescription");
			}
		}

		public string OutputFileName
		{
			get
			{
				return Path.GetFileName(CurrentTargetPath);
			}
			set
			{
				// Keeps the current folder and swaps only the file name; an empty value hits the
				// folder case in the CurrentTargetPath setter and keeps the old name.
				string currentOutputFolder = DefaultPaths.AddTrailingSlash(Path.GetDirectoryName(CurrentTargetPath));

				CurrentTargetPath = Path.Combine(currentOutputFolder, value);
			}
		}

		#endregion

		#region Job Cache Handling

		public virtual void UpdateState()
		{	
		}

		protected virtual void LoadMediaSourceSelectionFromJob()
		{
			MediaSourceItemSerializer.Read(MediaSource, Job);
		}

		public virtual void SaveMediaSourceSelectionToJob()
		{
			MediaSourceItemSerializer.Write(MediaSource, Job);
		}

		public override void RestoreFromCache(bool reportPropertiesChange)
		{
			// Base state is restored first, then the stream selection stored in the job is read
			// back into the media source, then UpdateState runs.
			base.RestoreFromCache(reportPropertiesChange);
			LoadMediaSourceSelectionFromJob();
			UpdateState();
		}

		#endregion

		public virtual void UpdateEncoder(RecodeBaseProfile baseProfile)
		{
			// Marks the UI busy synchronously on the dispatcher before any work.
			Dispatcher.Invoke(new Action(() => Helper.UIHelper.Utils.SetBusyState()));

			if (baseProfile != null)
			{
				// the attribute check is required to update when only container and video format changes but profile GUID stays the same
				// a more handy but maybe more sensitive check would be to compare internal Guid properties - but there are no suitable interfaces here...
				if (Encoder == null || Encoder.ProfileGUID != baseProfile.GUID || Encoder.ContainerID != baseProfile.ContainerID.ID)
				{
					// initial setup of encoder objects
					// update defaults of audio attributes (compression mode, bitrate) in mediasource to profile (overrides settings user did on generic transcoding page)
					MediaSource.SetDefaultAudioAttributes(baseProfile, Encoder != null);
					// Audio defaults are applied to the source before the container is created,
					// passing whether an encoder existed before; a null result leaves Encoder null
					// and the error is logged below.
					Encoder = EncoderContainer.CreateEncoderContainer(baseProfile, MediaSource);
					// Do this only if encoder has been created successfully
					if (Encoder != null)
					{
						MediaSource.SetEncoderProfile(Encoder);
					}
				}
				
				// we have to assume here that the above block created a new encoder so that we now must set properties on it
				// to update with possibly changed profile data
				// this change detection could be more implicit by adding a handler to the INotifyPropertyChanged event
				if (Encoder != null)
				{
					// Each title whose PttEncoder has a profile gets the profile's properties
					// applied again.
					foreach (PttItem title in MediaSource.MediaTitles(true))
					{
						PttEncoder titleEncoder = Encoder[title] as PttEncoder;
						if (titleEncoder != null && titleEncoder.Profile != null)
						{
							EncoderFactory.SetEncoderProperties(titleEncoder, baseProfile, title as IStreamContainer, false);
						}
					}

					// Set fitToTarget since most settings might be changed since then.
					if (baseProfile.VideoFormatID.ID != VideoEncoding.NoVideo && baseProfile.VideoBitRateModeID.ID != BitrateMode.VBR1 &&
						baseProfile.OutputSizeTypeID.ID == OutputSizeTypes.FitToMaxSize)
					{
						// Fit-to-size bitrate is computed only for video output in fit-to-size
						// mode that is not VBR1, from the target size value and the source.
						EncoderFactory.SetFitToTargetBitrate(Encoder, baseProfile.OutputFitToTargetSizeID.NumValue, MediaSource);
					}

					MediaSource.UpdateEstimatedSize();

					// Do not use user defined quality settings for VBR encoding or ABR encoding or FitToSIze encoding
					if (baseProfile.VideoFormatID.ID != VideoEncoding.NoVideo && baseProfile.OutputSizeTypeID.ID != OutputSizeTypes.UserDefined)
					{
						// SPECIAL LOGIC: if the profile is VBR, set the VBR quality, otherwise set the default quality
						// When we change to fit-to-size, select the defaul quality directly so always set it to 'Standard' 
						if (baseProfile.VideoBitRateModeID.ID != BitrateMode.VBR1)
						{
							// Quality is reset to 0.5 through the properties, so OnQualityChanged
							// runs only if the value actually changes; VBR1 profiles set VBR
							// quality instead, and only when the default encoder supports quality.
							CurrentVideoQuality = 0.5;
						}
						else if (Encoder.Default.Video.Quality.IsSupported)
						{
							CurrentVBRVideoQuality = 0.5;
						}
					}
					// Clears the cached bitrate mode presenter and announces encoder-derived
					// values so bound views re-read them.
					_videoBitRateModes = null; // update video bitratemodes
					ReportPropertyChanged("VideoBitRateModes");
					ReportPropertyChanged("Encoder");
					ReportPropertyChanged("VideoBitRate");
					ReportPropertyChanged("MediaSource");
				}
				else
					Logger.Error("No valid encoder set!");
			}

			// Runs even for a null profile or a failed encoder, storing fresh audio attributes
			// built from the current source.
			RefreshTargetAudioAttributes();
		}

		#region Media source name
		public string Name
		{
			get
			{
				return MediaSource == null ? "" : MediaSource.Name;
			}
			set
			{
				// Ignored when the source does not allow renaming; no change notification is
				// raised here.
				if (MediaSource.CanSetName)
				{
					MediaSource.Name = value;
				}
			}
		}

		public string Title
		{
			get { return Job.Title; }
			set
			{
				Job.Title = value; ReportPropertyChanged("Title");
			}
		}

		#endregion

		#region Audio Settings

		public bool CodecsAcceptedByLicense(bool showUpgradeDialog)
		{
			// The video license is checked first and must be Granted; the audio check then uses
			// the profile's channel enum value as a channel count.
			if (EncoderLicenseHandling.GetVideoEncoderLicenseState(CurrentBaseProfileInfo.VideoFormatID.ID, showUpgradeDialog) != RecodeLimitationState.Granted)
			{
				return false;
			}

			int outputChannels = (int)CurrentBaseProfileInfo.Audio.AudioChannelID.ID;

			// copy source audio channels with exotic audio channel layouts directly (sourceEncoder == audioEncoder).
			if (CurrentBaseProfileInfo.Audio.AudioFormatID.ID == AudioEncoding.SourceEncoder
				&& CurrentBaseProfileInfo.Audio.AudioChannelID.ID == AudioChannel.SourceNumChannels
				&& MediaInfo != null)
			{
				// When audio is copied from the source with the source channel count and media
				// info is present, the actual source channel count is checked instead.
				outputChannels = MediaInfo.AudioChannels;
			}

			return EncoderLicenseHandling.GetAudioEncoderLicenseState(CurrentBaseProfileInfo.Audio.AudioFormatID.ID, outputChannels, showUpgradeDialog) == RecodeLimitationState.Granted;
		}

		#endregion

		#region File Extension

		/// <summary>
		/// returns the extension for the current profile with leading dot
		/// </summary>
		public string JobExtension
		{
			get
			{
				return "."+ DeviceHelper.Ext(CurrentBaseProfileInfo.ContainerID.ID);
			}
		}

		#endregion

		#region Misc

		/// <summary>
		/// Disables subtitles based on the value of Container attribute in the current profile.
		/// Text Based Subtitles are disabled for Non-MP4 containers; enabled for MP4 containers.
		/// </summary>
		public void EnableDisableSubtitles()
		{
			bool isMP4 = CurrentBaseProfileInfo.ContainerID.ID == ContainerFormats.MP4_MPEG4;

			foreach (PttFileSubtitleStream subtitleStream in MediaSource.Descendants().Where(i => i is PttFileSubtitleStream))
			{
				// Only CanChangeEnabled is set, not Enabled: MP4 output allows toggling any file
				// subtitle, while other containers lock text-based formats except DVD subpicture.
				subtitleStream.CanChangeEnabled = isMP4 || !Subtitles.IsTextSubtitleFormat(subtitleStream.Format) || subtitleStream.Format == Subtitles.SubtitleFormat.Dvd_Subpicture;
			}
		}

		public virtual void RefreshTargetAudioAttributes()
		{
			TargetAudioAttributes = new TargetAudioAttributes(MediaSource);
		}

		#endregion

		#region IDataErrorInfo Members

		public string Error
		{
			// The whole-object error is the indexer with a null name, which is empty here unless a
			// subclass overrides the indexer.
			get { return this[null]; }
		}

		public virtual string this[string propertyName]
		{
			get { return string.Empty; }
		}

		#endregion

		#region IDisposable members

		protected override void Dispose(bool releaseManagedResources)
		{
			// Calls after disposal do nothing.
			if (IsDisposed)
				return;

			if (releaseManagedResources)
			{
				if (MediaSource != null)
				{
					// The source is disposed and then cleared; the MediaSource setter skips
					// subtitle handling for null, so clearing does not read the profile.
					MediaSource.Dispose();
				}
				MediaSource = null;
				Encoder = null;
			}
			base.Dispose(releaseManagedResources);
		}

		#endregion

		#region INestedUpdate interface

		public abstract MasterPlaybackVM PlaybackVM { get; }

		private int _updateReferenceCounter;

		public int UpdateReferenceCounter
		{
			get { return _updateReferenceCounter; }
			set
			{
				// Negative values are ignored, so the counter never drops below zero; reaching
				// zero calls UpdateState.
				if (value >= 0)
				{
					_updateReferenceCounter = value;

					if (_updateReferenceCounter == 0)
					{
						UpdateState();
					}
				}
			}
		}

		#endregion

	}
}
