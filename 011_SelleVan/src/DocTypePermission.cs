using SelleVan.Common;

namespace SelleVan
{
    /// <summary>
    /// Asks the core whether a disc or movie project of each kind fulfils the requirements to be
    /// made and exported (CheckDocTypePermission); the callers ask the licence separately.
    /// </summary>
    public static class DocTypePermission
    {
        public static bool IsDVDVideoEnabled()
        {
            return Check(ProjectType.Type_DVDVideo, false, false);
        }

        /// <summary>
        /// Editable DVD (DVD-VR) also needs a recorder.
        /// </summary>
        public static bool IsDVDVREnabled()
        {
            return Check(ProjectType.Type_DVDPVRVideo, false, true);
        }

        public static bool IsMiniDVDEnabled()
        {
            return Check(ProjectType.Type_MiniDVD, false, false);
        }

        public static bool IsAVCHDEnabled()
        {
            return Check(ProjectType.Type_AVCHD, false, false);
        }

        /// <summary>
        /// Importing from AVCHD brings the video to the hard disk.
        /// </summary>
        public static bool IsImportAVCHDEnabled()
        {
            return Check(ProjectType.Type_AVCHD, true, false);
        }

        public static bool IsBluRayEnabled()
        {
            return Check(ProjectType.Type_BDMV, false, false);
        }

        public static bool IsMovieEnabled()
        {
            return Check(ProjectType.Type_Movie, false, false);
        }

        private static bool Check(ProjectType docType, bool importVideoToHD, bool checkRecorder)
        {
            return AMCMethods.ExpressFunc.CheckDocTypePermission((int)docType, true, false, importVideoToHD, checkRecorder, false);
        }
    }
}
