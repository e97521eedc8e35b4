using System;
using System.Collections.Generic;

namespace Ellemex.Framework.Toolkit.TreeProvider
{
    /// <summary>
    /// A somewhat simplistic version of a filter using an attribute flag.
    /// 
    /// This filter will allow all items that have none of the excluded attributes set.
    /// </summary>
    public class AttribFilter : INodeFilter
    {
        /// <summary>
        /// Bits of NodeAttributes; a node carrying any one of them is rejected. With no bits set,
        /// every node passes.
        /// </summary>
        private NodeAttributes _AttribsToExclude;
        
        public AttribFilter(NodeAttributes exclude)
        {
            _AttribsToExclude = exclude;
        }

        public bool Allow(INodeInfo node)
        {
            var attr = node.Attrib;

            // Example: excluding A | B rejects a node with only B set and passes one with neither.
            if ((attr & _AttribsToExclude) != 0)
                return false;

            return true;
        }

        public INodeFilter Clone()
        {
            return new AttribFilter(_AttribsToExclude);
        }
    }

    /// <summary>
    /// This filter will allow all items whose special place is not in the given list.
    /// </summary>
    public class SpecialPlaceFilter : INodeFilter
    {
        private List<SpecialPlace> _places = new List<SpecialPlace>();

        public SpecialPlaceFilter(List<SpecialPlace> places)
        {
            // The caller's list is kept, not copied, so later changes to it change what this
            // filter rejects.
            _places = places;
        }

        public bool Allow(INodeInfo node)
        {
            // An empty list rejects nothing.
            if (_places.Count == 0)
                return true;

            var place = node.SpecialPlace;
            return _places.FindIndex(CurPlace => CurPlace == place) == -1;
        }

        public INodeFilter Clone()
        {
            // Copies the list so the clone does not share it with this filter.
            var places = new List<SpecialPlace>();
            foreach (var cur in _places)
                places.Add(cur);
            return new SpecialPlaceFilter(places);
        }
    }

    /// <summary>
    /// This filter will allow all items that are allowed by every one of its filters.
    /// </summary>
    public class CompositeAttributeFilter : INodeFilter
    {
        private List<INodeFilter> _filters = new List<INodeFilter>();

        public CompositeAttributeFilter(params INodeFilter[] filters)
        {
            // composite is this, so each += appends to this instance's own list.
            var composite = this;
            foreach (var filter in filters)
                composite += filter;
        }

        /// <summary>
        /// Appends to the left operand itself and returns it, so a += b changes the existing
        /// composite instead of building a new one. A null filter throws.
        /// </summary>
        public static CompositeAttributeFilter operator +(CompositeAttributeFilter composite, INodeFilter filter)
        {
            if (filter == null)
                throw new NullReferenceException();

            if (composite._filters == null)
                composite._filters = new List<INodeFilter>();

            composite._filters.Add(filter);
            return composite;
        }

        public bool Allow(INodeInfo node)
        {
            foreach (var filter in _filters)
            {
                if (!filter.Allow(node))
                    return false;
            }
            return true;
        }

        public INodeFilter Clone()
        {
            var clone = new CompositeAttributeFilter();
            // Each member filter is cloned too, so the clone shares no filter instance with the
            // original.
            foreach (var filter in _filters)
                clone += filter.Clone();
            return clone;
        }
    }
}
