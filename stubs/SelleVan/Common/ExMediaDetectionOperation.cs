// Stand-in for the native core's detection/export step codes (scene, commercial, beat detection, music and speech export): which step a call asks for.

namespace SelleVan.Common
{
    public enum ExMediaDetectionOperation
    {
        ExMediaDetectionReset,
        ExMediaDetectionStart,
        ExMediaDetectionDoWork,
        ExMediaDetectionStop,
        EXTR_StartChanel,
        EXTR_OngoingChanel,
        EXTR_AbortChanel,
        Do_Detection,
        Do_Cancel,
        Get_Progress,
        Start,
        Run,
        End,
        Cancel,
    }
}
