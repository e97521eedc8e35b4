// Stand-in for the asset manager's CategoryManager: the effect, title, transition and template categories, one per kind; the video and audio effects, titles and transitions hold a few plain effects (no renderer), the picture-in-picture templates a few plain layouts, the other kinds are empty without the content packages.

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
        /// filters, titles text, and transitions video transitions and audio fades; the names and effect
        /// ids are those of the editor's effect table (EffectControlHelper). The first group, "All",
        /// lists every effect of the category; the named groups follow.
        /// </summary>
        private static void AddPaletteGroups(Category category)
        {
            StaticGroup all = new StaticGroup("All", MediaTypes.None);
            switch (category.Type)
            {
                case CategoryType.VideoEffect:
                    category.AddGroup(all);
                    AddGroup(category, all, "Video effect", "Color", MediaTypes.VideoEffect, AssetType.Filter,
                        "Brightness & Contrast", "4b05396e-5e8e-4ac0-9e9f-bbdb61c655e1", "Old Film", "2b99d9af-3dc1-4ac9-9948-657580a10180");
                    AddGroup(category, all, "Video effect", "Blur and mosaic", MediaTypes.VideoEffect, AssetType.Filter,
                        "Gaussian Blur", "0ab48dfd-4aa3-46cb-b4b3-3b5f3b96f83b", "Mosaic", "e791106B-A446-4DB1-A8A0-33EC4E1B9DD2");
                    break;
                case CategoryType.AudioEffect:
                    category.AddGroup(all);
                    AddGroup(category, all, "Audio effect", "Basic", MediaTypes.AudioEffect, AssetType.Filter,
                        "NoiseReduction", "A0437D64-C321-4703-AE63-BEEC8A80F433", "Compressor", "1DF13AAF-699A-48A6-9E4A-B8497023C7CC", "Reverb", "6F20E338-CDEC-4DEB-92C0-535061FF38F0");
                    break;
                case CategoryType.Text:
                    category.AddGroup(all);
                    AddGroup(category, all, "Text", "Basic", MediaTypes.Text, AssetType.Title,
                        "StaticText", "481c4a28-9147-4bbd-bce9-472b2bd4714d", "StraightScroller", "595e1567-4f6b-4201-b68f-fec96e0924aa", "TypewriterText", "3c7ea755-5f1c-40b1-915b-6795bf664e46");
                    break;
                case CategoryType.Transition:
                    category.AddGroup(all);
                    AddGroup(category, all, "Transition", "Video transitions", MediaTypes.VideoTransition, AssetType.Transition,
                        "Push", "13029f2e-674e-455f-b79e-a61efdf65727", "Linear Wipe", "003991c0-9791-4ff5-8b9f-2e520fe3b316", "Zoom fade", "d8f1f733-577e-44cd-b626-66df6458ce62");
                    // Audio fades are told apart by their fade, not by an effect id.
                    StaticGroup fades = AddGroup(category, all, "Transition", "Audio fades", MediaTypes.Transition, AssetType.AudioTransition,
                        "Fade in", Guid.Empty.ToString(), "Fade out", Guid.Empty.ToString(), "Cross fade", Guid.Empty.ToString());
                    AudioFadeType[] fadeTypes = { AudioFadeType.FadeIn, AudioFadeType.FadeOut, AudioFadeType.CrossFade };
                    for (int i = 0; i < fadeTypes.Length; i++)
                    {
                        ((EffectAsset)fades.ReadOnlyAssets[i]).AudioFadeType = fadeTypes[i];
                    }
                    break;
                case CategoryType.PIPTemplate:
                    // The wizard shows the Portrait group to portrait projects only, the others to the rest.
                    AddPipGroup(category, "Basic", new PictureInPictureAsset("Picture in picture", new Guid("8a3f2c61-5b0e-4d7a-9c14-2e6b7f0d1a01"), 2),
                        new PictureInPictureAsset("Three windows", new Guid("8a3f2c61-5b0e-4d7a-9c14-2e6b7f0d1a02"), 3));
                    AddPipGroup(category, "Portrait", new PictureInPictureAsset("Stacked", new Guid("8a3f2c61-5b0e-4d7a-9c14-2e6b7f0d1a03"), 2));
                    break;
            }
        }

        private static void AddPipGroup(Category category, string groupName, params PictureInPictureAsset[] templates)
        {
            StaticGroup group = new StaticGroup(groupName, MediaTypes.CompositeItem);
            foreach (PictureInPictureAsset template in templates)
            {
                group.AddAsset(template);
            }
            category.AddGroup(group);
        }

        /// <summary>
        /// A group of effects given as name, effect id pairs, each also listed in the All group.
        /// </summary>
        private static StaticGroup AddGroup(Category category, StaticGroup all, string topCategoryName, string groupName, MediaTypes mediaType, AssetType type, params string[] namesAndIds)
        {
            StaticGroup group = new StaticGroup(groupName, mediaType);
            for (int i = 0; i + 1 < namesAndIds.Length; i += 2)
            {
                EffectAsset asset = new EffectAsset(namesAndIds[i], mediaType, type, new Guid(namesAndIds[i + 1]), groupName, topCategoryName);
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
