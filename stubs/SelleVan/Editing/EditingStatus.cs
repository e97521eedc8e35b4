// Stand-in for the editing engine's EditingStatus: what the editor is busy with.

namespace SelleVan.Editing
{
    public enum EditingStatus
    {
        None,
        Normal = None,
        Loading,
        Ready,
        Importing,
        Preview,
        Saving,
        UndoRedoing,
        CreatingAccessMedia,
        Unload,
    }
}
