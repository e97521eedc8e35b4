/*
 * Enums for BGRendering codec, mode and state; State's values follow declaration order, so
 * reordering renumbers them.
 */
namespace SelleVan.Common
{
    public enum BGRenderingCodec
    {
        DV = 0,
        Mpeg2 = 1
    }

    public enum BGRenderingMode
    {
        Idle = 0,
        Always = 1,
        Never = 2
    }

    public enum BGRenderingState
    {
        Started,
        Stopped,
        Running,
        Completed
    }
}
