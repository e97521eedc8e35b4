// Stand-in for the editing engine video processor interface (NEE type library).
namespace NEE
{
    public interface INeVideoProc
    {
        int SetConfig(ref INeVideoProc_Config config);
    }
}
