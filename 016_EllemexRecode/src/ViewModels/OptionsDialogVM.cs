/*
 * Backs the WPF options dialog by copying the global settings in Locator.Options into a working
 * RecodeOptions instance, exposing that copy and lists built from it for binding, and copying it
 * back in SaveOptions. The lists cover warning toggles, devices, user-defined profiles,
 * processors, audio and subtitle languages, and media players. The constructor must create the
 * collections before InitOptions clears and fills them, and InitOptions must run before the
 * language handlers are registered, because both read Options. Profile import, copy and delete act
 * on JobStack.JobManager directly rather than on the working copy. Copy and delete set
 * _profileAndDeviceDirty, which ApplyPermanentChanges consumes to refresh the job view once.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.Win32;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Dialogs;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.SubOptions;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.Resources;
using Ellemex.Recode.Utilities;
using Ellemex.Framework.UXLibrary.Dialogs;

namespace Ellemex.Recode.ViewModels
{
	public sealed class OptionsDialogVM : ViewModelBase, IDefaultButtonFocus
	{
		/// <summary>
		/// Starts with an empty delegate, so raising the event never needs a null check, even with
		/// no subscribers.
		/// </summary>
		public event MoveFocusToDefaultButton MoveFocusToDefaultButtonEvent = delegate { };
		/// <summary>
		/// Ignores its own sender and args and always raises the event with this view model and
		/// EventArgs.Empty, so it can be hooked to any EventHandler-shaped source.
		/// </summary>
		public void FireMoveFocusToDefaultButtonEvent(object sender, EventArgs args)
		{
			MoveFocusToDefaultButtonEvent(this, EventArgs.Empty);
		}

		/// <summary>
		/// Defaults to false. The constructor sets it from the media browser path lookup, and
		/// LaunchWithMediaBrowser reads it.
		/// </summary>
		public static readonly DependencyProperty IsInstalledMediaBrowserProperty =
			DependencyProperty.Register("IsInstalledMediaBrowser", typeof(bool), typeof(OptionsDialogVM), new UIPropertyMetadata(false));

		/// <summary>
		/// Registered without a default value, so the collection is null until the constructor
		/// assigns it.
		/// </summary>
		public static readonly DependencyProperty CustomProfilesProperty =
			DependencyProperty.Register("CustomProfiles", typeof(ObservableCollection<ProfileListItemWithDeleteButton>), typeof(OptionsDialogVM));

		/// <summary>
		/// Holds lightweight name copies of the job manager's devices, not the devices themselves,
		/// so the combo box binds to data that this class rebuilds.
		/// </summary>
		public static readonly DependencyProperty AvailableDevicesProperty =
			DependencyProperty.Register("AvailableDevices", typeof(ObservableCollection<MiniRecodeDevice>), typeof(OptionsDialogVM));

		// Path properties
		public static readonly DependencyProperty DefaultTempPathProperty =
			DependencyProperty.Register("DefaultTempPath", typeof(string), typeof(OptionsDialogVM), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(DefaultTempPathPropertyChanged)));
		/// <summary>
		/// Every assignment through the property rebuilds CustomProfiles for the newly chosen
		/// device.
		/// </summary>
		private MiniRecodeDevice _selectedDeviceForCustomProfile;
		private ProfileListItemWithDeleteButton _selectedCustomProfile;
		/// <summary>
		/// Set when profiles or the whole options set change outside the working copy, and cleared
		/// by ApplyPermanentChanges after it refreshes the job presenter.
		/// </summary>
		private bool _profileAndDeviceDirty = false;
		/// <summary>
		/// Used as the owner of the profile editor and as the anchor for placing it.
		/// </summary>
		private Window _dialog;
		private OptionsPage _currentPage;		

		public OptionsDialogVM(Window dialog)
		{
			_dialog = dialog;
			// True when the path lookup returns a non-empty string.
			IsInstalledMediaBrowser = !string.IsNullOrEmpty(Utils.GetEllemexKwikMediaFullPath()) ? true : false;
			if (IsInstalledMediaBrowser)
			{
				// LaunchWithMediaBrowser is computed from IsInstalledMediaBrowser, so its binding
				// has to be told the value changed.
				ReportPropertyChanged("LaunchWithMediaBrowser");
			}
			
			// Restores the page that was showing when the options were last saved, since
			// SaveOptions writes CurrentPage back to this setting.
			CurrentPage = Locator.Options.Misc.DefOptionsPage;

			AvailableDevices = new ObservableCollection<MiniRecodeDevice>();
			CustomProfiles = new ObservableCollection<ProfileListItemWithDeleteButton>();
			Processors = new ObservableCollection<ProcessorInfo>();
			// Must follow the three assignments above, because InitOptions clears and refills
			// these collections.
			InitOptions();
			// Passes false because no handlers have been attached to the freshly copied lists yet.
			RegisterAudioListeItems(false);
			RegisterSubtitleLanguageListeItems(false);
		}

		/// <summary>
		/// Runs whenever a ProcessorInfo's IsEnabled value changes, and keeps the affinity mask in
		/// step with the checkboxes. For example, a mask of 0b0101 (CPU 0 and CPU 2) becomes 0b0001
		/// when CPU 2 is unchecked.
		/// </summary>
		private void OnAllProcessorsStateChanged(object sender, EventArgs e)
		{
			if (sender is ProcessorInfo)
			{
				ProcessorInfo pi = sender as ProcessorInfo;
				if (pi.IsEnabled)
				{
					Options.PerformanceOptions.ProcessorAffinityMask |= (uint)(1 << pi.Index);
				}
				else
				{
					// The handler only fires after a real change, so on the way to disabled the
					// bit is set and the XOR clears it.
					Options.PerformanceOptions.ProcessorAffinityMask ^= (uint)(1 << pi.Index);
				}

				// At least one processor must stay enabled. Unchecking the last one turns it back
				// on and restores its bit, and that re-check fires this handler again with the
				// same bit.
				if (0 == Options.PerformanceOptions.ProcessorAffinityMask)
				{
					pi.IsEnabled = true;
					Options.PerformanceOptions.ProcessorAffinityMask |= (uint)(1 << pi.Index);
				}
			}

			// AllProcessors is computed from the checkboxes, so its binding is refreshed after
			// every change.
			ReportPropertyChanged("AllProcessors");
		}

		/// <summary>
		/// This method opens the dialog to select the folder where recode should store temporary files
		/// </summary>
		private void BrowseForTempOutputPath()
		{
			string path = RecodePickerDialog.SelectFolder(Options.Pathes.TempPath);
			// An empty result means the picker was dismissed, and the current path is kept.
			if (!string.IsNullOrEmpty(path))
			{
				DefaultTempPath = path;
			}
		}

		/// <summary>
		/// This method opens the dialog to select audio languages for recode preset
		/// </summary>
		private void AddAudioLanguage()
		{
			DVDLanguageSelection languageDialog = new DVDLanguageSelection();
			// Passes the current list so the dialog opens with those languages already chosen.
			languageDialog.PreselectedStrings = Options.OutputOptions.ListOfPreselectedLanguagesForAudio;
			languageDialog.Owner = Application.Current.MainWindow;
			bool? res = languageDialog.ShowDialog();
			if (res.HasValue && res.Value)
			{
				// Replaces the whole list with the dialog's result, so the items it returns still
				// need delete handlers attached.
				Options.OutputOptions.ListOfPreselectedLanguagesForAudio = languageDialog.GetSelectionList();
				ReportPropertyChanged("ListOfPreselectedLanguagesForAudio");
				RegisterAudioListeItems(true);
			}
		}
		/// <summary>
		/// This method register event handlers for all items of RecodeOptions.OutputOptions.ListOfPreselectedLanguagesForAudio
		/// </summary>
		private void RegisterAudioListeItems(bool reset)
		{
			ObservableCollection<StringListItemWithDeleteButton> list = Options.OutputOptions.ListOfPreselectedLanguagesForAudio;

			if (reset)
			{
				foreach (StringListItemWithDeleteButton s in list)
				{
					s.DeleteSelectedItemEvent -= AudioLangListStateChanged;
				}
			}

			foreach (StringListItemWithDeleteButton s in list)
			{
				s.DeleteSelectedItemEvent += AudioLangListStateChanged;
			}
		}
		/// <summary>
		/// Reads through to Options on every get, so bindings see the new list after InitOptions
		/// replaces Options, once a change notice is raised.
		/// </summary>
		public ObservableCollection<StringListItemWithDeleteButton> ListOfPreselectedLanguagesForAudio
		{
			get { return Options.OutputOptions.ListOfPreselectedLanguagesForAudio; }
		}
		public ObservableCollection<StringListItemWithDeleteButton> ListOfPreselectedLanguagesForSubtitle
		{
			get
			{
				return Options.OutputOptions.ListOfPreselectedLanguagesForSubtitle;
			}
		}
		/// <summary>
		/// This method opens the dialog to select subtitle languages for recode preset
		/// </summary>
		private void AddSubtitleLanguage()
		{
			DVDLanguageSelection languageDialog = new DVDLanguageSelection();
			languageDialog.PreselectedStrings = Options.OutputOptions.ListOfPreselectedLanguagesForSubtitle;
			languageDialog.Owner = Application.Current.MainWindow;
			bool? res = languageDialog.ShowDialog();
			if (res.HasValue && res.Value)
			{
				// Replaces the list in the same way as the audio case, so the items it returns
				// still need delete handlers attached.
				Options.OutputOptions.ListOfPreselectedLanguagesForSubtitle = languageDialog.GetSelectionList();
				RegisterSubtitleLanguageListeItems(true);
				ReportPropertyChanged("ListOfPreselectedLanguagesForSubtitle");
			}
		}
		/// <summary>
		/// This method register event handlers for all items of RecodeOptions.OutputOptions.ListOfPreselectedLanguagesForSubtitle
		/// </summary>
		private void RegisterSubtitleLanguageListeItems(bool reset)
		{
			if (reset)
			{
				foreach (StringListItemWithDeleteButton s in Options.OutputOptions.ListOfPreselectedLanguagesForSubtitle)
				{
					s.DeleteSelectedItemEvent -= SubtitleLangListStateChanged;
				}
			}

			foreach (StringListItemWithDeleteButton s in Options.OutputOptions.ListOfPreselectedLanguagesForSubtitle)
			{
				s.DeleteSelectedItemEvent += SubtitleLangListStateChanged;
			}
		}

		/// <summary>
		/// This method opens a dialog to create a new custom profile.
		/// The open dialog will be the Recode custom profile settings dlg.
		/// The initial profile copied from Custom (the master custom profile) and saved under the wanted device.
		/// </summary>
		private void CreateCustomProfile()
		{
			if (null == SelectedDeviceForCustomProfile) return;

			RecodeDevice device = JobStack.JobManager.GetDeviceByName(SelectedDeviceForCustomProfile.Name);
			RecodeBaseProfile parentProfile = RecodeJobManager.MasterCustomProfile as RecodeBaseProfile;
			// parentProfile can be null
			RecodeBaseProfile newProfile = new RecodeBaseProfile();

			// All three are needed: the device the profile is saved under, the master profile to
			// copy from, and the new instance.
			if (device == null || parentProfile == null || newProfile == null) return;

			// Starts the new profile as a copy of the master custom profile and links it back
			// through ParentGUID. The dialog then edits that copy under the name "Custom".
			newProfile.CopyFrom(parentProfile, true, false);
			newProfile.ParentGUID = parentProfile.GUID;
			newProfile.ProfileName = "Custom";

			// The editor needs an encoder configured for this profile. When none can be created,
			// no dialog opens.
			IEncoder encoder = EncoderFactory.CreateEncoder(newProfile, 1);
			if (encoder != null)
			{
				EncoderFactory.SetEncoderProperties(encoder, newProfile, null, false);
				EditProfileDlg ppDlg = new EditProfileDlg(newProfile, device, encoder, MediaSourceType.File, null, false);

				if (ppDlg != null)
				{
					ppDlg.Owner = _dialog;
					ppDlg.WindowStartupLocation = WindowStartupLocation.Manual;
					// Offsets the editor 50 pixels, converted to device-independent units, from
					// the options dialog's top-left corner.
					ppDlg.Left = _dialog.Left + NativeMethods.ConvertPixelToDIU(50);
					ppDlg.Top = _dialog.Top + NativeMethods.ConvertPixelToDIU(50);
					IntPtr monitor = NativeMethods.MonitorFromWindow(new System.Windows.Interop.WindowInteropHelper(_dialog).Handle, NativeMethods.MONITOR_DEFAULTTONEAREST);
					if (monitor != IntPtr.Zero)
					{
						NativeMethods.MONITORINFO monitorInfo = new NativeMethods.MONITORINFO();
						NativeMethods.GetMonitorInfo(monitor, monitorInfo);
						// Clamps the editor into the monitor's work area. For example, with a work
						// area running from 0 to 1920, a width of 800 and a wanted Left of 1500,
						// Min(1920 - 800, 1500) gives 1120, and Max(0, 1120) keeps 1120.
						ppDlg.Left = Math.Max(NativeMethods.ConvertPixelToDIU(monitorInfo.rcWork.Left), Math.Min(NativeMethods.ConvertPixelToDIU(monitorInfo.rcWork.Right) - ppDlg.Width, ppDlg.Left));
						ppDlg.Top = Math.Max(NativeMethods.ConvertPixelToDIU(monitorInfo.rcWork.Top), Math.Min(NativeMethods.ConvertPixelToDIU(monitorInfo.rcWork.Bottom) - ppDlg.Height, ppDlg.Top));
					}
					ppDlg.ShowDialog();
					// Rebuilds the list whatever the dialog returned, so a profile saved from the
					// editor shows up at once.
					SetCustomProfiles();
				}
			}
		}

		/// <summary>
		/// This method opens a save dialog and exports the selected custom profile as xml.
		/// </summary>
		private void ExportCustomProfile()
		{
			if (null == SelectedCustomProfile || null == SelectedCustomProfile.Profile) return;

			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = StringLoader.Load("idsXmlFileExtension");
			dlg.FileName = SelectedCustomProfile.Profile.ProfileName;
			if (dlg.ShowDialog() == true)
			{
				// Wraps the profile node in RecodeBaseProfileUser and BaseProfiles elements, the
				// root name and path that DoImportCustomProfile looks for.
				XmlDoc xmlDoc = new XmlDoc(new XElement("RecodeBaseProfileUser", new XElement("BaseProfiles", SelectedCustomProfile.Profile.SaveToNode())));
				xmlDoc.Save(dlg.FileName, false);
			}
		}

		/// <summary>
		/// This method opens a dialog to import xml file that describes a profile and add it to the devices available profiles.
		/// </summary>
		private void ImportCustomProfile()
		{
			bool canceled = false;
			// The canceled flag separates a user who backed out, which shows nothing, from a real
			// failure, which shows the error box.
			bool success = DoImportCustomProfile(ref canceled);
			if (!canceled)
			{
				if (!success)
				{
					// The same localized string is used as both the text and the caption.
					RecodeMessageBox.Show(StringLoader.Load("idsFailedToImport"), StringLoader.Load("idsFailedToImport"), null);
				}
				else
				{
					SetCustomProfiles();
				}
			}
		}
		/// <summary>
		/// Returns true only when a profile was created. canceled is set only when the file dialog
		/// or the name prompt is dismissed. Every other early return is a failure with canceled
		/// left false, so the caller shows an error.
		/// </summary>
		private bool DoImportCustomProfile(ref bool canceled)
		{
			canceled = false;
			if (null == SelectedDeviceForCustomProfile) return false;

			RecodeDevice device = JobStack.JobManager.GetDeviceByName(SelectedDeviceForCustomProfile.Name);
			if (null == device) return false;

			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = StringLoader.Load("idsXmlFileExtension");
			if (dlg.ShowDialog() == true)
			{
				XmlDoc doc = new XmlDoc(dlg.FileName);
				// Rejects files that failed to load or whose root element is not
				// RecodeBaseProfileUser, the root that ExportCustomProfile writes.
				if (null == doc || !doc.IsLoaded || doc.Xml.Name != "RecodeBaseProfileUser") return false;

				// There might be multiple profiles in one xml file, but the xml that is created by Recode contains only one profile
				XElement profileElem = doc.GetElement("BaseProfiles/BaseProfile");
				if (null == profileElem) return false;

				RecodeBaseProfile profileToImport = new RecodeBaseProfile(profileElem);
				if (null == profileToImport || string.IsNullOrEmpty(profileToImport.ParentGUID)) return false; // each profile should have a parent

				// The imported profile must name a parent that exists in the job manager, because
				// the parent decides which media type the name prompt uses.
				RecodeBaseProfile parentProfile = JobStack.JobManager.GetProfileByGUID(profileToImport.ParentGUID);
				if (null == parentProfile) return false; // Parent should exist

				// Uses File when the parent supports file sources, and falls back to PhysicalDrive
				// otherwise.
				MediaSourceType mediaTypeToCreate = MediaSourceType.PhysicalDrive;
				if (parentProfile.SupportedMediaTypes.Contains(MediaSourceType.File))
				{
					mediaTypeToCreate = MediaSourceType.File;
				}
				string name = profileToImport.ProfileName;
				// The prompt may change both the name and the target device through the ref
				// arguments. Returning false means the user dismissed it.
				if (DeviceHelper.EnterProfileName(mediaTypeToCreate, ref name, ref device, false))
				{
					// NOTE: Use the custom name and parent from the device presentation, ignore whatever was written in the xml file.
					if (null != JobStack.JobManager.GetNewProfile(name, profileToImport, device))
					{
						// saving occures in the end of options handling
						return true;
					}
				}
				else
				{
					canceled = true;
				}
			}
			else
			{
				canceled = true;
			}
			return false;
		}

		/// <summary>
		/// This method opens a dialog that lets the user select one or more devices to copy the selected profile to.
		/// </summary>
		private void CustomProfileCopyToDevice()
		{
			// The command's can-execute check already requires a selection, and this repeats it
			// for direct calls.
			if (null != SelectedCustomProfile)
			{
				CopyCustomProfileDlg dlg = new CopyCustomProfileDlg();
				dlg.JobManager = JobStack.JobManager;
				dlg.CustomProfile = SelectedCustomProfile.Profile;
				dlg.Owner = Application.Current.MainWindow;

				if (dlg.ShowDialog() == true)
				{
					// A unique name creates and saves the copy at once. A taken name leads to the
					// warning and a rename prompt below.
					if (JobStack.JobManager.IsUniqueProfileName(dlg.NewProfileName))
					{
						RecodeBaseProfile copiedProfile = JobStack.JobManager.GetNewProfile(dlg.NewProfileName, SelectedCustomProfile.Profile, dlg.SelectedDevice);
						if (null != copiedProfile)
						{
							// Saves straight away, unlike import, and marks the profile set dirty
							// so ApplyPermanentChanges refreshes the job view.
							JobStack.JobManager.SaveProfiles();
							_profileAndDeviceDirty = true;
							SetCustomProfiles();
						}
					}
					else
					{
						RecodeMessageBox.ShowLocalized("idsDlgMessageEnterUniqueProfileName", "idsDlgCaptionProfileAlreadyExists", null);
						RecodeDevice deviceToStoreIn = dlg.SelectedDevice;
						RecodeBaseProfile parentProfile = JobStack.JobManager.GetProfileByGUID(SelectedCustomProfile.Profile.ParentGUID);
						if (null == parentProfile) return;

						// Media type rule as in DoImportCustomProfile: File when the parent
						// supports it, else PhysicalDrive.
						MediaSourceType mediaTypeToCreate = MediaSourceType.PhysicalDrive;
						if (parentProfile.SupportedMediaTypes.Contains(MediaSourceType.File))
						{
							mediaTypeToCreate = MediaSourceType.File;
						}

						string name = dlg.NewProfileName;
						// Starts the prompt with the name and device taken from the copy dialog.
						// The user may change both before the copy is created.
						if (DeviceHelper.EnterProfileName(mediaTypeToCreate, ref name, ref deviceToStoreIn, true))
						{
							RecodeBaseProfile copiedProfile = JobStack.JobManager.GetNewProfile(name, SelectedCustomProfile.Profile, deviceToStoreIn);
							if (null != copiedProfile)
							{
								JobStack.JobManager.SaveProfiles();
								_profileAndDeviceDirty = true;
								SetCustomProfiles();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the combobox items with the user defined profiles from the selected device.
		/// </summary>
		private void SetCustomProfiles()
		{
			// Clearing first means the list always shows just the current device's profiles, and
			// ends up empty when no device is selected.
			CustomProfiles.Clear();
			
			// Add each user profile to the combo box
			if (null != SelectedDeviceForCustomProfile)
			{
				// Looks up the full device by name in the job manager, because MiniRecodeDevice
				// only carries names.
				RecodeDevice device = AllDevices.FirstOrDefault(dev => dev.Name == SelectedDeviceForCustomProfile.Name);
				foreach (RecodeBaseProfile p in device.BaseProfiles)
				{
					if (p.IsUserDefined)
					{
						ProfileListItemWithDeleteButton itemData = new ProfileListItemWithDeleteButton();
						itemData.Profile = p;
						CustomProfiles.Add(itemData);
						// Each row's delete button goes through CustomProfileListStateChanged,
						// which asks for confirmation and checks whether the profile is in use.
						itemData.DeleteSelectedItemEvent += CustomProfileListStateChanged;

						// Selects the first user-defined profile added, so a device change also
						// resets the selection.
						if (CustomProfiles.Count == 1)
						{
							SelectedCustomProfile = itemData;	// this will force the update of all custom profile controls
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces the global options with fresh defaults straight away, not at save time, and
		/// then rebuilds the working copy from them.
		/// </summary>
		public void ResetOptions()
		{
			Locator.Options = new RecodeOptions();
			_profileAndDeviceDirty = true;
			InitOptions();
		}

		private void InitOptions()
		{
			// (Re)Set dialog vars
			Options = new RecodeOptions();
			// Options is a private copy. Edits made in the dialog reach Locator.Options only when
			// SaveOptions copies them back, so closing without saving drops them.
			Options.CopyFrom(Locator.Options);

			// Goes through the DefaultTempPath setter, which ignores empty values, so an empty
			// stored path leaves the previous value in place.
			DefaultTempPath = Locator.Options.Pathes.TempPath;

			// Create warning message list
			WarningMessageItems = new ObservableCollection<CheckboxTreeItemBase>();
			// The root node comes first. Each warning item below is parented to it and gets a
			// lambda that writes its value into the working copy's Warnings. SaveOptions calls
			// Save on every item before copying the options back.
			CheckboxTreeItemBase warningMessagesRootNode = new CheckboxTreeItemBase("idsWarningMessagesTitle", null);
			WarningMessageItems.Add(warningMessagesRootNode);
			WarningMessageItems.Add(new WarningMessageItem("idsWarnIfJobDeleted", Options.Warnings.QuietDeleteJob, new Action<bool>(v => { Options.Warnings.QuietDeleteJob = v; }), warningMessagesRootNode));
			WarningMessageItems.Add(new WarningMessageItem("idsWarnIfJobStopped", Options.Warnings.QuietStopJob, new Action<bool>(v => { Options.Warnings.QuietStopJob = v; }), warningMessagesRootNode));
			WarningMessageItems.Add(new WarningMessageItem("idsWarnIfJobInQueueWillBeRemoved", Options.Warnings.QuietRemoveJobInQueue, new Action<bool>(v => { Options.Warnings.QuietRemoveJobInQueue = v; }), warningMessagesRootNode));
			WarningMessageItems.Add(new WarningMessageItem("idsWarnIfNotFinishedJobWillBeRemoved", Options.Warnings.QuietRemoveJobInProgress, new Action<bool>(v => { Options.Warnings.QuietRemoveJobInProgress = v; }), warningMessagesRootNode));
			WarningMessageItems.Add(new WarningMessageItem("idsWarnIfJobCreationCancelled", Options.Warnings.QuietDiscardJob, new Action<bool>(v => { Options.Warnings.QuietDiscardJob = v; }), warningMessagesRootNode));
			WarningMessageItems.Add(new WarningMessageItem("idsWarnIfJobListCleared", Options.Warnings.QuietClearJobList, new Action<bool>(v => { Options.Warnings.QuietClearJobList = v; }), warningMessagesRootNode));
			WarningMessageItems.Add(new WarningMessageItem("idsWarnIfProfileChanged", Options.Warnings.QuietApplyProfileChange, new Action<bool>(v => { Options.Warnings.QuietApplyProfileChange = v; }), warningMessagesRootNode));
			WarningMessageItems.Add(new WarningMessageItem("idsWarnIfExtraStreamsRemoved", Options.Warnings.QuietRemoveExtraStreams, new Action<bool>(v => { Options.Warnings.QuietRemoveExtraStreams = v; }), warningMessagesRootNode));
			WarningMessageItems.Add(new WarningMessageItem("idsWarnIfIncompatibleSettings", Options.Warnings.QuietIncompatibleSettings, new Action<bool>(v => { Options.Warnings.QuietIncompatibleSettings = v; }), warningMessagesRootNode));
			WarningMessageItems.Add(new WarningMessageItem("idsShowProductAdvertisement", Options.Warnings.DoNotShowProductAdvertisement, new Action<bool>(v => { Options.Warnings.DoNotShowProductAdvertisement = v; }), warningMessagesRootNode));
			
			// Create device list
			AvailableDevices.Clear();
			foreach (RecodeDevice device in JobStack.JobManager.AllDevices)
			{
				// Devices with this one GUID are left out of the list.
				if(device.GUID != "E4A3F917-BF93-4E05-B411-ED529835FB39")
				{
					MiniRecodeDevice minidev = new MiniRecodeDevice();
					minidev.Name = device.Name;
					minidev.LocalizedName = device.LocalizedName;
					minidev.UserCreatedDevice = device.IsUserDefined;
					AvailableDevices.Add(minidev);
				}
			}

			if (!string.IsNullOrEmpty(Options.DevicesAndProfilesOptions.SelectedDevice))
			{
				// Matches by name and does not stop at the first hit, so with duplicate names the
				// last one wins. When nothing matches, the earlier selection is kept.
				foreach (MiniRecodeDevice device in AvailableDevices)
				{
					if (device.Name == Options.DevicesAndProfilesOptions.SelectedDevice)
					{
						SelectedDeviceForCustomProfile = device;
					}
				}
			}
			else
			{
				// Without a saved device, the first device in the list is selected.
				SelectedDeviceForCustomProfile = AvailableDevices[0];
			}
			// Each assignment above already rebuilt the profile list. This call covers the case
			// where no assignment happened.
			SetCustomProfiles();

			// CPU page
			if ((0 == (Options.PerformanceOptions.ProcessorAffinityMask & RecodeOptionsPerformance.MaxAffinityMask)) || 
				0 == Options.PerformanceOptions.ProcessorAffinityMask)
			{
				for (int i = 0; i < Environment.ProcessorCount; ++i)
				{
					long mask = 1L << i;
					Options.PerformanceOptions.ProcessorAffinityMask |= mask;
				}
			}
			if (0 == Options.PerformanceOptions.ProcessorAffinityMask)
			{
				Options.PerformanceOptions.ProcessorAffinityMask = RecodeOptionsPerformance.MaxAffinityMask;
			}
			
			Processors.Clear();
			for (int i = 0; i < Environment.ProcessorCount; ++i)
			{
				ProcessorInfo pi = new ProcessorInfo();
				pi.Name = "CPU " + i;
				pi.Index = i;
				// The shift is applied before the bitwise AND, so this tests bit i of the mask.
				pi.IsEnabled = (1 << i & Options.PerformanceOptions.ProcessorAffinityMask) != 0;

				// The listener is attached after IsEnabled gets its starting value, so building
				// the list does not run OnAllProcessorsStateChanged.
				System.ComponentModel.DependencyPropertyDescriptor dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ProcessorInfo.IsEnabledProperty, typeof(OptionsDialogVM));
				dpd.AddValueChanged(pi, OnAllProcessorsStateChanged);

				Processors.Add(pi);
			}

			// Runs before the media players are listed, after the rest of the working copy is
			// built.
			ReportAllPropertiesChanged();

			// Autoplay page
			AutoPlayers = new ObservableCollection<string>();
			{
				// Lists video autoplay handlers, with the localized default-player label passed
				// in.
				AutoPlayInfos infos = new AutoPlayInfos(AutoPlayType.Video, StringLoader.Load("idsDefaultPlayer"));
				int defaultPlayerIndex = 0;
				foreach (AutoPlayInfo player in infos.Players)
				{
					if (null != player)
					{
						string description = player.Description;
						AutoPlayers.Add(description);
						// The Ellemex player is the default entry. It also becomes the selected
						// player when none has been chosen yet.
						if (player.IsEllemexPlayer())
						{
							defaultPlayerIndex = AutoPlayers.Count - 1;
							if (string.IsNullOrEmpty(Options.GeneralOptions.SelectedMediaPlayer))
							{
								Options.GeneralOptions.SelectedMediaPlayer = description;
							}
						}
					}
				}

				// If no Ellemex player was found, index 0 is used. That is the first player
				// listed, as long as at least one exists.
				if (string.IsNullOrEmpty(Options.GeneralOptions.SelectedMediaPlayer) && AutoPlayers.Count > defaultPlayerIndex)
				{
					Options.GeneralOptions.SelectedMediaPlayer = AutoPlayers[defaultPlayerIndex];
				}

				Options.ReportPropertyChanged("");
			}
		}

		public ObservableCollection<CheckboxTreeItemBase> WarningMessageItems
		{
			get;
			private set;
		}

		/// <summary>
		/// Refreshes the job presenter at most once per batch of profile or device changes. The
		/// flag is cleared before the refresh.
		/// </summary>
		public void ApplyPermanentChanges()
		{
			if (_profileAndDeviceDirty)
			{
				_profileAndDeviceDirty = false;
				Locator.Instance.MasterVM.RefreshJobPresenter();
			}
		}

		public void SaveOptions()
		{
			// Copies the edited temp path into the working copy when it differs from what is
			// stored there.
			if (0 != DefaultTempPath.CompareTo(Options.Pathes.TempPath))
			{
				Options.Pathes.TempPath = DefaultTempPath;
			}

			foreach (CheckboxTreeItemBase item in WarningMessageItems)
			{
				item.Save();
			}

			if (null != SelectedDeviceForCustomProfile)
			{
				Options.DevicesAndProfilesOptions.SelectedDevice = SelectedDeviceForCustomProfile.Name;
			}

			// Stores the page that is open now, and the constructor reopens the dialog on it next
			// time.
			Options.Misc.DefOptionsPage = CurrentPage;

			// Only now do the edits reach the global options. They are then saved, and the CPU
			// settings are applied after the copy.
			Locator.Options.CopyFrom(Options);
			Locator.Options.Save();
			RecodeOptionsPerformance.ApplyCPUPerformanceValues();
		}

		/// <summary>
		/// Each command is created on first access and cached, so bindings keep the same instance.
		/// </summary>
		public ICommand BrowseTempPathCommand
		{
			get
			{
				if (_browseTempPathCommand == null)
				{
					_browseTempPathCommand = new RelayCommand((param) => BrowseForTempOutputPath());
				}
				return _browseTempPathCommand;
			}
		}

		public ICommand AddAudioLanguageCommand
		{
			get
			{
				if (_addAudioLanguageCommand == null)
				{
					_addAudioLanguageCommand = new RelayCommand((param) => AddAudioLanguage());
				}
				return _addAudioLanguageCommand;
			}
		}

		public ICommand AddSubTitleLanguageCommand
		{
			get
			{
				if (_addSubTitleLanguageCommand == null)
				{
					_addSubTitleLanguageCommand = new RelayCommand((param) => AddSubtitleLanguage());
				}
				return _addSubTitleLanguageCommand;
			}
		}

		public ICommand CustomProfileCopyToDeviceCommand
		{
			get
			{
				if (_customProfileCopyToDeviceCommand == null)
				{
					// Can run only while a custom profile is selected. The SelectedCustomProfile
					// setter re-queries this check.
					_customProfileCopyToDeviceCommand = new RelayCommand((param) => CustomProfileCopyToDevice(), (param) => null != SelectedCustomProfile);
				}
				return _customProfileCopyToDeviceCommand;
			}
		}

		public ICommand CustomProfileExportCommand
		{
			get
			{
				if (_customProfileExportCommand == null)
				{
					_customProfileExportCommand = new RelayCommand((param) => ExportCustomProfile(), (param) => null != SelectedCustomProfile);
				}
				return _customProfileExportCommand;
			}
		}

		public ICommand CreateCustomProfileCommand
		{
			get
			{
				if (_createCustomProfileCommand == null)
				{
					_createCustomProfileCommand = new RelayCommand((param) => CreateCustomProfile());
				}
				return _createCustomProfileCommand;
			}
		}

		public ICommand CustomProfileImportCommand
		{
			get
			{
				if (_customProfileImportCommand == null)
				{
					_customProfileImportCommand = new RelayCommand((param) => ImportCustomProfile());
				}
				return _customProfileImportCommand;
			}
		}

		/// <summary>
		/// Runs when an item's delete button is used, and removes that item from the working copy's
		/// audio list by its position.
		/// </summary>
		void AudioLangListStateChanged(object sender, System.EventArgs e)
		{
			if (sender is StringListItemWithDeleteButton)
			{
				StringListItemWithDeleteButton data = sender as StringListItemWithDeleteButton;
				if (null != data)
				{
					Options.OutputOptions.ListOfPreselectedLanguagesForAudio.RemoveAt(Options.OutputOptions.ListOfPreselectedLanguagesForAudio.IndexOf(data));
				}
			}
		}

		void SubtitleLangListStateChanged(object sender, System.EventArgs e)
		{
			if (sender is StringListItemWithDeleteButton)
			{
				StringListItemWithDeleteButton data = sender as StringListItemWithDeleteButton;
				if (null != data)
				{
					Options.OutputOptions.ListOfPreselectedLanguagesForSubtitle.RemoveAt(Options.OutputOptions.ListOfPreselectedLanguagesForSubtitle.IndexOf(data));
				}
			}
		}

		/// <summary>
		/// Deletion needs a current selection, and the profile to delete comes from the sender. A
		/// profile in use by a job is only reported, while any other is deleted from the job
		/// manager after confirmation and the profile set is marked dirty.
		/// </summary>
		private void CustomProfileListStateChanged(object sender, EventArgs e)
		{
			if (null != SelectedCustomProfile && sender is ProfileListItemWithDeleteButton)
			{
				ProfileListItemWithDeleteButton data = sender as ProfileListItemWithDeleteButton;
				if (null != data)
				{
					if (JobStack.IsProfileInUse(data.Profile))
					{
						string message = string.Format(StringLoader.Load("idsDlgDeleteCustomProfileOrDeviceInUse"), data.Profile.ProfileName);
						RecodeMessageBox.Show(message, StringLoader.Load("idsDlgDeleteCustomProfileInUseCaption"), null);
					}
					else
					{
						string message = string.Format(StringLoader.Load("idsDlgDeleteCustomProfileContent"), data.Profile.ProfileName);
						if (RecodeMessageBox.ShowOkCancel(message, StringLoader.Load("idsDlgDeleteCustomProfileTitle"), PredefinedButtonId.Ok, null))
						{
							JobStack.JobManager.DeleteProfile(data.Profile);
							CustomProfiles.RemoveAt(CustomProfiles.IndexOf(data));
							_profileAndDeviceDirty = true;
						}
					}
				}
			}
		}

		public OptionsPage CurrentPage
		{
			get { return _currentPage; }
			set
			{
				_currentPage = value;
				ReportPropertyChanged("CurrentPage");
			}
		}

		/// <summary>
		/// Get localised label for 'launch with mediabrowser' setting
		/// </summary>
		public string LaunchWithMediaBrowser
		{
			get
			{
				if (IsInstalledMediaBrowser)
				{
					return string.Format(StringLoader.Load("idsLaunchWithMediaBrowser"), StringLoader.Load("idsMediaBrowserSubTitle"));
				}
				return null;
			}
		}

		/// <summary>
		/// Reads true when no processor is disabled, which includes an empty list.
		/// </summary>
		public bool AllProcessors
		{
			get
			{
				return !Processors.Where(p => !p.IsEnabled).Any();
			}
			// Only true is acted on. Setting each IsEnabled to true runs
			// OnAllProcessorsStateChanged for every processor that changes, and that sets its bit.
			// Setting false does nothing.
			set
			{
				if (value && null != Processors)
				{
					foreach (ProcessorInfo pi in Processors)
					{
						pi.IsEnabled = true;
					}
				}
			}
		}

		/// <summary>
		/// Replaced on every InitOptions. Anything bound to the old instance needs the change
		/// notice that InitOptions raises.
		/// </summary>
		public RecodeOptions Options
		{
			get;
			set;
		}

		public MiniRecodeDevice SelectedDeviceForCustomProfile
		{
			get { return _selectedDeviceForCustomProfile; }
			set
			{
				_selectedDeviceForCustomProfile = value;
				SetCustomProfiles();
			}
		}

		/// <summary>
		/// The copy and export commands only exist once their properties have been read, so only
		/// those already created are asked to re-check whether they can run.
		/// </summary>
		public ProfileListItemWithDeleteButton SelectedCustomProfile
		{
			get { return _selectedCustomProfile; }
			set
			{
				_selectedCustomProfile = value;
				ReportPropertyChanged("CurrentPage");
				if (null != _customProfileCopyToDeviceCommand)
				{
					_customProfileCopyToDeviceCommand.RaiseCanExecuteChanged();
				}
				if (null != _customProfileExportCommand)
				{
					_customProfileExportCommand.RaiseCanExecuteChanged();
				}
			}
		}

		public string NewDeviceName
		{
			get;
			set;
		}

		public string SelectedDeviceForProfileCopyTo
		{
			get;
			set;
		}

		private RelayCommand _browseTempPathCommand;
		private RelayCommand _addAudioLanguageCommand;
		private RelayCommand _addSubTitleLanguageCommand;
		private RelayCommand _customProfileCopyToDeviceCommand;
		private RelayCommand _customProfileExportCommand;
		private RelayCommand _createCustomProfileCommand;
		private RelayCommand _customProfileImportCommand;

		#region Path Properties

		public ObservableCollection<string> AutoPlayers
		{
			get;
			set;
		}

		/// <summary>
		/// Empty or null values are ignored. A valid value is stored in the dependency property and
		/// also mirrored into the working copy's temp path.
		/// </summary>
		public string DefaultTempPath
		{
			get { return (string)GetValue(DefaultTempPathProperty); }
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					SetValue(DefaultTempPathProperty, value);
					Options.Pathes.TempPath = value;
				}
			}
		}

		/// <summary>
		/// A value set directly through SetValue skips the empty check in the setter. When the new
		/// value is empty, the old value is written back through the setter, which also puts it
		/// back into Options. If the old value was empty as well, the setter ignores it.
		/// </summary>
		private static void DefaultTempPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			OptionsDialogVM item = sender as OptionsDialogVM;
			if (string.IsNullOrEmpty(args.NewValue as string))
			{
				item.DefaultTempPath = args.OldValue as string;
			}
		}

		#endregion

		/// <summary>
		/// A live view of the job manager's devices, used by SetCustomProfiles to turn a
		/// MiniRecodeDevice back into its full device.
		/// </summary>
		public ObservableCollection<RecodeDevice> AllDevices
		{
			get { return JobStack.JobManager.AllDevices; }
		}

		public ObservableCollection<MiniRecodeDevice> AvailableDevices
		{
			get { return (ObservableCollection<MiniRecodeDevice>)GetValue(AvailableDevicesProperty); }
			set { SetValue(AvailableDevicesProperty, value); }
		}

		public ObservableCollection<ProfileListItemWithDeleteButton> CustomProfiles
		{
			get { return (ObservableCollection<ProfileListItemWithDeleteButton>)GetValue(CustomProfilesProperty); }
			set { SetValue(CustomProfilesProperty, value); }
		}

		/// <summary>
		/// The collection that contains aviable processors.
		/// </summary>
		public ObservableCollection<ProcessorInfo> Processors
		{
			get;
			set;
		}

		/// <summary>
		/// Property indicating if Ellemex Media Browser is installed
		/// </summary>
		public bool IsInstalledMediaBrowser
		{
			get { return (bool)GetValue(IsInstalledMediaBrowserProperty); }
			set { SetValue(IsInstalledMediaBrowserProperty, value); }
		}
	}
}
