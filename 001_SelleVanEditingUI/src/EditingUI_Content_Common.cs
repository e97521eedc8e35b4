/*
 * Supplies the group labels and sort rules for an asset list that can be grouped by duration,
 * colour label, name initial, time, audio metadata, AI tag, face or place. Each GroupDescription
 * subclass turns an item into a group key through GroupNameFromItem. Each IComparer keeps the
 * members of a group together: it first checks whether two items fall in the same group, by
 * building the same label or comparing the same key, and only then applies the in-group sort.
 * Comparers carry settable properties, GroupbyDir for the order of groups and SortbyDir with
 * SortbyMode for the order inside a group, and these must be set before sorting. Audio comparers
 * fall back to AudioInnerGroupCompare and the other comparers to InnerGroupCompare.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using SelleVan.Common;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    #region Group
    /// <summary>
    /// Puts items into five fixed, contiguous length ranges, each with a localized label.
    /// </summary>
    public class AssetDurationGroupDescription : GroupDescription
    {
        /// <summary>
        /// Durations are in RefTime units, so each limit multiplies seconds by UNIT_PER_SECOND. The
        /// ranges are half-open: a value of exactly 30 seconds is not below the first limit and
        /// lands in the second bucket, and exactly five minutes lands in the third. Negative values
        /// fall into the first bucket, and anything from sixty minutes up falls into the last.
        /// </summary>
        public static string GetGroupDescription(long duration)
        {
            if (duration < 30 * RefTime.UNIT_PER_SECOND)
            {
                return Strings.AssetsManagerDurationGroupLess30Seconds;
            }
            else if (duration >= 30 * RefTime.UNIT_PER_SECOND && duration < 60 * RefTime.UNIT_PER_SECOND * 5)
            {
                return Strings.AssetsManagerDurationGroup30SecondsTo5Miniutes;
            }
            else if (duration >= 60 * RefTime.UNIT_PER_SECOND * 5 && duration < 60 * RefTime.UNIT_PER_SECOND * 30)
            {
                return Strings.AssetsManagerDurationGroup5MinutesTo30Miniutes;
            }
            else if (duration >= 60 * RefTime.UNIT_PER_SECOND * 30 && duration < 60 * RefTime.UNIT_PER_SECOND * 60)
            {
                return Strings.AssetsManagerDurationGroup30MinutesTo60Miniutes;
            }
            else
            {
                return Strings.AssetsManagerDurationGroupLonger60Miniutes;
            }
        }

        /// <summary>
        /// A null item throws ArgumentNullException and an item that does not implement IGroupItems
        /// throws ArgumentException, so the grouped collection may hold only such items. Otherwise
        /// the key is the bucket label of GroupDuration.
        /// </summary>
        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            IGroupItems groupItem = item as IGroupItems;
            if (!(item is IGroupItems))
            {
                throw new ArgumentException("Not an IGroupItem", "item");
            }

            return GetGroupDescription(groupItem.GroupDuration);
        }
    }

    /// <summary>
    /// Uses GroupColorLabel unchanged as the group key, not a string built from it.
    /// </summary>
    public class AssetLabelGroupDescription : GroupDescription
    {
        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            IGroupItems groupItem = item as IGroupItems;
            if (!(item is IGroupItems))
            {
                throw new ArgumentException("Not an IGroupItem", "item");
            }

            return groupItem.GroupColorLabel;
        }
    }

    /// <summary>
    /// Groups by the first character of the name into a digit group, four letter ranges and a
    /// catch-all group.
    /// </summary>
    public class AssetNameGroupDescription : GroupDescription
    {
        public static string GetGroupDescription(string name)
        {
            // Only the first character after upper-casing decides the group, so "apple" gives 'A'
            // and goes to "A - G". ToUpper follows the current culture. A null name throws
            // NullReferenceException and an empty name makes the indexer throw
            // IndexOutOfRangeException, so callers must pass a non-empty name.
            char ch = name.ToUpper()[0];
            if (ch >= '0' && ch <= '9')
            {
                return "0 - 9";
            }
            else if (ch >= 'A' && ch <= 'G')
            {
                return "A - G";
            }
            else if (ch >= 'H' && ch <= 'N')
            {
                return "H - N";
            }
            else if (ch >= 'O' && ch <= 'T')
            {
                return "O - T";
            }
            else if (ch >= 'U' && ch <= 'Z')
            {
                return "U - Z";
            }
            else
            {
                // Punctuation, spaces and any letter outside A to Z, such as an accented capital,
                // all end up here.
                return Strings.AssetsManagerNameGroupOther;
            }
        }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            IGroupItems groupItem = item as IGroupItems;
            if (!(item is IGroupItems))
            {
                throw new ArgumentException("Not an IGroupItem", "item");
            }

            return GetGroupDescription(groupItem.GroupName);
        }
    }

    /// <summary>
    /// Groups by the item's time, formatted with the pattern given at construction. Items share a
    /// group when their formatted text matches, so a year-only pattern puts every item of one year
    /// together.
    /// </summary>
    public class AssetTimeGroupDescription : GroupDescription
    {
        readonly string format;

        /// <summary>
        /// Formats with the current culture, while GroupNameFromItem uses the culture it is passed.
        /// GroupTimeCompare uses this method to decide whether two times share a group.
        /// </summary>
        public static string GetGroupDescription(DateTime dateTime, string timeFormat)
        {
            return dateTime.ToString(timeFormat);
        }

        public AssetTimeGroupDescription(string timeFormat)
        {
            this.format = timeFormat;
        }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            IGroupItems groupItem = item as IGroupItems;
            if (!(item is IGroupItems))
            {
                throw new ArgumentException("Not an IGroupItem", "item");
            }

            // The key is the formatted string, so the precision of the format sets how coarse the
            // groups are.
            return groupItem.GroupTime.ToString(format, culture);
        }
    }

    /// <summary>
    /// Groups audio items by album, with the label text produced by CommonGroupDescription from the
    /// raw album string.
    /// </summary>
    public class AudioAlbumGroupDescription : GroupDescription
    {
        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            IAudioGroupItems groupItem = item as IAudioGroupItems;
            if (!(item is IAudioGroupItems))
            {
                throw new ArgumentException("Not an IAudioGroupItem", "item");
            }

            return CommonGroupDescription.GetGroupDescription(groupItem.GroupAudioAlbum);
        }
    }

    /// <summary>
    /// Same pattern as the album grouping, keyed on the artist.
    /// </summary>
    public class AudioArtistGroupDescription : GroupDescription
    {
        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            IAudioGroupItems groupItem = item as IAudioGroupItems;
            if (!(item is IAudioGroupItems))
            {
                throw new ArgumentException("Not an IAudioGroupItem", "item");
            }

            return CommonGroupDescription.GetGroupDescription(groupItem.GroupAudioArtist);
        }
    }

    /// <summary>
    /// Uses the same five ranges as AssetDurationGroupDescription, applied to GroupAudioDuration.
    /// The range logic is written twice, so a change to one copy does not reach the other.
    /// </summary>
    public class AudioDurationGroupDescription : GroupDescription
    {
        public static string GetGroupDescription(long duration)
        {
            if (duration < 30 * RefTime.UNIT_PER_SECOND)
            {
                return Strings.AssetsManagerDurationGroupLess30Seconds;
            }
            else if (duration >= 30 * RefTime.UNIT_PER_SECOND && duration < 60 * RefTime.UNIT_PER_SECOND * 5)
            {
                return Strings.AssetsManagerDurationGroup30SecondsTo5Miniutes;
            }
            else if (duration >= 60 * RefTime.UNIT_PER_SECOND * 5 && duration < 60 * RefTime.UNIT_PER_SECOND * 30)
            {
                return Strings.AssetsManagerDurationGroup5MinutesTo30Miniutes;
            }
            else if (duration >= 60 * RefTime.UNIT_PER_SECOND * 30 && duration < 60 * RefTime.UNIT_PER_SECOND * 60)
            {
                return Strings.AssetsManagerDurationGroup30MinutesTo60Miniutes;
            }
            else
            {
                return Strings.AssetsManagerDurationGroupLonger60Miniutes;
            }
        }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            IAudioGroupItems groupItem = item as IAudioGroupItems;
            if (!(item is IAudioGroupItems))
            {
                throw new ArgumentException("Not an IAudioGroupItems", "item");
            }

            return GetGroupDescription(groupItem.GroupAudioDuration);
        }
    }

    /// <summary>
    /// Same pattern as the album grouping, keyed on the genre.
    /// </summary>
    public class AudioGenreGroupDescription : GroupDescription
    {
        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            IAudioGroupItems groupItem = item as IAudioGroupItems;
            if (!(item is IAudioGroupItems))
            {
                throw new ArgumentException("Not an IAudioGroupItem", "item");
            }

            return CommonGroupDescription.GetGroupDescription(groupItem.GroupAudioGenre);
        }
    }

    /// <summary>
    /// Orders audio items by their concrete view-model type first, then within a type by the
    /// in-group sort.
    /// </summary>
    class GroupMyAudioCompare : IComparer
    {
        /// <summary>
        /// Two equal types give 0. Otherwise the result is 1 when x is AudioFileViewModel and -1
        /// for any other x, negated for Descending. In ascending order AudioFileViewModel items
        /// therefore come after other types. For two different types where neither is
        /// AudioFileViewModel, the result is -1 whichever way round they are passed.
        /// </summary>
        public static int Compare(Type x, Type y, MediaSortDirection direction)
        {
            int result = -1;

            if (x == y)
            {
                return 0;
            }

            if (x == typeof(AudioFileViewModel))
            {
                result = 1;
            }
            else
            {
                result = -1;
            }

            if (direction == MediaSortDirection.Descending)
            {
                result *= -1;
            }

            return result;
        }

        /// <summary>
        /// Items of the same type go to AudioInnerGroupCompare with SortbyMode and SortbyDir, and
        /// items of different types are ordered by the type rule with GroupbyDir. If either
        /// argument is not an IAudioGroupItems the result is -1.
        /// </summary>
        public int Compare(object x, object y)
        {
            IAudioGroupItems xGroup = x as IAudioGroupItems;
            IAudioGroupItems yGroup = y as IAudioGroupItems;

            if ((null != xGroup) && (null != yGroup))
            {
                if (xGroup.GroupAudioType == yGroup.GroupAudioType)
                {
                    return AudioInnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                }
                else
                {
                    return Compare(xGroup.GroupAudioType, yGroup.GroupAudioType, this.GroupbyDir);
                }
            }

            return -1;
        }

        public MediaSortDirection GroupbyDir { get; set; }
        public MediaSortDirection SortbyDir { get; set; }
        public SortMode SortbyMode { get; set; }
    }

    /// <summary>
    /// Puts favorites ahead of non-favorites, then orders the rest by type, then by user group
    /// name, and finally by the in-group sort.
    /// </summary>
    class GroupMyAudioWithFavoritesCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IAudioGroupItems xGroup = x as IAudioGroupItems;
            IAudioGroupItems yGroup = y as IAudioGroupItems;
            AssetViewModel xAssetViewModel = x as AssetViewModel;
            AssetViewModel yAssetViewModel = y as AssetViewModel;

            // Both arguments must be AssetViewModel instances; otherwise the result is -1 whatever
            // their order.
            if ((null != xAssetViewModel) && (null != yAssetViewModel))
            {
                int result = -1;
                // Two favorites skip all grouping and go straight to the in-group sort.
                if (xAssetViewModel.IsFavorite && yAssetViewModel.IsFavorite)
                {
                    return AudioInnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                }
                else if (xAssetViewModel.IsFavorite && !yAssetViewModel.IsFavorite)
                {
                    // A favorite against a non-favorite gives -1, so favorites lead in ascending
                    // order; the negation at the end reverses this for Descending.
                    result = -1;
                }
                else if (!xAssetViewModel.IsFavorite && yAssetViewModel.IsFavorite)
                {
                    result = 1;
                }
                else if ((null != xGroup) && (null != yGroup))
                {
                    // Neither item is a favorite here. Items of the same type compare by
                    // GroupName, and items of different types use the type rule.
                    if (xGroup.GroupAudioType == yGroup.GroupAudioType)
                    {
                        if (xAssetViewModel is AudioFileViewModel && yAssetViewModel is AudioFileViewModel)
                        {
                            string xGroupName = (xAssetViewModel as AudioFileViewModel).GroupName;
                            string yGroupName = (yAssetViewModel as AudioFileViewModel).GroupName;

                            // For two AudioFileViewModel items, one with a GroupName sorts before
                            // one without, subject to the Descending negation below. Two different
                            // names compare with GroupbyDir. Equal names, or two missing names,
                            // fall to the in-group sort.
                            if ((null != xGroupName) && (null == yGroupName))
                            {
                                result = -1;
                            }
                            else if ((null == xGroupName) && (null != yGroupName))
                            {
                                result = 1;
                            }
                            else
                            {
                                if ((null != xGroupName) && (null != yGroupName))
                                {
                                    if (string.Compare(xGroupName,yGroupName)!=0)
                                    {
                                        return StringCompare.Compare(xGroupName, yGroupName, GroupbyDir);
                                    }
                                    else
                                    {
                                        return AudioInnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                                    }
                                }
                                else
                                {
                                    return AudioInnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                                }
                            }
                        }
                        else
                        {
                            return AudioInnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                        }
                    }
                    else
                    {
                        return GroupMyAudioCompare.Compare(xGroup.GroupAudioType, yGroup.GroupAudioType, GroupbyDir);
                    }
                }

                // Execution reaches here in three cases: the favorite mismatch, the case where
                // only one item has a group name, and the case where neither item is a favorite
                // and one lacks IAudioGroupItems, which keeps -1. All three are reversed for
                // Descending.
                if (GroupbyDir == MediaSortDirection.Descending)
                {
                    result *= -1;
                }
                return result;
            }
            return -1;
        }

        public MediaSortDirection GroupbyDir { get; set; }
        public MediaSortDirection SortbyDir { get; set; }
        public SortMode SortbyMode { get; set; }
    }

    /// <summary>
    /// Orders audio items album by album. Items whose album labels match are sorted inside the
    /// group, and the others by raw album text with GroupbyDir.
    /// </summary>
    class GroupAudioAlbumCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IAudioGroupItems xGroup = x as IAudioGroupItems;
            IAudioGroupItems yGroup = y as IAudioGroupItems;

            if ((null != xGroup) && (null != yGroup))
            {
                // Group membership is decided by the labels, not the raw strings. If two different
                // album strings map to the same label, the items stay in one group and are ordered
                // by the in-group sort.
                if (CommonGroupDescription.GetGroupDescription(xGroup.GroupAudioAlbum) ==
                    CommonGroupDescription.GetGroupDescription(yGroup.GroupAudioAlbum))
                {
                    return AudioInnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                }
                else
                {
                    return StringCompare.Compare(xGroup.GroupAudioAlbum, yGroup.GroupAudioAlbum, this.GroupbyDir);
                }
            }

            return -1;
        }

        public MediaSortDirection GroupbyDir { get; set; }
        public MediaSortDirection SortbyDir { get; set; }
        public SortMode SortbyMode { get; set; }
    }

    /// <summary>
    /// Same pattern as GroupAudioAlbumCompare, keyed on the artist.
    /// </summary>
    class GroupAudioArtistCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IAudioGroupItems xGroup = x as IAudioGroupItems;
            IAudioGroupItems yGroup = y as IAudioGroupItems;

            if ((null != xGroup) && (null != yGroup))
            {
                if (CommonGroupDescription.GetGroupDescription(xGroup.GroupAudioArtist) ==
                    CommonGroupDescription.GetGroupDescription(yGroup.GroupAudioArtist))
                {
                    return AudioInnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                }
                else
                {
                    return StringCompare.Compare(xGroup.GroupAudioArtist, yGroup.GroupAudioArtist, this.GroupbyDir);
                }
            }

            return -1;
        }

        public MediaSortDirection GroupbyDir { get; set; }
        public MediaSortDirection SortbyDir { get; set; }
        public SortMode SortbyMode { get; set; }
    }

    /// <summary>
    /// Same pattern as GroupAudioAlbumCompare, keyed on the genre.
    /// </summary>
    class GroupAudioGenreCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IAudioGroupItems xGroup = x as IAudioGroupItems;
            IAudioGroupItems yGroup = y as IAudioGroupItems;

            if ((null != xGroup) && (null != yGroup))
            {
                if (CommonGroupDescription.GetGroupDescription(xGroup.GroupAudioGenre) ==
                    CommonGroupDescription.GetGroupDescription(yGroup.GroupAudioGenre))
                {
                    return AudioInnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                }
                else
                {
                    return StringCompare.Compare(xGroup.GroupAudioGenre, yGroup.GroupAudioGenre, this.GroupbyDir);
                }
            }

            return -1;
        }

        public MediaSortDirection GroupbyDir { get; set; }
        public MediaSortDirection SortbyDir { get; set; }
        public SortMode SortbyMode { get; set; }
    }

    class GroupAudioDurationCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IAudioGroupItems xGroup = x as IAudioGroupItems;
            IAudioGroupItems yGroup = y as IAudioGroupItems;

            if ((null != xGroup) && (null != yGroup))
            {
                // Items in the same duration bucket are sorted inside the group. Otherwise the raw
                // durations are compared, which agrees with the bucket order because the buckets
                // are contiguous ascending ranges.
                if (AudioDurationGroupDescription.GetGroupDescription(xGroup.GroupAudioDuration) ==
                    AudioDurationGroupDescription.GetGroupDescription(yGroup.GroupAudioDuration))
                {
                    return AudioInnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                }
                else
                {
                    return LongCompare.Compare(xGroup.GroupAudioDuration, yGroup.GroupAudioDuration, this.GroupbyDir);
                }
            }

            return -1;
        }

        public MediaSortDirection GroupbyDir { get; set; }
        public MediaSortDirection SortbyDir { get; set; }
        public SortMode SortbyMode { get; set; }
    }

    /// <summary>
    /// Compares colour labels directly, because AudioLabelGroupDescription uses the label itself as
    /// the group key.
    /// </summary>
    class GroupAudioColorLabelCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IAudioGroupItems xGroup = x as IAudioGroupItems;
            IAudioGroupItems yGroup = y as IAudioGroupItems;

            if ((null != xGroup) && (null != yGroup))
            {
                if (xGroup.GroupAudioColorLabel ==
                    yGroup.GroupAudioColorLabel)
                {
                    return AudioInnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                }
                else
                {
                    return LableTypeCompare.Compare(xGroup.GroupAudioColorLabel, yGroup.GroupAudioColorLabel, this.GroupbyDir);
                }
            }

            return -1;
        }

        public MediaSortDirection GroupbyDir { get; set; }
        public MediaSortDirection SortbyDir { get; set; }
        public SortMode SortbyMode { get; set; }
    }

    /// <summary>
    /// Used when no grouping applies: every pair goes straight to the in-group sort, and GroupbyDir
    /// is never read.
    /// </summary>
    public class GroupAudioNoneCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IAudioGroupItems xGroup = x as IAudioGroupItems;
            IAudioGroupItems yGroup = y as IAudioGroupItems;

            if ((null != xGroup) && (null != yGroup))
            {
                return AudioInnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
            }

            return -1;
        }

        public MediaSortDirection GroupbyDir { get; set; }
        public MediaSortDirection SortbyDir { get; set; }
        public SortMode SortbyMode { get; set; }
    }

    /// <summary>
    /// Shared in-group order for audio items: compares the field picked by the sort mode, then
    /// breaks ties by name.
    /// </summary>
    public class AudioInnerGroupCompare
    {
        static public int Compare(IAudioGroupItems x, IAudioGroupItems y, SortMode sortbyMode, MediaSortDirection sortbyDir)
        {
            int result = -1;
            switch (sortbyMode)
            {
                case SortMode.SortByAudioAlbum:
                    result = StringCompare.Compare(x.GroupAudioAlbum, y.GroupAudioAlbum, sortbyDir);
                    break;
                case SortMode.SortByAudioArtist:
                    result = StringCompare.Compare(x.GroupAudioArtist, y.GroupAudioArtist, sortbyDir);
                    break;
                case SortMode.SortByAudioGenre:
                    result = StringCompare.Compare(x.GroupAudioGenre, y.GroupAudioGenre, sortbyDir);
                    break;
                case SortMode.SortByAudioDuration:
                    result = LongCompare.Compare(x.GroupAudioDuration, y.GroupAudioDuration, sortbyDir);
                    break;
                case SortMode.SortByAudioColorLabel:
                    result = LableTypeCompare.Compare(x.GroupAudioColorLabel, y.GroupAudioColorLabel, sortbyDir);
                    break;
                // SortByName and any unlisted mode compare the view-model types. That gives 0 for
                // two items of the same type, so the name tie-break below decides, while items of
                // different types keep the type order.
                case SortMode.SortByName:
                default:
                    result = GroupMyAudioCompare.Compare(x.GroupAudioType, y.GroupAudioType, sortbyDir);
                    break;
            }
            // Any tie, such as two tracks on the same album under SortByAudioAlbum, is settled by
            // NumericStringCompare on GroupAudioName in the same direction.
            if (result == 0)
            {
                return NumericStringCompare.Compare(x.GroupAudioName, y.GroupAudioName, sortbyDir);
            }
            return result;
        }
    }

    /// <summary>
    /// Groups by the colour label value, the same key GroupAudioColorLabelCompare compares.
    /// </summary>
    public class AudioLabelGroupDescription : GroupDescription
    {
        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            IAudioGroupItems groupItem = item as IAudioGroupItems;
            if (!(item is IAudioGroupItems))
            {
                throw new ArgumentException("Not an IAudioGroupItems", "item");
            }

            return groupItem.GroupAudioColorLabel;
        }
    }

    /// <summary>
    /// Groups audio by source type, unless an AudioFileViewModel carries a group name set by the
    /// user.
    /// </summary>
    public class AudioTypeGroupDescription : GroupDescription
    {
        /// <summary>
        /// Maps the two known view-model types to localized labels and returns null for any other
        /// type.
        /// </summary>
        public static string GetGroupDescription(Type audioType)
        {
            if (audioType == typeof(AudioFileViewModel))
            {
                return Strings.AssetsManagerAudioTypeGroupMyMusic;
            }
            else if (audioType == typeof(MusicAssetViewModel))
            {
                return Strings.AssetsManagerAudioTypeGroupSampleMusic;
            }
            return null;
        }
        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // The GroupName check runs before the interface check, so an AudioFileViewModel with a
            // non-empty GroupName is grouped under that name. A null or empty name falls back to
            // the type label.
            AudioFileViewModel audioFileVM = item as AudioFileViewModel;
            if (audioFileVM != null && !string.IsNullOrEmpty(audioFileVM.GroupName))
            {
                return audioFileVM.GroupName;
            }

            IAudioGroupItems groupItem = item as IAudioGroupItems;
            if (!(item is IAudioGroupItems))
            {
                throw new ArgumentException("Not an IAudioGroupItems", "item");
            }

            return GetGroupDescription(groupItem.GroupAudioType);
        }
    }

    /// <summary>
    /// Orders assets by name group. Names in the same initial range are sorted inside the group;
    /// other names are ordered by NumericStringCompare on the full names with GroupbyDir.
    /// </summary>
    public class GroupNameCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IGroupItems xGroup = x as IGroupItems;
            IGroupItems yGroup = y as IGroupItems;

            if ((null != xGroup) && (null != yGroup))
            {
                if (AssetNameGroupDescription.GetGroupDescription(xGroup.GroupName) ==
                    AssetNameGroupDescription.GetGroupDescription(yGroup.GroupName))
                {
                    return InnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                }
                else
                {
                    return NumericStringCompare.Compare(xGroup.GroupName, yGroup.GroupName, this.GroupbyDir);

                }
            }

            return -1;
        }

        public MediaSortDirection GroupbyDir { get; set; }
        public MediaSortDirection SortbyDir { get; set; }
        public SortMode SortbyMode { get; set; }
    }

    /// <summary>
    /// Orders by AI tag, keeping the catch-all tag at the end in ascending order and at the start
    /// otherwise.
    /// </summary>
    public class GroupAITagCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IGroupItems xGroup = x as IGroupItems;
            IGroupItems yGroup = y as IGroupItems;

            if ((null != xGroup) && (null != yGroup))
            {
                if (xGroup.GroupAITag.Equals(yGroup.GroupAITag))
                {
                    return InnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                }
                else
                {
                    // When x carries the catch-all label it sorts after y in ascending order (1)
                    // and before y otherwise (-1), and the y branch mirrors this. Two catch-all
                    // tags never reach this point, because equal tags take the branch above.
                    if (Strings.AssetsManagerNameGroupOther.Equals(xGroup.GroupAITag))
                    {
                        if (this.GroupbyDir != MediaSortDirection.Ascending)
                        {
                            return -1;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else if (Strings.AssetsManagerNameGroupOther.Equals(yGroup.GroupAITag))
                    {
                        if (this.GroupbyDir != MediaSortDirection.Ascending)
                        {
                            return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    }

                    // All other tags compare with their own CompareTo, negated for any direction
                    // other than Ascending.
                    return xGroup.GroupAITag.CompareTo(yGroup.GroupAITag) * (this.GroupbyDir == MediaSortDirection.Ascending ? 1 : -1);
                }
            }

            return -1;
        }

        public MediaSortDirection GroupbyDir { get; set; }
        public MediaSortDirection SortbyDir { get; set; }
        public SortMode SortbyMode { get; set; }
    }

    /// <summary>
    /// Orders by face label. In ascending order the unnamed group and then the catch-all group come
    /// last; in any other direction they come first, ahead of all named faces.
    /// </summary>
    public class GroupFaceCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IGroupItems xGroup = x as IGroupItems;
            IGroupItems yGroup = y as IGroupItems;

            if ((null != xGroup) && (null != yGroup))
            {
                if (xGroup.GroupFace.Equals(yGroup.GroupFace))
                {
                    return InnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                }
                else
                {
                    // The catch-all checks run before the unnamed checks, so when those two meet,
                    // the catch-all takes the outer position. For example, with x unnamed, y
                    // catch-all and Ascending, the result is -1, so unnamed precedes the
                    // catch-all.
                    if (Strings.AssetsManagerNameGroupOther.Equals(xGroup.GroupFace))
                    {
                        if (this.GroupbyDir != MediaSortDirection.Ascending)
                        {
                            return -1;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else if (Strings.AssetsManagerNameGroupOther.Equals(yGroup.GroupFace))
                    {
                        if (this.GroupbyDir != MediaSortDirection.Ascending)
                        {
                            return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else if (Strings.AssetsManagerUnnamed.Equals(xGroup.GroupFace))
                    {
                        if (this.GroupbyDir != MediaSortDirection.Ascending)
                        {
                            return -1;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else if (Strings.AssetsManagerUnnamed.Equals(yGroup.GroupFace))
                    {
                        if (this.GroupbyDir != MediaSortDirection.Ascending)
                        {
                            return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        return xGroup.GroupFace.CompareTo(yGroup.GroupFace) * (this.GroupbyDir == MediaSortDirection.Ascending ? 1 : -1);
                    }
                }
            }

            return -1;
        }

        public MediaSortDirection GroupbyDir { get; set; }
        public MediaSortDirection SortbyDir { get; set; }
        public SortMode SortbyMode { get; set; }
    }

    /// <summary>
    /// Orders by place, with the same catch-all handling as GroupAITagCompare.
    /// </summary>
    public class GroupPlaceCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IGroupItems xGroup = x as IGroupItems;
            IGroupItems yGroup = y as IGroupItems;

            if ((null != xGroup) && (null != yGroup))
            {
                if (xGroup.GroupPlace.Equals(yGroup.GroupPlace))
                {
                    return InnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                }
                else
                {
                    if (Strings.AssetsManagerNameGroupOther.Equals(xGroup.GroupPlace))
                    {
                        if (this.GroupbyDir != MediaSortDirection.Ascending)
                        {
                            return -1;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else if (Strings.AssetsManagerNameGroupOther.Equals(yGroup.GroupPlace))
                    {
                        if (this.GroupbyDir != MediaSortDirection.Ascending)
                        {
                            return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    }

                    return xGroup.GroupPlace.CompareTo(yGroup.GroupPlace) * (this.GroupbyDir == MediaSortDirection.Ascending ? 1 : -1);
                }
            }

            return -1;
        }

        public MediaSortDirection GroupbyDir { get; set; }
        public MediaSortDirection SortbyDir { get; set; }
        public SortMode SortbyMode { get; set; }
    }

    /// <summary>
    /// Orders items by calendar period at the granularity given by GroupbyMode.
    /// </summary>
    public class GroupTimeCompare : IComparer
    {
        /// <summary>
        /// Packs each date into one comparable number: the year alone, Year*100+Month, or
        /// Year*10000+Month*100+Day. Because Month is at most 12 and Day at most 31, the packed
        /// order follows time; for example, year 5 month 12 gives 512, which is below 601 for year
        /// 6 month 1. Any mode other than these three returns -1 without comparing.
        /// </summary>
        static public int Compare(DateTime dtX, DateTime dtY, GroupMode groupMode, MediaSortDirection direction)
        {
            long x = -1, y = -1;
            switch (groupMode)
            {
                case GroupMode.GroupByYear:
                    {
                        x = dtX.Year;
                        y = dtY.Year;
                    } break;
                case GroupMode.GroupByMonth:
                    {
                        x = dtX.Year * 100 + dtX.Month;
                        y = dtY.Year * 100 + dtY.Month;
                    } break;
                case GroupMode.GroupByDate:
                    {
                        x = dtX.Year * 10000 + dtX.Month * 100 + dtX.Day;
                        y = dtY.Year * 10000 + dtY.Month * 100 + dtY.Day;
                    } break;
                default:
                    return -1;
            }

            if (x == y)
            {
                return 0;
            }
            // Equal packed values mean the same period. Otherwise the larger value sorts later in
            // ascending order, and the sign is negated for Descending.
            int result = x > y ? 1 : -1;
            if (direction == MediaSortDirection.Descending)
            {
                result *= -1;
            }
            return result;
        }

        public int Compare(object x, object y)
        {
            IGroupItems xGroup = x as IGroupItems;
            IGroupItems yGroup = y as IGroupItems;

            if ((null != xGroup) && (null != yGroup))
            {
                // These formats decide whether two items share a group, independently of the
                // format held by any AssetTimeGroupDescription instance. GroupByDay and any other
                // mode use the day format.
                string format = string.Empty;
                switch (GroupbyMode)
                {
                    case GroupMode.GroupByYear:
                        format = "yyyy"; break;
                    case GroupMode.GroupByMonth:
                        format = "MM.yyyy"; break;
                    case GroupMode.GroupByDay:
                    default:
                        format = "dd.MM.yyyy"; break;
                }

                // Matching labels send the pair to the in-group sort. Different labels compare the
                // periods through the static overload with GroupbyMode.
                if (AssetTimeGroupDescription.GetGroupDescription(xGroup.GroupTime, format) ==
                    AssetTimeGroupDescription.GetGroupDescription(yGroup.GroupTime, format))
                {
                    return InnerGroupCompare.Compare(xGroup, yGroup, SortbyMode, SortbyDir);
                }
                else
                {
                    return GroupTimeCompare.Compare(xGroup.GroupTime, yGroup.GroupTime, this.GroupbyMode, this.GroupbyDir);
                }
            }

            return -1;
        }

        // direction of group items
        public MediaSortDirection GroupbyDir { get; set; }

        // direction of sorting items
        public MediaSortDirection SortbyDir { get; set; }

        // sort mode
        public SortMode SortbyMode { get; set; }
        /// <summary>
        /// Sets the period size used both for the label check and for the packed comparison.
        /// </summary>
        public GroupMode GroupbyMode { get; set; }
    }
    #endregion
}
