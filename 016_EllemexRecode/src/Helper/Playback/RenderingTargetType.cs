namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Where the preview player draws: into a window handle or onto a D3D surface for a D3DImage.
    /// </summary>
    public enum RenderingTargetType
    {
        WinHandle,
        D3DImage,
    }
}
