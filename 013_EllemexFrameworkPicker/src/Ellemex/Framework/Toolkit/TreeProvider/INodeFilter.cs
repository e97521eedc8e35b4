using System;

namespace Ellemex.Framework.Toolkit.TreeProvider
{
    /// <summary>
    /// Decides which tree nodes are shown. The folder tree asks it once for every child it adds.
    /// </summary>
    public interface INodeFilter
    {
        /// <summary>
        /// True when the node may be shown.
        /// </summary>
        bool Allow(INodeInfo node);

        /// <summary>
        /// A copy that shares no state with this filter.
        /// </summary>
        INodeFilter Clone();
    }
}
