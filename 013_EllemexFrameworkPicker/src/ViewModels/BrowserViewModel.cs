/*
 * Drives the folder browser: it builds a folder tree rooted at the Desktop and tracks the current
 * folder and its path from the root. It also exposes cursor and new-folder-button state as
 * dependency properties. The constructor defers building the tree to an idle dispatcher callback,
 * which adds the Desktop node, makes it current and expands it. Setting CurrentFolder opens and
 * reveals the folder at once, but raises the CurrentFolder change only after a 400 ms timer. The
 * class's own handler for that change starts populating the folder and announces Path. Looking up
 * a folder by URI is left to subscribers of FindFolderBroadcast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Ellemex.Framework.Picker.DataLibrary;
using Ellemex.Framework.Picker.DataModel;
using System.Windows;
using System.Windows.Threading;
using Ellemex.Framework.Toolkit.TreeProvider;

namespace Ellemex.Framework.Picker.ViewModels
{
    public class BrowserViewModel : ViewModelBase, IPickerStopper
    {
        /// <summary>
        /// Holds the most recently constructed instance; the static WorkerCounterCallback uses it
        /// to reach a dispatcher and the Cursor property.
        /// </summary>
        private static BrowserViewModel _browser = null;

        #region Stop Event

        public event StopEventHandler StopEvent;

        /// <summary>
        /// Invokes subscribers synchronously and does nothing when there are none.
        /// </summary>
        public void OnStop()
        {
            if(StopEvent != null)
                StopEvent();
        }
        #endregion

        public INodeFilter Filter { get { return _filter; } set { _filter = value; } }
        private INodeFilter _filter = null;

        public BrowserViewModel()
        {
            // Replaces any instance stored earlier in _browser.
            _browser = this;
            this.ShowNewFolderButton = true;
            PropertyChanged += new PropertyChangedEventHandler(BrowserViewModel_PropertyChanged);
            // At ApplicationIdle priority the tree setup runs after pending input and layout work,
            // so the constructor returns before the shell call is made.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(delegate
            {
                IntPtr pidlDesktop = IntPtr.Zero;
                
                // If the Desktop item ID list cannot be obtained, the tree stays empty and
                // CurrentFolder stays null.
                if (NativeMethods.SHGetSpecialFolderLocation(IntPtr.Zero, NativeMethods.CSIDL.DESKTOP, out pidlDesktop) != NativeMethods.S_OK)
                    return;

                _fileSystemTree.Content.Add(
                                    CreateViewModelTree(new FileSystemFolderData("Desktop", new ItemIdentifierCollection(pidlDesktop), this)));
                // Setting CurrentFolder here opens the Desktop node and starts the delayed
                // notification that later triggers population.
                CurrentFolder = FileSystemTree[0];
                this.ExpandFolderAsync(FileSystemTree[0]);
            }));                
        }

        public void ExpandFolderAsync(FolderItemViewModel folder)
        {
            // Also queued at idle priority, so the expansion happens after any work already queued
            // ahead of it.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)delegate
            {
                folder.IsExpanded = true;
            });
        }
        /// <summary>
        /// Creates the view model tree of FolderItemViewModel using the IFile as a
        /// template. 
        /// </summary>
        private IList CreateViewModelTree(IFile fileData)
        {
            // Builds a root view model around the data; its FoldersTree list, not the view model
            // itself, is returned and added to the composite collection.
            FolderItemDataModel model = new FolderItemDataModel(fileData);
            FolderItemViewModel fivm = 
                new FolderItemViewModel(this, model);
            return fivm.FoldersTree;
        }

        private ObservableCompositeCollection<FolderItemViewModel> _fileSystemTree =
            new ObservableCompositeCollection<FolderItemViewModel>();
        /// <summary>
        /// A collection containing at least one node, which represents the Desktop folder.
        /// </summary>
        public IList<FolderItemViewModel> FileSystemTree
        {
            get { return _fileSystemTree; }
        }

        internal ListBox FolderTree { get; set; }

        #region Cursor

        public static readonly DependencyProperty CursorProperty =
            DependencyProperty.Register("Cursor", typeof(Cursor), typeof(BrowserViewModel), new UIPropertyMetadata(Cursors.Arrow));

        /// <summary>
        /// Counts outstanding workers; it is changed only inside dispatcher callbacks, so updates
        /// run one at a time on the dispatcher's thread.
        /// </summary>
        private static int s_WorkerCounter = 0;
        public static void WorkerCounterCallback(int Increment)
        {
            // Only +1 and -1 are accepted, so each start is balanced by exactly one finish.
            if (Increment != 1 && Increment != -1)
                throw new Exception("Invalid increment value");

            _browser.Dispatcher.BeginInvoke(new Action(delegate()
            {
                s_WorkerCounter += Increment;
                // For example, two starts followed by one finish leave the counter at 1, so the
                // busy cursor stays until the second finish.
                _browser.Cursor = s_WorkerCounter > 0 ? Cursors.AppStarting : Cursors.Arrow;
            }));
        }

        public Cursor Cursor
        {
            get { return (Cursor)GetValue(CursorProperty); }
            set { SetValue(CursorProperty, value); }
        }

        #endregion

        #region Path and CurrentFolder
        private IEnumerable<FolderItemViewModel> ReversePath
        {
            get
            {
                // Walks the Parent links from the current folder up to the root, yielding the
                // current folder first.
                FolderItemViewModel next = CurrentFolder;
                while (next != null)
                {
                    yield return next;
                    next = next.Parent;
                }
            }
        }
        public IEnumerable<FolderItemViewModel> Path
        {
            // For example, with Documents under Desktop as the current folder, ReversePath yields
            // Documents then Desktop, and Path yields Desktop then Documents; it is empty while
            // CurrentFolder is null.
            get { return ReversePath.Reverse(); }
        }

        private FolderItemViewModel _currentFolder = null;
        public FolderItemViewModel CurrentFolder
        {
            get { return _currentFolder; }
            set
            {
                // Assigning the folder that is already current does nothing and does not restart
                // the timer.
                if (_currentFolder != value)
                {
                    // This is a fail safe in case we're getting here without all the viewmodels being loaded
                    if (_currentFolder != null)
                        _currentFolder.IsOpen = false;

                    // With null, the path of the still-current folder is searched from the root
                    // for the first folder that is not expanded, and that folder becomes current;
                    // if every folder on the path is expanded, the old folder is kept.
                    if (value == null)
                    {
                        foreach (FolderItemViewModel folder in Path)
                        {
                            if (!folder.IsExpanded)
                            {
                                _currentFolder = folder;
                                break;
                            }
                        }
                    }
                    else
                        _currentFolder = value;

                    // Opening and revealing happen immediately; only the change notification is
                    // delayed.
                    _currentFolder.IsOpen = true;
                    _currentFolder.ShowInTree();
                    // Each change restarts the 400 ms timer, so several changes in quick
                    // succession end in a single CurrentFolder notification.
                    InitDelayedCurrentFolderChangedNotification();
                }
            }
        }

        private DispatcherTimer delayedTimer = null;

        private void InitDelayedCurrentFolderChangedNotification()
        {
            if (delayedTimer == null)
            {
                // The DispatcherTimer belongs to the calling thread's dispatcher, so its ticks run
                // on that thread.
                delayedTimer = new DispatcherTimer();
                delayedTimer.Tick += new EventHandler(delayedTimer_Tick);
            }
            delayedTimer.Interval = TimeSpan.FromMilliseconds(400);
            delayedTimer.Start();
        }

        void delayedTimer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer makes each burst of changes produce one notification instead of
            // one every 400 ms.
            if (delayedTimer != null)
                delayedTimer.Stop();

            // Raising this reaches BrowserViewModel_PropertyChanged, which starts population and
            // raises Path.
            DoRaisePropertyChanged("CurrentFolder");
        }

        private DispatcherTimer delayedTimer2 = null;
        private void InitDelayedCurrentFolderContentChangedNotification()
        {
            if (delayedTimer2 == null)
            {
                delayedTimer2 = new DispatcherTimer();
                delayedTimer2.Tick += new EventHandler(delayedTimer2_Tick);
            }
            delayedTimer2.Interval = TimeSpan.FromMilliseconds(200);
            delayedTimer2.Start();
        }

        void delayedTimer2_Tick(object sender, EventArgs e)
        {
            if (delayedTimer2 != null)
                delayedTimer2.Stop();
        }
        #endregion

        #region Eventhandlers
        void BrowserViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentFolder")
            {
                // Population starts here, after the delayed notification, not in the CurrentFolder
                // setter.
                if (CurrentFolder != null)
                    CurrentFolder.DataModel.BeginPopulate();
                // Path is derived from CurrentFolder, so bindings to Path must be told to refresh.
                DoRaisePropertyChanged("Path");
            }
        }
        #endregion

        internal void SelectFolder(FolderItemViewModel folder)
        {
            // FolderTree must be assigned before this is called.
            FolderTree.SelectedItem = folder;
            // The ListBox does not hand out the item container directly, so look it up
            ListBoxItem lvi = (ListBoxItem)FolderTree.ItemContainerGenerator.ContainerFromItem(folder);
            // The container is null when the item has no generated container, for example one
            // virtualized off screen; the selection is still set, but focus does not move.
            if(lvi != null)
                lvi.Focus();
        }

        #region Find folder
        internal bool IsPartOfPath(FolderItemViewModel value)
        {
            // Returns true when value is the current folder or any of its ancestors.
            foreach (FolderItemViewModel folder in ReversePath)
                if (folder == value)
                    return true;
            return false;
        }
               
        internal event EventHandler<FindFolderEventArgs> FindFolderBroadcast;
        internal FolderItemViewModel FindFolder(Uri uri, out string unmatchedPart)
        {
            unmatchedPart = String.Empty;
            FindFolderEventArgs args = new FindFolderEventArgs(uri);
            // Every subscriber gets the same args object and can fill in Folder and UnmatchedPart;
            // whatever the last handler leaves is returned, and with no subscribers both come back
            // null.
            if (FindFolderBroadcast != null)
                FindFolderBroadcast(this, args);
            unmatchedPart = args.UnmatchedPart;
            return args.Folder;
        }
        #endregion


        /// <summary>
        /// The initial uri to be used. 
        /// </summary>
        public Uri InitialUri { get; set; }

        /// <summary>
        /// Backed by a dependency property so it can be bound; the registered default is false, but
        /// the constructor sets it to true.
        /// </summary>
        public bool ShowNewFolderButton
        {
            get { return (bool)GetValue(ShowNewFolderButtonProperty); }
            set { SetValue(ShowNewFolderButtonProperty, value); }
        }

        public static readonly DependencyProperty ShowNewFolderButtonProperty =
            DependencyProperty.Register("ShowNewFolderButton", typeof(bool), typeof(BrowserViewModel));

    }
}
