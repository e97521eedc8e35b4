// Stand-in for the editing engine file source's memory control (NEE type library).
namespace NEE
{
    public interface INeVideoFileSrcMemoryCtrl
    {
        void PutMemoryCtrlParam(_MemCtlMode mode, int value);
    }
}
