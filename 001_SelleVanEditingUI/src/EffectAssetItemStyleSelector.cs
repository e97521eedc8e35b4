/*
 * Picks the list-item style for an asset. Effect and graphics assets get one of three styles
 * chosen by the kind of group that contains them, and every other asset gets a general asset
 * style. Styles are looked up with TryFindResource on each call and are not cached.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    /// <summary>
    ///定制效果的三种实际样式分发类
    /// </summary>
    public class EffectAssetItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// Resource keys for the three effect styles and the general style, used by SelectStyle
        /// below.
        /// </summary>
        private static readonly string NormalEffectAssetStyleKey = "NormalEffectAssetItemStyle";

        private static readonly string FavoriteEffectAssetStyleKey = "FavoriteEffectAssetItemStyle";

        private static readonly string MyEffectAssetStyleKey = "MyEffectAssetItemStyle";

        private static readonly string AssetStyleKey = "ListBoxAssetItemStyle";        

        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style style = null;
            AssetViewModel asset = item as AssetViewModel;
            FrameworkElement uiContainer = container as FrameworkElement;

            if(asset != null && uiContainer != null)
            {
                // Any exception during the lookup is swallowed and the method returns whatever
                // style was set, possibly null. For example, if ContainerCommonGroup is null, the
                // property access throws and the result is null.
                try
                {
                    if (asset is EffectAssetViewModel || asset is GraphicsAssetViewModel)
                    {
                        // Favorites is tested first, so a group flagged both as favorites and as
                        // my-effects gets the favorite style.
                        if (asset.ContainerCommonGroup.IsFavoritesGroup)
                        {
                            style = uiContainer.TryFindResource(FavoriteEffectAssetStyleKey) as Style;
                        }
                        else if (asset.ContainerCommonGroup.IsMyEffectGroup)
                        {
                            style = uiContainer.TryFindResource(MyEffectAssetStyleKey) as Style;
                        }
                        else
                        {
                            style = uiContainer.TryFindResource(NormalEffectAssetStyleKey) as Style;
                        }
                    }
                    else
                    {
                        style = uiContainer.TryFindResource(AssetStyleKey) as Style;
                    }
                }
                catch
                { }

                // TryFindResource yields null for a missing key, so a missing style also comes
                // back as null.
                return style;
            }

            return null;
        }
    }
}
