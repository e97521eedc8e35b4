// Stand-in for the editing engine filter's video output pin interface (NEE type library): its preview quality mode and background rendering.
namespace NEE
{
    public interface INeEditingEngineVideoPin : INeEditingEnginePin
    {
        NAQ_MODE AutoQualityMode { get; set; }

        /// <summary>
        /// The engine filter the pin belongs to.
        /// </summary>
        object Filter { get; }
    }
}
