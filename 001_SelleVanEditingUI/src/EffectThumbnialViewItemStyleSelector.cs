/*
 * Selects item container styles for asset lists and header templates for grouped asset views.
 * Effect and graphics items get a style chosen by their group (favorites, my effects or other) and
 * by whether they are the list's last item. Every item except the last gets the "Interval"
 * variant. Other assets get ListBoxAssetItemStyle. Group headers named by a string get the text
 * template, or the seamless music template for the sample-music name, and headers named by a
 * LabelType get the color template.
 */
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.NVResources;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    public class EffectThumbnialViewItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style itemContainerStyle = null;
            AssetViewModel avm = item as AssetViewModel;
            FrameworkElement element = container as FrameworkElement;

            if(null != avm && null != element)
            {
                try
                {
                    if(avm is EffectAssetViewModel || avm is GraphicsAssetViewModel)
				    {
					    bool IsLastItem = false;
					    // Finds the enclosing ListBox to learn the item's position. With no
					    // ListBox found, the item is treated as not the last.
					    ListBox lbx = FrameworkElementExtension.FindParentByType(element, typeof(ListBox)) as ListBox;
					    if (null != lbx)
					    {
						    int count = lbx.Items.Count;
						    // For example, with 5 items, the container at index 4 is the last one.
						    // An empty list never matches.
						    if (count > 0 && count - 1 == lbx.ItemContainerGenerator.IndexFromContainer(container))
						    {
							    IsLastItem = true;
						    }
					    }

					    if (avm.ContainerCommonGroup.IsFavoritesGroup)
					    {
						    if(IsLastItem)
						    {
							    itemContainerStyle = element.TryFindResource("FavoriteEffectAssetItemStyle") as Style;
						    }
						    else
						    {
							    itemContainerStyle = element.TryFindResource("IntervalFavoriteEffectAssetItemStyle") as Style;
						    }
					    }
					    else if (avm.ContainerCommonGroup.IsMyEffectGroup)
					    {
						    if(IsLastItem)
						    {
							    itemContainerStyle = element.TryFindResource("MyEffectAssetItemStyle") as Style;
						    }
						    else
						    {
							    itemContainerStyle = element.TryFindResource("IntervalMyEffectAssetItemStyle") as Style;
						    }
					    }
					    else
					    {
						    if(IsLastItem)
						    {
							    itemContainerStyle = element.TryFindResource("NormalEffectAssetItemStyle") as Style;
						    }
						    else
						    {
							    itemContainerStyle = element.TryFindResource("IntervalNormalEffectAssetItemStyle") as Style;
						    }
					    }
				    }
				    else
				    {
					    itemContainerStyle = element.TryFindResource("ListBoxAssetItemStyle") as Style;
				    }
                }
                catch
                {}
			
                // If an exception is thrown and swallowed, this returns whatever style was set
                // before it, which is null if none was set, and the container then gets its
                // default style.
                return itemContainerStyle;
            }

            // A null style leaves the container with its default style.
            return null;
        }
    }

    public class AssetGroupHeaderTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            CollectionViewGroup group = item as CollectionViewGroup;
            FrameworkElement element = container as FrameworkElement;

            if(null != group && null != element)
            {
                if(group.Name is string)
                {
                    // The name is compared with a localized string resource, so the match follows
                    // the current language's text.
                    if ((group.Name as string).Equals(Strings.AssetsManagerAudioTypeGroupSampleMusic))
                    {
                        // Unlike TryFindResource, FindResource throws when the key is missing.
                        return element.FindResource("SeamlessMusicGroupHeaderTemplate") as DataTemplate;
                    }
                    else
                    {
                        return element.FindResource("ThumbnailViewGroupTextHeaderTemplate") as DataTemplate;
                    }
                }
                else if(group.Name is LabelType)
                {
                    return element.FindResource("ThumbnailViewGroupColorHeaderTemplate") as DataTemplate;
                }
            }

            // Groups with a name of any other type get null, so the default header template
            // applies.
            return null;
        }
    }
}
