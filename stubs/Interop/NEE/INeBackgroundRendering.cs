// Stand-in for the editing engine's background rendering interface (NEE type library).
namespace NEE
{
    public interface INeBackgroundRendering
    {
        NBR_CODEC Codec { get; set; }

        string MainFolder { get; set; }

        string SubFolder { get; set; }

        uint LimitMegas { get; set; }

        tagSIZE Resolution { get; set; }

        int Sensitivity { get; set; }

        NBR_MODE Mode { get; set; }

        INeBRSegments EnumSegments { get; }

        void Start(int flags);

        void Stop();

        void RedoRegion(long start, long end);
    }
}
