using System;
using System.Collections.ObjectModel;

namespace SelleVan.Common
{
    /// <summary>
    /// Beat detection operations.
    /// </summary>
    public enum ExBeatDetectionOperation
    {
        /// <summary>
        /// Start beat detection
        /// </summary>
        Start,

        /// <summary>
        /// Abort beat detection
        /// </summary>
        Abort,

        /// <summary>
        /// Check whether beat detection is ready
        /// </summary>
        Check
    }

    /// <summary>
    /// Sequential layout with CharSet.Unicode: name is marshaled as a UTF-16 string pointer and
    /// position as a 64-bit integer. Field order is the native layout, so fields must not be
    /// reordered.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct ExChapter
    {
        public string name;

        public long position;
    }

    /// <summary>
    /// Field order and types form the native layout. chapters is a raw IntPtr, so the marshaler
    /// neither copies nor frees chapter data; whoever fills it keeps that memory valid while the
    /// struct is in use.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct ExEditingInfo
    {
        public int titleId;

        public string neeStream;

        public string nvStream;

        /// <summary>
        /// Don't care after updated the ExChapter
        /// </summary>
        public IntPtr chapters;

        public int chapterNum;

        /// <summary>
        /// Embedded by value, so the fields of ExOptions become part of this struct's layout.
        /// </summary>
        public ExOptions options;
    }

    /// <summary>
    /// use to identify different device type.
    /// </summary>
    public enum ExEllemexDeviceType
    {
        /// <summary>
        /// Import Device
        /// </summary>
        Import = 0,

        /// <summary>
        /// VR Device
        /// </summary>
        VR = 1,//13054

        /// <summary>
        /// Capture Device (including HDD)
        /// </summary>
        Capture = 2,
        // Members the callers use: the disc readers the AVCHD import lists (by either name, as the
        // start page's disc id indexes the one list in the other) are import devices, the disc
        // recorders for editable DVD (by either name) are VR devices.
        AmCmExEllemexDeviceCDR = Import,
        PATH_Hardware_DVD = VR,
        Reader = Import,
        Recorder = VR,
    }

    /// <summary>
    /// Every option is a 32-bit int so the layout is fixed. Enum values must be cast explicitly
    /// when filling it.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct ExOptions
    {
        /// <summary>
        /// The Unicode note holds because of CharSet.Unicode on the struct; changing CharSet
        /// changes how this string is marshaled.
        /// </summary>
        public string MovieName; // Unicode

        public int MovieType; // Options::MovieType

        public int Resolution; // Options::Resolution

        public int FrameRate; // Options::FrameRate

        public int VideoMode; // Options::FrameStruct

        public int AspectRatio; // Options::AspectRatio

        public int SampleRate; // Options::SamplingRate

        public int AudioFormat; // Options::AudioFormat
    }

    /// <summary>
    /// No explicit values; Scene is 0 and the default.
    /// </summary>
    public enum ExtDetectionType
    {
        Scene,

        Music,

        Commercial,

        Beat,
        // Names the detections use for the kinds above (the core reads the numbers above).
        SceneDetect = Scene,
        extdtSceneDetect = Scene,
        ScSongDetect = Music,
        CommericalDetect = Commercial,
        // A detection of its own.
        ExtDetectionTypeAssetSpotter = 5,
    };

    /// <summary>
    /// Each format is its own bit so values can be OR-ed. For example, InterlaceTopFirst |
    /// InterlaceBottomFirst is 6. None (0) means no format is set.
    /// </summary>
    [Flags]
    public enum ExtSampleFormat
    {
        None = 0,

        Progressive = 1,

        InterlaceTopFirst = 2,

        InterlaceBottomFirst = 4,
    }

    /// <summary>
    /// NV/Nova interface
    /// </summary>
    public interface IExpressFunctions
    {
        /// <summary>
        /// detection
        /// </summary>
        /// <param name="type"></param>
        /// <param name="filePath"></param>
        /// <param name="itemInfo"></param>
        /// <returns></returns>
        Collection<ClipInfo> DoMediaDetection(ExtDetectionType type, string filePath, ClipInfo itemInfo, ref bool isUseTransitions, int streamIndex = -1, bool silenceMode = false);

        /// <summary>
        /// Cancel detection
        /// </summary>
        /// <param name="type"></param>
        void CancelDetection(ExtDetectionType type);

        /// <summary>
        /// imports files. Currently only supports importType="Files".
        /// </summary>
        /// <param name="importType"></param>
        /// <returns></returns>
        Collection<ImportFileInfo> ImportFromSources(string importType);

        /// <summary>
        /// Checks if SelleVan is importing power point file. Returns true if yes
        /// </summary>
        /// <returns></returns>
        bool IsImportingPPT();

        Collection<DeviceInfo> GetDeviceNameList(ExEllemexDeviceType type,string importType);

        /// <summary>
        /// NVAdapter has a problem when handling the project which contains the missing file.
        /// If the project contains any missing file, the project won't be loaded until the missing file is added.
        /// NV interface, open file dialog for the missing file. return the new file name.
        /// </summary>
        /// <param name="fullName">the missing file name</param>
        void OnMissingFile(ref string fullName, ref bool isLoaded);

        /// <summary>
        /// Obtain the media info of the specified file
        /// </summary>
        /// <param name="fileName">the file name</param>
        /// <returns></returns>
        ExtMediaInfo GetMediaInfo(string fileName);

        /// <summary>
        /// obtains the current title information
        /// </summary>
        TitleLoadInfo GetTitleInfo();
        
        /// <summary>
        /// Set title information
        /// </summary>
        /// <param name="info">title information</param>
        /// <param name="quiet">true: Don't display any progress window.</param>
        void SetTitleInfo(TitleLoadInfo info, bool quiet = false);

        /// <summary>
        /// Notification only; it takes and returns nothing.
        /// </summary>
        void OnEditingUndoChanged();

        /// <summary>
        /// Save or SaveAs
        /// </summary>
        /// <param name="bSaveAs"></param>
        void SaveProject(bool bSaveAs);

        Collection<string> GetCaptureFiles();

        Collection<string> GetContentPageFiles();

        /// <summary>
        /// this fuction will help to check whether a project could be exported to export movie file, burn and export image
        /// and fullfilled all the requirements
        /// </summary>
        /// <param name="docTypeID">the doc type to be checked</param>
        /// <param name="global">true: stands for as a whole, the whole project is to export all assets
        ///                      false: stands for only a asset</param>
        /// <param name="displayError">true: need to display error message</param>
        /// <returns>true: stands for  a doc has fullfill the requirement; false: false:</returns>
        bool CheckDocTypePermission(int docTypeID, bool global, bool displayError,bool importVideoToHD,bool checkRecorder,bool adverConsume);

        /// <summary>
        /// pageType is a raw int, not an enum, so nothing checks it at compile time.
        /// </summary>
        Collection<MenuStatusInfo> UpdateExpressButtonStatus(int pageType);

        /// <summary>
        /// Begin to analyze beat.
        /// </summary>
        /// <param name="type">The type of operation.</param>
        /// <param name="filePath">file name</param>
        /// <param name="iStreamIndex">which stream of the media file.</param>
        /// <param name="itemInfo">the global information. include music clip/music bg/Movie</param>
        /// <param name="sensitivity">the sensitivity of beat</param>
        /// <param name="progress">It is updated in the function.</param>
        /// <param name="finish">When the detection is finished, it is true, else it is false. It is updates in the function.</param>
        /// <returns></returns>
        Collection<ClipInfo> DoBeatDetection(ExBeatDetectionOperation type, string filePath, int iStreamIndex, ClipInfo itemInfo, double sensitivity, ref double progress, ref bool finish);
    }

    /// <summary>
    /// The full screen mode enumeration
    /// </summary>
    public enum FullScreenMode
    {
        /// <summary>
        /// FullScreen: Show in primary screen
        /// </summary>
        FullScreenNormal = 0x01,

        /// <summary>
        /// FullScreen: Show int other screens
        /// </summary>
        FullScreenExtend = 0x02
    }
}
