/*
 * Represents a shell folder, identified by an item ID list, and fills a picker with its children.
 * Populate binds the folder through the desktop shell folder and enumerates its folders and
 * non-folders, hidden ones included. It turns each accepted child into a file or folder entry with
 * a display name and small icons, and adds it to a FileCache built on the caller's callback.
 * Populate also starts a FileSystemWatcher on a background thread, which reports created, deleted
 * and renamed children through DataChanged. A lock-guarded stop flag lets the stopper's event or
 * Dispose end a running scan between items and tear down the watcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Ellemex.Framework.Toolkit;
using System.Runtime.InteropServices;
using Ellemex.Framework.Picker.DataLibrary;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using System.ComponentModel;
using System.Security.Permissions;

namespace Ellemex.Framework.Picker.DataModel
{
    [SecurityPermission(SecurityAction.LinkDemand)]
    [SecurityPermission(SecurityAction.InheritanceDemand)]
    public class FileSystemFolderData : FileSystemFileData, INotifyFileDataChanged
    {

        /// <summary>
        /// The returned list is freed when this instance is disposed.
        /// </summary>
        public ItemIdentifierCollection PIDL { get { return _pidl; } }

        /// <summary>
        /// The first constructor leaves this default list in place; CreateShellFolder uses the
        /// desktop folder itself whenever the list's pointer counts as empty.
        /// </summary>
        private ItemIdentifierCollection _pidl = new ItemIdentifierCollection();
        /// <summary>
        /// Read and written only through ShallScanningStop, so the stopper's thread and the
        /// scanning thread go through the same lock.
        /// </summary>
        private bool bShallScanningStop = false;

        private object lockStopScanning = new object();
        /// <summary>
        /// Serializes Populate calls on the same instance.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Guards creation and disposal of fileSystemWatcher, which happen on different threads.
        /// </summary>
        private object lockFileSystemWatcher = new object();

        /// <summary>
        /// Created on a background thread by StartWatching and disposed by StopWatching; null
        /// whenever no watch is active.
        /// </summary>
        private System.IO.FileSystemWatcher fileSystemWatcher;

        internal FileSystemFolderData(string displayName, IPickerStopper stopper)
            : base(displayName)
        {
            Stopper = stopper;
        }

        /// <summary>
        /// The base Uri is built from the ID list as a folder path, so it ends with a separator.
        /// </summary>
        internal FileSystemFolderData(string displayName, ItemIdentifierCollection pidl, IPickerStopper stopper)
            : base(displayName, RetrieveUri(pidl, true))
        {
            Stopper = stopper;
            _pidl = pidl;
            if (Uri != null)
            {
                // Derives the file-system name from the last Uri segment: for C:\Data\My Docs\ the
                // segment "My%20Docs/" is trimmed to "My%20Docs" and unescaped to "My Docs". When
                // the shell's display name differs from this, Key takes the file-system name
                // instead.
                string compareKey = Uri.Segments.Last().TrimEnd(Path.AltDirectorySeparatorChar.ToString().ToCharArray());
                compareKey = Uri.UnescapeDataString(compareKey);
                if (compareKey != displayName) Key = compareKey;
            }
        }

        /// <summary>
        /// Called from the stopper's StopEvent and from Dispose. ScanFolder sees the flag before
        /// its next item, and the watcher stops reporting changes.
        /// </summary>
        private void ForceStop()
        {
            ShallScanningStop = true;
            StopWatching();
        }

        /// <summary>
        /// Stops scanning and watching before the ID list is freed, then detaches from the stopper
        /// so its later StopEvent no longer reaches this instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Logger.Debug(1d);
            ForceStop();
            if (_pidl != null)
            {
                _pidl.Free();
            }
            Stopper = null;
            base.Dispose(disposing);
            Logger.Debug(2d);
        }

        private bool ShallScanningStop
        {
            get
            {
                bool result;
                lock (lockStopScanning)
                {
                    result = bShallScanningStop;
                }
                return result;
            }
            set
            {
                lock (lockStopScanning)
                {
                    bShallScanningStop = value;
                }
            }
        }


        public override bool IsFolder
        {
            get { return true; }
        }

        /// <summary>
        /// Takes over the enumerator pointer from Populate and releases it when done. Each child ID
        /// list returned by Next is relative to this folder. It is combined with _pidl into an
        /// absolute list for SHGetFileInfo and RetrieveUri, then freed after the child is handled.
        /// </summary>
        private void ScanFolder(PopulateCallback callback, IntPtr itemsEnumPtr,
                                IShellFolder shellFolder)
        {
            using (FileCache cache = new FileCache(callback))
            {
                // The runtime wrapper holds its own reference, so the raw reference handed out by
                // EnumObjects is released right away.
                IEnumIDList itemsEnum = (IEnumIDList)Marshal.GetTypedObjectForIUnknown(itemsEnumPtr,
                                                                                       typeof(IEnumIDList));
                Marshal.Release(itemsEnumPtr);

                // One STRRET buffer is allocated for the whole scan and reused for every item.
                IntPtr strPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(NativeMethods.STRRET)));

                try
                {
                    if (itemsEnum != null)
                    {
                        int celtFetched;
                        IntPtr rgelt;
                        // The loop ends as soon as Next returns anything other than S_OK, such as
                        // at the end of the list, or fetches no item.
                        while (itemsEnum.Next(1, out rgelt, out celtFetched) == NativeMethods.S_OK &&
                               celtFetched == 1)
                        {
                            // A stop request ends the scan before this item is processed.
                            if (ShallScanningStop) break;

                            try
                            {
                                // Clears the first field of the reused STRRET, its type tag,
                                // before the next display-name call fills it.
                                Marshal.WriteInt32(strPtr, 0, 0);

                                // These flags are both input and output: GetAttributesOf clears
                                // the requested attributes that the item does not have.
                                NativeMethods.SFGAO flags = NativeMethods.SFGAO.CANMONIKER |
                                                            NativeMethods.SFGAO.FILESYSANCESTOR |
                                                            NativeMethods.SFGAO.FILESYSTEM |
                                                            NativeMethods.SFGAO.FOLDER;

                                // If the attribute query fails, the item is skipped and only its
                                // relative ID list is freed.
                                int hr = shellFolder.GetAttributesOf(1, new IntPtr[] { rgelt }, ref flags);
                                if (hr == NativeMethods.S_OK)
                                {
                                    bool bCanMoniker = ((flags & NativeMethods.SFGAO.CANMONIKER) != 0);
                                    bool bFileSystem = ((flags & NativeMethods.SFGAO.FILESYSTEM) != 0);
                                    bool bFolder = ((flags & NativeMethods.SFGAO.FOLDER) != 0);

                                    ItemIdentifierCollection pidlComb = new ItemIdentifierCollection(ItemIdentifierCollection.ILCombine(_pidl.Ptr, rgelt));

                                    NativeMethods.SHFILEINFO sfi = new NativeMethods.SHFILEINFO();

                                    // Returns the system image list handle and fills sfi with the
                                    // display name and icon index used below.
                                    IntPtr hImg = NativeMethods.SHGetFileInfo(pidlComb.Ptr, NativeMethods.FILE_ATTRIBUTE.NORMAL, ref sfi,
                                                                              Marshal.SizeOf(sfi),
                                                                              NativeMethods.SHGFI.DISPLAYNAME | NativeMethods.SHGFI.PIDL | NativeMethods.SHGFI.SMALLICON | NativeMethods.SHGFI.SYSICONINDEX);

                                    FileSystemFileData data = null;
                                    // Non-folders, and folders that report CANMONIKER, become
                                    // plain file entries. Folders that report only FILESYSANCESTOR
                                    // become nested folder entries, and all other items are
                                    // dropped.
                                    if (!bFolder || bCanMoniker)
                                    {
                                        string strDisplayName = null;

                                        // File system items ask for the in-folder parsing name,
                                        // which keeps the file extension. Other items ask for the
                                        // normal display name.
                                        hr = shellFolder.GetDisplayNameOf(rgelt, NativeMethods.SHGNO.NORMAL | (bFileSystem ? NativeMethods.SHGNO.INFOLDER | NativeMethods.SHGNO.FORPARSING : 0x00), strPtr);
                                        // If either call fails, strDisplayName stays null and the
                                        // name from SHGetFileInfo is used instead.
                                        if (hr == NativeMethods.S_OK)
                                        {
                                            StringBuilder curStr = new StringBuilder(NativeMethods.MAX_PATH);
                                            hr = NativeMethods.StrRetToBuf(strPtr, rgelt, curStr, NativeMethods.MAX_PATH);
                                            if (hr == NativeMethods.S_OK)
                                            {
                                                strDisplayName = curStr.ToString();
                                            }
                                        }

                                        data = new FileSystemFileData(strDisplayName ?? sfi.szDisplayName, RetrieveUri(pidlComb, false));
                                    }
                                    else if ((flags & NativeMethods.SFGAO.FILESYSANCESTOR) == NativeMethods.SFGAO.FILESYSANCESTOR)
                                    {
                                        // The nested folder takes ownership of pidlComb and shares
                                        // this folder's stopper, so one stop request reaches it as
                                        // well.
                                        data = new FileSystemFolderData(sfi.szDisplayName, pidlComb, _stopper);
                                    }

                                    if (data != null)
                                    {
                                        // Both icons come from the same system image list, looked
                                        // up through IconCache by index.
                                        data.SmallIcon = IconCache.GetIcon(hImg, sfi.iIcon);

                                        /* Assume Open Image has the same Index Value as the Default Image */
                                        hImg = NativeMethods.SHGetFileInfo(pidlComb.Ptr, NativeMethods.FILE_ATTRIBUTE.NORMAL, ref sfi,
                                                                           Marshal.SizeOf(sfi),
                                                                           NativeMethods.SHGFI.OPENICON | NativeMethods.SHGFI.PIDL | NativeMethods.SHGFI.SMALLICON | NativeMethods.SHGFI.SYSICONINDEX);

                                        data.SmallIconOpen = IconCache.GetIcon(hImg, sfi.iIcon);

                                        cache.Add(data);
                                    }

                                    // A child folder keeps the combined ID list; otherwise it is freed here.
                                    if (!(data is FileSystemFolderData))
                                    {
                                        pidlComb.Free();
                                    }
                                }
                            }
                            finally
                            {
                                // Runs even when processing throws, so every ID list returned by
                                // Next is freed.
                                Marshal.FreeCoTaskMem(rgelt);
                            }
                        }
                    }

                }
                finally
                {
                    Marshal.FreeCoTaskMem(strPtr);
                    Marshal.ReleaseComObject(itemsEnum);
                }
            }
        }

        /// <summary>
        /// For example, "Documents &lt;FileSystemFolderData&gt;", using the runtime type name.
        /// </summary>
        public override string ToString()
        {
            return DisplayName + " <" + this.GetType().Name + ">";
        }

        /// <summary>
        /// Watching is requested before the scan starts, but it is set up on another thread, so it
        /// may not be active yet while the first items are read.
        /// </summary>
        public override void Populate(PopulateCallback callback)
        {
            lock (_lock)
            {
                IShellFolder shellFolder = CreateShellFolder();
                if (shellFolder == null)
                {
                    // If the folder cannot be bound, the failure is traced and no items reach the
                    // callback.
                    Trace.Fail("Error creating shell folder", TraceHelper.CurrentCallFrame);
                    return;
                }
                NativeMethods.SHCONTF includeFilter = NativeMethods.SHCONTF.FOLDERS |
                                NativeMethods.SHCONTF.NONFOLDERS | NativeMethods.SHCONTF.INCLUDEHIDDEN;

                IntPtr itemsEnumPtr = IntPtr.Zero;
                int hr = shellFolder.EnumObjects(IntPtr.Zero, includeFilter, out itemsEnumPtr);
                if (hr == NativeMethods.S_OK && itemsEnumPtr != IntPtr.Zero)
                {
                    StartWatchingAsync();
                    ScanFolder(callback, itemsEnumPtr, shellFolder);
                }
                // This branch is also reached when EnumObjects fails, so the shell folder is always
                // released.
                Marshal.ReleaseComObject(shellFolder);
            }
        }

        private static Uri RetrieveUri(ItemIdentifierCollection pidl, bool isFolder)
        {
            StringBuilder buf = new StringBuilder(NativeMethods.MAX_PATH);
            if (NativeMethods.SHGetPathFromIDList(pidl.Ptr, buf))
            {
                string gotUri;
                try
                {
                    gotUri = buf.ToString();
                    if (isFolder && !gotUri.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    {
                        buf.Append(Path.DirectorySeparatorChar);
                        gotUri = buf.ToString();
                    }
                    return new Uri(gotUri);
                }
                catch (UriFormatException e)
                {
                    CustomExtensions.Assert(e);
                }

            }
            return null;
        }

        /// <summary>
        /// Parses a child name relative to this folder and returns a relative ID list that the
        /// caller must combine with _pidl. It returns IntPtr.Zero when the folder cannot be bound
        /// or the name does not parse. isFolder comes from the FOLDER attribute reported by the
        /// parse.
        /// </summary>
        internal IntPtr ObtainChildPidl(string name, out bool isFolder)
        {
            IShellFolder shellFolder = CreateShellFolder();

            isFolder = false;
            if (shellFolder == null)
            {
                return IntPtr.Zero;
            }
            uint pchEaten = 0;
            IntPtr pidl = IntPtr.Zero;
            NativeMethods.SFGAO attrs = NativeMethods.SFGAO.CANMONIKER |
                        NativeMethods.SFGAO.FILESYSANCESTOR | NativeMethods.SFGAO.FILESYSTEM | NativeMethods.SFGAO.FOLDER;

            if (shellFolder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, name, ref pchEaten, out pidl, ref attrs) == NativeMethods.S_OK)
            {
                isFolder = ((attrs & NativeMethods.SFGAO.FOLDER) != 0);
                return pidl;
            }
            Marshal.ReleaseComObject(shellFolder);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Wraps the desktop folder's IUnknown in a runtime wrapper typed as IShellFolder. A
        /// failure HRESULT is only traced.
        /// </summary>
        internal IShellFolder GetDesktopFolder()
        {
            IShellFolder iShellFolder = null;
            IntPtr pUnk = IntPtr.Zero;
            int result = NativeMethods.SHGetDesktopFolder(out pUnk);
            if (result != NativeMethods.S_OK)
            {
                Trace.Fail(String.Format(CultureInfo.InvariantCulture, "SHGetDesktopFolder failed! hr = {0:X}", result));
            }
            iShellFolder = (IShellFolder)Marshal.GetTypedObjectForIUnknown(pUnk, typeof(IShellFolder));
            Marshal.AddRef(pUnk);
            return iShellFolder;
        }

        /// <summary>
        /// Returns the desktop folder for an empty ID list and otherwise binds the absolute list
        /// through it. Returns null when binding fails, which Populate and ObtainChildPidl check
        /// for.
        /// </summary>
        internal IShellFolder CreateShellFolder()
        {
            IShellFolder iShellFolder = null;
            IShellFolder iDesktopFolder = GetDesktopFolder();
            if (ItemIdentifierCollection.IsEmpty(_pidl.Ptr))
            {
                iShellFolder = iDesktopFolder;
            }
            else
            {
                IntPtr pUnk = IntPtr.Zero;
                int result = iDesktopFolder.BindToObject(_pidl.Ptr, IntPtr.Zero, ref NativeMethods.IID_IShellFolder, out pUnk);
                if (result != NativeMethods.S_OK)
                {
                    Trace.Fail(String.Format(CultureInfo.InvariantCulture, "BindToObject failed! hr = {0:X}", result));
                }
                else
                {
                    iShellFolder = (IShellFolder)Marshal.GetTypedObjectForIUnknown(pUnk, typeof(IShellFolder));
                }
            }
            return iShellFolder;
        }

        /// <summary>
        /// Only file Uris are watched. The unlocked null check is rechecked under the lock in
        /// StartWatching, so repeated Populate calls create at most one watcher.
        /// </summary>
        private void StartWatchingAsync()
        {
            if (fileSystemWatcher == null && Uri != null && Uri.IsFile)
            {
                // Setting up the watcher runs on a below-normal-priority thread, so Populate does
                // not wait for it.
                new Thread(StartWatching) { Priority = ThreadPriority.BelowNormal }.Start();
            }
        }

        private void StartWatching()
        {
            lock (lockFileSystemWatcher)
            {
                try
                {
                    if (fileSystemWatcher == null && Uri != null)
                    {
                        fileSystemWatcher = new FileSystemWatcher(Uri.LocalPath);
                        fileSystemWatcher.Created += fileSystemWatcher_Created;
                        fileSystemWatcher.Deleted += fileSystemWatcher_Deleted;
                        fileSystemWatcher.Renamed += fileSystemWatcher_Renamed;
                        fileSystemWatcher.Error += fileSystemWatcher_Error;
                        // Only name changes of direct children are watched, which yields created,
                        // deleted and renamed events; changes to file contents are not reported.
                        fileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
                        fileSystemWatcher.IncludeSubdirectories = false;
                        fileSystemWatcher.EnableRaisingEvents = true;
                    }
                }
                catch (Exception e)
                {
                    // StopWatching takes lockFileSystemWatcher again. Monitor locks are reentrant,
                    // so this does not block on the lock this thread already holds.
                    StopWatching();
                    // ArgumentException and FileNotFoundException, which come from a missing or
                    // unusable path, only leave the folder unwatched. Any other exception is
                    // asserted and rethrown on the background thread.
                    if (!(e is ArgumentException) && !(e is FileNotFoundException))
                    {
                        CustomExtensions.Assert(e);
                        throw;
                    }
                }
            }
        }

        private void StopWatching()
        {
            // The unlocked check skips the lock when there is nothing to dispose, and the locked
            // check handles a race with StartWatching.
            if (fileSystemWatcher != null)
            {
                lock (lockFileSystemWatcher)
                {
                    if (fileSystemWatcher != null)
                    {
                        fileSystemWatcher.Dispose();
                        fileSystemWatcher = null;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an entry for a name reported by the watcher, with the same file or folder split
        /// as ObtainChildPidl. Returns null when the name no longer parses.
        /// </summary>
        private IFile GetChild(string name)
        {
            bool isFolder;
            IntPtr pidl = ObtainChildPidl(name, out isFolder);
            if (pidl != IntPtr.Zero)
            {
                ItemIdentifierCollection childPidl = new ItemIdentifierCollection(ItemIdentifierCollection.ILCombine(_pidl.Ptr, pidl));
                if (isFolder)
                {
                    return new FileSystemFolderData(name, childPidl, _stopper);
                }
                else
                {
                    return new FileSystemFileData(name, RetrieveUri(childPidl, false));
                }
            }
            return null;
        }

        /// <summary>
        /// FileSystemWatcher raises these events on thread-pool threads, so DataChanged handlers
        /// run off the thread that called Populate.
        /// </summary>
        private void fileSystemWatcher_Created(object sender, FileSystemEventArgs e)
        {
            // An Added event carries only the new entry, Deleted only the old name, and Renamed
            // both.
            DoRaiseDataChanged(new FileDataChangedEventArgs(FileDataChangedReason.Added, null, GetChild(e.Name)));
        }

        private void fileSystemWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            DoRaiseDataChanged(new FileDataChangedEventArgs(FileDataChangedReason.Deleted, e.Name, null));
        }

        private void fileSystemWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            DoRaiseDataChanged(new FileDataChangedEventArgs(FileDataChangedReason.Renamed, e.OldName, GetChild(e.Name)));
        }

        /// <summary>
        /// Errors are only traced, and the watcher is not restarted.
        /// </summary>
        private void fileSystemWatcher_Error(object sender, ErrorEventArgs e)
        {
            Trace.Fail("FileSystemWatcher error", e.GetException().Message + "@" + TraceHelper.CurrentCallFrame);
        }

        /// <summary>
        /// Adding and removing handlers is lock-free: each loop builds a new immutable delegate
        /// list and swaps it in with CompareExchange. It retries when another thread changed the
        /// list between the read and the swap.
        /// </summary>
        private EventHandler<FileDataChangedEventArgs> dataChangedHandlers;
        public event EventHandler<FileDataChangedEventArgs> DataChanged
        {
            add
            {
                EventHandler<FileDataChangedEventArgs> handler = dataChangedHandlers;
                EventHandler<FileDataChangedEventArgs> assumed;
                do
                {
                    assumed = handler;

                    EventHandler<FileDataChangedEventArgs> desired =
                        (EventHandler<FileDataChangedEventArgs>)Delegate.Combine(assumed, value);

                    handler = System.Threading.Interlocked.CompareExchange(ref dataChangedHandlers,
                                                                           desired,
                                                                           assumed);

                }
                while (handler != assumed);
            }
            remove
            {
                EventHandler<FileDataChangedEventArgs> handler = dataChangedHandlers;
                EventHandler<FileDataChangedEventArgs> assumed;
                do
                {
                    assumed = handler;

                    EventHandler<FileDataChangedEventArgs> desired =
                        (EventHandler<FileDataChangedEventArgs>)Delegate.Remove(assumed, value);

                    handler = System.Threading.Interlocked.CompareExchange(ref dataChangedHandlers,
                                                                           desired,
                                                                           assumed);

                }
                while (handler != assumed);
            }

        }

        /// <summary>
        /// Handlers are invoked synchronously on the calling thread.
        /// </summary>
        private void DoRaiseDataChanged(FileDataChangedEventArgs e)
        {
            if (dataChangedHandlers != null)
            {
                dataChangedHandlers(this, e);
            }
        }

        /// <summary>
        /// Also passed to nested folders created by ScanFolder and GetChild.
        /// </summary>
        private IPickerStopper _stopper;
        private IPickerStopper Stopper
        {
            // Unsubscribes from the old stopper before subscribing to the new one, so ForceStop is
            // never registered twice. Assigning null only unsubscribes.
            set
            {
                if (_stopper != null)
                {
                    _stopper.StopEvent -= ForceStop;
                }
                _stopper = value;
                if (value != null)
                {
                    value.StopEvent += ForceStop;
                }
            }
        }
    }
}
