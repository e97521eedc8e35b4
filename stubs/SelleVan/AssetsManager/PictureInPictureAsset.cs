// Stand-in for the asset manager's PictureInPictureAsset: a picture-in-picture template with its layers, durations, aspect ratio, preview (no backgrounds here).

using System;
using System.Collections.Generic;
using SelleVan.Assets.Interface;
using SelleVan.Common;

namespace SelleVan.AssetsManager
{
    public class PictureInPictureAsset : GraphicsAsset
    {
        /// <summary>
        /// A template of layerCount layers (one clip each), five seconds long; its file, thumbnail
        /// and preview are named after its id under the effects folder (no content pack: none is
        /// there, the thumbnail shows blank and the preview does not open).
        /// </summary>
        public PictureInPictureAsset(string name, Guid guid, int layerCount)
        {
            AssetID = new AssetId(guid, AssetType.Template, null);
            Name = name;
            MediaType = MediaTypes.CompositeItem;
            Guid = guid;
            LayerCount = layerCount;
            DefaultDurationInSecond = 5;
            MinDurationInSecond = 1;
            TemplateUri = new Uri(System.IO.Path.Combine(AppData.EffectsConfigFolder, "PiP", guid + ".pip"));
            ThumbnailSource = new FrameSource(new Uri(System.IO.Path.ChangeExtension(TemplateUri.LocalPath, ".png")));
            PreviewVideoFile = new Uri(System.IO.Path.ChangeExtension(TemplateUri.LocalPath, ".mp4"));
        }

        /// <summary>
        /// How many clips the template shows at once, each on a layer of its own.
        /// </summary>
        public int LayerCount { get; private set; }

        public Guid Guid { get; private set; }

        public AspectRatio AspectRatio { get; set; }

        public double DefaultDurationInSecond { get; private set; }

        public double MinDurationInSecond { get; private set; }

        public System.Uri PreviewVideoFile { get; private set; }

        public Uri TemplateUri { get; private set; }

        public bool Support4k { get; private set; }

        /// <summary>
        /// The backgrounds that can be used now: none, as the backgrounds come with the content packs.
        /// </summary>
        public IList<GraphicsAsset> GetAvailableBackground()
        {
            return new List<GraphicsAsset>();
        }
    }
}
