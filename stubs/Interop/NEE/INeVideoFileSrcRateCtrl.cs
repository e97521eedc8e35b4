// Stand-in for the editing engine file source's playing rate (NEE type library).
namespace NEE
{
    public interface INeVideoFileSrcRateCtrl
    {
        double PlayingRate { get; set; }
    }
}
