// Stand-in for the editing engine pin's processing technology interface (NEE type library).
namespace NEE
{
    public interface INeEditingEngineTechnology
    {
        NES_Technology Technology { get; set; }
    }
}
