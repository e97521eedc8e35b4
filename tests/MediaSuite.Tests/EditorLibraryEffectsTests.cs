using System;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.EditingUI;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The editor (001), the library's sort in the part that loads without WPF: the order the audio tab
    /// takes when the filter bar's sort picks a column (the comparer MediaDataGroupSortHelper sets for
    /// it). The filter bar, the list grid and the property rows are WPF types and do not load here.
    /// </summary>
    public class EditorLibraryEffectsTests
    {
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
            GroupAudioNoneCompare compare = new GroupAudioNoneCompare { SortbyMode = SortMode.SortByAudioArtist, SortbyDir = direction };

            Assert.Equal(expected, Math.Sign(compare.Compare(new Song(xName, xArtist), new Song(yName, yArtist))));
        }
    }
}
