// Stand-in for the editing engine filter's mode interface (NEE type library): regular playback or editing (scrubbing) mode.
namespace NEE
{
    public interface INeEditingEngineModeEx
    {
        NES_EngineMode EngineMode { get; set; }
    }
}
