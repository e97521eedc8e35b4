using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Makes the view model that fits a model: a track, a timeline item, a library asset, an asset
    /// group, or the preview of a media group.
    /// </summary>
    public static partial class ViewModelCreater
    {
        /// <summary>
        /// Video and audio tracks get their own view models; subtitle tracks theirs; null gives null.
        /// </summary>
        public static TrackViewModel CreateTrackViewModel(Track track, TreeViewItemViewModel parent)
        {
            if (track is VideoTrack)
            {
                return new VideoTrackViewModel((VideoTrack)track, parent);
            }
            if (track is AudioTrack)
            {
                return new AudioTrackViewModel((AudioTrack)track, parent);
            }
            if (track is EffectTrack)
            {
                return new EffectTrackViewModel((EffectTrack)track, parent);
            }
            if (track is SubtitleTrack)
            {
                return new SubtitleTrackViewModel((SubtitleTrack)track, parent);
            }
            return track == null ? null : new TrackViewModel(track, parent);
        }

        /// <summary>
        /// The most specific view model for the item's kind.
        /// </summary>
        public static VisualItemViewModel CreateVisualItemViewModel(VisualItem item, TreeViewItemViewModel parent)
        {
            if (item is PlaceholderItem)
            {
                return new PlaceHolderViewModel((PlaceholderItem)item, parent);
            }
            if (item is VideoItem)
            {
                return new VideoItemViewModel((VideoItem)item, parent);
            }
            if (item is AudioItem)
            {
                return new AudioItemViewModel((AudioItem)item, parent);
            }
            if (item is ImageItem)
            {
                return new ImageItemViewModel((ImageItem)item, parent);
            }
            if (item is TextItem)
            {
                return new TextItemViewModel((TextItem)item, parent);
            }
            if (item is SceneItem)
            {
                return new SceneItemViewModel((SceneItem)item, parent);
            }
            if (item is CompositeItem)
            {
                return new CompositeItemViewModel((CompositeItem)item, parent);
            }
            if (item is TransitionItem)
            {
                return new TransitionItemViewModel((TransitionItem)item, parent);
            }
            if (item is EffectItem)
            {
                return new EffectItemViewModel((EffectItem)item, parent);
            }
            return item == null ? null : new VisualItemViewModel(item, parent);
        }

        /// <summary>
        /// Library assets: video, audio and picture files, sub-clips, picture-in-picture templates,
        /// graphics and effects.
        /// </summary>
        public static AssetViewModel CreateAssetViewModel(Asset asset, TreeViewItemViewModel parent)
        {
            if (asset is VideoFile)
            {
                return new VideoFileViewModel((VideoFile)asset, parent);
            }
            if (asset is AudioFile)
            {
                return new AudioFileViewModel((AudioFile)asset, parent);
            }
            if (asset is PictureFile)
            {
                return new PictureFileViewModel((PictureFile)asset, parent);
            }
            if (asset is SubClip)
            {
                return new SubClipViewModel((SubClip)asset, parent);
            }
            if (asset is PictureInPictureAsset)
            {
                return new PipAssetViewModel((PictureInPictureAsset)asset, parent);
            }
            if (asset is GraphicsAsset)
            {
                return new GraphicsAssetViewModel((GraphicsAsset)asset, parent);
            }
            if (asset is EffectAsset)
            {
                return new EffectAssetViewModel((EffectAsset)asset, parent);
            }
            return null;
        }

        /// <summary>
        /// A group of the media library gets the media group view model, another user group the
        /// editable view model, any other group the static one.
        /// </summary>
        public static StaticGroupViewModel CreateGroupViewModel(StaticGroup group, TreeViewItemViewModel parent)
        {
            EditableGroup editable = group as EditableGroup;
            if (editable != null && parent is MediaDataViewModel)
            {
                return new MediaGroupViewModel(editable, parent);
            }
            return editable != null ? new EditableGroupViewModel(editable, parent) : new StaticGroupViewModel(group, parent);
        }

        /// <summary>
        /// Video and audio groups preview with a player, picture groups with a picture.
        /// </summary>
        public static AssetPreviewViewModel CreateAssetPreviewViewModel(TreeViewItemViewModel parent, MediaTypes type)
        {
            if (type == MediaTypes.Picture || type == MediaTypes.Pictures || type == MediaTypes.Image)
            {
                return new PicturePreviewViewModel(parent, type);
            }
            return new AVFilePreviewViewModel(parent, type);
        }
    }
}
