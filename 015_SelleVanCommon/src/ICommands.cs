namespace SelleVan.Common
{
    public enum ColorFormat
    {
        UnKnown,
        RGB,
        HSL
    }

    /// <summary>
    /// NotAllowed is 0, so default(DragStatus) is NotAllowed.
    /// </summary>
    public enum DragStatus
    { 
        NotAllowed,
        Move,
        Add,
    };
}
