/*
 * Holds one shared MovieResolution instance per selectable resolution, each pairing a localized
 * display name with a resolution option and an aspect ratio. FormatOptions places these same
 * instances into several per-movie-type collections, so each field is referenced from more than
 * one list. The fields are public static and not readonly, and are initialized by static field
 * initializers on first use of the class.
 */
using SelleVan.Common;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    public static class PredefinedMovieResolutions
    {
        /// <summary>
        /// D1_1_4 is the only resolution offered for DVD and is also listed for TVStandard and both
        /// Blu-ray types.
        /// </summary>
        public static MovieResolution D1_1_4 = new MovieResolution(Strings.EditingUIPixelNameD1_1_4, OptionsResolution.Resolution_1_4, OptionsAspectRatio._4_3);

        public static MovieResolution D1_1_2 = new MovieResolution(Strings.EditingUIPixelNameD1_1_2, OptionsResolution.Resolution_1_2, OptionsAspectRatio._4_3);

        /// <summary>
        /// The two 2/3-D1 entries share one display name and differ only in aspect ratio, so the
        /// name alone cannot tell them apart.
        /// </summary>
        public static MovieResolution D1_2_3_AspectRatio_4_3 = new MovieResolution(Strings.EditingUIPixelNameD1_2_3, OptionsResolution.Resolution_2_3, OptionsAspectRatio._4_3);

        public static MovieResolution D1_2_3_AspectRatio_16_9 = new MovieResolution(Strings.EditingUIPixelNameD1_2_3, OptionsResolution.Resolution_2_3, OptionsAspectRatio._16_9);

        public static MovieResolution HDTV_Basic = new MovieResolution(Strings.EditingUIResolutionHDBasic, OptionsResolution.Resolution_BasicHD, OptionsAspectRatio._16_9);

        public static MovieResolution HDTV_Normal = new MovieResolution(Strings.EditingUIResolutionHDNormal, OptionsResolution.Resolution_NormalHD, OptionsAspectRatio._16_9);

        public static MovieResolution HDTV_FullHD = new MovieResolution(Strings.EditingUIResolutionFullHD, OptionsResolution.Resolution_FullHD, OptionsAspectRatio._16_9);

        /// <summary>
        /// The 720x576 and 704x576 entries at 4:3 share the TVStandard name, and their 16:9
        /// counterparts share the TVWidescreen name. Matching must use the resolution and aspect
        /// values, not the name.
        /// </summary>
        public static MovieResolution TVStandard_720_576_AspectRation_4_3 = new MovieResolution(Strings.EditingUIResolutionTVStandard, OptionsResolution.Resolution_720_576, OptionsAspectRatio._4_3);

        public static MovieResolution TVStandard_720_576_AspectRation_16_9 = new MovieResolution(Strings.EditingUIResolutionTVWidescreen, OptionsResolution.Resolution_720_576, OptionsAspectRatio._16_9);

        public static MovieResolution TVStandard_704_576_AspectRation_4_3 = new MovieResolution(Strings.EditingUIResolutionTVStandard, OptionsResolution.Resolution_704_576, OptionsAspectRatio._4_3);

        public static MovieResolution TVStandard_704_576_AspectRation_16_9 = new MovieResolution(Strings.EditingUIResolutionTVWidescreen, OptionsResolution.Resolution_704_576, OptionsAspectRatio._16_9);
    }
}
