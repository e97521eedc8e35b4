/*
 * Wraps a StaticGroup model as a tree node whose children are asset view models, and keeps those
 * children in step with the group's asset collection through its CollectionChanged event. For
 * picture assets it reads tag, face and place metadata, either from values already cached on the
 * asset or from the MetadataManager using the file path. In thumbnail viewing modes, a picture
 * with several tags, faces or places gets extra clone view models, one for each value after the
 * first, so the picture can show under each of those groups. UpdateGroupInfo records the current
 * grouping and viewing modes, which later insertions read. Dispose unhooks both model events and
 * disposes every child.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.NVResources;
using SelleVan.Utilities.UndoRedo;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Tree node for one static asset group, and the drop target that drag-and-drop events are sent
    /// to.
    /// </summary>
    public class StaticGroupViewModel: TreeViewItemViewModel, IDragDropHandler
    {
        #region Fields

        /// <summary>
        /// The wrapped group. Both event subscriptions made in the constructor are attached to it
        /// and are removed again in Dispose.
        /// </summary>
        protected StaticGroup _model;
        /// <summary>
        /// Last viewing mode passed to UpdateGroupInfo. UpdateInfoFromAsset and
        /// CheckAndInsertNewViewModel read it to decide whether to create clones.
        /// </summary>
        protected AssetsViewMode mCurrentAssetsViewMode;
        /// <summary>
        /// Each instance owns its own metadata reader. It is queried by full file path for tags,
        /// faces and places.
        /// </summary>
        protected MetadataManager mMetadataManager = new MetadataManager();
        /// <summary>
        /// Starts in picture grouping, which matches none of the tag, face or place checks, so no
        /// clones are created until UpdateGroupInfo selects another mode.
        /// </summary>
        protected SelleVan.Common.GroupMode mCurrentGroupingMode = SelleVan.Common.GroupMode.GroupOfPictureMode;
        
        #region Dependency properties

        /// <summary>
        /// Defines the IsExpanded dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(StaticGroupViewModel),
            new UIPropertyMetadata(false));

        #endregion // Dependency properties

        private Boolean _hasChildren;
        /// <summary>
        /// Reset to false on each drag enter. OnDragOver reads it to decide whether to force the
        /// Link effect.
        /// </summary>
        private Boolean _isValidDropObjects = false;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Builds one child for each asset already in the group, then subscribes to later
        /// collection changes and sets HasChildren from the resulting count.
        /// </summary>
        public StaticGroupViewModel(StaticGroup group, TreeViewItemViewModel parent)
            : base(parent)
        {
            _model = group;

            // Track changes in model.
            _model.PropertyChanged += Model_PropertyChanged;

            // Wrap model in view model.
            foreach (Asset item in group.ReadOnlyAssets)
            {
                // The factory decides the concrete view model type for each asset.
                // Picture-specific work later depends on it producing a PictureFileViewModel.
                AssetViewModel viewModel = ViewModelCreater.CreateAssetViewModel(item, this);
                // Because the grouping mode still holds its initial picture value here, this call
                // only copies the cached first tag, face and place onto the view model and adds no
                // clones.
                UpdateInfoFromAsset(item, viewModel);
                this.Children.Add(viewModel);
            }

            // Track changes in collection.
            group.ReadOnlyAssets.CollectionChanged += GroupViewModel_CollectionChanged;
            // Set last, so the expander state reflects every child created above.
            HasChildren = this.Children.Count > 0;
        }

        #endregion // Constructor

        #region Prooerties

        public string Name
        {
            get { return _model.Name; }
        }

        public MediaTypes Type
        {
            get { return _model.Type; }
        }

        /// <summary>
        /// Only an EditableGroup carries an undo history. Any other group yields null, so callers
        /// must check for null before using it.
        /// </summary>
        public History History
        {
            get
            {
                if (_model is EditableGroup)
                {
                    return (_model as EditableGroup).UndoHistory;
                }

                return null;
            }
        }
 
        /// <summary>
        /// True exactly when the model is an EditableGroup, the same test History uses. Derived
        /// classes may override it.
        /// </summary>
        protected virtual Boolean IsEditable
        {
            get { return _model is EditableGroup; }
        }

        /// <summary>
        ///  Indicates whether or not this asset has children and should display
        ///  an expander - it will be disabled if it doesn't.
        /// </summary>
        public Boolean HasChildren
        {
            get { return _hasChildren; }
            protected set
            {
                if (_hasChildren != value)
                {
                    _hasChildren = value;
                    OnPropertyChanged("HasChildren");
                }
            }
        }

        /// <summary>
        /// Plain backing property with no change notification. A derived class is expected to set
        /// it between OnDragEnter and OnDragOver to accept a drop.
        /// </summary>
        protected Boolean IsValidDropObjects
        {
            get{ return _isValidDropObjects; }
            set { _isValidDropObjects = value; }
        }

        /// <summary>
        /// These three flags are false in this base class. Derived group view models override them
        /// to mark special groups.
        /// </summary>
        public virtual Boolean IsFavoritesGroup
        {
            get { return false; }
        }

        public virtual Boolean IsMyEffectGroup
        {
            get { return false; }
        }

        public virtual Boolean IsUpgradable
        {
            get { return false; }
        }

        /// <summary>
        /// Formed from the group name, so a group named Holiday gets the id "Group.Holiday". Two
        /// groups with the same name share the same id.
        /// </summary>
        public override string AutomationId
        {
            get
            {
                return "Group." + _model.Name;
            }
        }

        public AssetsSection AssetsConfig
        {
            get
            {
                return EditingSolution.Configuration.Assets;
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TreeViewItemViewModel"/> is expanded.
        /// </summary>
        /// <returns>true if this <see cref="TreeViewItemViewModel"/> is expanded; otherwise, false.</returns>
        public override Boolean IsExpanded
        {
            // Backed by the registered dependency property, whose default is false, rather than by
            // a field, so bindings and change notification go through the dependency property
            // system.
            get { return (Boolean)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        #region Loaded/Unloaded command

        /// <summary>
        /// A new DelegateCommand is created on every get. The Loaded and UnLoaded hooks are empty
        /// here and exist for derived classes to override.
        /// </summary>
        public ICommand LoadedCommand
        {
            get { return new DelegateCommand<object>(OnLoaded); }
        }

        public ICommand UnLoadedCommand
        {
            get { return new DelegateCommand<object>(OnUnLoaded); }
        }

        protected virtual void OnLoaded(object sender)
        {

        }

        protected virtual void OnUnLoaded(object sender)
        {

        }

        #endregion

        #endregion // Prooerties

        #region Model Change

        /// <summary>
        /// Forwards every model property change under the same name. Because Name and Type read
        /// straight from the model, their bindings refresh this way.
        /// </summary>
        void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion // Model Change

        public override string ToString()
        {
            return _model.Name;
        }

        /// <summary>
        /// 拆分优化的媒体库中的照片项
        /// </summary>
        /// <param name="groupingMode"></param>
        /// <param name="viewingMode"></param>
        public void UpdateGroupInfo(SelleVan.Common.GroupMode groupingMode, AssetsViewMode viewingMode)
        {
            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            // This removes every clone left by the previous grouping before new ones are made.
            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                if (this.Children[i] is PictureFileViewModel)
                {
                    if ((this.Children[i] as PictureFileViewModel).CreateByAITag || (this.Children[i] as PictureFileViewModel).CreateByFace || (this.Children[i] as PictureFileViewModel).CreateByPlace)
                    {
                        this.Children[i].Dispose();
                        this.Children.RemoveAt(i);
                    }
                }
            }

            // Stored before any branch runs, so later insertions follow the new modes even when
            // the viewing mode is not a thumbnail mode.
            mCurrentGroupingMode = groupingMode;
            mCurrentAssetsViewMode = viewingMode;
            // 只有在图片墙下才需要这些优化方式
            if (viewingMode == AssetsViewMode.ThumbnailMode || viewingMode == AssetsViewMode.SmallThumbnailMode)
            {
                // The three grouping branches are exclusive because groupingMode holds only one
                // value. Each branch only visits pictures whose list holds more than one value,
                // since single-value lists are never stored on the view model.
                if (groupingMode == SelleVan.Common.GroupMode.GroupOfTagMode)
                {
                    for (int i = this.Children.Count - 1; i >= 0; i--)
                    {
                        if (this.Children[i] is PictureFileViewModel && (this.Children[i] as PictureFileViewModel).ListAITags != null && (this.Children[i] as PictureFileViewModel).ListAITags.Count > 1)
                        {
                            List<string> tagNames = (this.Children[i] as PictureFileViewModel).ListAITags;
                            // The original keeps entry 0, and one clone is added for each later
                            // entry. For tags [cat, dog, tree], j takes the values 2 and 1, so the
                            // clones are tagged tree and then dog. Clones are appended past index
                            // i, and since i counts down they are never visited again.
                            for (int j = tagNames.Count - 1; j > 0; j--)
                            {
                                AssetViewModel newViewModel = ViewModelCreater.CreateAssetViewModel((this.Children[i] as PictureFileViewModel).Asset, this);
                                newViewModel.CreateByAITag = true;
                                (newViewModel as PictureFileViewModel).GroupAITag = tagNames[j];
                                CollectionAdded(newViewModel);
                                this.Children.Add(newViewModel);
                            }
                        }
                    }
                }

                // Same cloning as for tags, but each face name goes through GetFaceName, so an
                // empty name becomes the localized unnamed label.
                if (groupingMode == SelleVan.Common.GroupMode.GroupOfFacesMode)
                {
                    for (int i = this.Children.Count - 1; i >= 0; i--)
                    {
                        if (this.Children[i] is PictureFileViewModel && (this.Children[i] as PictureFileViewModel).ListFaceNames != null && (this.Children[i] as PictureFileViewModel).ListFaceNames.Count > 1)
                        {
                            List<string> faceNames = (this.Children[i] as PictureFileViewModel).ListFaceNames;
                            for (int j = faceNames.Count - 1; j > 0; j--)
                            {
                                AssetViewModel newViewModel = ViewModelCreater.CreateAssetViewModel((this.Children[i] as PictureFileViewModel).Asset, this);
                                newViewModel.CreateByFace = true;
                                (newViewModel as PictureFileViewModel).GroupFace = GetFaceName(faceNames[j]);
                                CollectionAdded(newViewModel);
                                this.Children.Add(newViewModel);
                            }
                        }
                    }
                }

                // Same cloning again, with each clone flagged CreateByPlace so the next
                // UpdateGroupInfo call removes it.
                if (groupingMode == SelleVan.Common.GroupMode.GroupOfLocationMode)
                {
                    for (int i = this.Children.Count - 1; i >= 0; i--)
                    {
                        if (this.Children[i] is PictureFileViewModel && (this.Children[i] as PictureFileViewModel).ListPlaces != null && (this.Children[i] as PictureFileViewModel).ListPlaces.Count > 1)
                        {
                            List<string> placeNames = (this.Children[i] as PictureFileViewModel).ListPlaces;
                            for (int j = placeNames.Count - 1; j > 0; j--)
                            {
                                AssetViewModel newViewModel = ViewModelCreater.CreateAssetViewModel((this.Children[i] as PictureFileViewModel).Asset, this);
                                newViewModel.CreateByPlace = true;
                                (newViewModel as PictureFileViewModel).GroupPlace = placeNames[j];
                                CollectionAdded(newViewModel);
                                this.Children.Add(newViewModel);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drains the enumerator into a list and translates each tag into the license language
        /// through ConvertTagName. A null enumerator gives an empty list.
        /// </summary>
        private List<string> ConvertFromIEnumeratorAITag(System.Collections.IEnumerator item)
        {
            List<string> list = new List<string>();
            if (item != null)
            {
                while (item.MoveNext())
                {
                    list.Add(ConvertTagName(item.Current.ToString()));
                }
            }
            return list;
        }

        /// <summary>
        /// Reads the Name of each enumerated Face. Names can be empty and are mapped to the unnamed
        /// label later, where they are displayed.
        /// </summary>
        private List<string> ConvertFromIEnumeratorFace(System.Collections.IEnumerator item)
        {
            List<string> list = new List<string>();
            if (item != null)
            {
                while (item.MoveNext())
                {
                    list.Add((item.Current as Face).Name);
                }
            }
            return list;
        }

        /// <summary>
        /// Uses each item's ToString as the place name. A null enumerator gives an empty list.
        /// </summary>
        private List<string> ConvertFromIEnumeratorPlace(System.Collections.IEnumerator item)
        {
            List<string> list = new List<string>();
            if (item != null)
            {
                while (item.MoveNext())
                {
                    list.Add(item.Current.ToString());
                }
            }
            return list;
        }

        /// <summary>
        /// Reads metadata from the file, then applies the results later on the UI dispatcher. The
        /// view model and asset therefore change asynchronously, after this method has returned.
        /// </summary>
        public void UpdatePictureMetadataInfo(PictureFileViewModel viewModel)
        {
            // The tag group is first set to the localized Other label. It stays there when the
            // file has no tags, and otherwise is replaced once the queued action runs.
            viewModel.GroupAITag = Strings.AssetsManagerNameGroupOther;
            PictureFile model = viewModel.Model as PictureFile;
            Asset asset = viewModel.Asset;
            if (model != null)
            {
                string fullName = model.FullName;
                // Tags are requested under the "AI" key. The same key is used in
                // CheckAndInsertNewViewModel.
                ITag aiTags = mMetadataManager.GetTag(fullName, "AI");
                if (aiTags != null)
                {
                    List<string> listTags = ConvertFromIEnumeratorAITag(aiTags.GetTags());
                    if (listTags.Count > 0)
                    {
                        // Captured lists are used inside the queued action. For tags [cat, dog],
                        // the asset's AITags becomes "cat;dog;" and GroupAITag becomes cat, while
                        // ListAITags is stored only because there is more than one tag.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                            viewModel.GroupAITag = listTags[0];
                            string ss = string.Empty;
                            foreach (string s in listTags)
                            {
                                ss += s + ";";
                            }
                            if (asset != null && asset.AssetID != null && asset.AssetID.MediaAsset != null)
                            {
                                asset.AssetID.MediaAsset.AITags = ss;
                                asset.AssetID.MediaAsset.ListAITags = listTags;
                            }
                            if (listTags.Count > 1)
                            {
                                viewModel.ListAITags = listTags;
                            }
                        }));
                    }
                }
                // The faces string uses "; " as its separator, for example "Ann; Unnamed; " when
                // the second name is empty.
                IFaces face = mMetadataManager.GetFaces(fullName);
                if (face != null)
                {
                    List<string> listFaceNames = ConvertFromIEnumeratorFace(face.GetFaces());
                    if (listFaceNames.Count > 0)
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                            viewModel.GroupFace = GetFaceName(listFaceNames[0]);
                            string ss = string.Empty;
                            foreach (string s in listFaceNames)
                            {
                                ss += GetFaceName(s) + "; ";
                            }
                            if (asset != null && asset.AssetID != null && asset.AssetID.MediaAsset != null)
                            {
                                asset.AssetID.MediaAsset.Faces = ss;
                                asset.AssetID.MediaAsset.ListFaceNames = listFaceNames;
                            }
                            if (listFaceNames.Count > 1)
                            {
                                viewModel.ListFaceNames = listFaceNames;
                            }
                        }));
                    }
                }
                // A place yields a single name, its OriginalName, so the list built below always
                // holds exactly one entry.
                IPlace place = mMetadataManager.GetPlace(fullName);
                if (place != null)
                {
                    List<string> listPlaceNames = new List<string>();
                    listPlaceNames.Add(place.OriginalName);
                    if (listPlaceNames.Count > 0)
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                            viewModel.GroupPlace = listPlaceNames[0];
                            if (asset != null && asset.AssetID != null && asset.AssetID.MediaAsset != null)
                            {
                                asset.AssetID.MediaAsset.Place = listPlaceNames[0];
                                asset.AssetID.MediaAsset.ListPlaces = listPlaceNames;
                            }
                            if (listPlaceNames.Count > 1)
                            {
                                viewModel.ListPlaces = listPlaceNames;
                            }
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Maps null or empty face names to the localized unnamed label. Any other value passes
        /// through unchanged.
        /// </summary>
        private string GetFaceName(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }

            return Strings.AssetsManagerUnnamed;
        }

        /// <summary>
        /// Copies metadata already cached on the asset's MediaAsset onto the view model, without
        /// reading the file. Only PictureFileViewModel targets with a complete AssetID chain are
        /// touched.
        /// </summary>
        private void UpdateInfoFromAsset(Asset asset, AssetViewModel curViewModel)
        {
            if (curViewModel is PictureFileViewModel)
            {
                if (asset != null && asset.AssetID != null && asset.AssetID.MediaAsset != null)
                {
                    // Clones are only made in the two thumbnail modes, which matches the condition
                    // that UpdateGroupInfo checks.
                    bool showThumbMode = mCurrentAssetsViewMode == AssetsViewMode.SmallThumbnailMode || mCurrentAssetsViewMode == AssetsViewMode.ThumbnailMode;

                    List<string> listTags = asset.AssetID.MediaAsset.ListAITags;
                    string tags = string.Empty;
                    // Entry 0 becomes the view model's own tag group. Clones for the other entries
                    // are added only when grouping by tag.
                    if (listTags.Count > 0)
                    {
                        (curViewModel as PictureFileViewModel).GroupAITag = listTags[0];
                        if (showThumbMode && mCurrentGroupingMode == SelleVan.Common.GroupMode.GroupOfTagMode)
                        {
                            for (int i = listTags.Count - 1; i > 0; i--)
                            {
                                AssetViewModel cloneVModel = ViewModelCreater.CreateAssetViewModel(asset, this);
                                cloneVModel.CreateByAITag = true;
                                (cloneVModel as PictureFileViewModel).GroupAITag = listTags[i];
                                CollectionAdded(cloneVModel);
                                this.Children.Add(cloneVModel);

                                // Prepending while counting down keeps the original order. For
                                // [cat, dog, tree] the loop builds "dog;tree;", and the line below
                                // makes it "cat;dog;tree;".
                                tags = listTags[i] + ";" + tags;
                            }
                        }
                        tags = listTags[0] + ";" + tags;
                    }
                    if (listTags.Count > 1)
                    {
                        (curViewModel as PictureFileViewModel).ListAITags = listTags;
                    }

                    // Faces follow the same pattern as tags, with the displayed group name passed
                    // through GetFaceName.
                    List<string> listFaceNames = asset.AssetID.MediaAsset.ListFaceNames;
                    string faceNames = string.Empty;
                    if (listFaceNames.Count > 0)
                    {
                        (curViewModel as PictureFileViewModel).GroupFace = GetFaceName(listFaceNames[0]);
                        if (showThumbMode && mCurrentGroupingMode == SelleVan.Common.GroupMode.GroupOfFacesMode)
                        {
                            for (int i = listFaceNames.Count - 1; i > 0; i--)
                            {
                                AssetViewModel cloneVModel = ViewModelCreater.CreateAssetViewModel(asset, this);
                                cloneVModel.CreateByFace = true;
                                (cloneVModel as PictureFileViewModel).GroupFace = GetFaceName(listFaceNames[i]);
                                CollectionAdded(cloneVModel);
                                this.Children.Add(cloneVModel);

                                faceNames = listFaceNames[i] + ";" + faceNames;
                            }
                        }
                        faceNames = GetFaceName(listFaceNames[0]) + ";" + faceNames;
                    }
                    if (listFaceNames.Count > 1)
                    {
                        (curViewModel as PictureFileViewModel).ListFaceNames = listFaceNames;
                    }

                    // Places follow the same pattern again, using the cached ListPlaces.
                    List<string> tempPlaces = asset.AssetID.MediaAsset.ListPlaces;
                    string locationNames = string.Empty;
                    if (tempPlaces.Count > 0)
                    {
                        (curViewModel as PictureFileViewModel).GroupPlace = tempPlaces[0];
                        if (showThumbMode && mCurrentGroupingMode == SelleVan.Common.GroupMode.GroupOfLocationMode)
                        {
                            for (int i = tempPlaces.Count - 1; i > 0; i--)
                            {
                                AssetViewModel cloneVModel = ViewModelCreater.CreateAssetViewModel(asset, this);
                                cloneVModel.CreateByPlace = true;
                                (cloneVModel as PictureFileViewModel).GroupPlace = tempPlaces[i];
                                CollectionAdded(cloneVModel);
                                this.Children.Add(cloneVModel);

                                locationNames = tempPlaces[i] + ";" + locationNames;
                            }
                        }
                        locationNames = tempPlaces[0] + ";" + locationNames;
                    }
                    if (tempPlaces.Count > 1)
                    {
                        (curViewModel as PictureFileViewModel).ListPlaces = tempPlaces;
                    }
                }
            }
        }


        /// <summary>
        /// Translates a raw tag name through the shared TagStringManager, using the language name
        /// of the current license.
        /// </summary>
        private string ConvertTagName(string name)
        {
            string language = SelleVan.Common.LicenseHelper.Language.Name;
            return SelleVan.NVResources.TagStrings.TagStringManager.Instance.ConvertTagString(language, name);
        }

        /// <summary>
        /// Called for each newly added PictureFile. It reads metadata from disk, caches it on the
        /// asset's MediaAsset, and appends clones to Children before the original view model is
        /// inserted by the caller.
        /// </summary>
        private void CheckAndInsertNewViewModel(string fullName, AssetViewModel viewModel, Asset asset)
        {
            // Uses the modes stored by the most recent UpdateGroupInfo call, so a picture added
            // after regrouping is split the same way as the existing ones.
            bool showThumbMode = mCurrentAssetsViewMode == AssetsViewMode.SmallThumbnailMode || mCurrentAssetsViewMode == AssetsViewMode.ThumbnailMode;

            (viewModel as PictureFileViewModel).GroupAITag = Strings.AssetsManagerNameGroupOther;
            // Unlike UpdatePictureMetadataInfo, this runs synchronously on the calling thread,
            // without going through the dispatcher.
            ITag aiTags = mMetadataManager.GetTag(fullName, "AI");
            if (aiTags != null)
            {
                List<string> listTags = ConvertFromIEnumeratorAITag(aiTags.GetTags());
                string tags = string.Empty;
                if (listTags.Count > 0)
                {
                    (viewModel as PictureFileViewModel).GroupAITag = listTags[0];
                    // Clone creation mirrors UpdateInfoFromAsset, but the lists come from the
                    // metadata reader instead of the asset cache.
                    if (showThumbMode && mCurrentGroupingMode == SelleVan.Common.GroupMode.GroupOfTagMode)
                    {
                        for (int i = listTags.Count - 1; i > 0; i--)
                        {
                            AssetViewModel cloneVModel = ViewModelCreater.CreateAssetViewModel(asset, this);
                            cloneVModel.CreateByAITag = true;
                            (cloneVModel as PictureFileViewModel).GroupAITag = listTags[i];

                            CollectionAdded(cloneVModel);
                            this.Children.Add(cloneVModel);

                            tags = listTags[i] + ";" + tags;
                        }
                    }
                    // The stored AITags string contains every tag only when the loop above ran.
                    // Otherwise it contains just the first tag, for example "cat;".
                    tags = listTags[0] + ";" + tags;
                }
                // The asset's cached lists are refreshed here, so a later UpdateInfoFromAsset on
                // the same asset reads these values without touching the file.
                if (asset != null && asset.AssetID != null && asset.AssetID.MediaAsset != null)
                {
                    asset.AssetID.MediaAsset.AITags = tags;
                    asset.AssetID.MediaAsset.ListAITags = listTags;
                }
                if (listTags.Count > 1)
                {
                    (viewModel as PictureFileViewModel).ListAITags = listTags;
                }
            }
            (viewModel as PictureFileViewModel).GroupFace = Strings.AssetsManagerNameGroupOther;
            // Each face query is independent of the tag query, so a file can have faces without
            // tags and the reverse.
            IFaces face = mMetadataManager.GetFaces(fullName);
            if (face != null)
            {
                List<string> listFaceNames = ConvertFromIEnumeratorFace(face.GetFaces());
                string faceNames = string.Empty;
                if (listFaceNames.Count > 0)
                {
                    (viewModel as PictureFileViewModel).GroupFace = GetFaceName(listFaceNames[0]);
                    if (showThumbMode && mCurrentGroupingMode == SelleVan.Common.GroupMode.GroupOfFacesMode)
                    {
                        for (int i = listFaceNames.Count - 1; i > 0; i--)
                        {
                            AssetViewModel cloneVModel = ViewModelCreater.CreateAssetViewModel(asset, this);
                            cloneVModel.CreateByFace = true;
                            (cloneVModel as PictureFileViewModel).GroupFace = GetFaceName(listFaceNames[i]);
                            CollectionAdded(cloneVModel);
                            this.Children.Add(cloneVModel);

                            faceNames = GetFaceName(listFaceNames[i]) + "; " + faceNames;
                        }
                    }
                    // The first name is prepended last. For faces [Ann, Bo], in face grouping, the
                    // stored string is "Ann; Bo; ".
                    faceNames = GetFaceName(listFaceNames[0]) + "; " + faceNames;
                }
                if (asset != null && asset.AssetID != null && asset.AssetID.MediaAsset != null)
                {
                    asset.AssetID.MediaAsset.Faces = faceNames;
                    asset.AssetID.MediaAsset.ListFaceNames = listFaceNames;
                }

                if (listFaceNames.Count > 1)
                {
                    (viewModel as PictureFileViewModel).ListFaceNames = listFaceNames;
                }
            }

            (viewModel as PictureFileViewModel).GroupPlace = Strings.AssetsManagerNameGroupOther;
            // As in UpdatePictureMetadataInfo, only the place's OriginalName is used, giving a
            // one-entry list.
            IPlace place = mMetadataManager.GetPlace(fullName);
            if (place != null)
            {
                List<string> listPlaceNames = new List<string>();
                listPlaceNames.Add(place.OriginalName);
                if (listPlaceNames.Count > 0)
                {
                    (viewModel as PictureFileViewModel).GroupPlace = listPlaceNames[0];
                    if (showThumbMode && mCurrentGroupingMode == SelleVan.Common.GroupMode.GroupOfFacesMode)
                    {
                        for (int i = listPlaceNames.Count - 1; i > 0; i--)
                        {
                            AssetViewModel cloneVModel = ViewModelCreater.CreateAssetViewModel(asset, this);
                            cloneVModel.CreateByPlace = true;
                            (cloneVModel as PictureFileViewModel).GroupPlace = listPlaceNames[i];
                            CollectionAdded(cloneVModel);
                            this.Children.Add(cloneVModel);
                        }
                    }

                    if (asset != null && asset.AssetID != null && asset.AssetID.MediaAsset != null)
                    {
                        // The stored place string gets a trailing separator, so Paris is cached as
                        // "Paris;".
                        asset.AssetID.MediaAsset.Place = listPlaceNames[0]+";";
                        
                        asset.AssetID.MediaAsset.ListPlaces = listPlaceNames;
                    }
                }

                if (listPlaceNames.Count > 1)
                {
                    (viewModel as PictureFileViewModel).ListPlaces = listPlaceNames;
                }
            }
        }

        #region Group Model Changed

        /// <summary>
        /// Mirrors the model's asset collection into Children. Add and Remove adjust individual
        /// entries, Reset clears everything, and Move or Replace throw.
        /// </summary>
        protected void GroupViewModel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first new item of the event is wrapped. Items that are not Assets
                    // are ignored.
                    if (e.NewItems.Count > 0)
                    {
                        Asset viewModelasset = e.NewItems[0] as Asset;
                        if (viewModelasset != null)
                        {
                            AssetViewModel viewModel = ViewModelCreater.CreateAssetViewModel(viewModelasset, this);
                            // Metadata lookup runs only for PictureFile assets. If it fails, the
                            // exception is logged and the view model is still inserted with
                            // whatever group values were already set.
                            if (viewModelasset is PictureFile)
                            {
                                string fullName = (viewModelasset as PictureFile).FullName;
                                try
                                {
                                    CheckAndInsertNewViewModel(fullName, viewModel, viewModelasset);
                                }
                                catch (Exception ex)
                                {
                                    NVLogger.Trace("Failed on CheckAndInsertNewViewModel, ex is " + ex.Message);
                                }
                            }
                            // The hook runs before the insert. The clone loops call the same hook
                            // before adding each clone.
                            CollectionAdded(viewModel);
                            try
                            {
                                // The model's index is used directly. Clones appended to Children
                                // can make its positions differ from the model's, and an insert
                                // that fails is logged instead of propagating.
                                this.Children.Insert(e.NewStartingIndex, viewModel);
                            }
                            catch (Exception ex)
                            {
                                NVLogger.Trace(string.Format("Failed on inster static group, ex is {0}, count: {1}, index: {2}",
                                    ex.Message, this.Children.Count, e.NewStartingIndex));
                            }
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Events whose index is past the end of Children are ignored.
                    if (e.OldItems.Count > 0 && e.OldStartingIndex < Children.Count)
                    {
                        if (Children[e.OldStartingIndex] is PictureFileViewModel)
                        {
                            // Removing a picture removes every picture view model with the same
                            // full path, which includes all of its tag, face and place clones.
                            string fullName = (Children[e.OldStartingIndex] as PictureFileViewModel).FullName;

                            // Walks backwards so removals do not shift indices that are still to
                            // be checked. Each removed child is disposed before it is removed.
                            for (int i = Children.Count - 1; i >= 0; i--)
                            {
                                if ((Children[i] is PictureFileViewModel) && fullName.Equals((Children[i] as PictureFileViewModel).FullName))
                                {
                                    Children[i].Dispose();
                                    Children.RemoveAt(i);
                                }
                            }
                        }
                        else
                        {
                            // Non-picture children have no clones, so only the entry at the
                            // reported index is disposed and removed.
                            Children[e.OldStartingIndex].Dispose();
                            Children.RemoveAt(e.OldStartingIndex);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // On reset, every child is disposed and removed, including clones.
                    for (int i = this.Children.Count - 1; i >= 0; i--)
                    {
                        Children[i].Dispose();
                        Children.RemoveAt(i);
                    }
                    break;

                // These actions throw before HasChildren is recomputed at the end of the method.
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    throw new NotSupportedException("GroupViewModel DOES NOT support Move and Replace operation.");

                default:
                   break;
            }

            // Recomputed after each handled action, so the expander stays in step with the child
            // count.
            HasChildren = this.Children.Count > 0;
        }

        /// <summary>
        /// Empty hook that derived classes can override. It is called for every new view model,
        /// clones included, just before that view model is added to Children.
        /// </summary>
        protected virtual void CollectionAdded(AssetViewModel viewModel)
        {

        }

        #endregion // Group Model Changed

        #region Drag & Drop

        public virtual void OnCancelDragLeave(DragEventArgs e)
        {
            
        }
        
        /// <summary>
        /// Each drag starts with the flag cleared, so OnDragOver shows Link unless a derived class
        /// sets the flag in between.
        /// </summary>
        public virtual void OnDragEnter(object sender, System.Windows.DragEventArgs e)
        {
            IsValidDropObjects = false;
        }

        public virtual void OnDragLeave(object sender, System.Windows.DragEventArgs e)
        {

        }

        /// <summary>
        /// When the flag is false, the Link effect is shown and the event is marked handled so it
        /// does not bubble further.
        /// </summary>
        public virtual void OnDragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (!IsValidDropObjects)
            {
                e.Effects = DragDropEffects.Link;
                e.Handled = true;
            }
        }

        public virtual void OnDrop(object sender, System.Windows.DragEventArgs e)
        {
        }

        #endregion // Drag & Drop

        /// <summary>
        /// Unhooks both model events so the model no longer holds references to this view model,
        /// then disposes and clears the children before calling the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Track changes in model.
                _model.PropertyChanged -= Model_PropertyChanged;
                // Track changes in collection.
                _model.ReadOnlyAssets.CollectionChanged -= GroupViewModel_CollectionChanged;

                // Null children are skipped. The list is cleared after the loop, because removing
                // items while enumerating would throw.
                if (this.Children != null)
                {
                    foreach (var child in this.Children)
                    {
                        if (child != null)
                            child.Dispose();
                    }

                    this.Children.Clear();
                }
            }

            base.Dispose(disposing);
        }
    }
}
