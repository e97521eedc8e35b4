// Stand-in for the editing engine file source's memory control modes (NEE type library).
namespace NEE
{
    public enum _MemCtlMode
    {
        MemCtlAlgoMode_Disable = 0,
    }
}
