// Stand-in for the editing engine's InfoFieldType: the kind of a message in the editor's info field.

namespace SelleVan.Editing
{
    public enum InfoFieldType
    {
        AdaptiveText,
        Default,
        DragReplace,
        DragSourceWarning,
        FixSize,
        ImportWarning,
        InfoField,
        Message,
        Pop,
        Tip,
        TimeCode,
    }
}
