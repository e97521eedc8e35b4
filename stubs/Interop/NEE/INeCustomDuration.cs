// Stand-in for the editing engine file source's custom duration (NEE type library).
namespace NEE
{
    public interface INeCustomDuration
    {
        long CustomDuration { get; set; }
    }
}
