/*
 * Turns grouping, sorting and list-column choices into WPF collection-view settings for media
 * lists. SetSortDescription and SetAudioSortDescription first check the view. A ListCollectionView
 * gets a Group...Compare comparer as CustomSort, built from the group direction, sort mode and
 * sort direction. Any other ICollectionView gets at most one property SortDescription from
 * GetSortGescription or GetAudioSortGescription. The GetGroupDescription methods supply the
 * matching grouping objects separately, and the Set methods do not call them.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Data;

using SelleVan.Common;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    public static class MediaDataGroupSortHelper
    {
        /// <summary>
        /// Returns the grouping object for photo and video asset views. Year, month and date
        /// grouping share AssetTimeGroupDescription and differ only in the format string passed in.
        /// GroupByNone, the audio modes such as GroupByAlbum, and any other unlisted mode return
        /// null.
        /// </summary>
        public static GroupDescription GetGroupDescription(SelleVan.Common.GroupMode groupingMode)
        {
            switch (groupingMode)
            {
                case SelleVan.Common.GroupMode.GroupByAlphabet:
                    return new AssetNameGroupDescription();

                case SelleVan.Common.GroupMode.GroupByYear:
                    return new AssetTimeGroupDescription("yyyy");

                case SelleVan.Common.GroupMode.GroupByAITag:
                    return new AssetAITagGroupDescription();

                case SelleVan.Common.GroupMode.GroupByPerson:
                    return new AssetFaceGroupDescription();

                case SelleVan.Common.GroupMode.GroupByLocation:
                    return new AssetPlaceGroupDescription();

                case SelleVan.Common.GroupMode.GroupByMonth:
                    return new AssetTimeGroupDescription("MM.yyyy");

                case SelleVan.Common.GroupMode.GroupByDate:
                    return new AssetTimeGroupDescription("dd.MM.yyyy");

                case SelleVan.Common.GroupMode.GroupByDuration:
                    return new AssetDurationGroupDescription();

                case SelleVan.Common.GroupMode.GroupByLabel:
                    return new AssetLabelGroupDescription();

                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the property sort used when the view cannot take a custom comparer. Time
        /// groupings sort GroupTime in descending order, and every other listed mode sorts its own
        /// Group property in ascending order. Unlisted modes return default(SortDescription), whose
        /// PropertyName is null; callers treat that as no sort.
        /// </summary>
        public static SortDescription GetSortGescription(SelleVan.Common.GroupMode groupingMode)
        {
            switch (groupingMode)
            {
                case SelleVan.Common.GroupMode.GroupByAlphabet:
                    return new SortDescription("GroupName", ListSortDirection.Ascending);

                case SelleVan.Common.GroupMode.GroupByAITag:
                    return new SortDescription("GroupAITag", ListSortDirection.Ascending);

                case SelleVan.Common.GroupMode.GroupByPerson:
                    return new SortDescription("GroupFace", ListSortDirection.Ascending);

                case SelleVan.Common.GroupMode.GroupByLocation:
                    return new SortDescription("GroupPlace", ListSortDirection.Ascending);

                case SelleVan.Common.GroupMode.GroupByYear:
                case SelleVan.Common.GroupMode.GroupByMonth:
                case SelleVan.Common.GroupMode.GroupByDate:
                    return new SortDescription("GroupTime", ListSortDirection.Descending);

                case SelleVan.Common.GroupMode.GroupByDuration:
                    return new SortDescription("GroupDuration", ListSortDirection.Ascending);

                case SelleVan.Common.GroupMode.GroupByLabel:
                    return new SortDescription("GroupColorLabel", ListSortDirection.Ascending);

                default:
                    return new SortDescription();
            }
        }

        /// <summary>
        /// Audio counterpart of GetGroupDescription. Only GroupByType reads filterMode, and it
        /// picks the favourites-aware description when the Favorites filter is on. Unlisted modes,
        /// GroupByNone included, return null.
        /// </summary>
        public static GroupDescription GetAudioGroupDescription(SelleVan.Common.GroupMode groupingMode, SelleVan.Common.FilterMode filterMode)
        {
            switch (groupingMode)
            {
                case SelleVan.Common.GroupMode.GroupByType:
                    if (filterMode == SelleVan.Common.FilterMode.Favorites)
                    {
                        return new AudioTypeWithFavoritesGroupDescription();
                    }
                    return new AudioTypeGroupDescription();

                case SelleVan.Common.GroupMode.GroupByAlbum:
                    return new AudioAlbumGroupDescription();

                case SelleVan.Common.GroupMode.GroupByArtist:
                    return new AudioArtistGroupDescription();

                case SelleVan.Common.GroupMode.GroupByGenre:
                    return new AudioGenreGroupDescription();

                case SelleVan.Common.GroupMode.GroupByDuration:
                    return new AudioDurationGroupDescription();

                case SelleVan.Common.GroupMode.GroupByLabel:
                    return new AudioLabelGroupDescription();

                default:
                    return null;
            }
        }

        public static SortDescription GetAudioSortGescription(SelleVan.Common.GroupMode groupingMode)
        {
            switch (groupingMode)
            {
                // Type grouping yields an empty description, so the fallback path in
                // SetAudioSortDescription adds no sort for it.
                case SelleVan.Common.GroupMode.GroupByType:
                    return new SortDescription();

                case SelleVan.Common.GroupMode.GroupByAlbum:
                    return new SortDescription("GroupAudioAlbum", ListSortDirection.Ascending);

                case SelleVan.Common.GroupMode.GroupByArtist:
                    return new SortDescription("GroupAudioArtist", ListSortDirection.Ascending);

                case SelleVan.Common.GroupMode.GroupByGenre:
                    return new SortDescription("GroupAudioGenre", ListSortDirection.Ascending);

                case SelleVan.Common.GroupMode.GroupByDuration:
                    return new SortDescription("GroupAudioDuration", ListSortDirection.Ascending);

                case SelleVan.Common.GroupMode.GroupByLabel:
                    return new SortDescription("GroupAudioColorLabel", ListSortDirection.Ascending);

                default:
                    return new SortDescription();
            }
        }

        /// <summary>
        /// Changes the sort settings of the view passed in and never reassigns the ref argument.
        /// For a ListCollectionView, the comparer chosen by groupingMode carries all three sort
        /// settings. For other views only groupingMode matters: the fixed ascending sort from
        /// GetAudioSortGescription is used, and groupbyDir, sortbyMode and sortbyDir are not read.
        /// </summary>
        public static void SetAudioSortDescription(ref System.ComponentModel.ICollectionView collectionView, SelleVan.Common.FilterMode filterMode, SelleVan.Common.GroupMode groupingMode, SelleVan.Common.MediaSortDirection groupbyDir, SelleVan.Common.SortMode sortbyMode, SelleVan.Common.MediaSortDirection sortbyDir)
        {
            ListCollectionView grpView = collectionView as ListCollectionView;
            if (grpView != null)
            {
                // CustomSort is reset first, so a mode with no case below leaves the view with no
                // earlier comparer.
                grpView.CustomSort = null;

                switch (groupingMode)
                {
                    case SelleVan.Common.GroupMode.GroupByType:
                        // This matches GetAudioGroupDescription: under the Favorites filter, type
                        // grouping uses the favourites-aware comparer.
                        if (filterMode == SelleVan.Common.FilterMode.Favorites)
                        {
                            grpView.CustomSort = new GroupMyAudioWithFavoritesCompare { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        }
                        else
                        {
                            grpView.CustomSort = new GroupMyAudioCompare { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        }
                        break;

                    case SelleVan.Common.GroupMode.GroupByAlbum:
                        grpView.CustomSort = new GroupAudioAlbumCompare { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        break;

                    case SelleVan.Common.GroupMode.GroupByArtist:
                        grpView.CustomSort = new GroupAudioArtistCompare { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        break;

                    case SelleVan.Common.GroupMode.GroupByGenre:
                        grpView.CustomSort = new GroupAudioGenreCompare { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        break;

                    case SelleVan.Common.GroupMode.GroupByDuration:
                        grpView.CustomSort = new GroupAudioDurationCompare { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        break;

                    case SelleVan.Common.GroupMode.GroupByLabel:
                        grpView.CustomSort = new GroupAudioColorLabelCompare { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        break;

                    // GroupByNone still gets a comparer, so the list is ordered by sortbyMode even
                    // though there are no groups.
                    case SelleVan.Common.GroupMode.GroupByNone:
                        grpView.CustomSort = new GroupAudioNoneCompare() { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // Earlier descriptions are cleared first, so at most one SortDescription remains
                // after this call.
                collectionView.SortDescriptions.Clear();
                SortDescription sortDescription = GetAudioSortGescription(groupingMode);
                // An empty lookup result, with its null PropertyName, is skipped, and the view is
                // then left unsorted. This happens for GroupByType, GroupByNone and unlisted
                // modes.
                if (sortDescription.PropertyName != null)
                {
                    collectionView.SortDescriptions.Add(sortDescription);
                }
            }
        }

        /// <summary>
        /// Photo and video counterpart of SetAudioSortDescription, with the same two paths. The
        /// non-ListCollectionView path reads only groupbyMode.
        /// </summary>
        public static void SetSortDescription(ref System.ComponentModel.ICollectionView collectionView, SelleVan.Common.GroupMode groupbyMode, SelleVan.Common.MediaSortDirection groupbyDir, SelleVan.Common.SortMode sortbyMode, SelleVan.Common.MediaSortDirection sortbyDir)
        {
            ListCollectionView grpView = collectionView as ListCollectionView;
            if (grpView != null)
            {
                grpView.CustomSort = null;

                switch (groupbyMode)
                {
                    case SelleVan.Common.GroupMode.GroupByAlphabet:
                        grpView.CustomSort = new GroupNameCompare { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        break;

                    case SelleVan.Common.GroupMode.GroupByAITag:
                        grpView.CustomSort = new GroupAITagCompare { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        break;

                    case SelleVan.Common.GroupMode.GroupByPerson:
                        grpView.CustomSort = new GroupFaceCompare { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        break;

                    case SelleVan.Common.GroupMode.GroupByLocation:
                        grpView.CustomSort = new GroupPlaceCompare { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        break;

                    case SelleVan.Common.GroupMode.GroupByYear:
                    case SelleVan.Common.GroupMode.GroupByMonth:
                    case SelleVan.Common.GroupMode.GroupByDate:
                        // Year, month and date grouping share one comparer class, so only this
                        // comparer also gets the grouping mode, to tell them apart.
                        grpView.CustomSort = new GroupTimeCompare { GroupbyMode = groupbyMode, GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        break;

                    case SelleVan.Common.GroupMode.GroupByDuration:
                        grpView.CustomSort = new GroupDurationCompare { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        break;

                    case SelleVan.Common.GroupMode.GroupByLabel:
                        grpView.CustomSort = new GroupColorLabelCompare { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        break;

                    case SelleVan.Common.GroupMode.GroupByNone:
                        grpView.CustomSort = new GroupNoneCompare() { GroupbyDir = groupbyDir, SortbyDir = sortbyDir, SortbyMode = sortbyMode };
                        break;

                    // Audio grouping modes get no comparer here; CustomSort stays null from the
                    // reset above.
                    case SelleVan.Common.GroupMode.GroupByType:
                    case SelleVan.Common.GroupMode.GroupByArtist:
                    case SelleVan.Common.GroupMode.GroupByGenre:
                    case SelleVan.Common.GroupMode.GroupByAlbum:
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // Fallback for views other than ListCollectionView. It follows the same
                // single-description rule as the audio method and looks the sort up with
                // GetSortGescription.
                collectionView.SortDescriptions.Clear();
                SortDescription sortDescription = GetSortGescription(groupbyMode);
                if (sortDescription.PropertyName != null)
                {
                    collectionView.SortDescriptions.Add(sortDescription);
                }
            }
        }

        /// <summary>
        /// Maps a list-column header to a comparer by comparing the header text with localized
        /// Strings resources, so the header must equal one of those strings exactly. direction is
        /// passed through unchanged, null included. Album, Genre and Artist share
        /// ListItemStringTypeCompare and are told apart by the header stored in CompareObject.
        /// </summary>
        public static System.Collections.IComparer GetListColumnSortDescription(string columnHeader, ListSortDirection? direction)
        {
            if (columnHeader == Strings.AssetsManagerArrangeByName)
            {
                return new ListItemNameCompare { Direction = direction };
            }
            else if (columnHeader == Strings.AssetsManagerArrangeByDuration)
            {
                return new ListItemDurationCompare { Direction = direction };
            }
            else if (columnHeader == Strings.AssetsManagerColumnSize)
            {
                return new ListItemSizeCompare { Direction = direction };
            }
            else if (columnHeader == Strings.AssetsManagerArrangeByAlbum ||
                    columnHeader == Strings.AssetsManagerArrangeByGenre ||
                    columnHeader == Strings.AssetsManagerArrangeByArtist)
            {
                return new ListItemStringTypeCompare { Direction = direction, CompareObject = columnHeader };
            }
            else if (columnHeader == Strings.AssetsManagerColumnFavorite)
            {
                return new ListItemFavoriteCompare { Direction = direction };
            }
            // Headers that match none of the resource strings get no comparer.
            return null;
        }
    }
}
