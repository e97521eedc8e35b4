// Stand-in for the asset manager's PictureInPictureAsset: a picture-in-picture template with its durations, aspect ratio, preview and the backgrounds it can take.

using System;
using System.Collections.Generic;
using SelleVan.Common;

namespace SelleVan.AssetsManager
{
    public class PictureInPictureAsset : GraphicsAsset
    {
        private readonly List<GraphicsAsset> _backgrounds = new List<GraphicsAsset>();

        public Guid Guid { get; set; }

        public AspectRatio AspectRatio { get; set; }

        public double DefaultDurationInSecond { get; set; }

        public double MinDurationInSecond { get; set; }

        public System.Uri PreviewVideoFile { get; set; }

        public Uri TemplateUri { get; set; }

        public bool Support4k { get; set; }

        public IList<GraphicsAsset> Backgrounds
        {
            get { return _backgrounds; }
        }

        /// <summary>
        /// The backgrounds that can be used now.
        /// </summary>
        public IList<GraphicsAsset> GetAvailableBackground()
        {
            return _backgrounds.FindAll(b => b.CanUse);
        }
    }
}
