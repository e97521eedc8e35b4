using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// The native core's table of entry points that it hands to the bridge by pointer: one native
/// function pointer per call the managed side makes into the core (IntPtr.Zero where the core
/// offers none). Strings are null-terminated UTF-16; lists come back as a count and a pointer to
/// the core's own array, which stays the core's and is only read.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
[NativeCppClass]
public struct IExpressInterface
{
    #region media hub notifications
    /// <summary>void (): the media hub closed.</summary>
    public IntPtr OnMiniHubClose;

    /// <summary>void (int count, wchar_t** files): the media hub added files.</summary>
    public IntPtr OnMiniHubFilesAdd;
    #endregion

    #region IExpressFunctions
    /// <summary>int (int type, wchar_t* file, __int64 start, __int64 duration, int* useTransitions, int stream, int silence, ClipInfo** clips): clip count.</summary>
    public IntPtr DoMediaDetection;

    /// <summary>void (int type).</summary>
    public IntPtr CancelDetection;

    /// <summary>int (wchar_t* importType, wchar_t*** files): file count.</summary>
    public IntPtr ImportFromSources;

    /// <summary>int (): nonzero while a PowerPoint file is being imported.</summary>
    public IntPtr IsImportingPPT;

    /// <summary>int (int deviceType, wchar_t* importType, DeviceInfo** devices): device count; DeviceInfo is { wchar_t letter; wchar_t* name; }.</summary>
    public IntPtr GetDeviceNameList;

    /// <summary>void (wchar_t* file, wchar_t** newFile, int* isLoaded): newFile stays null when the user chose none.</summary>
    public IntPtr OnMissingFile;

    /// <summary>int (wchar_t* file): nonzero when the core can read the file's media info.</summary>
    public IntPtr GetMediaInfo;

    /// <summary>int (int* titleId, EditingOptions** options, unsigned char** stream, int* length): nonzero when there is an editing title.</summary>
    public IntPtr GetTitleInfo;

    /// <summary>void (int titleId, EditingOptions* options, unsigned char* stream, int length, int quiet).</summary>
    public IntPtr SetTitleInfo;

    /// <summary>void ().</summary>
    public IntPtr OnEditingUndoChanged;

    /// <summary>void (int saveAs).</summary>
    public IntPtr SaveProject;

    /// <summary>int (wchar_t*** files): file count.</summary>
    public IntPtr GetCaptureFiles;

    /// <summary>int (wchar_t*** files): file count.</summary>
    public IntPtr GetContentPageFiles;

    /// <summary>int (int docType, int global, int displayError, int importVideoToHD, int checkRecorder, int adverConsume): nonzero when permitted.</summary>
    public IntPtr CheckDocTypePermission;

    /// <summary>int (int pageType, MenuStatusInfo** items): item count; MenuStatusInfo is { int id; int enable; }.</summary>
    public IntPtr UpdateExpressButtonStatus;

    /// <summary>int (int operation, wchar_t* file, int stream, __int64 start, __int64 duration, double sensitivity, double* progress, int* finish, ClipInfo** clips): clip count.</summary>
    public IntPtr DoBeatDetection;
    #endregion
}
