/// <summary>
/// The native core's kind of editing title.
/// </summary>
public enum EditingTitleType
{
    EDITING_TITLE_TYPE_FREE_EDIT = 0,
    EDITING_TITLE_TYPE_NORMAL = 1,
    EDITING_TITLE_TYPE_PURE_AUDIO = 2,
}
