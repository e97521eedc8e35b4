/*
 * Orders audio items for grouped views. Each comparer first checks whether two items fall in the
 * same group and, if so, orders them inside it through AudioInnerGroupCompare using SortbyMode and
 * SortbyDir. Otherwise it orders the groups themselves using GroupbyDir. The group key differs per
 * class: the item type, album, artist, genre or duration. The direction and mode properties are
 * read on every comparison, so they must be set before a sort runs; left unset, they hold the
 * enums' zero values.
 */
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using SelleVan.Editing.Interface;

    /// <summary>
    /// Groups by GroupAudioType, with AudioFileViewModel items forming a group of their own kind.
    /// </summary>
    class GroupColorMyAudioCompare : IComparer
    {
        /// <summary>
        /// Equal types give 0. Otherwise, an x of AudioFileViewModel gives 1 and any other x gives
        /// -1, so ascending order places AudioFileViewModel after the other type; Descending
        /// negates the result, turning 1 into -1.
        /// </summary>
        public static int Compare(Type x, Type y, MediaSortDirection direction)
        {
            int retVal = -1;
            if (x == y)
            {
                return 0;
            }
            if (x == typeof(AudioFileViewModel))
            {
                retVal = 1;
            }
            else
            {
                retVal = -1;
            }

            if (direction == MediaSortDirection.Descending)
            {
                retVal = retVal * ( -1 );
            }
            return retVal;
        }

        public int Compare(object x, object y)
        {
            IAudioGroupItems itemInGroupX = x as IAudioGroupItems;
            IAudioGroupItems itemInGroupY = y as IAudioGroupItems;
            // An argument that is not an IAudioGroupItems, null included, makes the result -1 on
            // whichever side it appears.
            if (itemInGroupX != null && itemInGroupY != null)
            {
                if (itemInGroupX.GroupAudioType == itemInGroupY.GroupAudioType)
                {
                    // Inside one group the order comes only from the inner comparison, and
                    // GroupbyDir plays no part.
                    return AudioInnerGroupCompare.Compare(itemInGroupX, itemInGroupY, this.SortbyMode, this.SortbyDir);
                }
                else
                {
                    return GroupColorMyAudioCompare.Compare(itemInGroupX.GroupAudioType, itemInGroupY.GroupAudioType, this.GroupbyDir);
                }
            }
            else
            {
                return -1;
            }
        }

        public MediaSortDirection GroupbyDir
        {
            get;
            set;
        }

        public MediaSortDirection SortbyDir
        {
            get;
            set;
        }

        public SortMode SortbyMode
        {
            get;
            set;
        }

    }



    /// <summary>
    /// Groups by album; membership is decided by comparing the CommonGroupDescription of the two
    /// album strings, not the strings themselves.
    /// </summary>
    class GroupColorAudioAlbumCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IAudioGroupItems itemInGroupX = x as IAudioGroupItems;
            IAudioGroupItems itemInGroupY = y as IAudioGroupItems;
            if (itemInGroupX != null && itemInGroupY != null)
            {
                if (CommonGroupDescription.GetGroupDescription(itemInGroupX.GroupAudioAlbum) == CommonGroupDescription.GetGroupDescription(itemInGroupY.GroupAudioAlbum))
                {
                    return AudioInnerGroupCompare.Compare(itemInGroupX, itemInGroupY, this.SortbyMode, this.SortbyDir);
                }
                else
                {
                    // Distinct groups are ordered by the raw album strings with GroupbyDir, not by
                    // their descriptions.
                    return StringCompare.Compare(itemInGroupX.GroupAudioAlbum, itemInGroupY.GroupAudioAlbum, this.GroupbyDir);
                }
            }
            else
            {
                return -1;
            }
        }

        public MediaSortDirection GroupbyDir
        {
            get;
            set;
        }

        public MediaSortDirection SortbyDir
        {
            get;
            set;
        }

        public SortMode SortbyMode
        {
            get;
            set;
        }

    }

    /// <summary>
    /// Same scheme as the album comparer, keyed on GroupAudioArtist.
    /// </summary>
    class GroupColorAudioArtistCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IAudioGroupItems itemInGroupX = x as IAudioGroupItems;
            IAudioGroupItems itemInGroupY = y as IAudioGroupItems;
            if (itemInGroupX != null && itemInGroupY != null)
            {
                if (CommonGroupDescription.GetGroupDescription(itemInGroupX.GroupAudioArtist) == CommonGroupDescription.GetGroupDescription(itemInGroupY.GroupAudioArtist))
                {
                    return AudioInnerGroupCompare.Compare(itemInGroupX, itemInGroupY, this.SortbyMode, this.SortbyDir);
                }
                else
                {
                    return StringCompare.Compare(itemInGroupX.GroupAudioArtist, itemInGroupY.GroupAudioArtist, this.GroupbyDir);
                }
            }
            else
            {
                return -1;
            }
        }

        public MediaSortDirection GroupbyDir
        {
            get;
            set;
        }

        public MediaSortDirection SortbyDir
        {
            get;
            set;
        }

        public SortMode SortbyMode
        {
            get;
            set;
        }

    }

    /// <summary>
    /// Same scheme as the album comparer, keyed on GroupAudioGenre.
    /// </summary>
    class GroupColorAudioGenreCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IAudioGroupItems itemInGroupX = x as IAudioGroupItems;
            IAudioGroupItems itemInGroupY = y as IAudioGroupItems;
            if (itemInGroupX != null && itemInGroupY != null)
            {
                if (CommonGroupDescription.GetGroupDescription(itemInGroupX.GroupAudioGenre) == CommonGroupDescription.GetGroupDescription(itemInGroupY.GroupAudioGenre))
                {
                    return AudioInnerGroupCompare.Compare(itemInGroupX, itemInGroupY, this.SortbyMode, this.SortbyDir);
                }
                else
                {
                    return StringCompare.Compare(itemInGroupX.GroupAudioGenre, itemInGroupY.GroupAudioGenre, this.GroupbyDir);
                }
            }
            else
            {
                return -1;
            }
        }

        public MediaSortDirection GroupbyDir
        {
            get;
            set;
        }

        public MediaSortDirection SortbyDir
        {
            get;
            set;
        }

        public SortMode SortbyMode
        {
            get;
            set;
        }

    }

    class GroupColorAudioDurationCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            IAudioGroupItems itemInGroupX = x as IAudioGroupItems;
            IAudioGroupItems itemInGroupY = y as IAudioGroupItems;
            if (itemInGroupX != null && itemInGroupY != null)
            {
                // Membership compares the AudioDurationGroupDescription of the two durations; only
                // when those differ are the raw values compared below.
                if (AudioDurationGroupDescription.GetGroupDescription(itemInGroupX.GroupAudioDuration) == AudioDurationGroupDescription.GetGroupDescription(itemInGroupY.GroupAudioDuration))
                {
                    return AudioInnerGroupCompare.Compare(itemInGroupX, itemInGroupY, this.SortbyMode, this.SortbyDir);
                }
                else
                {
                    // LongCompare orders the raw long durations using GroupbyDir.
                    return LongCompare.Compare(itemInGroupX.GroupAudioDuration, itemInGroupY.GroupAudioDuration, this.GroupbyDir);
                }
            }
            else
            {
                return -1;
            }
        }

        public MediaSortDirection GroupbyDir
        {
            get;
            set;
        }

        public MediaSortDirection SortbyDir
        {
            get;
            set;
        }

        public SortMode SortbyMode
        {
            get;
            set;
        }
    }
}
