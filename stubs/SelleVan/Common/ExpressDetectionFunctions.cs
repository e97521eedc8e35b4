// Stand-in for the native core's step-wise detection and export calls the editor makes through AMCMethods.ExpressFunc
// (commercial/scene/beat detection, music and speech-audio export). The media-analysis engine is absent here: every call
// reports the work finished with nothing found, and exports report failure, so the dialogs close with an empty result.

using System.Collections.ObjectModel;
using SelleVan.Assets.Interface;

namespace SelleVan.Common
{
    public static class ExpressDetectionFunctions
    {
        /// <summary>
        /// One step of a commercial or scene detection. No engine: finished at once, no clips.
        /// </summary>
        public static Collection<ClipInfo> DoDetection(this IExpressFunctions express, ExtDetectionType type, ExMediaDetectionOperation operation,
            string filePath, int streamIndex, ClipInfo clipInfo, double combineOrMinLength, double sensitivity, ref double ratio, ref bool finished)
        {
            ratio = 0;
            finished = true;
            return new Collection<ClipInfo>();
        }

        /// <summary>
        /// The ranges the last commercial detection found: none without the engine.
        /// </summary>
        public static Collection<AdDetectionInfo> GetDetectionResult(this IExpressFunctions express, ExtDetectionType type)
        {
            return new Collection<AdDetectionInfo>();
        }

        /// <summary>
        /// One step of a beat detection. No engine: finished at once, no beats.
        /// </summary>
        public static Collection<ClipInfo> DoBeatDetection(this IExpressFunctions express, ExMediaDetectionOperation operation, string filePath,
            int streamIndex, ClipInfo clipInfo, double sensitivity, ref double progress, ref bool finished)
        {
            progress = 0;
            finished = true;
            return new Collection<ClipInfo>();
        }

        /// <summary>
        /// One step of exporting the chosen music clips to <paramref name="path"/>. No engine: nothing is written, false.
        /// </summary>
        public static bool ExportMusic(this IExpressFunctions express, string audioType, ExMediaDetectionOperation operation, string path,
            Collection<ClipInfo> clips, ref double ratio, ref bool finished)
        {
            ratio = 0;
            finished = true;
            return false;
        }

        /// <summary>
        /// One step of exporting the timeline's speech audio to <paramref name="audioPath"/>. No engine: nothing is written, false.
        /// </summary>
        public static bool ExportSpeechAudio(this IExpressFunctions express, string audioPath, ExMediaDetectionOperation operation,
            ref double progress, ref bool done)
        {
            progress = 0;
            done = true;
            return false;
        }
    }
}
