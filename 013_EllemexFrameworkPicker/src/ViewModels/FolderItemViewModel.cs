/*
 * Wraps a folder data model for a browser view. It mirrors the model's children into filtered file
 * and subfolder view models, keeps a folders-tree collection whose content grows and shrinks with
 * expansion, and resolves URIs to folders. Changes flow one way, from the data model's
 * CollectionChanged and PropertyChanged events into the wrapped collections and change
 * notifications. Expanding first inserts branches for known subfolders and then starts population,
 * so folders that arrive later are inserted by the change handler. While children are added,
 * folders on the path to the owner's initial URI are selected or expanded, and top-level folders
 * with a URI answer the owner's find-folder broadcast.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Ellemex.Framework.Picker.DataLibrary;
using Ellemex.Framework.Picker.DataModel;
using Ellemex.Framework.Toolkit.TreeProvider;

namespace Ellemex.Framework.Picker.ViewModels
{
    /// <summary>
    /// This is a wrapper for data-model that provides all required 
    /// functionality to support interaction with view, sorting of
    /// child items, flattening of children collection and other.
    /// Also this class watches for the model's changes and keeps 
    /// itself in the synch.
    /// </summary>
    public class FolderItemViewModel : FileItemViewModel
    {
        /// <summary>
        /// Order used when this folder's subfolder branches are placed in the folders tree;
        /// ChildrensSorting picks it from Level.
        /// </summary>
        private enum SortingMethod
        {
            DisplayNameAlphabetically,
            DontSort,
            KeyAlphabetically
        }

        /// <summary>
        /// Wrapped subfolders in data-model order; while expanded, the folders tree content holds
        /// this item in slot 0 and then their branches, sorted.
        /// </summary>
        ObservableCollection<FolderItemViewModel> _subfolders = new ObservableCollection<FolderItemViewModel>();
        ObservableCollection<FileItemViewModel> _files = new ObservableCollection<FileItemViewModel>();
        /// <summary>
        /// Composite of the filtered files and subfolders, exposed as Children.
        /// </summary>
        ObservableCompositeCollection<FileItemViewModel> _children;
        /// <summary>
        /// Built around this item; each Content entry after slot 0 is a subfolder's own
        /// _foldersTree, so every branch carries its own expansion state.
        /// </summary>
        ObservableCompositeCollection<FolderItemViewModel> _foldersTree; 
        
        private bool _isExpanded;
        /// <summary>
        /// Cleared after the first auto-expansion in this folder, so at most one child per folder
        /// is passed to ExpandFolderAsync.
        /// </summary>
        private bool _isAutoExpand = true;
        private BrowserViewModel _owner;
        bool isOpen;
        /// <summary>
        /// The alternate directory separator, '/', which is also the URI path separator used by
        /// FindFolder.
        /// </summary>
        static char[] uriSegmentSplitter = Path.AltDirectorySeparatorChar.ToString().ToCharArray();

        #region Constructors
        /// <summary>
        /// Constructor for the root container
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="dataModel"></param>
        public FolderItemViewModel(BrowserViewModel owner, FileItemDataModel dataModel)
            : this(dataModel, null)
        {
            // Only the root container needs an owner here; child items take their parent's owner
            // in the private constructor.
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            // Set after the chained constructor has run, so a root with a Uri registers for the
            // find-folder broadcast here.
            this.Owner = owner;
        }

        /// <summary>
        /// Constructor for a folder item
        /// </summary>
        /// <param name="dataModel"></param>
        private FolderItemViewModel(FileItemDataModel dataModel, FolderItemViewModel parentItem)
            : base(dataModel, parentItem)
        {
            try
            {
                if (!dataModel.IsFolder)
                {
                    throw new ArgumentException("Invalid object state", "dataModel");
                }

                // Items without a parent keep Level 0, which ChildrensSorting treats as unsorted.
                if (parentItem != null)
                {
                    this.Level = parentItem.Level + 1;
                    this.Owner = parentItem._owner;
                }

                this.DataModel.Children.CollectionChanged += new NotifyCollectionChangedEventHandler(DataModel_ChildrenChanged);
                this.DataModel.PropertyChanged += new PropertyChangedEventHandler(DataModel_PropertyChanged);
                _children = new ObservableCompositeCollection<FileItemViewModel>(_files, _subfolders);
                // The tree starts with this item alone; branches are added only while expanded.
                _foldersTree = new ObservableCompositeCollection<FolderItemViewModel>(this);
            }
            catch (Exception ex)
            {
                // Failures are passed to Assert and rethrown unchanged, the same pattern as in the
                // other try blocks.
                ex.Assert();
                throw;
            }
        }
        #endregion
        
        /// <summary>
        /// Hides the base property with the folder type; the cast expects every folder model given
        /// to the constructor to be a FolderItemDataModel.
        /// </summary>
        public new FolderItemDataModel DataModel
        {
            get
            {
                return (FolderItemDataModel)base.DataModel;
            }
        }

        /// <summary>
        /// Folder depth level
        /// </summary>
        public int Level
        {
            get;
            private set;
        }

        #region Owner
        /// <summary>
        /// get or set owner - BrowserViewModel
        /// </summary>
        public BrowserViewModel Owner
        {
            get
            {
                return _owner;
            }
            // Moves the broadcast subscription to the new owner; only items with a Uri whose
            // parent is missing or has no Uri subscribe, so the topmost URI-bearing folders answer
            // FindFolderBroadcast.
            private set
            {
                if (_owner != null)
                {
                    _owner.FindFolderBroadcast -= owner_FindFolderBroadcast;
                }
                _owner = value;
                if (_owner != null && this.Uri != null)
                {
                    if (Parent == null || Parent.Uri == null)
                    {
                        _owner.FindFolderBroadcast += owner_FindFolderBroadcast;
                    }
                }
            }
        }
        #endregion

        #region IsPartOfPath
        /// <summary>
        /// Delegates to the owner, so it expects Owner to be set.
        /// </summary>
        public bool IsPartOfPath
        {
            get
            {
                return this.Owner.IsPartOfPath(this);
            }
        }
        #endregion

        #region ShowInTree
        /// <summary>
        /// Expands every ancestor but not the item itself, so the item becomes visible in the tree.
        /// </summary>
        public void ShowInTree()
        {
            FolderItemViewModel item = Parent;
            while (item != null)
            {
                item.IsExpanded = true;
                item = item.Parent;
            }
        }
        #endregion
        #region IsOpen

        public bool IsOpen
        {
            get
            {
                return isOpen;
            }
            set
            {
                // SmallIcon is announced as well, so bindings re-read the icon when the open state
                // changes.
                if (isOpen != value)
                {
                    isOpen = value;
                    ReportPropertyChanged("IsOpen");
                    ReportPropertyChanged("SmallIcon");
                }
            }
        }
        #endregion

        #region IsExpanded

        /// <summary>
        /// Gets or sets a flag that indicates whether this item is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                try
                {
                    if (value != _isExpanded)
                    {
                        _isExpanded = value;
                        if (_isExpanded)
                        {
                            // Known subfolders are inserted before population starts; folders
                            // added later reach the tree through DataModel_ChildrenChanged because
                            // the flag is already set.
                            this.ExpandChildren();
                            this.DataModel.BeginPopulate();
                        }
                        else
                        {
                            // Collapsing removes only the branches and keeps _subfolders, so
                            // re-expanding rebuilds them from it.
                            this.CollapseChildren();
                        }
                        ReportPropertyChanged("IsExpanded");
                    }
                }
                catch (Exception ex)
                {
                    ex.Assert();
                    throw;
                }
            }
        }
        #endregion

        #region IsExpandable

        /// <summary>
        /// Report whether node is either contains subfolders or
        /// is not populated yet.
        /// </summary>
        public bool IsExpandable
        {
            get
            {
                // A folder that is not ready counts as expandable since its content is unknown;
                // once ready, only subfolders that passed the filter count.
                return this.DataModel.State != FolderItemState.Ready || _subfolders.Count > 0;
            }
        }
        #endregion

        #region DataModel_ChildrenChanged
        private void DataModel_ChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    var owner = this.Owner;
                    if (owner == null)
                    {
                        Trace.Fail("BrowserViewModel is not available from the FolderItemViewModel");
                        return;
                    }

                    // A null filter lets every child through; rejected children get no view model,
                    // so a later removal of them finds nothing.
                    INodeFilter filter = owner.Filter;
                    foreach (FileItemDataModel childModel in e.NewItems)
                    {
                        if (filter == null || filter.Allow(new FileItemNodeInfo(childModel)))
                        {
                            if (childModel.IsFolder)
                            {
                                FolderItemViewModel newFolderItem = new FolderItemViewModel(childModel, this);
                                // Subfolders keep data-model order; a removal finds the branch in the
                                // tree content by reference.
                                _subfolders.Add(newFolderItem);
                                // While collapsed, only _subfolders changes; ExpandChildren adds
                                // the branch later.
                                if (this.IsExpanded)
                                {
                                    this.AddContentSorted(newFolderItem);
                                    if (this._isAutoExpand)
                                    {
                                        bool select = false;
                                        bool expand = false;
                                        var uri = childModel.Uri;
                                        if (uri == null)
                                        {
                                            // A child without a URI directly under the root is
                                            // expanded but not selected whenever an initial URI is
                                            // set.
                                            if (Level == 0 && owner != null && owner.InitialUri != null)
                                            {
                                                expand = true;
                                            }
                                        }
                                        else
                                        {
                                            var initialUri = owner.InitialUri;
                                            if (initialUri != null)
                                            {
                                                // An exact match is selected only; expand stays
                                                // false.
                                                if (uri == initialUri)
                                                {
                                                    select = true;
                                                }
                                                else
                                                {
                                                    Uri relative = uri.MakeRelativeUri(initialUri);
                                                    if (relative != null)
                                                    {
                                                        string relativeString = relative.ToString();
                                                        if (relativeString != null)
                                                        {
                                                            // Every child on the path, not just the exact match,
                                                            // is selected, so selection moves deeper as each
                                                            // level loads.
                                                            select = !relativeString.StartsWith(".") && relativeString.IndexOf(":") == -1;
                                                            expand = select && relativeString.Length > 0;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (select)
                                        {
                                            owner.SelectFolder(newFolderItem);
                                        }
                                        if (expand)
                                        {
                                            owner.ExpandFolderAsync(newFolderItem);
                                            _isAutoExpand = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Files only join _files; they are neither sorted nor placed in
                                // the folders tree.
                                _files.Add(new FileItemViewModel(childModel, this));
                            }
                        }
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (FileItemDataModel childModel in e.OldItems)
                    {
                        if (childModel.IsFolder)
                        {
                            // Wrappers are found by data-model reference; IndexOf of the
                            // FirstOrDefault result gives -1 when no wrapper exists, as for a
                            // filtered-out child.
                            int index = _subfolders.IndexOf(_subfolders.FirstOrDefault(item => item.DataModel == childModel));
                            if (index != -1)
                            {
                                var removedFolder = _subfolders[index];
                                _subfolders.RemoveAt(index);
                                if (this.IsExpanded)
                                {
                                    // The removed folder's branch is located by reference, since
                                    // content may be sorted differently from subfolder order.
                                    _foldersTree.Content.Remove(removedFolder._foldersTree);
                                }
                            }
                        }
                        else
                        {
                            int index = _files.IndexOf(_files.FirstOrDefault(item => item.DataModel == childModel));
                            if (index != -1)
                            {
                                _files.RemoveAt(index);
                            }
                        }
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    // Collapsing first strips the subfolder branches from the tree content,
                    // leaving only this item; the new empty collections are then announced so
                    // bindings switch to them.
                    this.IsExpanded = false;
                    _subfolders = new ObservableCollection<FolderItemViewModel>();
                    _files = new ObservableCollection<FileItemViewModel>();
                    _children = new ObservableCompositeCollection<FileItemViewModel>(_subfolders, _files);
                    ReportPropertyChanged("Subfolders");
                    ReportPropertyChanged("Files");
                    ReportPropertyChanged("Children");
                }
                else
                {
                    Trace.Fail("Action is not supported!", "FolderItemViewModel.DataModel_ChildrenChanged");
                }

                // Before Ready, IsExpandable is true regardless of subfolders, so only a ready
                // folder needs this notification after its subfolder count may have changed.
                if (this.DataModel.State == FolderItemState.Ready)
                {
                    ReportPropertyChanged("IsExpandable");
                }
            }
            catch (Exception ex)
            {
                ex.Assert();
                throw;
            }
        }
        #endregion

        #region DataModel_PropertyChanged
        private void DataModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // State is one of IsExpandable's two inputs.
            if (e.PropertyName == "State")
            {
                ReportPropertyChanged("IsExpandable");
            }
        }
        #endregion

        #region CollapseChildren, ExpandChildren
        private void CollapseChildren()
        {
            try
            {
                // Slot 0 is this item and stays; entries from 1 on are subfolder branches.
                while (_foldersTree.Content.Count > 1)
                {
                    _foldersTree.Content.RemoveAt(1);
                }
            }
            catch (Exception ex)
            {
                ex.Assert();
                throw;
            }
        }

        private void ExpandChildren()
        {
            try
            {
                // Each branch goes through the sorted insert, giving the same order as one-by-one
                // additions.
                foreach (var folder in _subfolders)
                {
                    AddContentSorted(folder);
                }
            }
            catch (Exception ex)
            {
                ex.Assert();
                throw;
            }
        }
        #endregion

        #region ChildrensSorting
        /// <summary>
        /// Ordering for this folder's children: the root's (Level 0) keep arrival order, a level-1
        /// folder's sort by Key, deeper ones by DisplayName; both comparisons ignore case in the
        /// current culture.
        /// </summary>
        private SortingMethod ChildrensSorting
        {
            get
            {
                var result = SortingMethod.DisplayNameAlphabetically;
                if (Level == 0)
                {
                    result = SortingMethod.DontSort;
                }
                else if (Level == 1)
                {
                    result = SortingMethod.KeyAlphabetically;
                }
                return result;
            }
        }
        #endregion

        #region AddContentSorted
        private void AddContentSorted(FolderItemViewModel folderView)
        {
            // The sorted search uses positions in the enumerated _foldersTree as Content indexes,
            // which holds only when both counts are equal; otherwise the branch is appended at the
            // end unsorted.
            if (_foldersTree.Count != _foldersTree.Content.Count)
            {
                _foldersTree.Content.Add(folderView._foldersTree);
            }
            else
            {
                var dmSorting = ChildrensSorting;
                // Position 0 is this item, hence the index > 0 checks. Example by DisplayName with
                // content [self, Beta, Delta]: Charlie is not before Beta at 1 but is before Delta
                // at 2, so it is inserted at 2; Zulu finds no later name and is appended.
                int index = 0;
                if (dmSorting == SortingMethod.DisplayNameAlphabetically)
                {
                    foreach (var selector in _foldersTree)
                    {
                        if (index > 0 &&
                            string.Compare(folderView.DisplayName, selector.DisplayName, StringComparison.CurrentCultureIgnoreCase) < 0)
                        {
                            _foldersTree.Content.Insert(index, folderView._foldersTree);
                            index = -1;
                            break;
                        }
                        index++;
                    }
                }
                else if (dmSorting == SortingMethod.KeyAlphabetically)
                {
                    foreach (var selector in _foldersTree)
                    {
                        if (index > 0 &&
                            string.Compare(folderView.Key, selector.Key, StringComparison.CurrentCultureIgnoreCase) < 0)
                        {
                            _foldersTree.Content.Insert(index, folderView._foldersTree);
                            index = -1;
                            break;
                        }
                        index++;
                    }
                }
                // Reached when no later name was found or when no sorting applies, as for Level 0;
                // -1 marks an insert already done.
                if (index != -1)
                {
                    _foldersTree.Content.Add(folderView._foldersTree);
                }
            }
        }
        #endregion

        #region Children
        /// <summary>
        /// A Reset replaces this instance and raises Children, so bindings must re-read the
        /// property.
        /// </summary>
        public IList<FileItemViewModel> Children
        {
            get
            {
                return _children;
            }
        }
        #endregion

        #region Files
        public IList<FileItemViewModel> Files
        {
            get
            {
                return _files;
            }
        }
        #endregion

        #region Subfolders
        public IList<FolderItemViewModel> Subfolders
        {
            get
            {
                return _subfolders;
            }
        }
        #endregion

        #region FoldersTree
        /// <summary>
        /// Non-generic view of the composite tree whose content starts with this item.
        /// </summary>
        public System.Collections.IList FoldersTree
        {
            get
            {
                return _foldersTree;
            }
        }
        #endregion

        #region Key
        /// <summary>
        /// Used for the level-1 sort; FindFolder compares segments against DataModel.Key directly.
        /// </summary>
        private string Key
        {
            get
            {
                return this.DataModel.Key;
            }
        }
        #endregion

        #region FindFolder
        /// <summary>
        /// Drops the unmatched remainder, so a partial match still returns the deepest folder
        /// reached.
        /// </summary>
        internal FolderItemViewModel FindFolder(Uri uri)
        {
            string unmatchedPart;
            return this.FindFolder(uri, out unmatchedPart);
        }
        internal FolderItemViewModel FindFolder(Uri uri, out string unmatchedPart)
        {
            unmatchedPart = string.Empty;

            // An absolute URI below this item becomes relative to it; any other absolute URI goes
            // to the owner's search, which also fills unmatchedPart. This branch expects this
            // item's Uri to be set.
            if (uri.IsAbsoluteUri)
            {
                if (this.Uri.IsBaseOf(uri))
                {
                    uri = this.Uri.MakeRelativeUri(uri);
                }
                else
                {
                    return this.Owner.FindFolder(uri, out unmatchedPart);
                }
            }

            FolderItemViewModel startItem = this;
            int index = 0;
            string uriString = uri.ToString();

            if (!string.IsNullOrEmpty(uriString))
            {
                var segments = uriString.Split(uriSegmentSplitter);

                foreach (var segment in segments)
                {
                    string rawSegment = Uri.UnescapeDataString(segment);
                    // '..' climbs to the parent and counts as matched; reaching a missing parent
                    // or one without a Uri ends the search with null.
                    if (rawSegment == "..")
                    {
                        startItem = startItem.Parent;
                        if (startItem == null || startItem.Uri == null)
                        {
                            return null;
                        }
                        index++;
                        continue;
                    }
                    try
                    {
                        // Each step asks the model to populate before Subfolders is searched; keys
                        // match ignoring case in the current culture, and First throws when none
                        // match, which ends the walk.
                        startItem.DataModel.Populate();
                        startItem = startItem.Subfolders.First(item => String.Compare(item.DataModel.Key, rawSegment, true, System.Globalization.CultureInfo.CurrentCulture) == 0);
                        index++;
                    }
                    catch (InvalidOperationException)
                    {
                        break;
                    }
                }

                // Segments from the first unmatched one on are rejoined with '/'; a trailing '/'
                // leaves an empty last segment, which, if unmatched, joins to an empty string.
                if (index < segments.Count())
                {
                    unmatchedPart = string.Join(Path.AltDirectorySeparatorChar.ToString(), segments.Skip(index).ToArray());
                }
            }
            // When nothing matched, this item is returned with the whole path unmatched; an empty
            // relative path returns this item with an empty unmatched part.
            return startItem;
        }
        #endregion

        #region owner_FindFolderBroadcast
        private void owner_FindFolderBroadcast(object sender, FindFolderEventArgs e)
        {
            // Each subscribed folder containing the URI runs its own search, and its result
            // replaces the event's answer only when its unmatched part is shorter, so the deepest
            // match across roots wins. Example: "x/y" from one root is replaced by "y" from
            // another; an equal length keeps the earlier answer.
            if (this.Uri.IsBaseOf(e.Uri))
            {
                var relative = this.Uri.MakeRelativeUri(e.Uri);
                string unmatchedPart;
                var folder = FindFolder(relative, out unmatchedPart);
                if (folder != null)
                {
                    if (e.UnmatchedPart == null || e.UnmatchedPart.Length > unmatchedPart.Length)
                    {
                        e.Folder = folder;
                        e.UnmatchedPart = unmatchedPart;
                    }
                }
            }
        }
        #endregion
    }
}
