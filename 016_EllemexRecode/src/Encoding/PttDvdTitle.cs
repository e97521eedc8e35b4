/*
 * Defines DVD title, menu and menu-language items. A title's auto-detected crop comes from four
 * crop metadata values on its first video child; when there is no such child or a read throws, the
 * container's own crop is used. PttDvdMenu inherits this behaviour unchanged.
 */
using System.Linq;
using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmContracts;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.CommonContracts.Interfaces;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Interfaces.NmtDataModel;
using Ellemex.Recode.JobManager;
using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding
{
    class PttDvdTitle : PttDvdStreamContainer, IDvdTitle
    {
        public PttDvdTitle(INMTranscoderItemConfigurator configurator, PttItem parent, PttItem previous) :
            base(configurator, parent, previous)
        {
        }

        public override CropRect GetAutoDetectedCrop()
        {
            return GetVideoAutoDetectedCrop(this);
        }

        /// <summary>
        /// Static so other stream containers can reuse it. Only the first child implementing
        /// IVideoStream is considered; if that child is not a PttDvdItem, the fallback is used
        /// instead of searching further.
        /// </summary>
        public static CropRect GetVideoAutoDetectedCrop(PttDvdStreamContainer title)
        {
            try
            {
                var video = title.Children.Where(o => o is IVideoStream).FirstOrDefault() as PttDvdItem;
                if (video != null)
                {
                    // Values are passed in left, top, right, bottom order; a failure in any of the
                    // four reads discards all of them through the empty catch.
                    return new CropRect(MetadataHelper.GetMetaInfoIntValue(video.PttConfigurator,
                                                                           "DvdItem.MetaData.Video.CropLeft"),
                                        MetadataHelper.GetMetaInfoIntValue(video.PttConfigurator,
                                                                           "DvdItem.MetaData.Video.CropTop"),
                                        MetadataHelper.GetMetaInfoIntValue(video.PttConfigurator,
                                                                           "DvdItem.MetaData.Video.CropRight"),
                                        MetadataHelper.GetMetaInfoIntValue(video.PttConfigurator,
                                                                           "DvdItem.MetaData.Video.CropBottom"));
                }
            }
            catch { }
            // Fallback when no video stream is found or reading failed; for a PttDvdTitle the
            // container's own crop is used directly so the call does not dispatch back here.
            var dvdTitle = title as PttDvdTitle;
            return dvdTitle != null ? dvdTitle.GetContainerAutoDetectedCrop() : title.GetAutoDetectedCrop();
        }

        /// <summary>
        /// Exposes the base-class crop so the static method can reach it without calling the
        /// override, which would lead back into GetVideoAutoDetectedCrop.
        /// </summary>
        private CropRect GetContainerAutoDetectedCrop()
        {
            return base.GetAutoDetectedCrop();
        }
    }

    class PttDvdMenu : PttDvdTitle, IDvdMenu
    {
        public PttDvdMenu(INMTranscoderItemConfigurator configurator, PttItem parent, PttItem previous) :
            base(configurator, parent, previous)
        {
        }
    }

    class PttDvdMenuLanguage : PttDvdItem, IDvdMenuLanguageUnit
    {
        public PttDvdMenuLanguage(INMTranscoderItemConfigurator configurator, PttItem parent, PttItem previous) :
            base(configurator, parent, previous)
        {
        }

        public string Language
        {
            get { return "TODO: Fix me"; }
        }
    }
}
