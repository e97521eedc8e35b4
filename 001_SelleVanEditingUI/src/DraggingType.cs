namespace SelleVan.EditingUI
{
    using SelleVan.Assets.Interface;

    /// <summary>
    /// The asset kinds a DraggingItem.Type is compared with when a drag enters the easy-mode
    /// timeline: existing transitions, new (audio) fades, date-linked groups and the source kinds
    /// a slot accepts.
    /// </summary>
    public static class DraggingType
    {
        public const AssetType Transition = AssetType.Transition;
        public const AssetType NewTransition = AssetType.AudioTransition;
        public const AssetType DateLinked = AssetType.DateLinked;
        public const AssetType DateUnLinked = AssetType.DateUnLinked;
        public const AssetType SupportedSourceTypes = AssetType.Video | AssetType.Image | AssetType.Photo | AssetType.Audio | AssetType.Music;
    }
}
