/*
 * Supplies IComparer classes that order AssetViewModel items in asset lists by category, name or
 * duration. Each comparer reads its sort direction from a nullable Direction property that is set
 * before sorting, and passes it on to NumericStringCompare, EffectNameCompare or LongCompare.
 * TerminalCompare is the shared tie-breaker: it orders by Name and then by CheckSum. The list-item
 * comparers rank a SubClipViewModel by its parent file's key and always put the parent before its
 * own subclips, so subclips follow their file in the sorted list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using SelleVan.AssetsManager;
using System.Collections;
using SelleVan.Common;
using SelleVan.NVResources;



namespace SelleVan.EditingUI
{
    /// <summary>
    /// Orders graphics and effect assets by CategoryName. Items in the same category are then
    /// ordered by name.
    /// </summary>
    class EffectCategoryCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            AssetViewModel asset1 = x as AssetViewModel;
            AssetViewModel asset2 = y as AssetViewModel;

            // The category is read from GraphicsAssetViewModel when the item is one, and otherwise
            // from the EffectAssetViewModel cast.
            string category1 = asset1 is GraphicsAssetViewModel ? (x as GraphicsAssetViewModel).CategoryName : (x as EffectAssetViewModel).CategoryName;
            string category2 = asset2 is GraphicsAssetViewModel ? (y as GraphicsAssetViewModel).CategoryName : (y as EffectAssetViewModel).CategoryName;

            if (asset1 != null && asset2 != null)
            {
                if (category1 == category2)
                {
                    // Inside one category the name order decides, in the same direction as the
                    // category order.
                    return EffectNameCompare.Compare(asset1, asset2, this.Direction);
                }
                else
                {
                    return NumericStringCompare.Compare(category1, category2, this.Direction);
                }
            }
            // An argument that is not an AssetViewModel yields -1, so x is placed before y.
            return -1;
        }

        /// <summary>
        /// Direction passed unchanged to the helper comparers, null included; set it before the
        /// comparer is used for a sort.
        /// </summary>
        public ListSortDirection? Direction
        {
            get;
            set;
        }

    }

    /// <summary>
    /// Name-only ordering of asset view models through EffectNameCompare; non-asset arguments give
    /// -1.
    /// </summary>
    class MediaNameCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            AssetViewModel assetview1 = x as AssetViewModel;
            AssetViewModel assetview2 = y as AssetViewModel;

            if (assetview1 != null && assetview2 != null)
            {
                return EffectNameCompare.Compare(assetview1, assetview2, this.Direction);
            }
            return -1;
        }

        public ListSortDirection? Direction
        {
            get;
            set;
        }
    }

    public class TerminalCompare
    {
        /// <summary>
        /// Both arguments are dereferenced, so callers must pass non-null view models. CheckSum is
        /// compared only when the names are equal, e.g. two files both named "a10" are split by
        /// checksum.
        /// </summary>
        public static int Compare(AssetViewModel x, AssetViewModel y, ListSortDirection? direction)
        {       
            int result = NumericStringCompare.Compare(x.Name, y.Name, direction);
 
            if (result != 0)
            {
                return result;
            }
            else
            {               
                return NumericStringCompare.Compare(x.CheckSum, y.CheckSum, direction);              
            }
            
        }
    }

    /// <summary>
    /// Name ordering that keeps subclips with their parent: a top-level asset is keyed by itself,
    /// and a subclip by its parent file.
    /// </summary>
    public class ListItemNameCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            AssetViewModel asset1 = x as AssetViewModel;
            AssetViewModel asset2 = y as AssetViewModel;

            if (asset1 != null && asset2 != null)
            {
                SubClipViewModel sub1 = asset1 as SubClipViewModel;
                SubClipViewModel sub2 = asset2 as SubClipViewModel;
                // Two top-level assets: plain name, then checksum, order.
                if(sub1 == null && sub2 == null)
                {
                    return TerminalCompare.Compare(asset1, asset2, this.Direction);
                }
                else if (sub1 != null && sub2 == null)
                {
                    // A subclip against its own parent always comes after it. The constant 1 is
                    // not flipped by Direction, so the parent stays first in both ascending and
                    // descending order.
                    if(sub1.Parent == asset2)
                    {
                        return 1;
                    }
                    else
                    {
                        // A subclip against an unrelated asset compares its parent with that
                        // asset, so the subclip sorts wherever its parent sorts.
                        return TerminalCompare.Compare(asset1.Parent as AVFileViewModel, asset2, this.Direction);
                    }
                }
                else if (sub1 == null && sub2 != null)
                {
                    // The mirror case: the asset is the subclip's parent, so it comes first in
                    // both directions.
                    if (sub2.Parent == asset1)
                    {
                        return -1;
                    }
                    else
                    {
                        return TerminalCompare.Compare(asset1, asset2.Parent as AVFileViewModel, this.Direction);
                    }
                }
                else if (sub1 != null && sub2 != null)
                {
                    // Sibling subclips compare their own names. Subclips of different parents
                    // compare their parents, keeping each parent's subclips together.
                    if (sub1.Parent == sub2.Parent)
                    {
                        return NumericStringCompare.Compare(asset1.Name, asset2.Name, this.Direction);
                    }
                    else
                    {
                        return TerminalCompare.Compare(asset1.Parent as AVFileViewModel, asset2.Parent as AVFileViewModel, this.Direction);
                    }
                }
            }
            return -1;
        }

        public ListSortDirection? Direction
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Duration ordering with the same parent and subclip rules as ListItemNameCompare.
    /// LongDuration, compared through LongCompare, is the primary key; equal durations fall back to
    /// name and checksum.
    /// </summary>
    public class ListItemDurationCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            AssetViewModel asset1 = x as AssetViewModel;
            AssetViewModel asset2 = y as AssetViewModel;

            if (asset1 != null && asset2 != null)
            {
                SubClipViewModel sub1 = asset1 as SubClipViewModel;
                SubClipViewModel sub2 = asset2 as SubClipViewModel;


                // -1 placeholders; each branch overwrites both before comparing them.
                long duration1 = -1;
                long duration2 = -1;

                if(sub1 == null && sub2 == null)
                {
                    FileAssetViewModel file1 = asset1 as FileAssetViewModel;
                    FileAssetViewModel file2 = asset2 as FileAssetViewModel;
                    // If either top-level asset is not a FileAssetViewModel, this branch leaves
                    // the if chain and the method returns -1 at the end.
                    if(file1!=null && file2!=null)
                    {
                        duration1 = file1.LongDuration;
                        duration2 = file2.LongDuration;
                        // Equal durations, e.g. both 5000, fall back to TerminalCompare, so tied
                        // items are still ordered by name and checksum.
                        if (duration1 == duration2)
                        {
                            return TerminalCompare.Compare(asset1, asset2, this.Direction);
                        }
                        else
                        {
                            return LongCompare.Compare(duration1, duration2, this.Direction);
                        }
                    }
                    
                }
                else if (sub1 != null && sub2 == null)
                {
                    if (sub1.Parent == asset2)
                    {
                        return 1;
                    }
                    else
                    {
                        // A subclip against an unrelated asset uses its parent file's duration,
                        // not its own, so it is ranked together with its parent.
                        FileAssetViewModel apiFile1 = asset1.Parent as FileAssetViewModel;
                        FileAssetViewModel apiFile2 = asset2 as FileAssetViewModel;
                        if(apiFile1!=null && apiFile2!=null)
                        {
                            duration1 = apiFile1.LongDuration;
                            duration2 = apiFile2.LongDuration;
                            if (duration1 == duration2)
                            {
                                return TerminalCompare.Compare(asset1.Parent as AVFileViewModel, asset2, this.Direction);
                            }
                            else
                            {
                                return LongCompare.Compare(duration1, duration2, this.Direction);
                            }
                        }
                        else 
                            return -1;

                    }
                }
                else if (sub1 == null && sub2 != null)
                {
                    if (sub2.Parent == asset1)
                    {
                        return -1;
                    }
                    else
                    {
                        FileAssetViewModel apiFile1 = asset1 as FileAssetViewModel;
                        FileAssetViewModel apiFile2 = asset2.Parent as FileAssetViewModel;
                        if (apiFile1 != null && apiFile2 != null)
                        {
                            duration1 = apiFile1.LongDuration;
                            duration2 = apiFile2.LongDuration;
                            if (duration1 == duration2)
                            {
                                return TerminalCompare.Compare(asset1, asset2.Parent as AVFileViewModel, this.Direction);
                            }
                            else
                            {
                                return LongCompare.Compare(duration1, duration2, this.Direction);
                            }
                        }
                        else 
                            return -1;
                    }
                }
                else if (sub1 != null && sub2 != null)
                {
                    // Sibling subclips compare their own LongDuration, and equal durations fall
                    // back to their names.
                    if (sub1.Parent == sub2.Parent)
                    {
                        SubClipViewModel apiSub1 = asset1 as SubClipViewModel;
                        SubClipViewModel apiSub2 = asset2 as SubClipViewModel;

                        if(apiSub1!=null && apiSub2!=null)
                        {
                            duration1 = apiSub1.LongDuration;
                            duration2 = apiSub2.LongDuration;
                            if (duration1 == duration2)
                            {
                                return NumericStringCompare.Compare(asset1.Name, asset2.Name, this.Direction);
                            }
                            else
                            {
                                return LongCompare.Compare(duration1, duration2, this.Direction);
                            }
                        }
                        else 
                            return -1;
                    }
                    else
                    {
                        // Subclips of different parents compare the parents' durations, then the
                        // parents' name and checksum.
                        FileAssetViewModel apiFile1 = asset1.Parent as FileAssetViewModel;
                        FileAssetViewModel apiFile2 = asset2.Parent as FileAssetViewModel;
                        if(apiFile1!=null && apiFile2!=null)
                        {
                            duration1 = apiFile1.LongDuration;
                            duration2 = apiFile2.LongDuration;
                            if (duration1 == duration2)
                            {
                                return TerminalCompare.Compare(asset1.Parent as AVFileViewModel, asset2.Parent as AVFileViewModel, this.Direction);
                            }
                            else
                            {
                                return LongCompare.Compare(duration1, duration2, this.Direction);
                            }
                        }
                        else 
                            return -1;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Sort direction for LongCompare, TerminalCompare and NumericStringCompare; set it before
        /// sorting.
        /// </summary>
        public ListSortDirection? Direction
        {
            get;
            set;
        }
    }

}
