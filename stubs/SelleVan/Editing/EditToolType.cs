// Stand-in for the editing engine's EditToolType: the editing tool in use over the preview.

namespace SelleVan.Editing
{
    /// <summary>
    /// The timeline hands its ToolButtonValue (uint) through as this type, so it is a uint flag
    /// set; SplitVideo is the cut tool's bit.
    /// </summary>
    public enum EditToolType : uint
    {
        None = 0,
        SplitVideo = 0x20,
        AudioEffect = 0x1000,
        TextAnimation = 0x2000,
    }
}
