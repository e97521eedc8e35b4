/*
 * View model for a graphics asset in the asset tree. It forwards the favorite flag to the
 * underlying model, always reports itself as read-only, takes CanUse and the category from the
 * model, and exposes commands that change the favorite state. Each command property builds a new
 * DelegateCommand on every read. Each change is wrapped between History.Start with a named entry
 * and History.Commit on the current EditingViewSolution. ShowUpgradeMessage picks the application
 * id for the licence message from the asset's package affiliation.
 */
using System;
using System.Windows.Input;
using Ellemex.License;
using SelleVan.AssetsManager;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    #region GraphicsAsset
#pragma warning disable IDE1006
    /// <summary>
    /// Wraps a GraphicsAsset model; the constructor passes the asset and the tree parent to
    /// AssetViewModel unchanged.
    /// </summary>
    public class GraphicsAssetViewModel : AssetViewModel
#pragma warning restore IDE1006
    {
        public GraphicsAssetViewModel(GraphicsAsset asset, TreeViewItemViewModel parent) :
            base(asset, parent) { }

        public void ShowUpgradeMessage()
        {
            // Does nothing when the model is not a GraphicsAsset.
            GraphicsAsset graphicsAsset = Model as GraphicsAsset;
            if (graphicsAsset != null)
            {
                IntPtr mainWindowHandle = AppSolution.MainWindowHandle;
                // Affiliations below 107 fall back to the main application id. Values from 107 up
                // are cast straight to EllemexApplicationId, so they must match members of that
                // enum.
                if (graphicsAsset.PackageAffiliation < 107)
                {
                    LicenseHelper.ShowApplicationMessage(EllemexApplicationId.SelleVan, mainWindowHandle);
                }
                else
                {
                    LicenseHelper.ShowApplicationMessage((EllemexApplicationId)graphicsAsset.PackageAffiliation, mainWindowHandle);
                }
            }
        }

        /// <summary>
        /// Always read-only, whatever the model holds.
        /// </summary>
        public override bool IsReadonly
        {
            get
            {
                return true;
            }
        }

        public override string AutomationId
        {
            // Built from the display name with a fixed prefix, so two graphics assets with the
            // same Name share an id.
            get { return "Graphics." + Name; }
        }

        public override bool IsFavorite
        {
            // Reads and writes the model's flag directly, so there is no separate copy to keep in
            // step.
            get { return _model.IsFavorite; }
            set { _model.IsFavorite = value; }
        }

        public override bool CanUse
        {
            get
            {
                return (_model as GraphicsAsset).CanUse;
            }
        }

        public string CategoryName
        {
            get
            {
                // The category shown is the model's GroupName.
                return (_model as GraphicsAsset).GroupName;
            }
        }

        public ICommand AddToFavoriteCommand
        {
            get
            {
                // CanExecute always returns true; the action marks this item as a favorite inside
                // a named history bracket.
                return new DelegateCommand<object>(
                    param =>
                    {
                        EditingViewSolution.Current.History.Start("AddToFavoriteCommand");
                        this.IsFavorite = true;
                        EditingViewSolution.Current.History.Commit();
                    },
                    param =>
                    {
                        return true;
                    });
            }
        }

        public ICommand RemoveFavoriteCommand
        {
            get
            {
                return new DelegateCommand<object>(
                    param =>
                    {
                        // Acts only when the containing group is the favorites group; anywhere
                        // else the command does nothing.
                        if (ContainerCommonGroup.IsFavoritesGroup)
                        {
                            EditingViewSolution.Current.History.Start("RemoveFavoriteCommand");
                            this.IsFavorite = false;
                            EditingViewSolution.Current.History.Commit();
                        }
                    },
                    param =>
                    {
                        return true;
                    });
            }
        }

        public ICommand RemoveAllFavoriteCommand
        {
            get
            {
                return new DelegateCommand<object>(
                    param =>
                    {
                        StaticGroupViewModel parentGroup = this.ContainerCommonGroup;
                        if (parentGroup != null)
                        {
                            EditingViewSolution.Current.History.Start("RemoveAllFavoriteCommand");
                            // Walks Children from the last index down, so indices not yet visited
                            // stay valid if clearing a favorite removes a child from the list.
                            // Non-graphics children are skipped, and the whole pass shares one
                            // history bracket.
                            for (int i = parentGroup.Children.Count - 1; i >= 0; i--)
                            {
                                GraphicsAssetViewModel child = parentGroup.Children[i] as GraphicsAssetViewModel;

                                if (child != null)
                                {
                                    child.IsFavorite = false;
                                }
                            }
                            EditingViewSolution.Current.History.Commit();
                        }
                    },
                    param =>
                    {
                        return true;
                    });
            }
        }

        public ICommand DeleteKeyPressedCommand
        {
            get
            {
                return new DelegateCommand<object>(
                    param =>
                    {
                        // The Delete key only clears the favorite flag, and only inside the
                        // favorites group.
                        if (this.ContainerCommonGroup.IsFavoritesGroup)
                        {
                            EditingViewSolution.Current.History.Start("DeleteKeyPressedCommand");
                            this.IsFavorite = false;
                            EditingViewSolution.Current.History.Commit();
                        }
                    },
                    param =>
                    {
                        return true;
                    });
            }
        }

        public ICommand AddOrRemoveFavoriteCommand
        {
            get
            {
                return new DelegateCommand<object>(
                    param =>
                    {
                        EditingViewSolution.Current.History.Start("AddOrRemoveFavoriteCommand");
                        // The command parameter must be a boxed bool; the flag is set to that
                        // value in either direction.
                        IsFavorite = (bool)param;
                        EditingViewSolution.Current.History.Commit();
                    },
                    param =>
                    {
                        return true;
                    });
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
    #endregion
}
