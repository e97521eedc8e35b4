/*
 * Backs the media library panel. It forwards the Loaded and Unloaded events of group containers
 * and asset items to the view-model commands, passing the element. When the tab changes, it
 * updates the view model's SelectedMediaType and binds TabHeaderRightMargin to the new tab
 * content's ActualFilterControlWidth. A header click, tracked by _headerMouseDown as a press then
 * a release without leaving, toggles an expander whose checked state opens the import menu. The
 * MiniHub button imports files for the selected kind through ImportOlympHost.
 */
using SelleVan.Assets.Interface;
using SelleVan.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for EditMediaData.xaml
    /// </summary>
    public partial class EditMediaData : UserControl
    {
        /// <summary>
        /// Defaults to 0.0 and is re-bound on every tab change.
        /// </summary>
        public static readonly DependencyProperty TabHeaderRightMarginProperty =
            DependencyProperty.Register("TabHeaderRightMargin", typeof(double), typeof(EditMediaData), new UIPropertyMetadata(0.0));


        public EditMediaData()
        {
            InitializeComponent();

            //set the initial status
            VideoGroupContainer.IsSelected = true;

            //set the NameScope for the ImportContextMenu, make the category header commands feature work
            var importContextMenu = TryFindResource("ImportContextMenu") as ContextMenu;
            // A context menu taken from resources sits outside this control's element tree. Giving
            // it this control's NameScope lets names used inside the menu resolve to this
            // control's elements.
            if (null != importContextMenu)
            {
                NameScope.SetNameScope(importContextMenu, NameScope.GetNameScope(this));
            }
        }


        #region Properties

        /// <summary>
        /// Gets or sets the tab header right margin.
        /// </summary>
        /// <value>
        /// The tab header right margin.
        /// </value>
        public double TabHeaderRightMargin
        {
            get { return (double)GetValue(TabHeaderRightMarginProperty); }
            set { SetValue(TabHeaderRightMarginProperty, value); }
        }


        #endregion Properties


        #region EventHandlers

        /// <summary>
        /// Set when the header is pressed and cleared on release or when the pointer leaves, so a
        /// toggle needs both the press and the release inside the header.
        /// </summary>
        private bool _headerMouseDown = false;

        private void ListHeader_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_headerMouseDown)
            {
                // Checking the expander raises Expander_Checked, which opens the import menu.
                Expander.IsChecked = !Expander.IsChecked;
                _headerMouseDown = false;
            }
        }

        /// <summary>
        /// The import menu drops down from the expander when it is checked (a left click on it or on the
        /// header); closing the menu unchecks it. A right click opens the menu as before.
        /// </summary>
        private void Expander_Checked(object sender, RoutedEventArgs e)
        {
            // Setting the expander as PlacementTarget makes the menu drop down from it rather than
            // from the pointer.
            ImportMenu.PlacementTarget = Expander;
            ImportMenu.IsOpen = true;
        }

        private void ImportMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Unchecking here lets the next click check the expander again and reopen the menu.
            Expander.IsChecked = false;
        }

        private void ListHeader_MouseLeave(object sender, MouseEventArgs e)
        {
            _headerMouseDown = false;
        }

        private void ListHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _headerMouseDown = true;
        }

        private void GroupContainer_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model's command receives the container element itself as its parameter.
            StaticGroupViewModel groupContainerVM = (sender as FrameworkElement).DataContext as StaticGroupViewModel;
            if (null != groupContainerVM)
            {
                if (null != groupContainerVM.LoadedCommand)
                {
                    groupContainerVM.LoadedCommand.Execute(sender);
                }
            }
        }

        private void GroupContainer_Unloaded(object sender, RoutedEventArgs e)
        {
            StaticGroupViewModel groupContainerVM = (sender as FrameworkElement).DataContext as StaticGroupViewModel;
            if (null != groupContainerVM)
            {
                if (null != groupContainerVM.UnLoadedCommand)
                {
                    groupContainerVM.UnLoadedCommand.Execute(sender);
                }
            }
        }

        /// <summary>
        /// A thumbnail item hands its view to its asset; list rows are handled by EditAssetGroup.
        /// </summary>
        private void Asset_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            AssetViewModel asset = element.DataContext as AssetViewModel;
            MediaDataViewModel vm = DataContext as MediaDataViewModel;
            // In list mode nothing happens here. Storing the view mode on the element marks it as
            // having received the Loaded command, which Asset_Unloaded checks.
            if (asset != null && vm != null && vm.ViewMode != AssetsViewMode.ListMode)
            {
                AssetViewModeHelper.SetViewMode(element, vm.ViewMode);
                asset.LoadedCommand.Execute(element);
            }
        }

        private void Asset_Unloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            AssetViewModel asset = element.DataContext as AssetViewModel;
            // The Unloaded command runs only for elements whose stored view mode is not Unknown.
            if (asset != null && AssetViewModeHelper.GetViewMode(element) != AssetsViewMode.Unknown)
            {
                asset.UnLoadedCommand.Execute(element);
            }
        }

        /// <summary>
        /// Opens the media hub's library browser on the selected tab's kind; the files picked there
        /// are added to the library. Nothing happens when the media hub is not installed.
        /// </summary>
        private void MiniHub_Click(object sender, RoutedEventArgs e)
        {
            MediaDataViewModel vm = DataContext as MediaDataViewModel;
            // Returns without doing anything if there is no view model or the media hub is not
            // installed.
            if (vm == null || !EllemexSolution.Instance.IsMediaHubInstalled)
            {
                return;
            }
            ImportOlympHost host = new ImportOlympHost();
            // Each batch of paths the host reports is passed to AddMediaFiles.
            host.OnFileAdding += delegate(object s, AddingFileEventArgs args) { vm.AddMediaFiles(args.FilePaths, true); };
            // Picture maps to Picture and Audio to Audio. Any other kind, None included, opens the
            // Video browser.
            host.StartImport(vm.SelectedMediaType == MediaGroupType.Picture ? ImportOlympHost.ImportType.Picture
                : vm.SelectedMediaType == MediaGroupType.Audio ? ImportOlympHost.ImportType.Audio : ImportOlympHost.ImportType.Video);
            host.Close();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //handle the selectionchange event from TabControl(assets panel tabControl)
            if (e.OriginalSource is System.Windows.Controls.TabControl)
            {
                MediaDataViewModel vm = DataContext as MediaDataViewModel;

                if(vm != null && ((TabControl)sender).SelectedItem as ContentControl != null)
                {
                    StaticGroupViewModel svm = ((ContentControl)((TabControl)sender).SelectedItem).DataContext as StaticGroupViewModel;
                    if(svm != null)
                    {
                        // Maps the group's MediaTypes value to MediaGroupType. Unlisted types
                        // become None.
                        switch(svm.Type)
                        {
                            case SelleVan.AssetsManager.MediaTypes.Video:
                                vm.SelectedMediaType = MediaGroupType.Video;
                                break;
                            case SelleVan.AssetsManager.MediaTypes.Picture:
                                vm.SelectedMediaType = MediaGroupType.Picture;
                                break;
                            case SelleVan.AssetsManager.MediaTypes.Audio:
                                vm.SelectedMediaType = MediaGroupType.Audio;
                                break;
                            default:
                                vm.SelectedMediaType = MediaGroupType.None;
                                break;
                        }
                    }

                    //Update TabHeaderMargin Value
                    BindingOperations.ClearBinding(this, TabHeaderRightMarginProperty);

                    Binding filterWidthBindingFromFilt = new Binding("ActualFilterControlWidth");
                    // The source is the tab item's Content, not its DataContext.
                    object filterBindSource = ((ContentControl)((TabControl)sender).SelectedItem).Content;
                    filterWidthBindingFromFilt.Source = filterBindSource;
                    filterWidthBindingFromFilt.Mode = BindingMode.OneWay;

                    SetBinding(TabHeaderRightMarginProperty, filterWidthBindingFromFilt);
                }                
            }
        }

        #endregion EventHandlers
    }
}
