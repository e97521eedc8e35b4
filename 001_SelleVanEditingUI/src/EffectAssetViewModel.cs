/*
 * Wraps an effect asset for the effect palette. The asset is read-only, and its usability,
 * favourite and custom flags come from the model. Each command property builds a new
 * DelegateCommand on every read, with a CanExecute that always returns true. Commands that change
 * flags do so inside an undo unit on EditingViewSolution.Current.History. Adding a favourite also
 * sends analytics events chosen by media type. The remove commands check whether the containing
 * group is the favourites or my-effect group before acting.
 */
using System;

using SelleVan.AssetsManager;
using SelleVan.Assets.Interface;
using SelleVan.Common;


using System.Windows.Input;

namespace SelleVan.EditingUI
{
    public class EffectAssetViewModel : AssetViewModel
    {
        #region Constructors
        public EffectAssetViewModel(EffectAsset asset, TreeViewItemViewModel parent)
            : base(asset, parent)
        {            
        }
        #endregion

        #region Properties
        /// <summary>
        /// Asset is Locked, not allow Rename or Duplicate
        /// </summary>
        public override Boolean IsReadonly
        {
            get { return true; }
        }

        /// <summary>
        /// Built from the asset name, so "Blur" gives "Effect.Blur".
        /// </summary>
        public override String AutomationId
        {
            get
            {
                return "Effect." + this.Name;
            }
        }

        public override Boolean CanUse
        {
            get
            {
                return (_model as EffectAsset).CanUse;
            }
        }

        public Boolean CanShowInPortraitMode
        {
            get { return (_model as EffectAsset).CanShowInPortraitMode; }
        }

        public override Boolean IsFavorite
        {
            get { return _model.IsFavorite; }
            set { _model.IsFavorite = value; }
        }

        public Boolean IsCustom
        {
            get { return (_model as EffectAsset).IsCustom; }
            set { (_model as EffectAsset).IsCustom = value; }
        }

        public Ellemex.License.LicenseLimitationId LimitationId
        {
            get { return (_model as EffectAsset).LimitationId; }
        }
        /// <summary>
        /// When the palette shows all effects, the top category is returned. Otherwise a non-empty
        /// SubGroupName wins over the asset's own CategoryName. For example, with show-all off,
        /// sub-group "Retro" and category "Color", this returns "Retro".
        /// </summary>
        public String CategoryName
        {
            get
            {
                if (EditingViewSolution.EditViewModel.EffectPaletteViewModel.IsShowAll)
                {
                    return (_model as EffectAsset).TopCategoryName;
                }

                if (!string.IsNullOrEmpty(_model.SubGroupName))
                {
                    return _model.SubGroupName;
                }

                return (_model as EffectAsset).CategoryName;
            }
        }

        public String TopCategoryName
        {
            get { return (_model as EffectAsset).TopCategoryName; }
        }

        /// <summary>
        /// Sets IsFavorite inside one undo unit, then sends a level 3 event every time. A level 4
        /// event follows only for video effects, audio effects, text and the two transition types,
        /// which share one event; other media types send only level 3.
        /// </summary>
        public ICommand AddToFavoriteCommand
        {
            get
            {
                return new DelegateCommand<object>((param) =>
                {
                    EditingViewSolution.Current.History.Start("AddToFavoriteCommand");

                    this.IsFavorite = true;
                    EditingViewSolution.Current.History.Commit();

                    GAnalyticsHelper.Instance.TrackEvent("Level 3", "Use add to favorites", "General", "Editing screen");
                    switch (this.Model.MediaType)
                    {
                        case  SelleVan.AssetsManager.MediaTypes.VideoEffect:
                            GAnalyticsHelper.Instance.TrackEvent("Level 4", "Add video effect to favorite", "Use add to favorites", "Editing screen");
                            break;
                        case SelleVan.AssetsManager.MediaTypes.AudioEffect:
                            GAnalyticsHelper.Instance.TrackEvent("Level 4", "Add audio effect to favorite", "Use add to favorites", "Editing screen");
                            break;
                        case SelleVan.AssetsManager.MediaTypes.Text:
                            GAnalyticsHelper.Instance.TrackEvent("Level 4", "Add text to favorite", "Use add to favorites", "Editing screen");
                            break;
                        case SelleVan.AssetsManager.MediaTypes.Transition:
                        case SelleVan.AssetsManager.MediaTypes.VideoTransition:
                            GAnalyticsHelper.Instance.TrackEvent("Level 4", "Add transition to favorite", "Use add to favorites", "Editing screen");
                            break;
                        default: break;
                    }
                },
                    (param) =>
                    {
                        return true;
                    });
            }
        }

        /// <summary>
        /// Acts only when the containing group is the favourites group. Elsewhere the command does
        /// nothing and opens no undo unit.
        /// </summary>
        public ICommand RemoveFavoriteCommand
        {
            get
            {
                return new DelegateCommand<object>((param) =>
                {
                    if (this.ContainerCommonGroup.IsFavoritesGroup)
                    {
                        EditingViewSolution.Current.History.Start("RemoveFavoriteCommand");

                        this.IsFavorite = false;
                        
                        EditingViewSolution.Current.History.Commit();
                    }
                },
                    (param) =>
                    {
                        return true;
                    });
            }
        }

        /// <summary>
        /// All flags are cleared in one undo unit, so a single undo restores them all. The loop
        /// runs from the last child down so it stays correct if clearing a flag takes that child
        /// out of the group's Children. Children that are not EffectAssetViewModel are skipped.
        /// </summary>
        public ICommand RemoveAllFavoriteCommand
        {
            get
            {
                return new DelegateCommand<object>((param) =>
                {
                    StaticGroupViewModel favoriteGroup = this.ContainerCommonGroup;
                    if (favoriteGroup!=null && favoriteGroup.IsFavoritesGroup)
                    {
                        EditingViewSolution.Current.History.Start("RemoveAllFavoriteCommand");

                        for (Int32 i = favoriteGroup.Children.Count - 1; i >= 0; i--)
                        {
                            EffectAssetViewModel eavm = favoriteGroup.Children[i] as EffectAssetViewModel;
                            if (eavm != null)
                            {
                                eavm.IsFavorite = false;
                            }
                        }

                        EditingViewSolution.Current.History.Commit();
                    }
                },
                    (param) =>
                    {
                        return true;
                    });
            }
        }

        /// <summary>
        /// Unlike RemoveFavoriteCommand, this does not check the containing group.
        /// </summary>
        public ICommand RemoveMyEffectCommand
        {
            get
            {
                return new DelegateCommand<object>((param) =>
                {
                    EditingViewSolution.Current.History.Start("RemoveMyEffectCommand");

                    this.IsCustom = false;

                    EditingViewSolution.Current.History.Commit();
                },
                    (param) =>
                    {
                        return true;
                    });
            }
        }

        /// <summary>
        /// Works like RemoveAllFavoriteCommand, but clears IsCustom and requires the my-effect
        /// group.
        /// </summary>
        public ICommand RemoveAllMyEffectCommand
        {
            get
            {
                return new DelegateCommand<object>((param) =>
                {
                    StaticGroupViewModel favoriteGroup = this.ContainerCommonGroup;
                    if (favoriteGroup != null && favoriteGroup.IsMyEffectGroup)
                    {
                        EditingViewSolution.Current.History.Start("RemoveAllMyEffectCommand");

                        for (Int32 i = favoriteGroup.Children.Count - 1; i >= 0; i--)
                        {
                            EffectAssetViewModel eavm = favoriteGroup.Children[i] as EffectAssetViewModel;
                            if (eavm != null)
                            {
                                eavm.IsCustom = false;
                            }
                        }

                        EditingViewSolution.Current.History.Commit();
                    }
                },
                    (param) =>
                    {
                        return true;
                    });
            }
        }

        /// <summary>
        /// The favourites group is checked first, so it decides when a group is both. The undo unit
        /// is opened and committed in every case, even when the group is neither.
        /// </summary>
        public ICommand DeleteKeyPressedCommand
        {
            get
            {
                return new DelegateCommand<object>((param) =>
                {
                    EditingViewSolution.Current.History.Start("DeleteKeyPressedCommand");

                    if (this.ContainerCommonGroup.IsFavoritesGroup)
                    {
                        this.IsFavorite = false;
                    }
                    else if (this.ContainerCommonGroup.IsMyEffectGroup)
                    {
                        this.IsCustom = false;
                    }

                    EditingViewSolution.Current.History.Commit();
                },
                    (param) =>
                    {
                        return true;
                    });
            }
        }

        /// <summary>
        /// The parameter is unboxed to Boolean, so it must be a boxed bool. Any other value,
        /// including null, throws.
        /// </summary>
        public ICommand AddOrRemoveFavoriteCommand
        {
            get
            {
                return new DelegateCommand<object>(
                    (param) =>
                    {
                        EditingViewSolution.Current.History.Start("AddOrRemoveFavoriteCommand");

                        IsFavorite = (Boolean)param;
                        EditingViewSolution.Current.History.Commit();
                    },
                    (param) =>
                    {
                        return true;
                    });
            }
        }
        #endregion

        protected override void Dispose(Boolean disposing)
        {
           

            base.Dispose(disposing);
        }
    }
}
