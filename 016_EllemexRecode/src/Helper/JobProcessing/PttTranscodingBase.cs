/*
 * Runs one transcoding job on its own worker thread, using a PTT transcoder object and a list of
 * items that subclasses supply. Start launches the thread and blocks until the worker signals,
 * through a monitor on a shared flag, that output paths are assigned or that it has ended early.
 * The worker checks the codec license, builds the target path, gives every item a unique output
 * file recorded in _addedFiles, and registers itself for target-file-error callbacks. It then
 * starts the transcoder and polls its progress every 500 ms, turning the job state into TaskState,
 * progress and error text, and may restart when asked. Stop, Pause and Resume act on the same
 * transcoder from other threads, and _isStopped tells the worker to report Aborted instead of
 * Failed or Completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Helper.GoogleAnalytics;
using Ellemex.Recode.Resources;
using Ellemex.Recode.ViewModels;
using Ellemex.Recode.Utilities;
using Ellemex.License;
using Ellemex.Recode.Helper.Logs;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Helper.SubOptions;
using Ellemex.Recode.JobManager;
using NMTTranscoderLib;
using Ellemex.Recode.CommonContracts.Encoding;

namespace Ellemex.Recode.Helper.JobProcessing
{
	/// <summary>
	/// This class and its descendants implement the transcoding based on the PTT library.
	/// </summary>
	public abstract class PttTranscodingBase : RecodeTask, INMTCallbackTargetFileError
	{
		/// <summary>
		/// Created in the constructor and started by Start; a Thread cannot be started twice, so
		/// each task object runs its transcoding once.
		/// </summary>
		private Thread _workerThread;
		/// <summary>
		/// Will be initialized in the inherited classes.
		/// </summary>
		protected INMTranscoder _transcoder;
		/// <summary>
		/// Set by Stop from another thread and read by the worker after StartTranscoder and when
		/// the job fails or finishes. It is reset in StartTranscoding before Start is released, so
		/// a Stop issued after Start returns is not lost.
		/// </summary>
		protected bool _isStopped = false;
		protected MediaContentJobVM _jobViewModel;
		/// <summary>
		/// Cached result of CanPauseTranscoder, refreshed only by the polling loop every 500 ms;
		/// the CanPause property returns this cached value.
		/// </summary>
		private bool _canPause;
		/// <summary>
		/// Output paths in the order the items were prepared. The first entry becomes the cleanup
		/// path on abort or failure and the metadata target for audio-only output.
		/// OnTargetFileError replaces entries in place, and the whole list becomes the job's
		/// ProducedFiles on success.
		/// </summary>
		protected List<string> _addedFiles = new List<string>();

		/// <summary>
		/// Used by the inherited classes to get the PTT items to transcode.
		/// </summary>
		/// <param name="pttRootConfigurator">Root (parent) configurator shared amongst the PTT items. 
		/// For DVD and BD rip it is set to the PTT configurator of the disc.</param>
		/// <returns>Collection of PTT items to transcode.</returns>
		protected abstract IEnumerable<IPttConfigurableItem> GetItemsForTranscoding(out INMTranscoderItemConfigurator pttRootConfigurator);

		/// <summary>
		/// Callback from the transcoder when it cannot write a target file. The result defaults to
		/// failing the job with an empty new name. It continues only when the file already exists
		/// and GetUniqueFilePath finds a free alternative path.
		/// </summary>
		public void OnTargetFileError(NMT_ErrorCode eErrorCode, string bstrSourceFile, string bstrCurrTargetFile, out NMT_TranscoderAction peAction, out string pbstrNewTargetFile)
		{
			pbstrNewTargetFile = string.Empty;
			peAction = NMT_TranscoderAction.NMT_TRANSCODER_ACTION_FAIL;

			if ((eErrorCode == NMT_ErrorCode.NMT_Err_File_Already_Exists) &&
				(DefaultPaths.GetUniqueFilePath(bstrCurrTargetFile, out pbstrNewTargetFile, 200)))
			{
				// Swapping the old path for the new one keeps ProducedFiles and the cleanup path
				// pointing at the file that is actually written. If the old path is not in the
				// list, the transcoder still continues but the list is left unchanged.
				int index = _addedFiles.IndexOf(bstrCurrTargetFile);
				if (index >= 0)
					_addedFiles[index] = pbstrNewTargetFile;
				peAction = NMT_TranscoderAction.NMT_TRANSCODER_ACTION_CONTINUE;
			}
		}

		/// <summary>
		/// Handshake between Start and the worker thread. The flag is set once output paths are
		/// assigned, and again in the finally block so that Start cannot wait forever when the
		/// worker returns early or throws.
		/// </summary>
		private object _transcoderCreatedSyncObject = new object();
		private bool _transcoderCreated;

		/// <summary>
		/// Only creates the thread here; nothing runs until Start is called.
		/// </summary>
		public PttTranscodingBase(double progressRange, MediaContentJobVM jobViewModel)
			: base(progressRange)
		{
			_workerThread = new Thread(StartTranscoding);
			Description = StringLoader.Load("idsEncodingTask");
			_jobViewModel = jobViewModel;
		}

		/// <summary>
		/// Example: TargetPath "C:\Out\" has no file name, so Title "Movie" is appended, and with
		/// container extension "mp4" the result is "C:\Out\Movie.mp4". "C:\Out\clip.MP4" matches
		/// the extension ignoring case and is returned unchanged. "C:\Out\clip." has an empty
		/// extension and becomes "C:\Out\clip.mp4". "C:\Out\clip.avi" becomes
		/// "C:\Out\clip.avi.mp4".
		/// </summary>
		protected virtual string GetTargetPath()
		{
			string path = _jobViewModel.Job.TargetPath;
			if (string.IsNullOrEmpty(System.IO.Path.GetFileName(path)))
				path = System.IO.Path.Combine(path, _jobViewModel.Title);
			if (string.Compare(System.IO.Path.GetExtension(path).TrimStart('.'), DeviceHelper.Ext(((ProfileAttribute<ContainerFormats>)_jobViewModel.CurrentBaseProfileInfo.ContainerID).ID), StringComparison.InvariantCultureIgnoreCase) == 0)
				return path;
			return path.TrimEnd('.') + "." + DeviceHelper.Ext(((ProfileAttribute<ContainerFormats>)_jobViewModel.CurrentBaseProfileInfo.ContainerID).ID);
		}

		protected virtual void PrepareItemsForTranscoding(IEnumerable<IPttConfigurableItem> items, string path)
		{
			// Count() enumerates the items once here and foreach enumerates them again below.
			bool multipleItems = items.Count() > 1;
			int itemNumber = 1;
			foreach (var item in items)
			{
				string itemPath = path;
				// With several items, each one gets a numbered suffix. For path "C:\Out\Movie.mp4"
				// and three items this gives Movie_1.mp4, Movie_2.mp4 and Movie_3.mp4. A single
				// item keeps the path as it is.
				if (multipleItems)
				{
					itemPath = DefaultPaths.AddTrailingSlash(System.IO.Path.GetDirectoryName(path)) +
						System.IO.Path.GetFileNameWithoutExtension(path) + "_" + itemNumber.ToString() + System.IO.Path.GetExtension(path);
					itemNumber++;
				}

				string uniquePath;
				// If no unique path is found, the item gets no entry in _addedFiles and its output
				// name is not set. An item whose options are null still gets its path recorded.
				if (DefaultPaths.GetUniqueFilePath(itemPath, out uniquePath, 200))
				{
					_addedFiles.Add(uniquePath);
					INMTranscoderOptions options = item.PttConfigurator.GetItemOptions();
					if (options != null)
						OptionsHelper.SetOutputFileName(options, uniquePath, false);
				}
			}
		}

		/// <summary>
		/// Common part for DVD, BD and file transcoding.
		/// Each ProcessInternal prepares its media input and then calls the PTT library to do the
		/// actual transcoding.
		/// </summary>
		protected virtual void StartTranscoding()
		{
			// Start time for the duration logged in automated runs. It is stored as a double and
			// cast back to int when the duration is computed.
			double tickCount = Environment.TickCount;
			// Asks Windows to keep the system from entering sleep while transcoding, when the user
			// option is on.
			if (Locator.Options.GeneralOptions.PreventSleepMode)
				NativeMethods.SetThreadExecutionState(NativeMethods.EXECUTION_STATE.ES_CONTINUOUS | NativeMethods.EXECUTION_STATE.ES_SYSTEM_REQUIRED);

			TaskState = TaskState.Running;
			// -1 means not registered for callbacks; the finally block unregisters only when a
			// real key was obtained.
			int registryKey = -1;
			INMTranscoderOptions transcoderOptions = null;

			try
			{
				// Cleared so that no earlier cleanup path survives. It is set again only when the
				// job aborts or fails.
				_jobViewModel.Job.CleanUpTargetPath = string.Empty;
				// A codec the license does not accept fails the task before any item or transcoder
				// work. The finally block still releases Start.
				if (!_jobViewModel.CodecsAcceptedByLicense(false))
				{
					Locator.Instance.SimpleLogger.WriteLine("== Target video or audio is not allowed by license!", true);
					this.ErrorMessage = StringLoader.Load("idsUnsupportedCodec");
					this.TaskState = TaskState.Failed;
					return;
				}
				string path = GetTargetPath();
				INMTranscoderItemConfigurator pttRootConfigurator;
				// The subclass returns the items and the shared root configurator; per the field
				// comment, it is also where _transcoder is set up.
				IEnumerable<IPttConfigurableItem> items = GetItemsForTranscoding(out pttRootConfigurator);
				PrepareItemsForTranscoding(items, path);
				_isStopped = false;

				// Wakes Start, which then returns to its caller while this thread carries on with
				// the folder setup and the transcoding.
				lock (_transcoderCreatedSyncObject)
				{
					_transcoderCreated = true;
					Monitor.Pulse(_transcoderCreatedSyncObject);
				}

				// The target folder is handed to the transcoder and created on disk.
				// CreateDirectory does nothing if the folder already exists.
				string destination = System.IO.Path.GetDirectoryName(path);
				TranscodeHelper.SetTargetFolder(_transcoder, destination);
				System.IO.Directory.CreateDirectory(destination);

				// Without a transcoder or a root configurator there is nothing to run, so the task
				// fails.
				if ((_transcoder == null) || (pttRootConfigurator == null))
				{
					this.TaskState = TaskState.Failed;
					return;
				}

				try
				{
					// Disc rips take options from the transcoder itself, other sources from the
					// root configurator. Registering this object there is what routes target-file
					// errors to OnTargetFileError. If registration throws, the job runs without
					// the callback and registryKey stays -1.
					transcoderOptions = (this is DVDRipTask || this is BdRipTask) ? _transcoder.GetTranscoderOptions() : pttRootConfigurator.GetItemOptions();
					if (transcoderOptions != null)
						registryKey = OptionsHelper.RegisterForCallbackRegistry(transcoderOptions, this);
				}
				catch (Exception)
				{
					// CreateRegistryKey unsupported
				}

				// The advertising session and the optical-drive lock stay held across every
				// attempt. The loop repeats only while StartAndWaitTranscoder returns true, which
				// happens when the session asks for a restart after a failure.
				using (AdvertisingSessionWrapper session = new AdvertisingSessionWrapper(EllemexAdverSessionMode.Transcoding))
				using (var automountLocker = new LockOpticalDrive(_jobViewModel.Job.MediaSourcePath))
				{
					while (StartAndWaitTranscoder(session))
						;
				}
			}
			catch (Exception e)
			{
				// Any exception escaping the steps above fails the task with the exception's
				// message.
				this.ErrorMessage = e.Message;
				this.TaskState = TaskState.Failed;
			}
			finally
			{
				// Runs on every exit path, including the license and null-transcoder returns and
				// exceptions. PulseAll makes sure Start never stays blocked.
				lock (_transcoderCreatedSyncObject)
				{
					_transcoderCreated = true;
					Monitor.PulseAll(_transcoderCreatedSyncObject);
				}

				// Automated runs log the source, profile, hardware mode and elapsed milliseconds.
				// Empty strings are used when the job or profile is missing.
				if (Locator.Instance.IsAutomatedRun)
				{
					int durationTime = Environment.TickCount - (int)tickCount;
					string sourcePath = string.Empty;
					string outputFormat = string.Empty;
					string hwMode = string.Empty;

					if (_jobViewModel != null && _jobViewModel.Job != null)
					{
						sourcePath = _jobViewModel.Job.MediaSourcePath;
						if (_jobViewModel.Job.BaseProfile != null)
						{
							outputFormat = _jobViewModel.Job.BaseProfile.ProfileName;
							hwMode = _jobViewModel.Job.BaseProfile.HardwareAcceleration.ToString();
						}
                    }
					Ellemex.Recode.Helper.Logs.AutomaticTestingToolLog.Instanse.AppendLog(sourcePath, outputFormat, hwMode, durationTime);
				}

				// Undoes the callback registration made before transcoding. Errors are ignored, as
				// they are for registration.
				if (registryKey != -1 && transcoderOptions != null)
				{
					try
					{
						OptionsHelper.UnregisterFromCallbackRegistry(transcoderOptions, registryKey);
					}
					catch
					{
						// CreateRegistryKey unsupported
					}
				}
			}
		}

		/// <summary>
		/// Gets the error message for given PTT transcoder progress. Returns an empty string if no error.
		/// </summary>
		public static string GetTranscoderError(INMTranscoderProgress progress)
		{
			// When child progresses exist, only the first child's error code is read. Several
			// codes share one message, unknown codes return the enum name, and NMT_Err_None
			// returns empty. Any exception also yields an empty string, so callers cannot tell "no
			// error" from "could not read".
			try
			{
				if (progress.GetChildProgressCount() > 0)
					progress = progress.GetChildProgress(0);

				NMT_ErrorCode errorCode = OptionsHelper.GetErrorCode(progress.GetProgressOptions());
				switch (errorCode)
				{
					case NMT_ErrorCode.NMT_Err_Cannot_Load_Encoder_Interface:
					case NMT_ErrorCode.NMT_Err_Cannot_Encode:
					    return StringLoader.Load("idsNMT_Error_BuildEncoderGraph");
					case NMT_ErrorCode.NMT_Err_Cannot_Query_Hardware_Encoder:
						return StringLoader.Load("idsNMT_Error_BuildEncoderGraph") + "\n" + StringLoader.Load("idsNMT_Error_BuildEncoderGraph_Supplement");
					case NMT_ErrorCode.NMT_Err_Cannot_Find_Audio_Stream:
					case NMT_ErrorCode.NMT_Err_Cannot_Find_Video_Stream:
					case NMT_ErrorCode.NMT_Err_File_Already_Exists:
					case NMT_ErrorCode.NMT_Err_Unexpected:
						return StringLoader.Load("idsNMT_Error_General");
					case NMT_ErrorCode.NMT_Err_Limitation:
						return StringLoader.Load("idsNMT_Error_LicenseLimitation");
					case NMT_ErrorCode.NMT_Err_MP3HD_Format_Limit:
						return StringLoader.Load("idsNMT_Error_Mp3HDFormatLimit") + "\n" + StringLoader.Load("idsNMT_Error_Mp3HDFormatLimit_Supplement");
					case NMT_ErrorCode.NMT_Err_Not_Enough_Space:
						return StringLoader.Load("idsNMT_Error_NotEnoughSpace") + "\n" + StringLoader.Load("idsNMT_Error_NotEnoughSpace_Supplement");
					case NMT_ErrorCode.NMT_Err_Not_Valid_CD:
						return StringLoader.Load("idsNMT_Error_NotValidCD") + "\n" + StringLoader.Load("idsNMT_Error_NotValidCD_Supplement");
					case NMT_ErrorCode.NMT_Err_Not_Valid_Driver:
						return StringLoader.Load("idsNMT_Error_NotValidDriver") + "\n" + StringLoader.Load("idsNMT_Error_NotValidDriver_Supplement");
					case NMT_ErrorCode.NMT_Err_Not_Valid_Profile:
						return StringLoader.Load("idsNMT_Error_NotValidProfile") + "\n" + StringLoader.Load("idsNMT_Error_NotValidProfile_Supplement");
					case NMT_ErrorCode.NMT_Err_Not_Valid_Source:
					case NMT_ErrorCode.NMT_Err_Not_Valid_Source_File:
						return StringLoader.Load("idsNMT_Error_NotValidSource");
					case NMT_ErrorCode.NMT_Err_Not_Valid_Target:
						return StringLoader.Load("idsNMT_Error_NotValidTarget") + "\n" + StringLoader.Load("idsNMT_Error_NotValidTarget_Supplement");
					case NMT_ErrorCode.NMT_Err_User_Abort:
						return StringLoader.Load("idsNMT_Error_UserAbort") + "\n" + StringLoader.Load("idsNMT_Error_UserAbort_Supplement");
					case NMT_ErrorCode.NMT_Err_Not_Enough_Resource:
						return StringLoader.Load("idsNMT_Error_InsufficientMemory") + "\n" + StringLoader.Load("idsNMT_Error_InsufficientMemory_Supplement");
					case NMT_ErrorCode.NMT_Err_None:
						return string.Empty;
					default:
						return errorCode.ToString();
				}
			}
			catch (Exception)
			{
				// ignore any error - return empty string
			}
			return string.Empty;
		}

		/// <summary>
		/// Starts PTT transcoder and waits till it aborts or finishes.
		/// </summary>
		/// <returns>true to restart PTT transcoder, false - to let it go.</returns>
		private bool StartAndWaitTranscoder(AdvertisingSessionWrapper session = null)
		{
			// Taken before starting so that the catch block below can read the error from it.
			var transcoderProgress = _transcoder.GetTranscoderProgress();
			
			if (_jobViewModel.Job != null)
			{
				// Analytics only; any exception here, such as from a missing profile or device, is
				// swallowed and skips the remaining events without affecting the transcoding.
				try
				{
					string primaryProfileName = _jobViewModel.Job.BaseProfile.ProfileName;
					string secondaryDevice = _jobViewModel.Job.Device.Name;
					// Disc sources (DVD, BD, PTO, CD): one event chain per target device. The
					// device chains are skipped for the "Audio only" profile, while the MPEG-4
					// chain has no such check.
					if (_jobViewModel.Job.MediaType == MediaSourceType.DVD || _jobViewModel.Job.MediaType == MediaSourceType.BD || _jobViewModel.Job.MediaType == MediaSourceType.PTO || _jobViewModel.Job.MediaType == MediaSourceType.CD)
					{
						if (string.Compare(primaryProfileName, "MPEG-4", StringComparison.CurrentCultureIgnoreCase) == 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Rip video disc to video file", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Rip video disc to MPEG-4", "Rip video disc to video file", "Global Output Settings screen");
						}
						if (string.Compare(secondaryDevice, "Tablet", StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(primaryProfileName, "Audio only", StringComparison.CurrentCultureIgnoreCase) != 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Rip video disc to video file", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Rip video disc to tablet", "Rip video disc to video file", "Global Output Settings screen");
							string valueEventLabel = string.Format("Rip video disc to tablet {0}", primaryProfileName);
							GAnalyticsHelper.Instance.TrackEvent("Level 3", valueEventLabel, "Rip video disc to tablet", "Global Output Settings screen");
						}
						if (string.Compare(secondaryDevice, "SmartPhone", StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(primaryProfileName, "Audio only", StringComparison.CurrentCultureIgnoreCase) != 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Rip video disc to video file", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Rip video disc to smartphone", "Rip video disc to video file", "Global Output Settings screen");
							string valueEventLabel = string.Format("Rip video disc to smartphone {0}", primaryProfileName);
							GAnalyticsHelper.Instance.TrackEvent("Level 3", valueEventLabel, "Rip video disc to smartphone", "Global Output Settings screen");
						}
						if (string.Compare(secondaryDevice, "Game console", StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(primaryProfileName, "Audio only", StringComparison.CurrentCultureIgnoreCase) != 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Rip video disc to video file", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Rip video disc to home entertainment", "Rip video disc to video file", "Global Output Settings screen");
							string valueEventLabel = string.Format("Rip video disc to home entertainment {0}", primaryProfileName);
							GAnalyticsHelper.Instance.TrackEvent("Level 3", valueEventLabel, "Rip video disc to home entertainment", "Global Output Settings screen");
						}
						if (string.Compare(secondaryDevice, "Audio player", StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(primaryProfileName, "Audio only", StringComparison.CurrentCultureIgnoreCase) != 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Rip video disc to video file", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Rip video disc to iPod", "Rip video disc to video file", "Global Output Settings screen");
							string valueEventLabel = string.Format("Rip video disc to iPod {0}", primaryProfileName);
							GAnalyticsHelper.Instance.TrackEvent("Level 3", valueEventLabel, "Rip video disc to iPod", "Global Output Settings screen");
						}
					}
					// Media-file sources use the same pattern with "Video for PC" added and "Audio
					// only" excluded.
					if (_jobViewModel.Job.MediaType == MediaSourceType.MediaFile)
					{
						if (string.Compare(secondaryDevice, "Video for PC", StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(primaryProfileName, "Audio only", StringComparison.CurrentCultureIgnoreCase) != 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Convert video file to", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Convert video file to file format", "Convert video file to", "Global Output Settings screen");
							string valueEventLabel = string.Format("Convert video file to {0}", primaryProfileName);
							GAnalyticsHelper.Instance.TrackEvent("Level 3", valueEventLabel, "Convert video file to file format", "Global Output Settings screen");
						}
						if (string.Compare(secondaryDevice, "Tablet", StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(primaryProfileName, "Audio only", StringComparison.CurrentCultureIgnoreCase) != 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Convert video file to", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Convert video file to tablet", "Convert video file to", "Global Output Settings screen");
							string valueEventLabel = string.Format("Convert video file to tablet {0}", primaryProfileName);
							GAnalyticsHelper.Instance.TrackEvent("Level 3", valueEventLabel, "Convert video file to tablet", "Global Output Settings screen");
						}
						if (string.Compare(secondaryDevice, "SmartPhone", StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(primaryProfileName, "Audio only", StringComparison.CurrentCultureIgnoreCase) != 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Convert video file to", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Convert video file to smartphone", "Convert video file to", "Global Output Settings screen");
							string valueEventLabel = string.Format("Convert video file to smartphone {0}", primaryProfileName);
							GAnalyticsHelper.Instance.TrackEvent("Level 3", valueEventLabel, "Convert video file to smartphone", "Global Output Settings screen");
						}
						if (string.Compare(secondaryDevice, "Game console", StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(primaryProfileName, "Audio only", StringComparison.CurrentCultureIgnoreCase) != 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Convert video file to", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Convert video file to home entertainment", "Convert video file to", "Global Output Settings screen");
							string valueEventLabel = string.Format("Convert video file to home entertainment {0}", primaryProfileName);
							GAnalyticsHelper.Instance.TrackEvent("Level 3", valueEventLabel, "Convert video file to home entertainment", "Global Output Settings screen");
						}
						if (string.Compare(secondaryDevice, "Audio player", StringComparison.CurrentCultureIgnoreCase) == 0 && string.Compare(primaryProfileName, "Audio only", StringComparison.CurrentCultureIgnoreCase) != 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Convert video file to", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Convert video file to iPod", "Convert video file to", "Global Output Settings screen");
							string valueEventLabel = string.Format("Convert video file to iPod {0}", primaryProfileName);
							GAnalyticsHelper.Instance.TrackEvent("Level 3", valueEventLabel, "Convert video file to iPod", "Global Output Settings screen");
						}
					}
					// Audio-file sources have no "Audio only" exclusion, and only "Audio for PC"
					// sends a third-level event.
					if (_jobViewModel.Job.MediaType == MediaSourceType.AudioFile)
					{
						if (string.Compare(secondaryDevice, "Audio for PC", StringComparison.CurrentCultureIgnoreCase) == 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Convert audio to", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Convert audio to file format", "Convert audio to", "Global Output Settings screen");
							string valueEventLabel = string.Format("Convert audio to file format {0}", primaryProfileName);
							GAnalyticsHelper.Instance.TrackEvent("Level 3", valueEventLabel, "Convert audio to file format", "Global Output Settings screen");
						}
						if (string.Compare(secondaryDevice, "Tablet", StringComparison.CurrentCultureIgnoreCase) == 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Convert audio to", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Convert audio to tablet", "Convert audio to", "Global Output Settings screen");
						}
						if (string.Compare(secondaryDevice, "SmartPhone", StringComparison.CurrentCultureIgnoreCase) == 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Convert audio to", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Convert audio to smartphone", "Convert audio to", "Global Output Settings screen");
						}
						if (string.Compare(secondaryDevice, "Game console", StringComparison.CurrentCultureIgnoreCase) == 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Convert audio to", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Convert audio to home entertainment", "Convert audio to", "Global Output Settings screen");
						}
						if (string.Compare(secondaryDevice, "Audio player", StringComparison.CurrentCultureIgnoreCase) == 0)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Convert audio to", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Convert audio to audio player", "Convert audio to", "Global Output Settings screen");
						}
					}
					// DVD-to-DVD rips report the target type. For a disc target, any fit size
					// other than DVD9 is reported as DVD 5.
					if (_jobViewModel.Job.MediaType == MediaSourceType.DVD && string.Compare(primaryProfileName, "DVD", StringComparison.CurrentCultureIgnoreCase) == 0)
					{
						TargetType targetType = ((ProfileAttribute<TargetType>)_jobViewModel.Job.BaseProfile.TargetTypeID).ID;
						if (targetType == TargetType.DVD)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Rip DVD to DVD", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Rip DVD to DVD disc", "Rip DVD to DVD", "Global Output Settings screen");
							OutputFitToTargetSize outputSize = ((ProfileAttribute<OutputFitToTargetSize>)_jobViewModel.Job.BaseProfile.OutputFitToTargetSizeID).ID;
							if (outputSize == OutputFitToTargetSize.DVD9)
							{
								GAnalyticsHelper.Instance.TrackEvent("Level 3", "Rip DVD to DVD 9", "Rip DVD to DVD disc", "Global Output Settings screen");
							}
							else
							{
								GAnalyticsHelper.Instance.TrackEvent("Level 3", "Rip DVD to DVD 5", "Rip DVD to DVD disc", "Global Output Settings screen");
							}
						}
						if (targetType == TargetType.VideoTS)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Rip DVD to DVD", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Rip DVD to hard drive structure", "Rip DVD to DVD", "Global Output Settings screen");
						}
						if (targetType == TargetType.ISO)
						{
							GAnalyticsHelper.Instance.TrackEvent("Level 1", "Rip DVD to DVD", "General", "Global Output Settings screen");
							GAnalyticsHelper.Instance.TrackEvent("Level 2", "Rip DVD to disc image", "Rip DVD to DVD", "Global Output Settings screen");
						}
					}
				}
				catch
				{
				}
			}
			try
			{
				// If Stop ran before the transcoder started, the flag is honoured by cancelling
				// right away. A start that throws fails the task and returns false, so no restart
				// happens.
				_transcoder.StartTranscoder();
				if (_isStopped)
					_transcoder.CancelTranscoder();
			}
			catch (Exception)
			{
				ErrorMessage = GetTranscoderError(transcoderProgress);
				this.TaskState = TaskState.Failed;
				return false;
			}

			// Local copy of the last reported pause ability, so that CanPause change notifications
			// fire only when the value actually flips.
			bool canPause = _canPause;
			Locator.Instance.SimpleLogger.WriteLine("  Transcoding started for job: " + 
				EncodingJobsLog.GetJobBriefInfo(_jobViewModel.Job), true);
			DateTime startTime = DateTime.Now;

			bool cpuPerformanceApplied = false;

			// Exits only on Aborted, Failed or Finished. Any other job state keeps the loop
			// polling.
			while (true)
			{
				Thread.Sleep(500);

				_canPause = _transcoder.CanPauseTranscoder();
				if (_canPause != canPause)
				{
					canPause = _canPause;
					ReportPropertyChanged("CanPause");
				}

				double progress = transcoderProgress.GetProgress();
				NMT_PROGRESS_JOBSTATE state = transcoderProgress.GetJobState();

				switch (state)
				{
					case NMT_PROGRESS_JOBSTATE.NMT_Progress_Running:
                        // CPU performance settings are applied once, on the first poll that shows
                        // progress above zero.
                        if (!cpuPerformanceApplied && progress > 0)
                        {
                            RecodeOptionsPerformance.ApplyCPUPerformanceValues();
                            cpuPerformanceApplied = true;
                        }
						TaskProgress = progress;
						break;
					// Marks only the first output file for cleanup and returns false so that no
					// restart happens.
					case NMT_PROGRESS_JOBSTATE.NMT_Progress_Aborted:
						Locator.Instance.SimpleLogger.WriteLine(string.Format("    Transcoding aborted at {0}%", progress), true);
						ReportChildItemsProgress(transcoderProgress);
						_jobViewModel.Job.CleanUpTargetPath = _addedFiles[0];
						this.TaskState = TaskState.Aborted;
						return false;
					// Cancels the transcoder, logs the elapsed time and per-item progress, and
					// reports Aborted instead of Failed if Stop was called.
					case NMT_PROGRESS_JOBSTATE.NMT_Progress_Failed:
						_transcoder.CancelTranscoder();
						Locator.Instance.SimpleLogger.WriteLine(string.Format("    Transcoding failed in {0} at {1}%", DateTime.Now.Subtract(startTime).ToString(), progress), true);
						ReportChildItemsProgress(transcoderProgress);
						string errorMessage = GetTranscoderError(transcoderProgress);
						TaskState _state = _isStopped ? TaskState.Aborted : TaskState.Failed;
						// Only a real failure with a session gets session messages.
						// RestartTranscoding returns true, and the outer loop then calls this
						// method again with the same output list. MissingLicense replaces the
						// error text with the unsupported-codec message.
						if (session != null && _state == TaskState.Failed)
						{
							DisplayMessagesResult result = session.DisplayMessages(string.Empty);
							
							if (result == DisplayMessagesResult.RestartTranscoding)
								return true;
							else if (result == DisplayMessagesResult.MissingLicense)
							{
								errorMessage = StringLoader.Load("idsUnsupportedCodec");
							}
						}
						_jobViewModel.Job.CleanUpTargetPath = _addedFiles[0];
						this.ErrorMessage = errorMessage;
						this.TaskState = _state;
						return false;
					// A copy of the output list becomes the job's produced files. For audio-only
					// output from a file source, the source metadata is written into the first
					// output file. Session messages are shown only when the job was not stopped.
					case NMT_PROGRESS_JOBSTATE.NMT_Progress_Finished:
						Locator.Instance.SimpleLogger.WriteLine("    Transcoding finished in " + DateTime.Now.Subtract(startTime).ToString(), true);
						_jobViewModel.Job.ProducedFiles = _addedFiles.ToArray();

						if(_jobViewModel.IsAudioOnlyProfile && _jobViewModel.MediaSource is PttFileMediaSource)
						{
							MetadataHelper.StoreFileMetaData(_addedFiles[0], (_jobViewModel.MediaSource as PttFileMediaSource).RetrievedMetaData);
						}

						if (session != null && !_isStopped)
							session.DisplayMessages(string.Empty);

						this.TaskState = _isStopped ? TaskState.Aborted : TaskState.Completed;
						return false;
				}
			}
		}

		/// <summary>
		/// Goes through child items and writes their progress into the log.
		/// </summary>
		private static void ReportChildItemsProgress(INMTranscoderProgress progress)
		{
			try
			{
				// A single child gives no per-item lines, and no children means the loop does not
				// run. Errors while reading progress are ignored so that logging cannot disturb
				// the failure handling.
				int count = progress.GetChildProgressCount();
				if (count == 1)
					return;	// no details for 1 item

				for (int i = 0; i < count; ++i)
				{
					INMTranscoderProgress childProgress = progress.GetChildProgress(i);
					Locator.Instance.SimpleLogger.WriteLine(string.Format("      Item{0} = {1}%", i , childProgress.GetProgress()), true);
				}
			}
			catch
			{
				// bypass any errors
			}
		}

		/// <summary>
		/// Blocks the caller until the worker sets _transcoderCreated. The while loop re-checks the
		/// flag after every wake-up, so a pulse that arrives before the wait begins is not missed.
		/// </summary>
		public override void Start()
		{
			_workerThread.Start();

			// wait till transcoder is created and started
			lock (_transcoderCreatedSyncObject)
			{
				while (!_transcoderCreated)
					Monitor.Wait(_transcoderCreatedSyncObject);
			}
		}

		/// <summary>
		/// May be called before a transcoder exists. The flag is then honoured after
		/// StartTranscoder, and on failure or finish it turns the result into Aborted.
		/// </summary>
		public override void Stop()
		{
			_isStopped = true;
			if (_transcoder != null)
			{
				_transcoder.CancelTranscoder();
			}
		}

		/// <summary>
		/// Pauses only when the transcoder reports it can, and sets Paused only in that case.
		/// </summary>
		public override void Pause()
		{
			if (_transcoder != null && _transcoder.CanPauseTranscoder())
			{
				_transcoder.PauseTranscoder();
				
				this.TaskState = TaskState.Paused;
			}
		}

		/// <summary>
		/// Returns the value cached by the polling loop, not a live query of the transcoder.
		/// </summary>
		public override bool CanPause
		{
			get
			{
				return _canPause;
			}
		}

		/// <summary>
		/// Sets Running whenever a transcoder exists, without checking whether the task was
		/// actually paused.
		/// </summary>
		public override void Resume()
		{
			if (_transcoder != null)
			{
				_transcoder.ResumeTranscoder();

				this.TaskState = TaskState.Running;
			}
		}
	}
}
