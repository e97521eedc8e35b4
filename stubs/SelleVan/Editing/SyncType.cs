// Stand-in for the editing engine's SyncType: which part of an item (only its video) is built into an engine timeline group.

namespace SelleVan.Editing
{
    public enum SyncType
    {
        Video,
    }
}
