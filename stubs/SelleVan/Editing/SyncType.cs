// Stand-in for the editing engine's SyncType: which part (video or audio) of an item is built into an engine timeline group.

namespace SelleVan.Editing
{
    public enum SyncType
    {
        Video,
        Audio,
    }
}
