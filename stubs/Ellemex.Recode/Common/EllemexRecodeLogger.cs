// Stand-in for the engine's logger (the code only names it).
namespace Ellemex.Recode.Common
{
    public static class EllemexRecodeLogger
    {
    }
}
