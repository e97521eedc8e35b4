using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Ellemex.Framework.Picker.DataLibrary;

namespace Ellemex.Framework.Picker.DataModel
{
	// this class MUST be thread-safe as it is referenced in a 
	// background thread and sends events to WPF UI as well

	public class FolderItemDataModel : FileItemDataModel
	{
		private static int threadsCount;

		private ObservableCollection<FileItemDataModel> _children = new ObservableCollection<FileItemDataModel>();
		private FolderItemState state;

        /// <summary>
        /// Initializes a new instance of this class with the given file data.
        /// </summary>
        /// <param name="fileData">The file data, which is supposed to be a folder.</param>
        /// <exception cref="System.ArgumentException">Thrown if fileData is not a folder.</exception>
        /// <see cref="FileItemDataModel.Create"/>
		public FolderItemDataModel(IFile fileData)
			: base(fileData)
		{
			if (!fileData.IsFolder)
				throw new ArgumentException("Folder data expected", "fileData");

			INotifyFileDataChanged dataChanged = fileData as INotifyFileDataChanged;
			if (dataChanged != null)
				dataChanged.DataChanged += new EventHandler<FileDataChangedEventArgs>(fileData_Changed);

			var fsData = fileData as FileSystemFolderData;
			if (fsData != null)
				_pidl = fsData.PIDL;
		}

		private void fileData_Changed(object sender, FileDataChangedEventArgs e)
		{
			try
			{
				switch (e.Reason)
				{
					case FileDataChangedReason.Renamed:

						Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
							{
								// If the old child is not found, index stays at Count and the new
								// item is appended. With 5 children it is inserted at 5.
								int index = _children.Count;
								try
								{
									// There was some nasty behavior with removing
									// the data object. The InvalidOperationException threw
									// from the Linq and the ::ReplaceShellData
									// replaces the old file data with the new one (!), so
									// inhibit further exceptions here.
									//
									FileItemDataModel dataModel = _children.First(item => item.Key == e.Key);
									index = _children.IndexOf(dataModel);
									_children.RemoveAt(index);
								}
								catch (InvalidOperationException x)
								{
									x.Assert();
								}

								if (e.NewObject != null)
									_children.Insert(index, FileItemDataModel.Create(e.NewObject));
								else
									Trace.Fail("Invalid argument");
							}));

						break;

					case FileDataChangedReason.Deleted:

						Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
							{
								try
								{
									_children.Remove(_children.First(item => item.Key == e.Key));
								}
								catch (InvalidOperationException)
								{
                                    // It may even not exist in our model...
                                    // This happens rarely.
								}
							}));

						break;

					case FileDataChangedReason.Added:

						Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
							{
								// While populating or invalid, additions are dropped.
								if (State == FolderItemState.Populating ||
									State == FolderItemState.Invalid)
								{
									Trace.Fail("Invalid state");
									return;
								}

								if (e.NewObject != null)
									_children.Add(FileItemDataModel.Create(e.NewObject));
							}));
						break;

					default:
						Trace.TraceError("Unintelligible notification!");
						break;
				}
			}
			catch (Exception x)
			{
				x.Assert();
				throw;
			}
		}

		/// <summary>
		/// Calls are removed in non-DEBUG builds.
		/// </summary>
		[Conditional("DEBUG")]
		private static void ChangePopulatingThreadsCount(int value)
		{
			threadsCount += value;
			Trace.TraceInformation("Active populating threads count {0}", threadsCount);
		}

		#region Public properties

        private readonly ItemIdentifierCollection _pidl;
		public ItemIdentifierCollection PIDL
		{
			get { return _pidl; }
		}

		/// <summary>
		/// Gets the children items.
		/// </summary>
		public ObservableCollection<FileItemDataModel> Children
		{
			get { return _children; }
		}

		public FolderItemState State
		{
			get { return state; }

			set
			{
				// The event is raised only on a real change. Setting the same state is silent.
				if (value != state)
				{
					state = value;
					DoRaisePropertyChanged("State");
				}
			}
		}

		#endregion

		#region Public methods

		public void BeginPopulate()
		{
			// A folder not populated yet (Invalid) or Ready starts populating. Calls in any other
			// state are ignored.
			if (State == FolderItemState.Invalid || State == FolderItemState.Ready)
			{
				State = FolderItemState.Populating;
				Thread t = new Thread(new ParameterizedThreadStart(PopulatingThreadRoutine));
				t.SetApartmentState(Data.WorkApartmentState);
				t.Start();
			}
		}

		public void Populate()
		{
			if (State == FolderItemState.Invalid || State == FolderItemState.Ready)
			{
				State = FolderItemState.Populating;
				Data.Populate(PopulateCallbackSynchronous);
				// Assigns the field, not the property, so no State change is raised for Ready.
				state = FolderItemState.Ready;
			}
		}

		public void AbortPopulating()
		{
			// Takes effect only at the next callback, after that batch has been added.
			State = FolderItemState.Aborted;
		}

		#endregion

		#region Private members

		private static System.Object _lock = new System.Object();

		private void AlterWorkers(int Increment)
		{
			ViewModels.BrowserViewModel.WorkerCounterCallback(Increment);
		}

		private void PopulatingThreadRoutine(object threadParam)
		{
            // The lock is static, so only one folder populates at a time across all instances.
            // Waiting threads are not counted as workers until they enter.
            lock (_lock)
			{
                try
                {
				    AlterWorkers(1);

				    Data.Populate(PopulateCallbackSynchronous);

				    // Ready is posted asynchronously. State can still read Populating for a while
				    // after Populate returns.
				    Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
				    {
					    State = FolderItemState.Ready;
				    }));
				}
                catch (ThreadAbortException)
                {
                    // swallow this exception
                }
                catch (Exception x)
                {
                    x.Assert();
                    throw;
                }
				finally
				{
					// Runs even after the abort, so the worker count is always restored.
					AlterWorkers(-1);
				}
			}
		}

		private void PopulateCallbackSynchronous(IEnumerable<IFile> files)
		{
            // Invoke blocks the worker until the UI thread has added the whole batch. The files
            // are enumerated on the UI thread.
            Dispatcher.Invoke(
                DispatcherPriority.ApplicationIdle,
				(Action)(() => 
			{
				foreach (IFile file in files)
					_children.Add(FileItemDataModel.Create(file));
			}));

			// Abort is checked only after the batch is added. The resulting ThreadAbortException
			// is swallowed in PopulatingThreadRoutine.
			if (State == FolderItemState.Aborted)
			{
				Thread.CurrentThread.Abort();
			}
		}

		#endregion
	}
}
