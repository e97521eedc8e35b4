using System;

namespace Ellemex.Framework.Toolkit.TreeProvider
{
    /// <summary>
    /// What a filter knows of a tree node: its attribute flags and the shell location it stands for.
    /// </summary>
    public interface INodeInfo
    {
        NodeAttributes Attrib { get; }

        SpecialPlace SpecialPlace { get; }
    }
}
