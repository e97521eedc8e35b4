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
        // Names the callers use for the states above: the timeline sets AddItem/MoveItem and the
        // tracks test Add/Move, the drop hands AddItem to the tracks that wait for Drop/DragDrop,
        // and the easy-mode drop hands NewInsert to the tile that inserts on ImportAssets.
        AddItem = Add,
        MoveItem = Move,
        NotAllow = NotAllowed,
        DragUnAvailable = NotAllowed,
        Drop = Add,
        DragDrop = Add,
        DragEnter = Add,
        ImportAssets = Add,
        NewInsert = Add,
        // States of their own.
        CtrlDrop = 4,
        DragNow = 7,
        Dragging = 9,
        EffectDrag = 11,
        None = 15,
        Reordering = 17,
        ReplaceAssets = 18,
        SourceDrop = 19,
        SplitLink = 20,
        ValidDrop = 21,
    };
}
