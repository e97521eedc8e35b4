// Stand-in for the editing engine's preview quality modes (NEE type library).
namespace NEE
{
    public enum NAQ_MODE
    {
        NAQ_MODE_MANUAL_MODE = 0,
        NAQ_MODE_AUTO_MODE = 1,
    }
}
