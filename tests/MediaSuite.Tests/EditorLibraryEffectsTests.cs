using System;
using System.Linq;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI;
using SelleVan.Utilities.UndoRedo;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The editor (001), issue 13's library and effect jobs, in the parts that load without WPF: the
    /// order the audio tab takes when the filter bar's sort picks a column (the comparer
    /// MediaDataGroupSortHelper sets for it), and a change of an effect property undone. The filter bar,
    /// the list grid and the property rows (DoublePropertyViewModel and its kin) are WPF types and do not
    /// load here, so the property change is made in a history step as the row makes it.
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

        [Fact]
        public void EffectPropertyChangeIsUndoneAndRedone()
        {
            VideoItem clip = new VideoItem();
            FXPropertyDouble rotation = (FXPropertyDouble)clip.ReadOnlyBaseEffects.First(effect => effect.EffectType == EffectType.Rotation).EffectProperty.Properties[0];
            History history = new History();

            history.Start("Value");
            rotation.Value = 90;
            history.Commit();

            Assert.Equal("Value", history.UndoName);
            history.Undo();
            Assert.Equal(0, rotation.Value);
            history.Redo();
            Assert.Equal(90, rotation.Value);
        }
    }
}
