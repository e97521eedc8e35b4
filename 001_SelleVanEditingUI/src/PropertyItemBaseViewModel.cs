/*
 * Backs one collapsible property item in the property tree, holding the edited visual item model
 * and reacting to its view's load and unload. When the view loads, the item takes that view,
 * refreshes its expansion binding, runs any scroll request left pending, and hooks the header's
 * mouse events so a click without drag toggles expansion. BringIntoView looks for this item's
 * container in the palette's item lists and scrolls to it now, or marks it to be scrolled on the
 * next load. Value-edit and toggle handlers block changes outside easy mode when a license
 * limitation value is zero or less. Timeline format changes are passed down to every child.
 */
#region Namespace Imports

using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;

using SelleVan.Common;
using SelleVan.Editing;
using System.Windows.Controls.Primitives;
using SelleVan.Utilities.UndoRedo;

#endregion

namespace SelleVan.EditingUI
{
    public abstract class PropertyItemBaseViewModel : TreeViewItemViewModel, INotifyTimelineFormatChanged
    {
        protected bool isPartOfAction;
        protected FrameworkElement view;
        protected VisualItemViewModel model;
        private SelleVan.Utilities.UndoRedo.History history;
        private ResourceDictionary normalResourceDic;
        private ResourceDictionary expandResourceDic;
        /// <summary>
        /// Container last found by BringIntoView; the deferred scroll in OnLoaded uses it.
        /// </summary>
        private FrameworkElement itemUI;
        /// <summary>
        /// Set when BringIntoView finds a container before any view has loaded; OnLoaded reads and
        /// clears it.
        /// </summary>
        private bool bringIntoView;
        /// <summary>
        /// Press state and start position, used to tell a header click from a drag.
        /// </summary>
        private bool mouseLeftButtonDown;
        private Point startPoint;

        #region Constructor

        public PropertyItemBaseViewModel(VisualItemViewModel model, TreeViewItemViewModel parent)
            : base(parent)
        {
            this.model = model;

            // The parent must be a PropertyManager: another type throws InvalidCastException, and
            // a null parent casts through but throws at the History access.
            PropertyManager propertyManager = (PropertyManager)parent;
            history = propertyManager.History;
        }

        #endregion

        #region Public Properties

        public virtual string Name
        {
            get { return model.Name; }
        }

        public VisualItemViewModel Model
        {
            get
            {
                return model;
            }
        }

        /// <summary>
        /// Read from EditingViewSolution.Current on each access, not from the field set in the
        /// constructor.
        /// </summary>
        internal SelleVan.Utilities.UndoRedo.History History
        {
            get
            {
                return EditingViewSolution.Current.History;
            }
        }

        /// <summary>
        /// Each get returns a new command that wraps OnLoaded.
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnLoaded);
            }
        }

        public ICommand UnLoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnUnLoaded);
            }
        }

        #endregion

        #region Public Methods

        public bool IsOwnTheModel(VisualItemViewModel model)
        {
            // Uses ==, which is reference identity unless VisualItemViewModel overloads the
            // operator.
            return model == this.model;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region INotifyTimelineFormatChanged Members

        /// <summary>
        /// Every child must implement INotifyTimelineFormatChanged, or the cast throws
        /// InvalidCastException; with no children nothing happens.
        /// </summary>
        public virtual void OnTimelineFormatChanged(string formatName)
        {
            foreach (TreeViewItemViewModel viewModel in Children)
            {
                ((INotifyTimelineFormatChanged)viewModel).OnTimelineFormatChanged(formatName);
            }
        }

        #endregion

        #region Handler of Load and Unload event

        protected virtual void OnLoaded(object sender)
        {

            // Throws if the sender is not a FrameworkElement. A null sender leaves view null, so
            // the header hookup below is skipped.
            view = (FrameworkElement)sender;

            // Raised again so the freshly loaded view picks up the current expansion state.
            this.OnPropertyChanged("IsExpanded");

            if (bringIntoView)
            {
                // Runs the scroll that BringIntoView deferred, after view is set, and clears the
                // flag so it happens only once.
                BrintInToView(itemUI);
                bringIntoView = false;

            }

            if (view != null)
            {

                // Without an element named EffectItemHeader in the view's namescope, clicking the
                // header does not expand the item.
                UIElement headerUI = view.FindName("EffectItemHeader") as UIElement;

                if (headerUI != null)
                {
                    headerUI.MouseLeftButtonDown += headerUI_MouseLeftButtonDown;
                    headerUI.MouseLeftButtonUp += headerUI_MouseLeftButtonUp;
                    headerUI.MouseEnter += headerUI_MouseEnter;
                    headerUI.MouseLeave += headerUI_MouseLeave;
                }
            }

        }

        /// <summary>
        /// Removes the same four handlers that OnLoaded added; view itself stays assigned.
        /// </summary>
        protected virtual void OnUnLoaded(object sender)
        {

            if (view != null)
            {

                UIElement headerUI = view.FindName("EffectItemHeader") as UIElement;

                if (headerUI != null)
                {
                    headerUI.MouseLeftButtonDown -= headerUI_MouseLeftButtonDown;
                    headerUI.MouseLeftButtonUp -= headerUI_MouseLeftButtonUp;
                    headerUI.MouseEnter -= headerUI_MouseEnter;
                    headerUI.MouseLeave -= headerUI_MouseLeave;
                }

            }
        }

        protected virtual void OnPreValueEdit(object sender, RoutedEventArgs e)
        {
            if (!(sender is ValueEditor))
            {
                throw new NotSupportedException("sender must be ValueEditor control!");
            }

            // In easy mode the check short-circuits and the license is not queried. Otherwise a
            // limitation value of 0 or less stops the edit, and a positive value leaves
            // ShouldStopValueEdit untouched.
            if (!EditingViewSolution.EditViewModel.IsEasyModeView
                && LicenseHelper.GetLimitationValue((Ellemex.License.LicenseLimitationId)(501), false, true) <= 0)
            {
                ((ValueEditor)sender).ShouldStopValueEdit = true;
            }
        }

        virtual protected void toggleButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is ToggleButton))
            {
                throw new NotSupportedException("sender must be ToggleButton control!");
            }

            // Blocks only when the button is unchecked, so switching on can be refused while
            // switching off always goes through. IsChecked.Value throws if IsChecked is null.
            if (!((System.Windows.Controls.Primitives.ToggleButton)sender).IsChecked.Value
                && !EditingViewSolution.EditViewModel.IsEasyModeView
                && LicenseHelper.GetLimitationValue((Ellemex.License.LicenseLimitationId)501, false, true) <= 0)
            {
                // Handling the preview event keeps the click from reaching the button, so it stays
                // unchecked.
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Same guard as toggleButton_PreviewMouseLeftButtonDown, but checked against a different
        /// limitation id.
        /// </summary>
        virtual protected void toggleButtonKeyframeHandling_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is ToggleButton))
            {
                throw new NotSupportedException("sender must be ToggleButton control!");
            }

            if (!((System.Windows.Controls.Primitives.ToggleButton)sender).IsChecked.Value
                && !EditingViewSolution.EditViewModel.IsEasyModeView
                && LicenseHelper.GetLimitationValue((Ellemex.License.LicenseLimitationId)343, false, true) <= 0)
            {
                e.Handled = true;
                return;
            }
        }

        private void headerUI_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseLeftButtonDown = true;
            // Position is taken relative to view, and the release handler measures against the
            // same reference.
            startPoint = Mouse.GetPosition(view);
        }
        private void headerUI_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point endPoint = Mouse.GetPosition(view);
            if (mouseLeftButtonDown)
            {
                // Toggles only if the pointer moved no more than the system drag distance on both
                // axes. With a 4-pixel minimum, a press at (10,10) and release at (13,12) toggles,
                // while a release at (20,10) counts as a drag.
                if (Math.Abs(startPoint.X - endPoint.X) <= SystemParameters.MinimumHorizontalDragDistance && Math.Abs(startPoint.Y - endPoint.Y) <= SystemParameters.MinimumVerticalDragDistance)
                {
                    IsExpanded = !IsExpanded;
                }
            }

            // Reset so that a later release without a matching press does not toggle.
            mouseLeftButtonDown = false;
        }
        void headerUI_MouseEnter(object sender, MouseEventArgs e)
        {
            // Clearing on enter and leave stops a press made outside, or a press that left and
            // came back, from toggling on release.
            mouseLeftButtonDown = false;
        }
        void headerUI_MouseLeave(object sender, MouseEventArgs e)
        {
            mouseLeftButtonDown = false;
        }





        #endregion

        #region Private method

        internal void NotifyStartPropertyChange()
        {
            // Publishes a TimelineAction.Start carrying this item's model on the
            // TimelineActionEvent channel.
            EditingSolution.GetEvent<TimelineActionEvent>().Publish(new TimelineActionEventArgs(TimelineAction.Start, model));
        }

        protected void LoadNormalResource()
        {
        }

        protected void LoadExpandResource()
        {
        }

        private void LoadResourceDictionary(ResourceDictionary dic)
        {
            // Does nothing without a loaded view. Otherwise every merged dictionary is cleared
            // first, so dic becomes the only one.
            if (view != null)
            {
                if (view.Resources.MergedDictionaries != null
                    && view.Resources.MergedDictionaries.Count > 0)
                {
                    view.Resources.MergedDictionaries.Clear(); 
                }

                view.Resources.MergedDictionaries.Add(dic);
            }
        }

        internal void BringIntoView()
        {
            // FindParent must return a PropertyManager ancestor; a null result throws at the
            // propertyPalette access.
            PropertyManager pm = (PropertyManager)this.FindParent<PropertyManager>();
            FrameworkElement propertyPaletteUI = pm.propertyPalette;
            if (propertyPaletteUI != null)
            {
                FrameworkElement ui = null;

                ItemsControl baseEffectItems = propertyPaletteUI.FindName("AudioBaseEffectItems") as ItemsControl;
                ItemsControl textItems = propertyPaletteUI.FindName("TextItems") as ItemsControl;
                ItemsControl otherBaseEffectItems = propertyPaletteUI.FindName("OtherBaseEffectItems") as ItemsControl;
                ItemsControl customPropertiesItems = propertyPaletteUI.FindName("OtherCustomEffectItems") as ItemsControl;
                ItemsControl audioCustomPropertiesItems = propertyPaletteUI.FindName("AudioCustomEffectItems") as ItemsControl;
                ItemsControl transitionItems = propertyPaletteUI.FindName("TransitionItems") as ItemsControl;


                // The six lists are searched in a fixed order and the first container found wins.
                // ContainerFromItem returns null when this item is not in that list or has no
                // generated container.
                if (baseEffectItems != null)
                    ui = baseEffectItems.ItemContainerGenerator.ContainerFromItem(this) as FrameworkElement;

                if (ui == null && textItems != null)
                    ui = textItems.ItemContainerGenerator.ContainerFromItem(this) as FrameworkElement;

                if (ui == null && otherBaseEffectItems != null)
                    ui = otherBaseEffectItems.ItemContainerGenerator.ContainerFromItem(this) as FrameworkElement;

                if (ui == null && customPropertiesItems != null)
                    ui = customPropertiesItems.ItemContainerGenerator.ContainerFromItem(this) as FrameworkElement;

                if (ui == null && audioCustomPropertiesItems != null)
                    ui = audioCustomPropertiesItems.ItemContainerGenerator.ContainerFromItem(this) as FrameworkElement;

                if (ui == null && transitionItems != null)
                    ui = transitionItems.ItemContainerGenerator.ContainerFromItem(this) as FrameworkElement;


                // Overwritten even when nothing was found, so a failed search leaves itemUI null.
                itemUI = ui;

                if (ui != null)
                {
                    // With a loaded view the scroll happens now; otherwise it waits for OnLoaded.
                    if (view != null)
                    {
                        BrintInToView(ui);
                    }
                    else
                    {
                        bringIntoView = true;
                    }
                }
            }
        }

        private void BrintInToView(FrameworkElement ele)
        {
            if (ele != null)
            {
                // Nothing happens if the element has no ancestor named ContentScrollViewer or the
                // viewer has no ContentContainer.
                ScrollViewer scv = ele.FindParentByName("ContentScrollViewer") as ScrollViewer;
                if (scv != null)
                {
                    FrameworkElement container = scv.FindName("ContentContainer") as FrameworkElement;

                    if (container != null)
                    {
                        // Takes the element's top edge in the container's coordinates as the
                        // offset. An element whose top sits 240 units down the container is
                        // scrolled to offset 240.
                        double offset = ele.TransformToVisual(container).Transform(new Point(0, 0)).Y;
                        scv.ScrollToVerticalOffset(offset);
                    }
                }
            }
        }

        #endregion
    }
}
