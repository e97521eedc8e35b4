// Stand-in for the engine's logger: the type a using alias names; nothing logs through it.
namespace Ellemex.Recode.Common
{
    public static class EllemexRecodeLogger
    {
    }
}
