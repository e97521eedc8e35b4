using System;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.EditingUI;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The editor's media library (001, issue 6 area 2), in the part that loads without WPF: the order
    /// of the ungrouped thumbnail view (the comparer MediaDataGroupSortHelper sets for GroupByNone).
    /// The library view models and views are DependencyObjects and do not load here.
    /// </summary>
    public class EditorLibraryTests
    {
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
            GroupNoneCompare compare = new GroupNoneCompare { GroupbyDir = MediaSortDirection.Ascending, SortbyDir = direction, SortbyMode = SortMode.SortByDuration };

            Assert.Equal(expected, Math.Sign(compare.Compare(new LibraryItem(xName, xDuration), new LibraryItem(yName, yDuration))));
        }
    }
}
