// Stand-in for the editing engine's TimelineAction: what happened on the timeline.

namespace SelleVan.Editing
{
    public enum TimelineAction
    {
        Start,
        PostInsert,
        SelectionChanged,
        AttributeModified,
        AssetChanged,
        EffectAdded,
        KeyFrameValueChanged,
        AddFadeInTransition,
        AddFadeOutTransition,
        DrawWaform,
        ShowAudioWave,
    }
}
