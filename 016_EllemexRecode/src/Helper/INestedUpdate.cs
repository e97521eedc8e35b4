namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// An object that collects changes while nested updates are open and applies them when the
    /// outermost one closes (UpdateReferenceCounter back to zero).
    /// </summary>
    public interface INestedUpdate
    {
        int UpdateReferenceCounter { get; set; }
    }
}
