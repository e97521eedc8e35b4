// Stand-in for the asset manager's PictureInPictureAsset: a picture-in-picture template with its durations, aspect ratio, preview (no backgrounds here).

using System;
using System.Collections.Generic;
using SelleVan.Common;

namespace SelleVan.AssetsManager
{
    public class PictureInPictureAsset : GraphicsAsset
    {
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
