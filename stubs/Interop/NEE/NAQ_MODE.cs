// Stand-in for the editing engine's preview quality modes (NEE type library).
namespace NEE
{
    public enum NAQ_MODE
    {
        NAQ_MODE_MANUAL_MODE = 0,
        NAQ_MODE_AUTO_MODE = 1,
        // The names the editor's sample player uses for the same two modes.
        NAQ_NONE = NAQ_MODE_MANUAL_MODE,
        NAQ_DROPFRAMES = NAQ_MODE_AUTO_MODE,
    }
}
