using System;
using System.Windows;
using System.Windows.Threading;

using SelleVan.Common;
using static SelleVan.Editing.EditingSolution;

namespace SelleVan
{
	/// <summary>
	/// Starts, stops and re-times a periodic auto-save of the open project. The timer fires on a
	/// thread-pool thread, so the save itself is always marshalled to the UI dispatcher.
	/// </summary>
	public class ProjectAutoSaver
	{
		private System.Timers.Timer _autoSaveTimer;

		#region Public Methods

		// Starts the automatic save process
		public void Start(int interval)
		{
			// Are we already timing.
			if (_autoSaveTimer == null)
			{
				// Setup the timer.
				_autoSaveTimer = new System.Timers.Timer();
				_autoSaveTimer.Interval = interval;
				// Calling Start again while a timer exists does nothing, so this handler is
				// attached at most once per timer.
				_autoSaveTimer.Elapsed += AutoSaveTimer_Elapsed;
				_autoSaveTimer.Enabled = true;
				_autoSaveTimer.Start();
			}
		}

		// Kills the timer
		public void Stop()
		{
			// Is the timer set.
			if (_autoSaveTimer != null)
			{
				// Stop and dispose.
				_autoSaveTimer.Stop();
				// Stop must dispose and null the timer, so that a later Start builds a fresh one.
				_autoSaveTimer.Dispose();
				_autoSaveTimer = null;
			}
		}

		// Updates the intervals.
		public void UpdateInterval(int newInterval)
		{
			// Is the timer set.
			if (_autoSaveTimer != null)
			{
				// Update the timer.
				_autoSaveTimer.Interval = newInterval;
			}
		}

		/// <summary>
		/// Should be called everytime Project is saved to update the .nvexp path of
		/// last saved project
		/// </summary>
		/// <param name="docPathName"></param>
		public void NewProjectSaved(string docPathName, string autoSaveProject)
		{
			// Both paths and the configuration save go together, so that the next auto-save refers
			// to the project just saved.
			AppSolution.Configuration.Projects.LastAutoSavedProject = autoSaveProject;
			AppSolution.Configuration.Projects.DocPathNameForAutoSave = docPathName;
			AppSolution.Configuration.Save();
		}

		#endregion Public Methods

		#region Private Methods

		// Called when the auto-save timer triggers.
		private void AutoSaveTimer_Elapsed(object source, System.Timers.ElapsedEventArgs e)
		{
			// Save on the UI thread once the application is idle.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
			{
				// The save is skipped while a PowerPoint import runs or when the command handler
				// refuses an auto-save.
				if (!AMCMethods.ExpressFunc.IsImportingPPT() && AMCMethods.CommandHandler(AMCCommandId.CanAutoSaveProject, IntPtr.Zero, IntPtr.Zero))
				{
					// Store the title currently being edited first.
					if (MainWindow.GetCurrPage() == PageId.EditingPage)
					{
						// The open title is written back first, so that the auto-saved project
						// includes edits not yet stored.
						TitleLoadInfo titleInfo = new TitleLoadInfo();
						Manager.Saver.SaveTitle(Manager.CurrentTitleId, ref titleInfo);
						AMCMethods.ExpressFunc.SetTitleInfo(titleInfo, true);
					}
					if (!AMCMethods.CommandHandler(AMCCommandId.AutoSaveProject, IntPtr.Zero, IntPtr.Zero))
					{
						NVTrace.TraceOutput("AutoSaveProject failed.", new object[0]);
					}
				}
			}));
		}

		#endregion Private Methods
	}
}
