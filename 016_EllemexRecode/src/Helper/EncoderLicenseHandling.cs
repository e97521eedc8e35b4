/*
 * Maps each video or audio encoding to a single licence limitation and asks LicenseHelper about
 * it, passing showUpgradeDialog through unchanged. The answer is reduced to two states, so callers
 * see Granted or NotAllowedError and nothing in between.
 */
using Ellemex.License;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Licence states of the encoders and of the playback and editing features, read through
    /// LicenseHelper: Granted when the licence grants the limitation, else NotAllowedError. An
    /// unknown codec asks the licence as any other; only no video at all needs no licence.
    /// </summary>
    public static class EncoderLicenseHandling
    {
        /// <summary>
        /// Any false answer from the licence check, whatever its reason, becomes NotAllowedError.
        /// </summary>
        public static RecodeLimitationState CheckLimitationID(LicenseLimitationId limitationId, bool showUpgradeDialog)
        {
            return LicenseHelper.CheckLimitation(limitationId, showUpgradeDialog)
                ? RecodeLimitationState.Granted
                : RecodeLimitationState.NotAllowedError;
        }

        public static RecodeLimitationState GetVideoEncoderLicenseState(VideoEncoding encoding, bool showUpgradeDialog = false)
        {
            switch (encoding)
            {
                // NoVideo skips the licence check entirely, and with it any upgrade dialog.
                case VideoEncoding.NoVideo:
                    return RecodeLimitationState.Granted;
                case VideoEncoding.H_264:
                    return CheckLimitationID(LicenseLimitationId.LimiteEncoderResolutorAVC, showUpgradeDialog);
                case VideoEncoding.H_263:
                    return CheckLimitationID(LicenseLimitationId.LimiteEncoderResolutorH263, showUpgradeDialog);
                case VideoEncoding.MpegPart1:
                    return CheckLimitationID(LicenseLimitationId.LimiteEncoderResolutorMpeg1, showUpgradeDialog);
                case VideoEncoding.Mpeg4:
                    return CheckLimitationID(LicenseLimitationId.LimiteEncoderResolutorMpeg4, showUpgradeDialog);
                case VideoEncoding.VC_1:
                    return CheckLimitationID(LicenseLimitationId.LimiteEncoderResolutorVC1, showUpgradeDialog);
                // Every video encoding without its own case is checked against the MPEG-2
                // limitation, so a new codec needs a case here to be checked against a different
                // one.
                default:
                    return CheckLimitationID(LicenseLimitationId.LimiteEncoderResolutorMpeg2, showUpgradeDialog);
            }
        }

        public static RecodeLimitationState GetAudioEncoderLicenseState(AudioEncoding encoding, int channels = 0, bool showUpgradeDialog = false)
        {
            switch (encoding)
            {
                // All four AAC variants share the AAC bitstream limitation.
                case AudioEncoding.Aac:
                case AudioEncoding.LCAac:
                case AudioEncoding.HEAac:
                case AudioEncoding.AacParametricStereo:
                    return CheckLimitationID(LicenseLimitationId.FeatureAacBitstream, showUpgradeDialog);
                // AC-3 output is checked against the 5.1 AC-3 decode feature.
                case AudioEncoding.Ac3:
                    return CheckLimitationID(LicenseLimitationId.FeatureAc3Decode51, showUpgradeDialog);
                case AudioEncoding.Mp3:
                case AudioEncoding.Mp3HD:
                case AudioEncoding.Mp3Pro:
                    return CheckLimitationID(LicenseLimitationId.FeatureMp3Import, showUpgradeDialog);
                // Every audio encoding without its own case is checked against the audiophile
                // feature.
                default:
                    return CheckLimitationID(LicenseLimitationId.FeatureAudiophile, showUpgradeDialog);
            }
        }
    }
}
