/*
 * Three IComparer implementations sort a flat list of asset view models by resolution, by an audio
 * album, artist or genre string, or by the favourite flag. Each one orders a sub-clip by its
 * parent's key so that the sub-clip stays in its parent's group. A parent always comes before its
 * own sub-clips, whatever the sort direction. Sub-clips that share a parent are ordered by their
 * own key, and then by name. Ties between top-level items go to TerminalCompare, and every helper
 * comparison receives the same Direction.
 */
using System.Collections;
using System.Collections.Generic;
using SelleVan.Common;
using SelleVan.NVResources;
using static SelleVan.Common.VMDResolution;

namespace SelleVan.EditingUI
{
    public class ListItemSizeCompare : IComparer
    {
        /// <summary>
        /// Passed unchanged to every helper comparison. The fixed 1 and -1 returns for a parent and
        /// its own sub-clip ignore it, so children follow their parent in both directions.
        /// </summary>
        public System.ComponentModel.ListSortDirection? Direction { get; set; }


        /// <summary>
        /// Only picture, video and sub-clip models carry a resolution; any other asset yields an empty (0x0) one,
        /// and two empty ones count as equal at the equality checks.
        /// </summary>
        private VMDResolution GetResolution(AssetViewModel model)
        {
            if (model is PictureFileViewModel)
            {
                return (model as PictureFileViewModel).Resolution;
            }
            else if (model is VideoFileViewModel)
            {
                return (model as VideoFileViewModel).Resolution;
            }
            else if (model is SubClipViewModel)
            {
                return (model as SubClipViewModel).Resolution;
            }

            return default(VMDResolution);
        }

        /// <summary>
        /// UI SHOULD NOT CHANGE THE DATA MODEL!!! 
        /// </summary>
        public int Compare(object x, object y)
        {
            // The "as" casts yield null for anything that is not an AssetViewModel. Such a pair
            // skips every branch and ends at the -1 fallback at the bottom.
            var xi = x as AssetViewModel;
            var yi = y as AssetViewModel;
            if (xi != null && yi != null)
            {
                var xSubClip = xi as SubClipViewModel;
                var ySubClip = yi as SubClipViewModel;

                VMDResolution xResolution = default(VMDResolution);
                VMDResolution yResolution = default(VMDResolution);

                // These four branches cover every combination of x and y being or not being a
                // sub-clip. The last else-if condition is therefore always true when it is
                // reached.
                if (xSubClip == null
                    && ySubClip == null)
                {
                    //no children involved
                    xResolution = GetResolution(xi);
                    yResolution = GetResolution(yi);

                    // The == test is the tie check here: VMDResolution compares by value, so
                    // equal resolutions go to the terminal tie-break.
                    if (xResolution == yResolution)
                    {
                        return TerminalCompare.Compare(xi, yi, Direction);
                    }

                    return ResolutionCompare.Compare(xResolution, yResolution, Direction);
                }
                else if (xSubClip != null && ySubClip == null)
                {
                    //x is child
                    if (xSubClip.Parent == yi)
                    {
                        //child after parent always
                        return 1;
                    }
                    // x is a sub-clip whose parent is not y, so its parent's resolution stands in
                    // for its own. For example, if the parent is 1920x1080 and y is 1280x720, x
                    // sorts exactly where its parent would against y, inside the parent's group.
                    xResolution = GetResolution(xi.Parent as AssetViewModel);
                    yResolution = GetResolution(yi);
                    if (xResolution == yResolution)
                    {
                        // The tie-break is also done on the parent. This keeps x next to its
                        // parent rather than letting it interleave with y.
                        return TerminalCompare.Compare(xi.Parent as AVFileViewModel, yi, Direction);
                    }

                    return ResolutionCompare.Compare(xResolution, yResolution, Direction);
                }
                else if (xSubClip == null && ySubClip != null)
                {
                    //y is child
                    if (ySubClip.Parent == xi)
                    {
                        // Mirror of the case above: a parent precedes its own sub-clip.
                        return -1;
                    }
                    xResolution = GetResolution(xi);
                    yResolution = GetResolution(yi.Parent as AssetViewModel);
                    if (xResolution == yResolution)
                    {
                        return TerminalCompare.Compare(xi, yi.Parent as AVFileViewModel, Direction);
                    }
                    return ResolutionCompare.Compare(xResolution, yResolution, Direction);
                }
                else if (xSubClip != null && ySubClip != null)
                {
                    //Both children
                    if (xSubClip.Parent == ySubClip.Parent)
                    {
                        xResolution = GetResolution(xi);
                        yResolution = GetResolution(yi);

                        if (xResolution == yResolution)
                        {
                            return NumericStringCompare.Compare(xi.Name, yi.Name, Direction);
                        }
                        return ResolutionCompare.Compare(xResolution, yResolution, Direction);
                    }
                    // The sub-clips belong to different parents, so the two parents are compared.
                    // Each sub-clip group then lands wherever its parent lands.
                    xResolution = GetResolution(xi.Parent as AssetViewModel);
                    yResolution = GetResolution(yi.Parent as AssetViewModel);
                    if (xResolution == yResolution)
                    {
                        return TerminalCompare.Compare(xi.Parent as AVFileViewModel, yi.Parent as AVFileViewModel, Direction);
                    }
                    return ResolutionCompare.Compare(xResolution, yResolution, Direction);
                }
            }

            // Reached only when x or y is not an AssetViewModel.
            return -1;
        }
    }

    /// <summary>
    /// Same parent/child ordering scheme as ListItemSizeCompare, but the key is an audio grouping
    /// string chosen by CompareObject.
    /// </summary>
    public class ListItemStringTypeCompare : IComparer
    {
        public System.ComponentModel.ListSortDirection? Direction { get; set; }
        /// <summary>
        /// Expected to equal one of the three arrange-by strings. With any other value,
        /// GetCompareValue returns null for every item, so every key ties and the terminal or name
        /// comparison decides the whole order.
        /// </summary>
        public string CompareObject { get; set; }


        /// <summary>
        /// Returns null for null input, for objects that are not IAudioGroupItems, and for an
        /// unmatched CompareObject.
        /// </summary>
        private string GetCompareValue(object obj)
        {
            if (obj != null)
            {
                var audioGroupItemsObj = obj as IAudioGroupItems;
                if (audioGroupItemsObj != null)
                {
                    // String == compares by value, so the selector must match the arrange-by text
                    // exactly.
                    if (CompareObject == Strings.AssetsManagerArrangeByAlbum)
                    {
                        return audioGroupItemsObj.GroupAudioAlbum;
                    }
                    else if (CompareObject == Strings.AssetsManagerArrangeByArtist)
                    {
                        return audioGroupItemsObj.GroupAudioArtist;
                    }
                    else if (CompareObject == Strings.AssetsManagerArrangeByGenre)
                    {
                        return audioGroupItemsObj.GroupAudioGenre;
                    }
                }               
            }

            return null;
        }

        /// <summary>
        /// UI SHOULD NOT CHANGE THE DATA MODEL!!! 
        /// </summary>
        public int Compare(object x, object y)
        {
            var xi = x as AssetViewModel;
            var yi = y as AssetViewModel;
            if (xi != null && yi != null)
            {
                var xSubClip = xi as SubClipViewModel;
                var ySubClip = yi as SubClipViewModel;

                string xComparevalue = null;
                string yComparevalue = null;

                if (xSubClip == null && ySubClip == null)
                {
                    //no children involved
                    xComparevalue = GetCompareValue(xi);
                    yComparevalue = GetCompareValue(yi);

                    // String == is a value comparison, and two null keys count as equal. For
                    // example, two items without an album tie here and fall through to
                    // TerminalCompare.
                    if (xComparevalue == yComparevalue)
                    {
                        return TerminalCompare.Compare(xi, yi, Direction);
                    }

                    return NumericStringCompare.Compare(xComparevalue, yComparevalue, Direction);
                }
                else if (xSubClip != null && ySubClip == null)
                {
                    //x is child
                    if (xSubClip.Parent == yi)
                    {
                        //child after parent always
                        return 1;
                    }
                    // GetCompareValue takes object, so the parent is passed without a cast.
                    xComparevalue = GetCompareValue(xi.Parent);
                    yComparevalue = GetCompareValue(yi);
                    if (xComparevalue == yComparevalue)
                    {
                        return TerminalCompare.Compare(xi.Parent as AVFileViewModel, yi, Direction);
                    }

                    return NumericStringCompare.Compare(xComparevalue, yComparevalue, Direction);
                }
                else if (xSubClip == null && ySubClip != null)
                {
                    //y is child
                    if (ySubClip.Parent == xi)
                    {
                        return -1;
                    }
                    xComparevalue = GetCompareValue(xi);
                    yComparevalue = GetCompareValue(yi.Parent);
                    if (xComparevalue == yComparevalue)
                    {
                        return TerminalCompare.Compare(xi, yi.Parent as AVFileViewModel, Direction);
                    }
                    return NumericStringCompare.Compare(xComparevalue, yComparevalue, Direction);
                }
                else if (xSubClip != null && ySubClip != null)
                {
                    //Both children
                    if (xSubClip.Parent == ySubClip.Parent)
                    {
                        xComparevalue = GetCompareValue(xi);
                        yComparevalue = GetCompareValue(yi);

                        if (xComparevalue == yComparevalue)
                        {
                            // Same-parent sub-clips with equal group strings are ordered by name.
                            // TerminalCompare is used only for top-level items.
                            return NumericStringCompare.Compare(xi.Name, yi.Name, Direction);
                        }
                        return NumericStringCompare.Compare(xComparevalue, yComparevalue, Direction);
                    }
                    // Different parents: the parents' group strings decide, which keeps each
                    // sub-clip in its parent's group.
                    xComparevalue = GetCompareValue(xi.Parent);
                    yComparevalue = GetCompareValue(yi.Parent);
                    if (xComparevalue == yComparevalue)
                    {
                        return TerminalCompare.Compare(xi.Parent as AVFileViewModel, yi.Parent as AVFileViewModel, Direction);
                    }
                    return NumericStringCompare.Compare(xComparevalue, yComparevalue, Direction);
                }
            }

            // Reached only when x or y is not an AssetViewModel.
            return -1;
        }
    }

    /// <summary>
    /// Sorts by the IsFavorite flag, with the same parent/child ordering rules as the other two
    /// comparers.
    /// </summary>
    public class ListItemFavoriteCompare : IComparer
    {
        public System.ComponentModel.ListSortDirection? Direction { get; set; }

        /// <summary>
        /// UI SHOULD NOT CHANGE THE DATA MODEL!!! 
        /// </summary>
        public int Compare(object x, object y)
        {
            var xi = x as AssetViewModel;
            var yi = y as AssetViewModel;
            if (xi != null && yi != null)
            {
                var xSubClip = xi as SubClipViewModel;
                var ySubClip = yi as SubClipViewModel;

                bool xValue = false;
                bool yValue = false;

                if (xSubClip == null && ySubClip == null)
                {
                    //no children involved
                    xValue = xi.IsFavorite;
                    yValue = yi.IsFavorite;

                    // Items with the same flag, for example both favourites, tie here and are
                    // ordered by TerminalCompare. Only a mixed pair reaches BoolCompare.
                    if (xValue == yValue)
                    {
                        return TerminalCompare.Compare(xi, yi, Direction);
                    }

                    return BoolCompare.Compare(xValue, yValue, Direction);
                }
                else if (xSubClip != null && ySubClip == null)
                {
                    //x is child
                    if (xSubClip.Parent == yi)
                    {
                        //child after parent always
                        return 1;
                    }
                    // A sub-clip takes its parent's favourite flag rather than its own, so it
                    // sorts inside its parent's group.
                    xValue = (xi.Parent as AssetViewModel).IsFavorite;
                    yValue = yi.IsFavorite;
                    if (xValue == yValue)
                    {
                        return TerminalCompare.Compare(xi.Parent as AVFileViewModel, yi, Direction);
                    }

                    return BoolCompare.Compare(xValue, yValue, Direction);
                }
                else if (xSubClip == null && ySubClip != null)
                {
                    //y is child
                    if (ySubClip.Parent == xi)
                    {
                        // A parent precedes its own sub-clip, regardless of Direction.
                        return -1;
                    }
                    xValue = xi.IsFavorite;
                    yValue = (yi.Parent as AssetViewModel).IsFavorite;
                    if (xValue == yValue)
                    {
                        return TerminalCompare.Compare(xi, yi.Parent as AVFileViewModel, Direction);
                    }
                    return BoolCompare.Compare(xValue, yValue, Direction);
                }
                else if (xSubClip != null && ySubClip != null)
                {
                    //Both children
                    if (xSubClip.Parent == ySubClip.Parent)
                    {
                        // Sibling sub-clips use their own flags, because their parent is the same.
                        // Names break ties.
                        xValue = xi.IsFavorite;
                        yValue = yi.IsFavorite;

                        if (xValue == yValue)
                        {
                            return NumericStringCompare.Compare(xi.Name, yi.Name, Direction);
                        }
                        return BoolCompare.Compare(xValue, yValue, Direction);
                    }
                    // Different parents: the parents' flags decide, with TerminalCompare on the
                    // parents breaking ties.
                    xValue = (xi.Parent as AssetViewModel).IsFavorite;
                    yValue = (yi.Parent as AssetViewModel).IsFavorite;
                    if (xValue == yValue)
                    {
                        return TerminalCompare.Compare(xi.Parent as AVFileViewModel, yi.Parent as AVFileViewModel, Direction);
                    }
                    return BoolCompare.Compare(xValue, yValue, Direction);
                }
            }

            // Reached only when x or y is not an AssetViewModel.
            return -1;
        }
    }



}
