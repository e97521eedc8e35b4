/*
 * Lists optical drives as tasks in a CustomTaskListDlg<string> and keeps the list current as
 * devices arrive or leave. The media type only chooses between Blu-ray and DVD wording. On load,
 * the dialog fills the list and subscribes to DeviceDetector. If exactly one drive qualifies, it
 * selects that drive and closes at once; otherwise a bold no-disc text shows only while the list
 * is empty. Tasks stay sorted by their Title, which is the drive's root name, and the device
 * handlers are removed on unload.
 */
using System;
using System.Linq;
using System.Windows;
using System.IO;
using AppFormatCOM.Interop;
using System.Windows.Controls;
using Ellemex.Recode.Utilities;
using Ellemex.Recode.Resources;
using Ellemex.Recode.ViewModels;
using Ellemex.Recode.Helper;
using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.Dialogs
{
    public class SelectOpticalDiscDlg : CustomTaskListDlg<string>
    {
        TaskListVM _taskListVM;
        /// <summary>
        /// A major version below 6 counts as Windows XP; only then are drives that are not ready
        /// probed for an application format.
        /// </summary>
        protected static bool IsWindowsXP = Environment.OSVersion.Version.Major < 6;

        public SelectOpticalDiscDlg(MediaSourceType mediaType = MediaSourceType.Disc)
            : base(string.Empty)
        {
            TextBlock noDiscTextBlock = new TextBlock();
            noDiscTextBlock.Text = StringLoader.Load("idsNoDiscInDrive");
            noDiscTextBlock.FontWeight = FontWeights.Bold;
            noDiscTextBlock.Margin = new Thickness(0, 10, 0, 30);
            // The no-disc text sits in AlternativeContentGrid, whose visibility is set afterwards
            // so it shows only when no task exists.
            AlternativeContentGrid.Children.Add(noDiscTextBlock);

            // This field is null if the base has not set a TaskListVM as DataContext, and every
            // later Tasks access relies on it.
            _taskListVM = DataContext as TaskListVM;
           
            switch(mediaType)
            {
                case MediaSourceType.BluRay:
                case MediaSourceType.BluRayVideo:
                case MediaSourceType.POL:
                    txtHeader.Text = StringLoader.Load("idsImportBDTooltip");
                    Title = StringLoader.Load("idsImportBD");
                    break;

                default:
                    txtHeader.Text = StringLoader.Load("idsImportDVDTooltip");
                    Title = StringLoader.Load("idsImportDVD"); 
                    break;
            }

            Loaded += (sender, e) =>
            {
                AddDrives();
                DeviceDetector.DeviceArrived += HandleDeviceArrived;
                DeviceDetector.DeviceRemoved += HandleDeviceRemoved;
                // With exactly one drive, the dialog selects it and closes without user input. For
                // example, a machine with one DVD drive holding a disc never shows the list.
                if( _taskListVM.Tasks.Count == 1 )
                {
                    SelectedTask = _taskListVM.Tasks.FirstOrDefault();
                    Close();
                }
                else
                {
                    AlternativeContentGrid.Visibility = _taskListVM.Tasks.Any() ? Visibility.Collapsed: Visibility.Visible;
                }
            };

            Unloaded +=
                (sender, e) =>
                {
                    DeviceDetector.DeviceArrived -= HandleDeviceArrived;
                    DeviceDetector.DeviceRemoved -= HandleDeviceRemoved;
                };
        }

        void AddDrives()
        {
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            foreach (DriveInfo d in allDrives)
            {
                AddTaskForDrive(d);
            }
        }

        /// <summary>
        /// Only CD-ROM drives are considered. A ready drive uses its volume label as the second
        /// text. On XP, a drive that is not ready is probed and kept, labelled as unknown, only
        /// when the detector reports AT_PSX, AT_PS2 or AT_NoApp. Any other drive that is not ready,
        /// and any exception while reading the drive, skips it.
        /// </summary>
        void AddTaskForDrive(DriveInfo drive)
        {
            if (drive.DriveType == DriveType.CDRom)
            {
                string title = string.Empty;

                try
                {
                    if (drive.IsReady)
                    {
                        title = drive.VolumeLabel;
                    }
                    else if (IsWindowsXP)
                    {
                        AppFormatDetectorClass detector = new AppFormatDetectorClass();
                        IAppFormat format = detector.Detect(drive.RootDirectory.FullName);

                        if (format.ApplicationType == AppTypes.AT_PSX || format.ApplicationType == AppTypes.AT_PS2 || format.ApplicationType == AppTypes.AT_NoApp)
                        {
                            title = StringLoader.Load("idsUnknown");
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                    return;
                }

                System.Drawing.Icon icon = Utils.GetIcon(drive.Name);

                // Finds the insertion point that keeps tasks ordered by string.Compare on the
                // name, and returns without adding if a task with the same name already exists.
                // For example, with tasks D:\ and F:\, drive E:\ compares greater than D:\ (index
                // becomes 1), then less than F:\, so it is inserted at index 1.
                int index = 0;
                foreach (var task in _taskListVM.Tasks)
                {
                    int compareResult = string.Compare(drive.Name, task.Title);
                    if (compareResult == 0)
                    {
                        return;
                    }
                    if (compareResult < 0)
                    {
                        break;
                    }

                    index++;
                }

                AddTask(drive.Name, title, drive.Name, BitmapUtils.BitmapToBitmapImage(icon.ToBitmap()), index);
            }
        }

        private void HandleDeviceArrived(object sender, DeviceDetectorEventArgs e)
        {
            // e.Path must equal the drive's root name exactly for the drive to be found.
            // AddTaskForDrive still applies its drive-type, readiness and duplicate checks.
            var matchingDrives = DriveInfo.GetDrives().Where(i => i.Name == e.Path);


            if (matchingDrives.Any())
            {
                AddTaskForDrive(matchingDrives.FirstOrDefault());
                AlternativeContentGrid.Visibility = _taskListVM.Tasks.Any() ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void HandleDeviceRemoved(object sender, DeviceDetectorEventArgs e)
        {
            // Removes the first task whose Title equals the removed device path, then updates the
            // no-disc text.
            var desiredTask = _taskListVM.Tasks.Where(i => i.Title == e.Path);
            if (desiredTask.Any())
            {
                _taskListVM.Tasks.Remove(desiredTask.FirstOrDefault());
                AlternativeContentGrid.Visibility = _taskListVM.Tasks.Any() ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
