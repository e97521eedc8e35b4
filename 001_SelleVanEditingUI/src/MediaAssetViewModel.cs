/*
 * Backs one media item in the editing screen's asset browser and turns mouse, keyboard and drag
 * input on its view into selection, rename, favorite, delete and drag-and-drop actions on the
 * enclosing group. Loaded attaches handlers to named parts of the view and UnLoaded detaches them.
 * Private flags carry state between events: press and release share _isClickDown and
 * _isSelectionHandled, and the name click, rename timer and drag start share _isRenameLaunched.
 * The DragAdorner getter must run before GetRelativeOffset, because it picks the adorner element
 * that the offset is measured from. The GroupDescription classes at the end turn items into
 * grouping keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using SelleVan.Common;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.NVResources;
using System.Windows.Threading;
using Ellemex.License;

namespace SelleVan.EditingUI
{
    public abstract class MediaAssetViewModel : AssetViewModel, IDragBeginHandler
    {
        /// <summary>
        /// Holds the element captured in Loaded, but only when that element's attached view mode is
        /// thumbnail or small thumbnail. UnLoaded clears it, and View returns it in those modes.
        /// </summary>
        protected FrameworkElement _thumbnailView;
        /// <summary>
        /// Escape clears this so that the next lost focus closes the editor without saving.
        /// NameEditor_LostFocus sets it back to true after each close.
        /// </summary>
        protected bool _shouldLostFocusSave = true;
        protected DispatcherTimer _renameTimer = new DispatcherTimer();
        /// <summary>
        /// Rename delay in seconds. A single click on the name of a selected item starts editing
        /// only after 0.5 s, which leaves room for a double click to cancel it.
        /// </summary>
        protected double _renameTimerDelay = 0.5;

        /// <summary>
        /// Set on mouse down when the press has already changed the selection, so the matching
        /// mouse up does not change it again.
        /// </summary>
        private bool _isSelectionHandled;
        /// <summary>
        /// Pairs a press with its release, so mouse up acts only when the press landed on this
        /// item. Drag start clears it.
        /// </summary>
        private bool _isClickDown;

        /// <summary>
        /// True while the name editor is visible. OnDragBegin refuses to start a drag in that
        /// state.
        /// </summary>
        private bool _isRenaming;

        protected ICommand _renameCommand;
        /// <summary>
        /// Armed by a single click on the name of a selected item. A double click, the timer tick
        /// and a drag start each clear it, so any of them cancels the pending rename.
        /// </summary>
        protected bool _isRenameLaunched;
        /// <summary>
        /// Set when the right button is released over the editor. The lost focus caused by its
        /// context menu then consumes the flag instead of ending the rename.
        /// </summary>
        private bool _editorContextMenuOpening;

        /// <summary>
        /// Written by the DragAdorner getter and read by GetRelativeOffset to choose the cursor
        /// ratios.
        /// </summary>
        protected UIElement _currentAdornerElement;

        public MediaAssetViewModel(Asset asset, TreeViewItemViewModel parent)
            : base(asset, parent)
        {

        }

        #region Properties

        public override FrameworkElement View
        {
            // List mode asks the list's item generator for the container that wraps this item, and
            // thumbnail modes use the captured element. With no MediaDataViewModel ancestor,
            // another mode, or no container found, the base view is returned.
            get
            {
                FrameworkElement view = null;
                MediaDataViewModel parent = FindParent<MediaDataViewModel>() as MediaDataViewModel;
                if (parent != null)
                {
                    if (parent.ViewMode == AssetsViewMode.ListMode)
                    {
                        ItemsControl itemsControl = ContainerGroup.ListViewContainer as ItemsControl;
                        if (itemsControl != null)
                            view = itemsControl.ItemContainerGenerator.ContainerFromItem(this) as FrameworkElement;
                    }
                    else if (parent.ViewMode == AssetsViewMode.ThumbnailMode || parent.ViewMode == AssetsViewMode.SmallThumbnailMode)
                    {
                        view = _thumbnailView;
                    }
                }

                if (view == null)
                    return base.View;

                return view;
            }
            set { base.View = value; }
        }

        internal virtual IMediaGroupViewModel ContainerGroup
        {
            // Nearest MediaGroupViewModel ancestor, which can be null. Most callers in this class
            // check for that.
            get
            {
                return FindParent<MediaGroupViewModel>();
            }
        }

        public bool IsAllMyFavorites
        {
            // True only when every selected item in the group is a favorite. An empty selection
            // also yields true.
            get
            {
                foreach (var item in ContainerGroup.SelectedItems)
                {
                    if (!item.IsFavorite)
                        return false;
                }
                return true;
            }
        }

        public int DragCount
        {
            // Number of items a drag carries, taken from the group's selection. It is 1 when there
            // is no group.
            get
            {
                if (ContainerGroup != null)
                    return ContainerGroup.SelectedItems.Count;
                return 1;
            }
        }

        internal bool IsMouseOver
        {
            get
            {
                if (View == null)
                    return false;
                return View.IsMouseOver;
            }
        }

        internal virtual AssetViewModel DragSource
        {
            get { return this; }
        }

        protected virtual bool IsRenameEnabled
        {
            // Renaming is offered only when exactly one item in the group is selected. Subclasses
            // may override this rule.
            get
            {
                return IsSingleItemSelected;
            }
        }

        protected bool IsSingleItemSelected
        {
            get
            {
                return ContainerGroup.SelectedItems.Count == 1;
            }
        }

        public virtual bool HasSubClips
        {
            get { return false; }
        }

        public List<MenuItemSource> MenuActions
        {
            // Builds a new list on every read.
            get { return ConstructMenu(); }
        }

        /// <summary>
        /// Gets the duplicate command.
        /// </summary>
        /// <value>The duplicate command.</value>
        public virtual ICommand IDuplicateCommand
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the remove self command.
        /// </summary>
        /// <value>The remove self command.</value>
        public virtual ICommand RemoveSelfCommand
        {
            get
            {
                return null;
            }
        }

        public virtual ICommand IRenameCommand
        {
            get
            {
                // Created on first read and cached. IDeleteCommand, by contrast, creates a new
                // command on every read.
                if (_renameCommand == null)
                {
                    _renameCommand = new RenameCommand(this, true);
                }
                return _renameCommand;
            }
        }

        public ICommand IDeleteCommand
        {
            get
            {
                return new DeleteSelectedAssetsCommand(this, true);
            }
        }

        public ICommand SetFavoriteCommand
        {
            get
            {
                return new DelegateCommand<object>((param) =>
                {
                    // Track the add to favorites event in Google analytics
                    GAnalyticsHelper.Instance.TrackEvent("Level 3", "Use add to favorites", "General", "Editing screen");
                    GAnalyticsHelper.Instance.TrackEvent("Level 4", "Add clip to favorite", "Use add to favorites", "Editing screen");
                    // If any selected item is not a favorite, all selected items become favorites;
                    // only when all of them already are are they all cleared. For example, with 3
                    // selected and 2 favorites, all 3 end up favorites.
                    bool excute = !IsAllMyFavorites;
                    // Loops over a copied array, so the loop does not depend on changes to
                    // SelectedItems that updating favorites might cause.
                    AssetViewModel[] items = new AssetViewModel[ContainerGroup.SelectedItems.Count];
                    ContainerGroup.SelectedItems.CopyTo(items, 0);
                    foreach (var item in items)
                    {
                        if (excute)
                        {
                            if (!item.IsFavorite)
                                item.IsFavorite = true;
                        }
                        else
                        {
                            if (item.IsFavorite)
                                item.IsFavorite = false;
                        }
                    }
                    // Lets bindings such as the favorites menu check mark reread the combined
                    // state, then reapplies the favorite filter to the group.
                    OnPropertyChanged("IsAllMyFavorites");
                    if (ContainerGroup != null)
                        ContainerGroup.UpdateGroupAccordingFilterProperty(FilterMode.IsFavorite);

                }, (param) =>
                {
                    return true;
                });
            }
        }

        #endregion Properties

        #region Protected Methods

        protected override void Loaded(object sender)
        {
            // Assumes sender is a FrameworkElement. ContentGrid is looked up in the namescope,
            // while NameBlock and NameEditor are found by walking the children. Any part that is
            // not found is skipped.
            FrameworkElement feElement = sender as FrameworkElement;

            AssetsViewMode viewMode = (AssetsViewMode)feElement.GetValue(AssetViewModeHelper.ViewModeProperty);
            if (viewMode == AssetsViewMode.ThumbnailMode || viewMode == AssetsViewMode.SmallThumbnailMode)
                _thumbnailView = feElement;

            // View.Focus calls in the click and context menu handlers need the element to be
            // focusable.
            feElement.Focusable = true;

            FrameworkElement element = feElement.FindName("ContentGrid") as FrameworkElement;
            if (element != null)
            {
                element.MouseLeftButtonDown += new MouseButtonEventHandler(View_MouseLeftButtonDown);
                element.MouseLeftButtonUp += new MouseButtonEventHandler(View_MouseLeftButtonUp);
                element.PreviewMouseRightButtonDown += new MouseButtonEventHandler(View_PreviewMouseRightButtonDown);
                element.GotFocus += new RoutedEventHandler(View_GotFocus);
            }

            element = feElement.FindChildByName("NameBlock") as FrameworkElement;
            if (element != null)
            {
                element.MouseLeftButtonDown += new MouseButtonEventHandler(nameBlock_MouseLeftButtonDown);
            }

            element = feElement.FindChildByName("NameEditor") as FrameworkElement;
            if (element != null)
            {
                element.KeyDown += new KeyEventHandler(NameEditor_KeyDown);
                element.LostFocus += new RoutedEventHandler(NameEditor_LostFocus);
                // Both focus-loss events go to one handler. After the first call collapses the
                // editor, its visibility check turns the second call into a no-op.
                element.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(NameEditor_LostFocus);
                element.MouseRightButtonUp += new MouseButtonEventHandler(nameEditor_MouseRightButtonUp);
            }

            element = feElement.FindName("ContentGrid") as FrameworkElement;
            if (element != null)
            {
                element.ContextMenuOpening += new ContextMenuEventHandler(AssetViewModel_ContextMenuOpening);
                if (element.ContextMenu != null)
                    element.ContextMenu.Opened += new RoutedEventHandler(ContextMenu_Opened);
            }

            base.Loaded(sender);
        }

        protected override void UnLoaded(object sender)
        {
            // Removal uses new delegate instances, which works because delegates compare equal
            // when they share target and method.
            FrameworkElement feElement = sender as FrameworkElement;

            FrameworkElement element = feElement.FindName("ContentGrid") as FrameworkElement;
            if (element != null)
            {
                element.MouseLeftButtonDown -= new MouseButtonEventHandler(View_MouseLeftButtonDown);
                element.MouseLeftButtonUp -= new MouseButtonEventHandler(View_MouseLeftButtonUp);
                element.PreviewMouseRightButtonDown -= new MouseButtonEventHandler(View_PreviewMouseRightButtonDown);
                element.GotFocus -= new RoutedEventHandler(View_GotFocus);
            }

            element = feElement.FindChildByName("NameBlock") as FrameworkElement;
            if (element != null)
            {
                element.MouseLeftButtonDown -= new MouseButtonEventHandler(nameBlock_MouseLeftButtonDown);
            }

            element = feElement.FindChildByName("NameEditor") as FrameworkElement;
            if (element != null)
            {
                element.KeyDown -= new KeyEventHandler(NameEditor_KeyDown);
                element.LostFocus -= new RoutedEventHandler(NameEditor_LostFocus);
                element.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(NameEditor_LostFocus);
                element.MouseRightButtonUp -= new MouseButtonEventHandler(nameEditor_MouseRightButtonUp);
            }

            element = feElement.FindName("ContentGrid") as FrameworkElement;
            if (element != null)
            {
                element.ContextMenuOpening -= new ContextMenuEventHandler(AssetViewModel_ContextMenuOpening);
                if (element.ContextMenu != null)
                    element.ContextMenu.Opened -= new RoutedEventHandler(ContextMenu_Opened);
            }

            // With the captured element gone, View falls back to the list container or the base
            // view.
            _thumbnailView = null;

            base.UnLoaded(sender);
        }

        void View_GotFocus(object sender, RoutedEventArgs e)
        {
            // An item that gains focus while unselected, for example through keyboard navigation,
            // becomes the only selection and the latest selected item. In copy-template mode it is
            // left alone. An exception while reading the timeline is swallowed and selection goes
            // ahead.
            if (IsSelected)
                return;

            if (ContainerGroup != null)
            {
                try
                {
                    if (EditingViewSolution.EditViewModel != null && EditingViewSolution.EditViewModel.CurrentTimeline != null && EditingViewSolution.EditViewModel.CurrentTimeline.IsCopyTemplate)
                        return;
                }
                catch (Exception)
                { }
                ContainerGroup.ClearSelectedItems();
                ContainerGroup.LatestSelectedItem = this;
                ContainerGroup.AddSelectedItem(this);
            }
        }

        internal void nameEditor_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            _editorContextMenuOpening = true;
        }

        protected void ChangeRenameStatus(bool isRename)
        {
            // Requires View to be non-null. If it has no NameEditor, nothing changes; otherwise
            // NameBlock is expected to be present as well. Entering rename copies the current name
            // into the editor, focuses it and selects all its text.
            var editor = View.FindChildByName("NameEditor") as TextBox;
            if (editor == null) return;

            var name = View.FindChildByName("NameBlock") as TextBlock;
            if (isRename)
            {
                name.Visibility = System.Windows.Visibility.Collapsed;
                editor.Visibility = System.Windows.Visibility.Visible;
                editor.Text = name.Text;
                editor.Focus();
                editor.SelectAll();
                _isRenaming = true;
            }
            else
            {
                name.Visibility = System.Windows.Visibility.Visible;
                editor.Visibility = System.Windows.Visibility.Collapsed;
                _isRenaming = false;
            }
        }

        private void RenameAsset(string newName)
        {
            // Null or empty input is ignored, and so is input that is empty after trimming. For
            // example, "  Clip  " becomes "Clip", while "   " is dropped. A name equal to the
            // current one records nothing. Otherwise the change sits inside an undo unit whose
            // callback regroups the container by name.
            if (string.IsNullOrEmpty(newName))
                return;

            newName = newName.Trim();
            if (string.IsNullOrEmpty(newName))
                return;

            if (!newName.Equals(this.Name))
            {
                this.History.Start("UndoUnit_AssetRename", () =>
                {
                    if (ContainerGroup != null)
                        ContainerGroup.UpdateGroupAccordingGroupProperty(GroupMode.Name);
                });
                Name = newName;
                this.History.Commit();
            }
        }

        private void DeleteSelectedAssets()
        {
            // Removes every selected asset in the group, not only this one. Without a group it
            // does nothing.
            IMediaGroupViewModel container = ContainerGroup;
            if (container != null)
                container.RemoveSelectedAssets();
        }

        protected override void OnIsFavoriteChanged()
        {
            // Reapplies the favorite filter so the group's grouping and filtering track the new
            // state.
            if (ContainerGroup != null)
                ContainerGroup.UpdateGroupAccordingFilterProperty(FilterMode.IsFavorite);
        }

        #endregion Protected Methods

        #region Event

        internal void View_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In copy-template mode a click toggles only this item's selection and ignores
            // modifier keys. An exception while reading the timeline falls through to normal
            // selection.
            try
            {
                if (EditingViewSolution.EditViewModel != null && EditingViewSolution.EditViewModel.CurrentTimeline != null && EditingViewSolution.EditViewModel.CurrentTimeline.IsCopyTemplate)
                {
                    IsSelected = !IsSelected;
                    _isSelectionHandled = true;
                    _isClickDown = true;
                    return;
                }
            }
            catch (Exception)
            { }

            // For an unselected item: no modifiers makes it the only selection, Shift (with or
            // without Ctrl) range-selects, and Ctrl+Shift keeps the existing selection. Ctrl alone
            // adds this item. A selected item pressed without Shift is left as it is, so a
            // multi-selection survives for dragging. Mouse up then narrows or deselects it.
            if (!IsSelected)
            {
                if (ContainerGroup != null)
                {
                    if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == 0)
                    {
                        ContainerGroup.ClearSelectedItems();
                        ContainerGroup.AddSelectedItem(this);
                    }
                    else if ((Keyboard.Modifiers & (ModifierKeys.Shift)) != 0)
                    {
                        bool shiftKeepOriginalSelection = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
                        ContainerGroup.ShiftSelectItem(!shiftKeepOriginalSelection, this);
                    }
                    else if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                    {
                        ContainerGroup.AddSelectedItem(this);
                    }
                }
                _isSelectionHandled = true;
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                bool shiftKeepOriginalSelection = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
                ContainerGroup.ShiftSelectItem(!shiftKeepOriginalSelection, this);
                _isSelectionHandled = true;
            }

            // Focus and the latest selected item are updated on every press, including presses
            // that left the selection unchanged.
            if (View != null)
                View.Focus();

            if (ContainerGroup != null)
                ContainerGroup.LatestSelectedItem = this;
            _isClickDown = true;
        }

        internal void View_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right press on an unselected item makes it the only selection, so the context menu
            // acts on it. A selected item keeps the current multi-selection. Marking the preview
            // event handled stops the right button press from going any further.
            if (!IsSelected)
            {
                if (ContainerGroup != null)
                {
                    ContainerGroup.ClearSelectedItems();
                    ContainerGroup.AddSelectedItem(this);
                }
            }
            e.Handled = true;
        }

        internal void View_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only for an item that was already selected when pressed. Without modifiers the other
            // selections are dropped; for example, clicking one of three selected items leaves
            // only that one. With Ctrl this item is deselected. Shift was already handled on
            // press.
            if (_isClickDown)
            {
                if (IsSelected && !_isSelectionHandled)
                {
                    if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == 0)
                    {
                        if (ContainerGroup != null)
                            ContainerGroup.ClearOtherSelectedItems(this);
                    }
                    else if (ContainerGroup != null && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
                    {
                        ContainerGroup.RemoveSelectedItem(this);
                    }
                }
                _isSelectionHandled = false;
                e.Handled = true;
                _isClickDown = false;
            }
        }
        internal void nameBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // On a double click the second press has ClickCount 2 and disarms the rename, so the
            // pending timer tick finds the flag false and does nothing.
            if (e.ClickCount > 1)
            {
                _isRenameLaunched = false;
            }

            // Outside easy mode, a license limitation value of 0 or less leaves the rename armed
            // but never starts the timer. The Tick handler is attached here and detached in the
            // tick itself, so the timer fires once for each arming.
            if (e.ClickCount == 1 && IsSelected && (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == 0)
            {
                _isRenameLaunched = true;
                if (!EditingViewSolution.EditViewModel.IsEasyModeView && LicenseHelper.GetLimitationValue(LicenseLimitationId.AllowDirectModification_on_media_clips, false, true) <= 0)
                {
                    return;
                }
                _renameTimer.Interval = TimeSpan.FromSeconds(_renameTimerDelay);
                _renameTimer.Tick += _renameTimer_Tick;
                _renameTimer.Start();
                e.Handled = true;
            }
        }

        private void _renameTimer_Tick(object sender, EventArgs e)
        {
            // Opens the editor only if no double click or drag cleared the flag and the item is
            // still selected. Then it detaches, stops and disarms, whatever the outcome.
            if (_isRenameLaunched && IsSelected)
            {
                ChangeRenameStatus(true);
            }
            _renameTimer.Tick -= _renameTimer_Tick;
            _renameTimer.Stop();
            _isRenameLaunched = false;
        }

        internal void NameEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            // Ignores the focus loss caused by the editor's own context menu opening and keeps
            // rename mode active.
            if (_editorContextMenuOpening)
            {
                _editorContextMenuOpening = false;
                return;
            }
            if (((sender as TextBox).Visibility == System.Windows.Visibility.Visible))
            {
                // Leaves rename mode first. Escape then skips saving; otherwise the editor text
                // goes through RenameAsset, where blank or unchanged names are dropped.
                ChangeRenameStatus(false);

                if (!_shouldLostFocusSave)
                {
                    _shouldLostFocusSave = true;
                    return;
                }

                RenameAsset((sender as TextBox).Text);
                _shouldLostFocusSave = true;
            }
        }

        internal void NameEditor_KeyDown(object sender, KeyEventArgs e)
        {
            // Neither key saves directly. Both move focus away, and NameEditor_LostFocus does the
            // work, using the save flag set here.
            switch (e.Key)
            {
                case Key.Escape:
                    _shouldLostFocusSave = false;
                    ReleaseFocus();
                    break;

                case Key.Return:
                    _shouldLostFocusSave = true;
                    ReleaseFocus();
                    break;

                default:
                    break;
            }
        }

        void AssetViewModel_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Focusing the view triggers View_GotFocus, which selects this item if it was not
            // selected yet.
            View.Focus();
        }

        protected virtual void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Syncs the favorites menu item's check mark with the current selection each time the
            // menu opens.
            ContextMenu menu = sender as ContextMenu;
            if (menu != null)
            {
                UpdateFavoriteMenuIsChecked(menu);
            }
        }

        #endregion Event

        private void ReleaseFocus()
        {
            // Moves keyboard focus to the previous element. Taking focus off the editor starts the
            // lost-focus path that ends the rename.
            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Previous);
            UIElement elementWithFocus = Keyboard.FocusedElement as UIElement;

            if (elementWithFocus != null)
                elementWithFocus.MoveFocus(request);
        }

        internal virtual bool IsOverlayWithIn(FrameworkElement relatedView, Rect rect)
        {
            // Maps the view's top-left and bottom-right corners into relatedView's coordinates and
            // tests that box against rect. Without a view the result is false.
            FrameworkElement view = this.View;
            if (view != null)
            {
                Point point = new Point(0, 0);
                Point point2 = new Point(view.ActualWidth, view.ActualHeight);
                Point point3 = view.TranslatePoint(point, relatedView);
                Point point4 = view.TranslatePoint(point2, relatedView);
                Rect rect2 = new Rect(point3, point4);
                if (!rect2.IntersectsWith(rect))
                {
                    return false;
                }
                return true;
            }
            return false;
        }        

        private void UpdateFavoriteMenuIsChecked(ContextMenu menu)
        {
            if (menu == null)
                return;

            // Matches the favorites entry by its header and sets its check state from
            // IsAllMyFavorites. The loop stops as soon as a favorites entry is not checkable.
            foreach (MenuItemSource item in menu.Items)
            {
                if (item != null && item.Header == Strings.AssetsManagerMenuItemMyFavorites)
                {
                    CheckableMenuItemSource cItem = item as CheckableMenuItemSource;
                    if (cItem == null)
                        return;

                    cItem.IsChecked = IsAllMyFavorites;
                }
            }
        }

        #region IDragBeginHandler

        DragAdorner IDragBeginHandler.DragAdorner
        {
            get
            {
                // With more than one item selected, the multi-item adorner is used and DragCount
                // change notification lets it show the count. The adorner is placed in the adorner
                // layer of the MediaDataViewModel ancestor's view.
                if (DragCount > 1)
                {
                    _currentAdornerElement = MultiDragAdornerElement;
                    OnPropertyChanged("DragCount");
                }
                else
                {
                    _currentAdornerElement = DragAdornerElement;
                }

                return new DragAdorner(View, _currentAdornerElement, AdornerLayer.GetAdornerLayer((FindParent<MediaDataViewModel>() as MediaDataViewModel).View), 1.0);
            }
        }

        Point IDragBeginHandler.GetRelativeOffset(ref bool isVisible)
        {
            // Shifts the adorner so the cursor sits at 50% of its width for a single item, or 40%
            // for several, and at 80% of its height. For example, with a 120x90 single adorner and
            // the mouse at (60,50), the result is (0,-22).
            Point relativeOffset = MouseUtilities.GetMousePosition(View);
            Size desiredSize = _currentAdornerElement.DesiredSize;
            double widthRatio = _currentAdornerElement == DragAdornerElement ? 0.5 : 0.4;
            double heightRatio = 0.8;
            return new Point(relativeOffset.X - desiredSize.Width * widthRatio,
                             relativeOffset.Y - desiredSize.Height * heightRatio);
        }

        void IDragBeginHandler.OnDragBegin(DragBeginEventArgs e)
        {
            // No drag starts while the editor is open, and starting a drag cancels any pending
            // rename.
            if (_isRenaming)
            { return; }

            if (_isRenameLaunched)
            {
                _isRenameLaunched = false;
            }

            // Dragging an unselected item adds it to the existing selection without clearing that
            // selection.
            if (!IsSelected)
            {//need update selection as NVMR13-5226
                ContainerGroup.AddSelectedItem(this);
            }

            // Collects the distinct files behind the selection, mapping subclips to their parent
            // file. For example, file A plus two subclips of A gives one entry, so A is checked
            // once.
            List<FileAssetViewModel> files = new List<FileAssetViewModel>();
            foreach (AssetViewModel item in ContainerGroup.SelectedItems)
            {
                FileAssetViewModel file = item as FileAssetViewModel;
                if (file == null)
                {
                    SubClipViewModel sub = item as SubClipViewModel;
                    if (sub != null)
                        file = sub.Parent as FileAssetViewModel;
                }

                if (file != null && !files.Contains(file))
                    files.Add(file);
            }

            bool isSourceAllExist = true;
            // Every missing source file is reported before the drag is abandoned, not just the
            // first one found.
            for (int i = files.Count - 1; i >= 0; i--)
            {
                FileAssetViewModel file = files[i];
                if (!file.IsSourceFileExist)
                {
                    isSourceAllExist = false;
                    file.HandleFileMissed();
                }
            }

            if (!isSourceAllExist)
            { return; }

            // Music that cannot be used freely may be dragged only when the background music
            // license limitation is above 0.
            MusicAssetViewModel musicAsset = this as MusicAssetViewModel;
            if (musicAsset != null)
            {
                //Add limitation for BGM
                if (!musicAsset.CanUse)//is premium music
                {
                    if (LicenseHelper.GetLimitationValue(LicenseLimitationId.AllowBackgroundMusic, true, true) <= 0)
                        return;
                }
            }

            // Clears the press flag so that a later release does not narrow the selection after
            // the drag.
            _isClickDown = false;
            // The payload holds the IDs of all selected items together with this item as the drag
            // origin.
            List<AssetId> assetIds = new List<AssetId>();
            foreach (var item in ContainerGroup.SelectedItems)
            {
                assetIds.Add(item.Model.AssetID);
            }
            DataObject dataObject = new DataObject(typeof(DragAssets), new DragAssets(this, assetIds));
            IsDragAdornerEnable = true;
            //Clear the preview selection while start to drag and avoid to shown the adorner of previewview there
            EditingViewSolution.PreivewView.ClearPreviewSelection();
            // In WPF this call blocks until the drop ends, and it allows either copy or move.
            DragDrop.DoDragDrop(this.View, dataObject, DragDropEffects.Copy | DragDropEffects.Move);
        }

        void IDragBeginHandler.OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = true;
        }

        #endregion IDragBeginHandler

        protected override void Dispose(bool disposing)
        {
            // Takes this item out of the group's selection and clears the group's latest selected
            // pointer, so the group keeps no reference to a disposed item.
            if (disposing && ContainerGroup != null)
            {
                if (this.IsSelected)
                    ContainerGroup.RemoveSelectedItem(this);

                if (ContainerGroup.LatestSelectedItem == this)
                    ContainerGroup.LatestSelectedItem = null;
            }
            base.Dispose(disposing);
        }

        #region Nested Class

        /// <summary>
        /// Enabled through IsRenameEnabled, so only with exactly one item selected. Execute applies
        /// the same license gate as a click on the name, then opens the editor immediately with no
        /// delay.
        /// </summary>
        private class RenameCommand : ViewModelCommandBase<MediaAssetViewModel>
        {
            public RenameCommand(MediaAssetViewModel viewModel, bool isBind2Enable)
                : base(viewModel, isBind2Enable)
            {
            }

            public override bool CanExecuteExternal(object parameter)
            {
                return viewModel.IsRenameEnabled;
            }

            public override void Execute(object parameter)
            {
                if (!EditingViewSolution.EditViewModel.IsEasyModeView && LicenseHelper.GetLimitationValue(LicenseLimitationId.AllowDirectModification_on_media_clips, false, true) <= 0)
                {
                    return;
                }
                viewModel.ChangeRenameStatus(true);
            }
        }

        /// <summary>
        /// Applies the same license gate as renaming, then deletes the whole current selection of
        /// the group.
        /// </summary>
        private class DeleteSelectedAssetsCommand : ViewModelCommandBase<MediaAssetViewModel>
        {
            public DeleteSelectedAssetsCommand(MediaAssetViewModel viewModel, bool isBind2Enable)
                : base(viewModel, isBind2Enable)
            {
            }

            public override void Execute(object parameter)
            {
                if (!EditingViewSolution.EditViewModel.IsEasyModeView && LicenseHelper.GetLimitationValue(LicenseLimitationId.AllowDirectModification_on_media_clips, false, true) <= 0)
                {
                    return;
                }
                viewModel.DeleteSelectedAssets();
            }
        }

        #endregion Nested Class
    }

    /// <summary>
    /// Grouping key built from the item's AI tag. A null item throws ArgumentNullException, and an
    /// item that is not IGroupItems throws ArgumentException.
    /// </summary>
    public class AssetAITagGroupDescription : GroupDescription
    {
        public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            var groupItem = item as IGroupItems;
            if (!(item is IGroupItems))
                throw new ArgumentException("Not an IGroupItem", "item");

            return groupItem.GroupAITag;
        }
    }

    /// <summary>
    /// Grouping key built from the item's face value, with the same argument checks as the AI tag
    /// grouping.
    /// </summary>
    public class AssetFaceGroupDescription : GroupDescription
    {
        public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            var groupItem = item as IGroupItems;
            if (!(item is IGroupItems))
                throw new ArgumentException("Not an IGroupItem", "item");

            return groupItem.GroupFace;
        }
    }

    /// <summary>
    /// Grouping key built from the item's place value, with the same argument checks as the AI tag
    /// grouping.
    /// </summary>
    public class AssetPlaceGroupDescription : GroupDescription
    {
        public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            var groupItem = item as IGroupItems;
            if (!(item is IGroupItems))
                throw new ArgumentException("Not an IGroupItem", "item");

            return groupItem.GroupPlace;
        }
    }

    public class AudioTypeWithFavoritesGroupDescription : GroupDescription
    {
        /// <summary>
        /// Matches the exact type only, so any other type, subclasses included, gets null.
        /// </summary>
        public static string GetGroupDescription(Type audioType)
        {
            if (audioType == typeof(AudioFileViewModel))
            {
                return Strings.AssetsManagerAudioTypeGroupMyMusic;
            }
            else if (audioType == typeof(MusicAssetViewModel))
            {
                return Strings.AssetsManagerAudioTypeGroupSampleMusic;
            }
            return null;
        }

        /// <summary>
        /// Precedence is favorites first, then a non-empty GroupName on an AudioFileViewModel, then
        /// the label for the audio type. For example, a favorite audio file with a GroupName goes
        /// to the favorites group.
        /// </summary>
        public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            var groupItem = item as IAudioGroupItems;
            if (groupItem == null)
                throw new ArgumentException("Not an IAudioGroupItems", "item");

            AssetViewModel avm = item as AssetViewModel;
            if (avm != null && avm.IsFavorite)
            {
                return Strings.AssetsManagerMenuItemMyFavorites;
            }

            AudioFileViewModel audioFileVM = item as AudioFileViewModel;
            if (audioFileVM != null && !string.IsNullOrEmpty(audioFileVM.GroupName))
            {
                return audioFileVM.GroupName;
            }

            return GetGroupDescription(groupItem.GroupAudioType);
        }
    }

}
