// Stand-in for the effect library's EffectGuids: the identities of the effects the editor treats specially.

using System;

namespace SelleVan.AssetsManager
{
    public static class EffectGuids
    {
        public static readonly Guid PillarBoxFiller = new Guid("6C1F1C3A-2A4B-4E57-9C53-0B7C0F9A3D11");
        public static readonly Guid FastSlowMotion = new Guid("0E7A4A52-8F0B-4F4E-A0B8-4B8E2A0C6F01");
        public static readonly Guid StablizeVideo = new Guid("0E7A4A52-8F0B-4F4E-A0B8-4B8E2A0C6F02");
        public static readonly Guid TiltShift = new Guid("0E7A4A52-8F0B-4F4E-A0B8-4B8E2A0C6F03");
        public static readonly Guid VideoMotionTracker = new Guid("0E7A4A52-8F0B-4F4E-A0B8-4B8E2A0C6F04");
        public static readonly Guid Subtitle = new Guid("0E7A4A52-8F0B-4F4E-A0B8-4B8E2A0C6F05");

        public static bool IsFastSlowMotion(Guid guid)
        {
            return guid == FastSlowMotion;
        }

        public static bool IsStablizeVideo(Guid guid)
        {
            return guid == StablizeVideo;
        }

        public static bool IsTiltShift(Guid guid)
        {
            return guid == TiltShift;
        }
    }
}
