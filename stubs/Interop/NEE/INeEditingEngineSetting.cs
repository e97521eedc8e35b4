// Stand-in for the editing engine filter's settings interface (NEE type library).
namespace NEE
{
    public interface INeEditingEngineSetting
    {
        NES_DeinterlaceMethod DeinterlaceMethod { get; set; }

        NES_ResizeMethod ResizeMethod { get; set; }
    }
}
