// Stand-in for the editing engine's background rendering modes (NEE type library).
namespace NEE
{
    public enum NBR_MODE
    {
        NBR_MODE_IDLE = 0,
        NBR_MODE_ALWAYS = 1,
        NBR_MODE_NEVER = 2,
    }
}
