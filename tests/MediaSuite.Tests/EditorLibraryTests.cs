/*
 * Pins down two things in the media library: how the ungrouped comparers order items, and which
 * files a folder import picks up. Two private test doubles supply only the fields a comparer reads
 * and keep every other field fixed. The comparer tests check only the sign of Compare. The import
 * test builds a throwaway folder and deletes it in finally.
 */
using System;
using System.IO;
using System.Linq;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.EditingUI;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The editor's media library (001), in the part that loads without WPF: the order of the
    /// ungrouped thumbnail view (the comparer MediaDataGroupSortHelper sets for GroupByNone), and of
    /// the audio tab when the filter bar's sort picks a column.
    /// The library view models and views are DependencyObjects and do not load here.
    /// </summary>
    public class EditorLibraryTests
    {
        /// <summary>
        /// Only the name and duration vary. Time and label are fixed so that they can't decide the
        /// order.
        /// </summary>
        private sealed class LibraryItem : IGroupItems
        {
            public LibraryItem(string name, long duration)
            {
                GroupName = name;
                GroupDuration = duration;
            }

            public string GroupName { get; private set; }
            public DateTime GroupTime { get { return DateTime.Today; } }
            public long GroupDuration { get; private set; }
            public LabelType GroupColorLabel { get { return LabelType.Red; } }
            public string GroupAITag { get { return null; } }
            public string GroupFace { get { return null; } }
            public string GroupPlace { get { return null; } }
        }

        [Theory]
        [InlineData("b", 5L, "a", 9L, MediaSortDirection.Ascending, -1)]
        [InlineData("b", 5L, "a", 9L, MediaSortDirection.Descending, 1)]
        [InlineData("clip2", 7L, "clip10", 7L, MediaSortDirection.Ascending, -1)]
        [InlineData("clip2", 7L, "clip10", 7L, MediaSortDirection.Descending, 1)]
        public void LibraryUngroupedViewSortsByDurationThenByName(string xName, long xDuration, string yName, long yDuration, MediaSortDirection direction, int expected)
        {
            // With equal durations, ascending order puts "clip2" before "clip10", which shows
            // names are compared by their numbers; an ordinal comparison would put "clip10" first.
            // Descending order reverses the name order as well.
            GroupNoneCompare compare = new GroupNoneCompare { GroupbyDir = MediaSortDirection.Ascending, SortbyDir = direction, SortbyMode = SortMode.SortByDuration };

            Assert.Equal(expected, Math.Sign(compare.Compare(new LibraryItem(xName, xDuration), new LibraryItem(yName, yDuration))));
        }

        [Fact]
        public void LibraryFolderImportTakesTheFilesTheDialogFilterShows()
        {
            // A GUID-named folder keeps separate or leftover runs from sharing files.
            string folder = Path.Combine(Path.GetTempPath(), "library-import-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            try
            {
                // Each file tests one rule. The upper-case a.MP4 must match *.mp4, e.mpg.bak must
                // not match *.mpg, d.txt is outside the first filter group, and sub/f.mp3 checks
                // that subfolders are not searched.
                foreach (string name in new[] { "a.MP4", "b.jpg", "c.dvr-ms", "d.txt", "e.mpg.bak", Path.Combine("sub", "f.mp3") })
                {
                    File.WriteAllText(Path.Combine(folder, name), string.Empty);
                }

                // The expected set shows that only the first group's patterns apply, since the All
                // Files group would also admit d.txt.
                string[] files = AssetCommands.GetFolderImportFiles(folder, "All Supported Files|*.mpg;*.mp4;*.dvr-ms;*.jpg;*.mp3|All Files|*.*");

                // The names are sorted ordinally here so the test doesn't depend on the order the
                // import returns them in.
                Assert.Equal(new[] { "a.MP4", "b.jpg", "c.dvr-ms" }, files.Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Only the name and artist vary. The other audio fields are fixed, so the artist column
        /// decides first and the name breaks ties.
        /// </summary>
        private sealed class Song : IAudioGroupItems
        {
            public Song(string name, string artist)
            {
                GroupAudioName = name;
                GroupAudioArtist = artist;
            }

            public string GroupAudioName { get; private set; }
            public Type GroupAudioType { get { return typeof(Song); } }
            public string GroupAudioAlbum { get { return null; } }
            public string GroupAudioArtist { get; private set; }
            public string GroupAudioGenre { get { return null; } }
            public long GroupAudioDuration { get { return 0; } }
            public LabelType GroupAudioColorLabel { get { return LabelType.Red; } }
        }

        [Theory]
        [InlineData("z", "Abba", "a", "Queen", MediaSortDirection.Ascending, -1)]
        [InlineData("z", "Abba", "a", "Queen", MediaSortDirection.Descending, 1)]
        [InlineData("track10", "Abba", "track2", "Abba", MediaSortDirection.Ascending, 1)]
        public void LibraryAudioTabSortedByTheArtistColumnOrdersByArtistThenByName(string xName, string xArtist, string yName, string yArtist, MediaSortDirection direction, int expected)
        {
            // Abba sorts before Queen even though the names are z and a, so the artist decides
            // first. With the same artist, track10 sorts after track2, so the name tie-break is
            // number-aware.
            GroupAudioNoneCompare compare = new GroupAudioNoneCompare { SortbyMode = SortMode.SortByAudioArtist, SortbyDir = direction };

            Assert.Equal(expected, Math.Sign(compare.Compare(new Song(xName, xArtist), new Song(yName, yArtist))));
        }
    }
}
