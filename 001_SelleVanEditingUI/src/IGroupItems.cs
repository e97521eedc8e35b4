/*
 * Read-only values an item exposes for grouping: name, time, duration, color label, plus
 * GroupAITag, GroupFace and GroupPlace strings.
 */
using System;

namespace SelleVan.EditingUI
{
    public interface IGroupItems
    {
        string GroupName { get; }
        DateTime GroupTime { get; }
        long GroupDuration { get; }
        SelleVan.Assets.Interface.LabelType GroupColorLabel { get; }

        string GroupAITag { get; }
        string GroupFace { get; }
        string GroupPlace { get; }
    }
}
