// Stand-in for the asset manager's AssetConfiguration: the default lengths (seconds) of new pictures, effects, titles and transitions, kept in the application's configuration.

using SelleVan.Common;

namespace SelleVan.AssetsManager
{
    public static class AssetConfiguration
    {
        public static int PictureDuration
        {
            get { return AppSolution.Configuration.Assets.PictureDuration; }
            set { AppSolution.Configuration.Assets.PictureDuration = value; }
        }

        public static int EffectDuration
        {
            get { return AppSolution.Configuration.Assets.VideoEffectDuration; }
            set { AppSolution.Configuration.Assets.VideoEffectDuration = value; }
        }

        public static int TextDuration
        {
            get { return AppSolution.Configuration.Assets.TextEffectDuration; }
            set { AppSolution.Configuration.Assets.TextEffectDuration = value; }
        }

        public static int VideoTransitionDuration
        {
            get { return AppSolution.Configuration.Assets.VideoTransitionDuration; }
            set { AppSolution.Configuration.Assets.VideoTransitionDuration = value; }
        }

        public static int AudioTransitionDuration
        {
            get { return AppSolution.Configuration.Assets.AudioTransitionDuration; }
            set { AppSolution.Configuration.Assets.AudioTransitionDuration = value; }
        }
    }
}
