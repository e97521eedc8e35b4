// Stand-in for the asset manager's CategoryManager: the effect, title, transition and template categories, one per kind; the video and audio effects, titles and transitions hold a few plain effects (no renderer), the other kinds are empty without the content packages.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleVan.Assets.Interface;

namespace SelleVan.AssetsManager
{
    public class CategoryManager : INotifyPropertyChanged
    {
        private static readonly CategoryManager _instance = new CategoryManager();
        private readonly Dictionary<CategoryType, Category> _categories = new Dictionary<CategoryType, Category>();
        private bool _isInitialized;

        public static CategoryManager Instance
        {
            get { return _instance; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler InitializeCompleted;

        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        /// <summary>
        /// The category of the kind; made empty the first time it is asked for.
        /// </summary>
        public Category GetCategory(CategoryType type)
        {
            Category category;
            if (!_categories.TryGetValue(type, out category))
            {
                category = new Category(type.ToString(), type);
                AddPaletteGroups(category);
                _categories.Add(type, category);
            }
            return category;
        }

        /// <summary>
        /// The effects of the kinds the editor applies (Helper.CreateItem): video and audio effects are
        /// filters, titles text, and transitions video transitions and audio fades. The first group,
        /// "All", lists every effect of the category; the named groups follow.
        /// </summary>
        private static void AddPaletteGroups(Category category)
        {
            StaticGroup all = new StaticGroup("All", MediaTypes.None);
            switch (category.Type)
            {
                case CategoryType.VideoEffect:
                    category.AddGroup(all);
                    AddGroup(category, all, "Video effect", "Basic", MediaTypes.VideoEffect, AssetType.Filter, "Blur", "Sepia", "Black and white");
                    AddGroup(category, all, "Video effect", "Artistic", MediaTypes.VideoEffect, AssetType.Filter, "Old film", "Mosaic");
                    break;
                case CategoryType.AudioEffect:
                    category.AddGroup(all);
                    AddGroup(category, all, "Audio effect", "Basic", MediaTypes.AudioEffect, AssetType.Filter, "Echo", "Reverb");
                    break;
                case CategoryType.Text:
                    category.AddGroup(all);
                    AddGroup(category, all, "Text", "Basic", MediaTypes.Text, AssetType.Title, "Default title", "Scrolling credits", "Caption");
                    break;
                case CategoryType.Transition:
                    category.AddGroup(all);
                    AddGroup(category, all, "Transition", "Video transitions", MediaTypes.VideoTransition, AssetType.Transition, "Cross fade", "Wipe", "Slide");
                    StaticGroup fades = AddGroup(category, all, "Transition", "Audio fades", MediaTypes.Transition, AssetType.AudioTransition, "Fade in", "Fade out", "Cross fade");
                    AudioFadeType[] fadeTypes = { AudioFadeType.FadeIn, AudioFadeType.FadeOut, AudioFadeType.CrossFade };
                    for (int i = 0; i < fadeTypes.Length; i++)
                    {
                        ((EffectAsset)fades.ReadOnlyAssets[i]).AudioFadeType = fadeTypes[i];
                    }
                    break;
            }
        }

        private static StaticGroup AddGroup(Category category, StaticGroup all, string topCategoryName, string groupName, MediaTypes mediaType, AssetType type, params string[] names)
        {
            StaticGroup group = new StaticGroup(groupName, mediaType);
            foreach (string name in names)
            {
                EffectAsset asset = new EffectAsset(name, mediaType, type, Guid.NewGuid(), groupName, topCategoryName);
                group.AddAsset(asset);
                all.AddAsset(asset);
            }
            category.AddGroup(group);
            return group;
        }

        /// <summary>
        /// Marks the categories ready and tells the listeners.
        /// </summary>
        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;
            PropertyChangedEventHandler changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs("IsInitialized"));
            }
            EventHandler completed = InitializeCompleted;
            if (completed != null)
            {
                completed(this, EventArgs.Empty);
            }
        }
    }
}
