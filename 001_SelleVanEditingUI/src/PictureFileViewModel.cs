/*
 * PictureFileViewModel presents a picture file in the asset panel, supplying format and resolution
 * text, a context menu, grouping keys and filter flags. The constructor applies the container
 * group's current filter and sort to the Children view and subscribes to skin changes, and Dispose
 * removes that subscription. The fallback thumbnail is static and shared by all instances: it
 * loads lazily for the configured theme and reloads when a skin change switches between dark and
 * light. The filter predicate reads the container group's current filter mode and asks each item
 * for the matching IFilterItems flag.
 */
namespace SelleVan.EditingUI
{
    #region namespaces for Windows

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    #endregion

    using SelleVan.Assets.Interface;
    using SelleVan.AssetsManager;
    using SelleVan.Common;
    using SelleVan.Editing;
    using NVResources = SelleVan.NVResources;

    /// <summary>
    /// Represents the view-model for a media file.
    /// </summary>
    /// <remarks>
    /// This class is designed to cache and arrange the picture files which will show in the asset panel.
    /// </remarks>
    public class PictureFileViewModel : FileAssetViewModel, IGroupItems, IFilterItems
    {
        #region Private memners
        /// <summary>
        /// Both fields are static, so every instance shares one cached thumbnail; _isDark records
        /// which theme that cached image was loaded for.
        /// </summary>
        private static FrameSource _defaultThumbnail;
        private static bool        _isDark;
        #endregion

        #region Constructors

        /// <summary>
        /// If there is a container group, its current grouping, filter and sort are applied
        /// straight away; the skin subscription stays active until Dispose.
        /// </summary>
        public PictureFileViewModel(PictureFile asset, TreeViewItemViewModel parent)
            : base(asset, parent)
        {
            if (this.ContainerGroup != null)
            {
                UpdateGroup(this.ContainerGroup.CurrentGroupMode);
            }

            // Listen color theme changed event
            //
            EditingSolution.GetEvent<SkinChangedEvent>().Subscribe(HandleSkinChanged);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the format description of a picture.
        /// </summary>
        public override string FormatDescription
        {
            get
            {
                // If the model is not a PictureFile, the base description is used instead.
                PictureFile picture = this._model as PictureFile;
                if (picture != null)
                {
                    return picture.ImageFormat.StreamFormat.DisplayString;
                }

                return base.FormatDescription;
            }
        }

        /// <summary>
        /// Gets the UI automation id string.
        /// </summary>
        public override string AutomationId
        {
            get { return "Picture." + Name; }
        }

        /// <summary>
        /// Gets the resolution in string
        /// </summary>
        public string ResolutionDescription
        {
            get
            {
                PictureFile picture = this._model as PictureFile;
                if (picture != null)
                {
                    // A 1920 by 1080 picture gives "1920x1080"; when the model is not a
                    // PictureFile, null is returned.
                    return string.Format("{0}x{1}", picture.Width, picture.Height);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the video resolution.
        /// </summary>
        public VMDResolution Resolution
        {
            get
            {
                PictureFile picture = this._model as PictureFile;
                if (picture != null)
                {
                    return VMDResolution.FromInt(picture.Width, picture.Height);
                }

                // When the model is not a PictureFile, the default VMDResolution value is
                // returned.
                return default(VMDResolution);
            }
        }

        internal override FrameSource DefaultThumbnail
        {
            get
            {
                // Loads the image on first use for the configured theme; after that the cached
                // image is reused until a theme change replaces it.
                if (_defaultThumbnail == null)
                {
                    UpdateDefaultThumbnail(EditingSolution.Configuration.Editing.IsDarkMode);
                }

                return _defaultThumbnail;
            }
        }

        #endregion

        /// <summary>
        /// Contructs the context menu for the asset item.
        /// </summary>
        protected override List<MenuItemSource> ConstructMenu()
        {
            // The null entries become separators, giving four sections: trim and open actions,
            // delete and rename, the favourites toggle checked from IsAllMyFavorites, and the
            // colour label.
            return new List<MenuItemSource>
                   {
                       new MenuItemSource(NVResources.Strings.EditingUIAssetMenuPretrim, this.IPretrimCommand),
                       new MenuItemSource(NVResources.Strings.EditImageWithPSN, this.IOpenWithPSN),
                       new MenuItemSource(NVResources.Strings.EditingUIAssetMenuOpenWithExplorer, this.IOpenWithExplorer),

                       // Menu seperator
                       //
                       null,

                       new MenuItemSource(NVResources.Strings.EditingUIAssetMenuDelete, this.IDeleteCommand),
                       new MenuItemSource(NVResources.Strings.EditingUIAssetMenuRename, this.IRenameCommand),

                       // Menu seperator
                       //
                       null,

                       new CheckableMenuItemSource(NVResources.Strings.AssetsManagerMenuItemMyFavorites, this.SetFavoriteCommand, true, this.IsAllMyFavorites),

                       // Menu seperator
                       //
                       null,

                       new ColorMenuItemSource(NVResources.Strings.EditingUIAssetMenuLabel, this.IChangeLabelCommand, null),
                   };
        }
        /// <summary>
        /// Because the thumbnail is shared, the first instance to handle a theme switch reloads it,
        /// and later instances find _isDark already matching. Every instance still raises
        /// ThumbnailSource so its own bindings read the image again.
        /// </summary>
        private void HandleSkinChanged(SkinChangedEventArgs args)
        {
            if (_isDark != args.IsDarkMode)
            {
                UpdateDefaultThumbnail(args.IsDarkMode);
            }

            OnPropertyChanged("ThumbnailSource");
        }
        private void UpdateDefaultThumbnail(bool isDark)
        {
            // Load default image for list
            //
            if (isDark)
            {
                // here reference NVResources.dll so that HD theme image can be load smoothly
                _defaultThumbnail = new FrameSource(new Uri(@"pack://application:,,,/NVResources;component/Image/Dark/Edit_PictureThumbnail.png"));
            }
            else
            {
                _defaultThumbnail = new FrameSource(new Uri(@"pack://application:,,,/NVResources;component/Image/Edit_PictureThumbnail.png"));
            }
            // Recording the theme here is what lets HandleSkinChanged skip reloading when the
            // theme has not changed.
            _isDark = isDark;
        }
        #region Private methods

        protected override void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Model_PropertyChanged(sender, e);

            // A duration change can move this item to a different duration group, so the container
            // group regroups by duration.
            if (e.PropertyName.Equals("Duration") && this.ContainerGroup != null)
            {
                this.ContainerGroup.UpdateGroupAccordingGroupProperty(GroupMode.ByDuration);
            }
        }

        internal void UpdateGroup(GroupMode groupingMode)
        {
            if (this.ContainerGroup == null)
            {
                return;
            }

            // Filtering and sorting are applied to the default collection view of Children, not to
            // the list itself.
            ICollectionView cv = CollectionViewSource.GetDefaultView(this.Children);

            if (cv != null)
            {
                // The predicate is cleared and then set again so the view filters the items again
                // under the current filter mode.
                cv.Filter = null;
                cv.Filter = new Predicate<object>(this.IsItemVisible);
            }

            // The sort descriptions come from the container group's group mode, sort mode and
            // their directions; cv is passed by ref.
            MediaDataGroupSortHelper.SetSortDescription(ref cv,
                                                        this.ContainerGroup.CurrentGroupMode,
                                                        this.ContainerGroup.CurrentGroupbyDirection,
                                                        this.ContainerGroup.CurrentSortMode, 
                                                        this.ContainerGroup.CurrentSortbyDirection);
        }

        private bool IsItemVisible(object obj)
        {
            // Without a container group there is no filter mode to read, so no item is shown.
            if (this.ContainerGroup == null)
            {
                return false;
            }

            FilterMode filterType = this.ContainerGroup.CurrentFilterMode;

            IFilterItems item = obj as IFilterItems;

            // Unused is the inverse of Used, so an item with a reference count of zero passes
            // Unused; any mode not listed here shows every item.
            switch (filterType)
            {
                case FilterMode.LastImported:
                    return item.FilterLastImported;
                case FilterMode.Used:
                    return item.FilterUsed;
                case FilterMode.Unused:
                    return !item.FilterUsed;
                case FilterMode.MyFavorites:
                    return item.FilterFavorite;
                default:
                    return true;
            }
        }

        #endregion

        #region IGroupItems

        /// <summary>
        /// The IGroupItems members below supply the keys the container group sorts and groups by:
        /// name, last write time, duration and colour label.
        /// </summary>
        public string GroupName
        {
            get { return this.Name; }
        }

        public DateTime GroupTime
        {
            get { return this.LastWriteTime; }
        }

        public long GroupDuration
        {
            get { return (this._model as FileAsset).Duration; }
        }

        public LabelType GroupColorLabel
        {
            get
            {
                return (this._model as FileAsset).Label2;
            }
        }

        /// <summary>
        /// The AI tag, face and place keys start as the "Other" group name until a caller sets
        /// them.
        /// </summary>
        private string mAITag = NVResources.Strings.AssetsManagerNameGroupOther;
        public string GroupAITag
        {
            get { return mAITag; }
            set { mAITag = value; }
        }

        private string mFace = NVResources.Strings.AssetsManagerNameGroupOther;
        public string GroupFace
        {
            get { return mFace; }
            set { mFace = value; }
        }

        private string mPlace = NVResources.Strings.AssetsManagerNameGroupOther;
        public string GroupPlace
        {
            get { return mPlace; }
            set { mPlace = value; }
        }

        /// <summary>
        /// Public lists that callers fill with tag, face and place names; nothing in this class
        /// reads them.
        /// </summary>
        public List<string> ListAITags = new List<string>();
        public List<string> ListFaceNames = new List<string>();
        public List<string> ListPlaces = new List<string>();
        #endregion

        #region IFilterItems

        public bool FilterLastImported
        {
            get
            {
                // The window is the seven days up to now, with both ends included: an item
                // imported three days ago passes, while one imported eight days ago, or with an
                // import time after now, does not.
                DateTime end = DateTime.Now;
                DateTime begin = end.AddDays(-7);

                if (this.ImportTime >= begin && this.ImportTime <= end)
                {
                    return true;
                }

                return false;
            }
        }

        public bool FilterUsed
        {
            // An item counts as used once anything references it; a count of zero makes it pass
            // the Unused filter instead.
            get { return this.ReferenceCount > 0; }
        }

        public bool FilterFavorite
        {
            get { return this.IsFavorite; }
        }

        #endregion
        /// <summary>
        /// Unsubscribing removes this instance's handler from the skin event, so a disposed item no
        /// longer reacts to theme changes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            EditingSolution.GetEvent<SkinChangedEvent>().Unsubscribe(HandleSkinChanged);
        }
    }
}
