/*
 * Runs an external motion-tracker process and keeps this dialog open while it runs. When the
 * process exits, its Exited handler goes to the UI thread, sets DialogResult true on a nonzero
 * exit code and closes the dialog. Closing the dialog while the tracker still runs detaches that
 * handler and asks the process to close its main window. Helpers report whether the tracker's
 * window is visible or the process has exited, and the button brings that window to the front.
 */
using System;
using System.Diagnostics;
using System.Windows;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
	public partial class MotionTrackingDlg
	{
		protected Process _mtProcess = null;

		public MotionTrackingDlg()
		{
			InitializeComponent();
			Owner = AppSolution.MainWindow;
		}

		/// <summary>
		/// Exited arrives off the UI thread, so the dialog work is posted to the dispatcher.
		/// </summary>
		public void OnExited(object sender, EventArgs e)
		{
			NVTrace.TraceOutput("MotionTracker.exe has exited");

			Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
				{
					Process process = sender as Process;

					if (process != null)
					{
						NVTrace.TraceOutput("MotionTracker.exe exit code = {0}", process.ExitCode);
						if (process.ExitCode != 0)
						{
							this.DialogResult = true;
						}
					}

					this.Close();
				}));
		}

		protected override void OnClosed(EventArgs e)
		{
			// The Exited handler is removed first so it cannot act on a closed dialog; then the
			// tracker is asked to close its main window.
			if (_mtProcess != null
				&& _mtProcess.HasExited == false)
			{
				_mtProcess.Exited -= OnExited;
				_mtProcess.CloseMainWindow();
			}

			base.OnClosed(e);
		}

		public void RunMotionTrackerApp(string motionTrackerPath, string configPath, string motionTrackProjectPath, bool newTracker)
		{
			ProcessStartInfo procStartInfo = new ProcessStartInfo(motionTrackerPath);

			// A new tracker gets only the option file; otherwise the existing project path is
			// passed as well.
			if (newTracker)
			{
				procStartInfo.Arguments = string.Format("-trackeroption:\"{0}\"", configPath);
			}
			else
			{
				procStartInfo.Arguments = string.Format("-trackeroption:\"{0}\" -opentracker:\"{1}\"", configPath, motionTrackProjectPath);
			}

			procStartInfo.WindowStyle = ProcessWindowStyle.Normal;

			_mtProcess = Process.Start(procStartInfo);
			// Process raises Exited only when EnableRaisingEvents is set.
			_mtProcess.EnableRaisingEvents = true;
			_mtProcess.Exited += OnExited;
		}

		public bool IsMotionTrackerShow()
		{
			if (_mtProcess == null)
			{
				return false;
			}

			if (_mtProcess.HasExited)
			{
				return false;
			}

			var handle = _mtProcess.MainWindowHandle;
			return NativeMethods.IsWindowVisible(_mtProcess.MainWindowHandle);
		}

		public bool IsMotionTrackerExited()
		{
			if (_mtProcess == null)
			{
				return true;
			}

			return _mtProcess.HasExited;
		}
	
		private void openMotionTrackerButton_Click(object sender, RoutedEventArgs e)
		{
			NativeMethods.SwitchToThisWindow(_mtProcess.MainWindowHandle, true);
		}
	}
}
