namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Where the video editor is to put the project made from the jobs.
    /// </summary>
    public enum TargetMediaType
    {
        Local,
        Disc,
        Web,
    }
}
