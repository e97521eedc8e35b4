namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// How imported items join the job list: Replace clears the active jobs first, Add keeps them.
    /// </summary>
    public enum AddingStrategy
    {
        Replace,
        Add,
    }
}
