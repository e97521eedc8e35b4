// Stand-in for the editing engine file source's resize switch (NEE type library).
namespace NEE
{
    public interface INeVideoFileSrcResizeCtrl
    {
        bool EnableVideoProc { get; set; }
    }
}
