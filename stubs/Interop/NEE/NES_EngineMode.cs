// Stand-in for the editing engine's modes (NEE type library): regular playback, or editing with fast seeking.
namespace NEE
{
    public enum NES_EngineMode
    {
        NEMODE_REGULAR = 0,
        NEMODE_EDITING = 1,
    }
}
