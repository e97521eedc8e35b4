/*
 * Backs the template page of the PIP wizard: it shows the PIP template category as a filtered
 * tree, keeps one template asset as current, lists the background images that template offers, and
 * plays the template's preview video. The category view model sits in a static field, so all
 * instances share one tree. That tree is built once the CategoryManager reports it is initialized,
 * and InitializeCategory then selects the first asset and fills the background list. Picking
 * another asset through its IsSelectedChanged event swaps the current template, refills the
 * backgrounds, raises IsTemplateSelectedChanged and reopens the preview. The Loaded and Unloaded
 * commands attach and detach handlers on named controls in the view and create or close the
 * preview player.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using SelleVan.Common;
using SelleVan.AssetsManager;
using System.Windows.Input;
using SelleVan.NVResources;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Threading;

namespace SelleVan.EditingUI
{
    public class PipWizardPreviewModel : ViewModeBase
    {
		/// <summary>
		/// Shared by every instance: a later constructor reuses it, and Dispose on any instance
		/// disposes it and sets it to null for all of them.
		/// </summary>
		private static CategoryViewModel TemplateViewModel;
        /// <summary>
        /// The asset whose IsCurrentTemplate flag is set; it drives the background list and the
        /// preview video, and the settings model reads it through CurrentPipVM.
        /// </summary>
        private PipAssetViewModel CurrentPIPViewModel;

        /// <summary>
        /// Raised only on a false-to-true selection change of a template asset, after the current
        /// template and background list have been updated.
        /// </summary>
        protected internal event IsTemplateSelectedEventHandler IsTemplateSelectedChanged;
        protected internal delegate void IsTemplateSelectedEventHandler(DependencyObject sender, DependencyPropertyChangedEventArgs e);

        private Button BkImgButton;
        private ListBox BkImgList;
        /// <summary>
        /// Kept across unload and load so the tree's scroll position can be restored when the view
        /// is shown again.
        /// </summary>
        private double ScrollVerticalOffset;
        /// <summary>
        /// Set and cleared by the context menu's Opened and Closed events, so a click on the button
        /// does not try to open a menu that is already open.
        /// </summary>
        private bool IsContexMenuOpened;
        private ScrollViewer TreeViewScrollView;

        /// <summary>
        /// Created on each load and closed on unload or dispose; null while the view is not loaded.
        /// </summary>
        private IPlaybackControl playbackControl;

        ObservableCollection<PipWizardBackgroundImageViewModel> BkImgCollection = new ObservableCollection<PipWizardBackgroundImageViewModel>();

        /// <summary>
        /// With the shared tree already built, only the per-instance work is redone: selection is
        /// reset, this instance's handler is attached to every asset, and the backgrounds are
        /// refilled.
        /// </summary>
        public PipWizardPreviewModel()
        {
			if (TemplateViewModel == null)
			{
				CreateTemplateCategoryModel();
			}
			else
			{
				InitializeCategory();
			}
        }

        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (TemplateViewModel != null)
				{
					// Detaches this instance's selection handler from every asset before the
					// shared tree is disposed.
					foreach (TreeViewItemViewModel parentItem in TemplateViewModel.Children)
					{
						StaticGroupViewModel groupItem = parentItem as StaticGroupViewModel;
						if (groupItem != null)
						{
							foreach (TreeViewItemViewModel childItem in groupItem.Children)
							{
								PipAssetViewModel Item = childItem as PipAssetViewModel;
								if (Item != null)
								{
									Item.IsSelectedChanged -= Asset_IsSelectedChanged;
								}
							}
						}
					}
					TemplateViewModel.Dispose();
					TemplateViewModel = null;
				}

				CurrentPIPViewModel = null;
				
				if (playbackControl != null) 
				{
					playbackControl.Close();
					playbackControl = null;
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Each read returns a new command object bound to OnPIPWizardLoaded.
		/// </summary>
		public ICommand LoadedCommand
		{
			get
			{
				return new DelegateCommand<Object>(OnPIPWizardLoaded);
			}
		}

		public ICommand UnloadedCommand
		{
			get
			{
				return new DelegateCommand<Object>(OnPIPWizardUnLoaded);
			}
		}

		public override string ToString()
		{
			return Strings.GetString("PIPWizard.Template");
		}

		/// <summary>
		/// The sender is the view's root element, used to look up the named controls. On a repeated
		/// load, handlers on the controls found last time are removed first, so no handler runs
		/// twice.
		/// </summary>
		private void OnPIPWizardLoaded(Object sender)
		{
			FrameworkElement root = sender as FrameworkElement;
			if (root != null)
			{                
				// Background image private ui init
				if ((this.BkImgButton != null) && (this.BkImgButton.ContextMenu != null))
				{
				    this.BkImgButton.ContextMenu.Closed -= this.ContextMenu_Closed;
				    this.BkImgButton.ContextMenu.Opened -= this.ContextMenu_Opened;
				    this.BkImgButton.PreviewMouseLeftButtonUp -= this.BkImgButton_PreviewMouseLeftButtonUp;
				}
				this.BkImgButton = root.FindName("BkImgButton") as Button;
				if (this.BkImgButton != null)
				{
				    this.BkImgButton.ContextMenu.Closed += this.ContextMenu_Closed;
				    this.BkImgButton.ContextMenu.Opened += this.ContextMenu_Opened;
				    this.BkImgButton.PreviewMouseLeftButtonUp += this.BkImgButton_PreviewMouseLeftButtonUp;
				}

				if (this.BkImgList != null)
				    this.BkImgList.SelectionChanged -= this.BkImgList_SelectionChanged;
				this.BkImgList = root.FindName("BkImgList") as ListBox;
				if (this.BkImgList != null)
				    this.BkImgList.SelectionChanged += this.BkImgList_SelectionChanged;

                if (TreeViewScrollView != null)
                    TreeViewScrollView.ScrollChanged -= this.TreeViewScrollView_ScrollChanged;
                TreeViewScrollView = root.FindChildByName("TreeViewScroll") as ScrollViewer;
                if (TreeViewScrollView != null)
                {
                    // Restores the offset recorded by TreeViewScrollView_ScrollChanged or set
                    // through ScrollPosition.
                    TreeViewScrollView.ScrollToVerticalOffset(ScrollVerticalOffset);
                    TreeViewScrollView.ScrollChanged += this.TreeViewScrollView_ScrollChanged;
                }

                var previewContainer = root.FindName("PreviewContainer") as Decorator;
                // A new player is placed into the preview container on every load at 192 by 144,
                // set to autoplay, loop and keep its frame; it opens the current template's
                // preview file when a template is already chosen.
                GrabberPlayer player = new GrabberPlayer();
                player.Width = 192;
                player.Height = 144;
                player.IsAutoPlay = true;
                player.IsLoop = true;
                player.IsKeepFrame = true;
                previewContainer.Child = player;
                if (CurrentPIPViewModel != null)
                    player.OpenSource(PlayBackSource.CreateVideoSource(CurrentPIPViewModel.TemplatePreviewFile.LocalPath));
                playbackControl = player;
			}
        }

		private double FrameRate
		{
			get
			{
				return EditingViewSolution.Current.Setting.FrameRate.DoubleValue;
			}
		}

		/// <summary>
		/// Picks the ratio terms from the project setting: 4:3 keeps w=4, h=3, 16:9 gives 16 and 9,
		/// 2.21:1 gives 221 and 100, and any other ratio uses the output resolution itself, for
		/// example 1920 by 1080 gives FromInt(1920, 1080).
		/// </summary>
		private VMDResolution AspectRatio
		{
			get
			{
				VMDAspectRatio aspectRatio = EditingViewSolution.Current.Setting.AspectRatio;
				VMDResolution outputSize = EditingViewSolution.Current.Setting.Resolution;
				int w = 4, h = 3;
				if (aspectRatio.Is4x3)
				{
					// Not needed.
				}
				else if (aspectRatio.Is16x9)
				{
					w = 16;
					h = 9;
				}
				else if (aspectRatio.Is221x100)
				{
					w = 221;
					h = 100;
				}
				else
				{
					w = outputSize.Width;
					h = outputSize.Height;
				}
				return VMDResolution.FromInt(w, h);
			}
		}

        private void TreeViewScrollView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollVerticalOffset = e.VerticalOffset;
        }

		/// <summary>
		/// Detaches every handler that OnPIPWizardLoaded attached, drops the control references and
		/// closes the preview player; the template tree and scroll offset are kept.
		/// </summary>
		public void OnPIPWizardUnLoaded(Object sender)
		{
            if ((BkImgButton != null) && (BkImgButton.ContextMenu != null))
            {
                BkImgButton.ContextMenu.Closed -= this.ContextMenu_Closed;
                BkImgButton.ContextMenu.Opened -= this.ContextMenu_Opened;
                BkImgButton.PreviewMouseLeftButtonUp -= this.BkImgButton_PreviewMouseLeftButtonUp;
                this.BkImgButton = null;
            }
            if (BkImgList != null)
            {
                BkImgList.SelectionChanged -= this.BkImgList_SelectionChanged;
                this.BkImgList = null;
            }
            if (TreeViewScrollView != null)
            {
                TreeViewScrollView.ScrollChanged -= this.TreeViewScrollView_ScrollChanged;
                this.TreeViewScrollView = null;
            }
            if (playbackControl != null) 
            {
                playbackControl.Close();
                playbackControl = null;
            }
		}

        /// <summary>
        /// Only an added item changes the current background; a pure deselection leaves it as it
        /// was.
        /// </summary>
        private void BkImgList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                CurrentBkImgViewModel = e.AddedItems[0] as PipWizardBackgroundImageViewModel;
                this.OnPropertyChanged("CurrentBackgroundThumbnail");
            }
        }

        /// <summary>
        /// Opens the button's context menu on a left click, placed below the button, unless the
        /// Opened event has already marked it as open.
        /// </summary>
        private void BkImgButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((BkImgButton != null) && (!this.IsContexMenuOpened))
            {
                if ((BkImgButton.ContextMenu != null) && (BkImgButton.ContextMenu.IsOpen == false))
                {
                    BkImgButton.ContextMenu.PlacementTarget = BkImgButton;
                    BkImgButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    ContextMenuService.SetPlacement(BkImgButton, System.Windows.Controls.Primitives.PlacementMode.Bottom);
                    BkImgButton.ContextMenu.IsOpen = true;
                }
            }
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            this.IsContexMenuOpened = true;
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            if (this.BkImgButton.ContextMenu != null)
            {
                bool isContextMenuOpen = this.BkImgButton.ContextMenu.IsOpen;
            }
            this.IsContexMenuOpened = false;
        }

		private PipWizardBackgroundImageViewModel _currentBkImgViewModel;

		/// <summary>
		/// Builds the shared tree on first read. When the category manager is not yet initialized,
		/// this still returns null and the tree arrives later through the InitializeCompleted
		/// event.
		/// </summary>
		public CategoryViewModel TemplateCategoryViewModel
		{
			get
			{
				if (TemplateViewModel == null)
				{
					CreateTemplateCategoryModel();
				}

				return TemplateViewModel;
			}
		}

        public ObservableCollection<PipWizardBackgroundImageViewModel> BackgroundImageList
        {
            get
            {
                return BkImgCollection;
            }
        }

        /// <summary>
        /// Reads and writes go to the current background entry; with none selected the getter
        /// returns an empty string and the setter does nothing.
        /// </summary>
        public String CurrentBackgroundImage
        {
            get
            {
                if (CurrentBkImgViewModel != null)
                    return CurrentBkImgViewModel.BackgroundImageName;

                return "";
            }
            set
            {
                if (CurrentBkImgViewModel != null)
                    CurrentBkImgViewModel.BackgroundImageName = value;
            }
        }

		/// <summary>
		/// Setting this raises a change only for this property; callers raise
		/// CurrentBackgroundThumbnail themselves after setting it.
		/// </summary>
		public PipWizardBackgroundImageViewModel CurrentBkImgViewModel
        {
            get
			{
				return _currentBkImgViewModel;
			}
			set
			{
				_currentBkImgViewModel = value;
				OnPropertyChanged("CurrentBkImgViewModel");
			}
        }

        public String CurrentBackgroundThumbnail
        {
            get
            {
                if (CurrentBkImgViewModel != null)
                    return CurrentBkImgViewModel.BackgroundThumbnail;

                return "";
            }
            set
            {
                if (CurrentBkImgViewModel != null)
                    CurrentBkImgViewModel.BackgroundThumbnail = value;
            }
        }

        public PipAssetViewModel CurrentPipVM
        {
            get
            {
                return CurrentPIPViewModel;
            }
        }

        /// <summary>
        /// True exactly when the current template offers at least one background image.
        /// </summary>
        public bool IsBackgroundImageVisible
        {
            get 
            {
                if (BkImgCollection.Count <= 0)
                {
                    return false;
                }

                return true;
            }
        }
		/// <summary>
		/// Joins the names of collapsed groups, each followed by a semicolon: collapsed groups A
		/// and B give "A;B;", and all expanded gives an empty string.
		/// </summary>
		public String UnexpandedCategory
		{
			get
			{
				String unexpandList = "";
				foreach (TreeViewItemViewModel parentItem in TemplateViewModel.Children)
				{
					StaticGroupViewModel groupItem = parentItem as StaticGroupViewModel;
					if ((groupItem != null) && (groupItem.IsExpanded == false))
					{
						unexpandList += groupItem.Name;
						unexpandList += ";";
					}
				}

				return unexpandList;
			}
		}

        public double ScrollPosition
        {
            get { return ScrollVerticalOffset; }
            set
            {
                if (ScrollVerticalOffset != value)
                {
                    ScrollVerticalOffset = value;
                }
            }
        }

        /// <summary>
        /// Builds the tree at once if the category manager is ready; otherwise defers the work to
        /// its InitializeCompleted event.
        /// </summary>
        private void CreateTemplateCategoryModel()
		{
            if (CategoryManager.Instance.IsInitialized)
            {
                GetPIPTemplateCategory();
            }
            else
            {
                CategoryManager.Instance.InitializeCompleted += Instance_InitializeCompleted;
            }
		}

        /// <summary>
        /// The handler removes itself so it runs once per subscription, and it builds the tree on
        /// this object's dispatcher thread when the event arrives on another thread.
        /// </summary>
        private void Instance_InitializeCompleted(object sender, EventArgs e)
        {
            CategoryManager.Instance.InitializeCompleted -= Instance_InitializeCompleted;
            if (this.CheckAccess())
            {
                GetPIPTemplateCategory();
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(this.GetPIPTemplateCategory));
            }
        }

        /// <summary>
        /// When the manager has no PIP template category, the shared field is left unchanged and
        /// nothing is selected.
        /// </summary>
        private void GetPIPTemplateCategory()
        {
            Category categoroy = CategoryManager.Instance.GetCategory(CategoryType.PIPTemplate);

            if (categoroy != null)
            {
                TemplateViewModel = new CategoryViewModel(categoroy, null);
                // The default view of the group list gets IsItemVisible as its filter, so the tree
                // shows only the groups that match the project's orientation.
                ICollectionView view = CollectionViewSource.GetDefaultView(TemplateViewModel.Children);
                if (view != null)
                {
                    view.Filter = null;
                    view.Filter = IsItemVisible;
                }

                // Runs only when the category exists, since InitializeCategory reads the children
                // of TemplateViewModel.
                InitializeCategory();
            }
        }

        /// <summary>
        /// In a portrait project only the group named "Portrait" is shown; in any other project
        /// that group is hidden. Items that are not groups are always shown.
        /// </summary>
        private bool IsItemVisible(Object obj)
        {
            StaticGroupViewModel groupItem = obj as StaticGroupViewModel;
            if (groupItem != null)
            {
                return
                    TimelineSettingHelper.IsPortraitVideoProject ?
                    (groupItem.Name == "Portrait")
                    : (groupItem.Name != "Portrait");
            }

            return true;
        }

        /// <summary>
        /// First pass: every asset gets the project's aspect ratio (a 2:1 project is shown as
        /// 16:9), is cleared of selection and current flags, and gets this instance's selection
        /// handler. Second pass: every group is expanded, and the first asset found is selected and
        /// made current.
        /// </summary>
        private void InitializeCategory()
        {
			foreach (TreeViewItemViewModel parentItem in TemplateViewModel.Children)
			{
				StaticGroupViewModel groupItem = parentItem as StaticGroupViewModel;
				if (groupItem != null)
				{
					AspectRatio ar = EditingViewSolution.Current.Setting.AspectRatio.ToAspectRatio();
					if (EditingViewSolution.Current.Setting.AspectRatio.Is2x1)
					{
						ar = VMDAspectRatio.From16x9().ToAspectRatio();
					}

					foreach (TreeViewItemViewModel childItem in groupItem.Children)
					{
						PipAssetViewModel Item = childItem as PipAssetViewModel;
						if (Item != null)
						{
							Item.AspectRatio = ar;
							Item.IsSelected = false;
							Item.IsCurrentTemplate = false;
							Item.IsSelectedChanged += this.Asset_IsSelectedChanged;
						}
					}
				}
			}
			bool isFind = false;
			foreach (TreeViewItemViewModel parentItem in TemplateViewModel.Children)
			{
				StaticGroupViewModel groupItem = parentItem as StaticGroupViewModel;
				if (groupItem != null)
				{
					groupItem.IsExpanded = true;
					if ((isFind == false) && (groupItem.IsExpanded == true))
					{
						foreach (TreeViewItemViewModel childItem in groupItem.Children)
						{
							PipAssetViewModel Item = childItem as PipAssetViewModel;
							if (Item != null)
							{
								Item.IsSelected = true;
								Item.IsCurrentTemplate = true;
								CurrentPIPViewModel = Item;

								isFind = true;
								break;
							}
						}
					}
				}
			}
            // The background list and the bound tree and image properties are refreshed only after
            // the current template is chosen, since FillBkImgList reads it.
            FillBkImgList();
            OnPropertyChanged("TemplateCategoryViewModel");
            OnPropertyChanged("CurrentBackgroundImage");
        }

        /// <summary>
        /// Acts only when an asset turns from unselected to selected; deselection events are
        /// ignored, so exactly one asset carries IsCurrentTemplate after each switch.
        /// </summary>
        private void Asset_IsSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;

            if (false == oldValue && newValue)
            {
                var tempViewModel = sender as PipAssetViewModel;

                if (tempViewModel != null)
                {
                    if (CurrentPIPViewModel != null)
                    {
                        CurrentPIPViewModel.IsCurrentTemplate = false;
                    }

                    CurrentPIPViewModel = tempViewModel;
                    CurrentPIPViewModel.IsCurrentTemplate = true;
                    
                    this.FillBkImgList();
                    // The list was refilled for the new template, so the first background of the
                    // new list becomes the current one, or none if the list is empty.
                    CurrentBkImgViewModel = BkImgCollection.Count > 0 ? BkImgCollection[0] : null;

                    this.OnPropertyChanged("CurrentBackgroundThumbnail");

                    if (IsTemplateSelectedChanged != null)
                    {
                        IsTemplateSelectedChanged(this, e);
                    }
                    // The video is reopened on a later dispatcher pass, and the player is checked
                    // again there because an unload in between closes it and sets the field to
                    // null.
                    if (playbackControl != null)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (playbackControl != null)
                                playbackControl.OpenSource(PlayBackSource.CreateVideoSource(CurrentPIPViewModel.TemplatePreviewFile.LocalPath));
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// With no current template the list is left untouched; otherwise it is cleared and
        /// refilled with one entry per available background, each given its name, thumbnail path
        /// and the project's aspect ratio as a double. Visibility is announced in both cases.
        /// </summary>
        private void FillBkImgList()
        {
			if (CurrentPIPViewModel != null)
			{
				BkImgCollection.Clear();
				IList<GraphicsAsset> assets = CurrentPIPViewModel.AvailableBackgroundImage;
				if (assets != null)
				{
					double aspectRatio = EditingViewSolution.Current.Setting.AspectRatio.DoubleValue;
					for (int i = 0; i < assets.Count; i++)
					{
						PipWizardBackgroundImageViewModel BkViewModel = new PipWizardBackgroundImageViewModel(assets[i].FullName, assets[i].ThumbnailSource.FrameOnLocal.LocalPath, aspectRatio);
						BkImgCollection.Add(BkViewModel);
					}
					this.OnPropertyChanged("CurrentBackgroundThumbnail");
				}
			}

            this.OnPropertyChanged("IsBackgroundImageVisible");
        }
    }
}
