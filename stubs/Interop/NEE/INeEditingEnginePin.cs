// Stand-in for the editing engine filter's output pin interface (NEE type library).
namespace NEE
{
    public interface INeEditingEnginePin
    {
    }
}
