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
        // Members the callers use, added after the existing ones with values that do not collide.
        AddItem = 3,
        CtrlDrop = 4,
        DragDrop = 5,
        DragEnter = 6,
        DragNow = 7,
        DragUnAvailable = 8,
        Dragging = 9,
        Drop = 10,
        EffectDrag = 11,
        ImportAssets = 12,
        MoveItem = 13,
        NewInsert = 14,
        None = 15,
        NotAllow = 16,
        Reordering = 17,
        ReplaceAssets = 18,
        SourceDrop = 19,
        SplitLink = 20,
        ValidDrop = 21,
    };
}
