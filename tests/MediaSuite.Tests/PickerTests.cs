/*
 * Each test builds a small INodeInfo with a chosen attribute set and special place, passes it to
 * one filter's Allow, and compares the answer with the expected value. Two helpers make these
 * nodes so that only one property varies per test. Filters whose input can change after
 * construction are also cloned: the clone is compared with the original after the caller's list or
 * the composite's members change.
 */
using System;
using System.Collections.Generic;
using Ellemex.Framework.Toolkit.TreeProvider;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The folder-tree browser asks its INodeFilter about every child it adds (FolderItemViewModel,
    /// through BrowserViewModel.Filter). These tests guard the filters' rules.
    /// </summary>
    public class PickerTests
    {
        /// <summary>
        /// Node's properties are fixed by its constructor through private setters, so a node stays
        /// as the test built it.
        /// </summary>
        private sealed class Node : INodeInfo
        {
            public Node(NodeAttributes attrib, SpecialPlace place)
            {
                Attrib = attrib;
                SpecialPlace = place;
            }

            public NodeAttributes Attrib { get; private set; }

            public SpecialPlace SpecialPlace { get; private set; }
        }

        /// <summary>
        /// WithAttrib keeps the place at None, so only the attribute decides the answer.
        /// </summary>
        private static Node WithAttrib(NodeAttributes attrib)
        {
            return new Node(attrib, SpecialPlace.None);
        }

        /// <summary>
        /// At always uses the Folder attribute, which no test excludes, so only the place decides
        /// the answer.
        /// </summary>
        private static Node At(SpecialPlace place)
        {
            return new Node(NodeAttributes.Folder, place);
        }

        [Theory]
        [InlineData(NodeAttributes.Folder, true)]
        [InlineData(NodeAttributes.Hidden, false)]
        [InlineData(NodeAttributes.Folder | NodeAttributes.System, false)]
        public void FolderTreeFilter_AttribFilterHidesNodesCarryingAnyExcludedAttribute(NodeAttributes attrib, bool allowed)
        {
            // Any one excluded bit is enough to refuse a node: Folder | System is refused because
            // System is in the excluded set.
            var filter = new AttribFilter(NodeAttributes.Hidden | NodeAttributes.System);

            Assert.Equal(allowed, filter.Allow(WithAttrib(attrib)));
        }

        [Theory]
        [InlineData(SpecialPlace.NetHood, false)]
        [InlineData(SpecialPlace.Network, false)]
        [InlineData(SpecialPlace.Desktop, true)]
        public void FolderTreeFilter_SpecialPlaceFilterHidesListedPlaces(SpecialPlace place, bool allowed)
        {
            var filter = new SpecialPlaceFilter(new List<SpecialPlace> { SpecialPlace.NetHood, SpecialPlace.Network });

            Assert.Equal(allowed, filter.Allow(At(place)));
        }

        [Fact]
        public void FolderTreeFilter_SpecialPlaceFilterWithEmptyListPassesEveryPlace()
        {
            var filter = new SpecialPlaceFilter(new List<SpecialPlace>());

            // Walking every enum value means a place added to SpecialPlace later is covered by
            // this test too.
            foreach (SpecialPlace place in Enum.GetValues(typeof(SpecialPlace)))
                Assert.True(filter.Allow(At(place)));
        }

        [Fact]
        public void FolderTreeFilter_SpecialPlaceFilterFollowsCallersListButItsCloneDoesNot()
        {
            // The filter reads the caller's list, while the clone is taken before AppData is added
            // and keeps Drives only.
            var places = new List<SpecialPlace> { SpecialPlace.Drives };
            var filter = new SpecialPlaceFilter(places);
            INodeFilter clone = filter.Clone();

            places.Add(SpecialPlace.AppData);

            Assert.False(filter.Allow(At(SpecialPlace.AppData)));
            Assert.True(clone.Allow(At(SpecialPlace.AppData)));
            Assert.False(clone.Allow(At(SpecialPlace.Drives)));
        }

        [Theory]
        [InlineData(NodeAttributes.Folder, SpecialPlace.Personal, true)]
        [InlineData(NodeAttributes.Folder | NodeAttributes.Hidden, SpecialPlace.Personal, false)]
        [InlineData(NodeAttributes.Folder, SpecialPlace.NetHood, false)]
        public void FolderTreeFilter_CompositeAllowsOnlyWhatEveryMemberAllows(NodeAttributes attrib, SpecialPlace place, bool allowed)
        {
            // For example, Folder | Hidden at Personal fails the attribute member, and Folder at
            // NetHood fails the place member.
            var filter = new CompositeAttributeFilter(
                new AttribFilter(NodeAttributes.Hidden),
                new SpecialPlaceFilter(new List<SpecialPlace> { SpecialPlace.NetHood }));

            Assert.Equal(allowed, filter.Allow(new Node(attrib, place)));
        }

        [Fact]
        public void FolderTreeFilter_CompositePlusAddsToTheSameInstanceAndCloneKeepsItsOwnMembers()
        {
            var composite = new CompositeAttributeFilter(new AttribFilter(NodeAttributes.Hidden));
            INodeFilter clone = composite.Clone();

            // The + operator hands back the left composite after adding to it, so the clone taken
            // earlier still holds only the Hidden member.
            var same = composite + new AttribFilter(NodeAttributes.System);

            Assert.Same(composite, same);
            Assert.False(composite.Allow(WithAttrib(NodeAttributes.System)));
            Assert.True(clone.Allow(WithAttrib(NodeAttributes.System)));
            Assert.False(clone.Allow(WithAttrib(NodeAttributes.Hidden)));
        }

        [Fact]
        public void FolderTreeFilter_EmptyCompositeAllowsEveryNodeAndClones()
        {
            // With no members, there is nothing to refuse a node.
            var composite = new CompositeAttributeFilter();

            Assert.True(composite.Allow(WithAttrib(NodeAttributes.Hidden)));
            Assert.True(composite.Clone().Allow(At(SpecialPlace.NetHood)));
        }

        [Fact]
        public void FolderTreeFilter_CompositeRejectsANullMember()
        {
            var composite = new CompositeAttributeFilter(new AttribFilter(NodeAttributes.Hidden));

            // A null member surfaces as NullReferenceException through both += and the
            // constructor's argument list.
            Assert.Throws<NullReferenceException>(() => { composite += null; });
            Assert.Throws<NullReferenceException>(() => new CompositeAttributeFilter(new AttribFilter(NodeAttributes.Hidden), null));
        }
    }
}
