/*
 * Every public method follows one path: GetFunction turns the matching IExpressInterface field
 * into a delegate, bool arguments become 1 or 0, the delegate runs, and nonzero results and ref
 * values are turned back into bools. Any returned count and array pointer are read into a new
 * managed Collection; the arrays stay the core's and are only read, never freed here. The table is
 * reached through m_expressInterface on each call, and no delegate is cached between calls.
 */
using SelleVan.Common;
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

/// <summary>
/// The native half of ExpressProxy: each IExpressFunctions call goes to the matching entry of the
/// core's IExpressInterface. With no interface (or no entry) a call does nothing and answers the
/// failure value: an empty list, false, or null.
/// </summary>
public partial class ExpressProxy
{
    #region native signatures
    /// <summary>
    /// These signatures must match the core's parameter order and widths exactly, because
    /// GetDelegateForFunctionPointer builds the native call from them; LPWStr passes each string as
    /// null-terminated UTF-16, ref int carries a flag both ways, and out IntPtr receives the core's
    /// array.
    /// </summary>
    private delegate int DoMediaDetectionFunc(int type, [MarshalAs(UnmanagedType.LPWStr)] string filePath, long startTime, long duration,
        ref int isUseTransitions, int streamIndex, int silenceMode, out IntPtr clips);

    private delegate void CancelDetectionFunc(int type);

    private delegate int ImportFromSourcesFunc([MarshalAs(UnmanagedType.LPWStr)] string importType, out IntPtr files);

    private delegate int IsImportingPPTFunc();

    private delegate int GetDeviceNameListFunc(int type, [MarshalAs(UnmanagedType.LPWStr)] string importType, out IntPtr devices);

    private delegate void OnMissingFileFunc([MarshalAs(UnmanagedType.LPWStr)] string fullName, out IntPtr newName, ref int isLoaded);

    private delegate int GetMediaInfoFunc([MarshalAs(UnmanagedType.LPWStr)] string fileName);

    private delegate int GetTitleInfoFunc(out int titleId, out IntPtr options, out IntPtr stream, out int length);

    private delegate void SetTitleInfoFunc(int titleId, IntPtr options, IntPtr stream, int length, int quiet);

    private delegate void NotifyFunc();

    private delegate void SaveProjectFunc(int saveAs);

    private delegate int GetFilesFunc(out IntPtr files);

    private delegate int CheckDocTypePermissionFunc(int docTypeID, int global, int displayError, int importVideoToHD, int checkRecorder, int adverConsume);

    private delegate int UpdateExpressButtonStatusFunc(int pageType, out IntPtr items);

    /// <summary>
    /// Unlike DoMediaDetectionFunc, the stream index comes before the start time and duration, and
    /// DoBeatDetection passes its arguments in this order.
    /// </summary>
    private delegate int DoBeatDetectionFunc(int type, [MarshalAs(UnmanagedType.LPWStr)] string filePath, int streamIndex, long startTime, long duration,
        double sensitivity, ref double progress, ref int finish, out IntPtr clips);
    #endregion

    #region IExpressFunctions
    public Collection<ClipInfo> DoMediaDetection(ExtDetectionType type, string filePath, ClipInfo itemInfo, ref bool isUseTransitions, int streamIndex = -1, bool silenceMode = false)
    {
        // The entry is looked up on every call, so the delegate always comes from the table as it
        // is now.
        DoMediaDetectionFunc func = GetFunction<DoMediaDetectionFunc>(e => e.DoMediaDetection);
        if (func == null)
        {
            return new Collection<ClipInfo>();
        }

        // The core takes flags as int, so true goes in as 1 and any nonzero value that comes back
        // reads as true.
        int useTransitions = isUseTransitions ? 1 : 0;
        IntPtr clips;
        // A null itemInfo sends 0 for both the start and the duration.
        int count = func((int)type, filePath, itemInfo != null ? itemInfo.StartTime : 0, itemInfo != null ? itemInfo.Duration : 0,
            ref useTransitions, streamIndex, silenceMode ? 1 : 0, out clips);
        isUseTransitions = useTransitions != 0;
        // The returned count drives ReadClips; a zero or negative count, or a zero pointer, gives
        // an empty list.
        return ReadClips(clips, count);
    }

    public void CancelDetection(ExtDetectionType type)
    {
        CancelDetectionFunc func = GetFunction<CancelDetectionFunc>(e => e.CancelDetection);
        if (func != null)
        {
            func((int)type);
        }
    }

    public Collection<ImportFileInfo> ImportFromSources(string importType)
    {
        Collection<ImportFileInfo> result = new Collection<ImportFileInfo>();
        ImportFromSourcesFunc func = GetFunction<ImportFromSourcesFunc>(e => e.ImportFromSources);
        if (func != null)
        {
            IntPtr files;
            int count = func(importType, out files);
            foreach (string file in ReadStrings(files, count))
            {
                result.Add(new ImportFileInfo() { FileName = file });
            }
        }
        return result;
    }

    public bool IsImportingPPT()
    {
        IsImportingPPTFunc func = GetFunction<IsImportingPPTFunc>(e => e.IsImportingPPT);
        // The && keeps a missing entry from being called and makes the answer false.
        return func != null && func() != 0;
    }

    public Collection<DeviceInfo> GetDeviceNameList(ExEllemexDeviceType type, string importType)
    {
        Collection<DeviceInfo> result = new Collection<DeviceInfo>();
        GetDeviceNameListFunc func = GetFunction<GetDeviceNameListFunc>(e => e.GetDeviceNameList);
        if (func != null)
        {
            IntPtr devices;
            int count = func((int)type, importType, out devices);
            // Each native entry is { wchar_t letter; wchar_t* name; }, the name aligned to a pointer.
            for (int i = 0; devices != IntPtr.Zero && i < count; i++)
            {
                // Entries are two pointers wide: with 8-byte pointers, entry 2 starts at offset 32
                // with its name pointer at 40; with 4-byte pointers the same entry starts at 16
                // and its name pointer sits at 20.
                IntPtr device = devices + i * 2 * IntPtr.Size;
                result.Add(new DeviceInfo()
                {
                    DriveLetter = (char)Marshal.ReadInt16(device),
                    DeviceName = Marshal.PtrToStringUni(Marshal.ReadIntPtr(device, IntPtr.Size))
                });
            }
        }
        return result;
    }

    public void OnMissingFile(ref string fullName, ref bool isLoaded)
    {
        OnMissingFileFunc func = GetFunction<OnMissingFileFunc>(e => e.OnMissingFile);
        if (func == null)
        {
            return;
        }

        IntPtr newName;
        int loaded = isLoaded ? 1 : 0;
        func(fullName, out newName, ref loaded);
        // A zero pointer means no new name, so fullName keeps the value passed in; otherwise the
        // core's text is copied into a managed string.
        if (newName != IntPtr.Zero)
        {
            fullName = Marshal.PtrToStringUni(newName);
        }
        isLoaded = loaded != 0;
    }

    public ExtMediaInfo GetMediaInfo(string fileName)
    {
        GetMediaInfoFunc func = GetFunction<GetMediaInfoFunc>(e => e.GetMediaInfo);
        // Only the zero or nonzero answer is used; the result carries just the file name.
        if (func == null || func(fileName) == 0)
        {
            return null;
        }
        return new ExtMediaInfo() { FileName = fileName };
    }

    public unsafe TitleLoadInfo GetTitleInfo()
    {
        GetTitleInfoFunc func = GetFunction<GetTitleInfoFunc>(e => e.GetTitleInfo);
        if (func == null)
        {
            return null;
        }

        int titleId;
        IntPtr options;
        IntPtr stream;
        int length;
        // A zero return means there is no editing title, and the out values are not read.
        if (func(out titleId, out options, out stream, out length) == 0)
        {
            return null;
        }

        TitleLoadInfo info = new TitleLoadInfo();
        info.TitleId = titleId;
        // A zero options pointer leaves Options null; otherwise TransEditingOptions reads the
        // core's EditingOptions into a new TitleOptions.
        if (options != IntPtr.Zero)
        {
            info.Options = new TitleOptions();
            InteropHelper.TransEditingOptions((EditingOptions*)options, info.Options);
        }
        if (stream != IntPtr.Zero && length > 0)
        {
            // The stream is copied into a managed array of exactly length bytes, so the result
            // does not point into the core's buffer; a zero pointer or a length of 0 or less
            // leaves NVStream null.
            info.NVStream = new byte[length];
            Marshal.Copy(stream, info.NVStream, 0, length);
        }
        return info;
    }

    public unsafe void SetTitleInfo(TitleLoadInfo info, bool quiet = false)
    {
        SetTitleInfoFunc func = GetFunction<SetTitleInfoFunc>(e => e.SetTitleInfo);
        if (func == null || info == null)
        {
            return;
        }

        // The options live on this method's stack and are passed by address, so the pointer is
        // valid only during the call below.
        EditingOptions options = new EditingOptions();
        InteropHelper.TransTimelineOptions(info.Options, &options);
        try
        {
            // Fixing a null or empty array yields a null pointer, and the length argument is then
            // 0.
            fixed (byte* stream = info.NVStream)
            {
                // When info.Options is null the core gets IntPtr.Zero instead of the filled-in
                // stack struct.
                func(info.TitleId, info.Options != null ? (IntPtr)(&options) : IntPtr.Zero, (IntPtr)stream,
                    info.NVStream != null ? info.NVStream.Length : 0, quiet ? 1 : 0);
            }
        }
        finally
        {
            // The finally releases any heap buffer MovieName holds, even if the native call
            // throws; FreeString frees only when Capacity is 8 or more, so a short inline name
            // frees nothing.
            InteropHelper.FreeString(&options.MovieName);
        }
    }

    public void OnEditingUndoChanged()
    {
        NotifyFunc func = GetFunction<NotifyFunc>(e => e.OnEditingUndoChanged);
        if (func != null)
        {
            func();
        }
    }

    public void SaveProject(bool bSaveAs)
    {
        SaveProjectFunc func = GetFunction<SaveProjectFunc>(e => e.SaveProject);
        if (func != null)
        {
            func(bSaveAs ? 1 : 0);
        }
    }

    public Collection<string> GetCaptureFiles()
    {
        // Both file lists share GetFilesFunc and GetFiles; only the table entry differs.
        return GetFiles(GetFunction<GetFilesFunc>(e => e.GetCaptureFiles));
    }

    public Collection<string> GetContentPageFiles()
    {
        return GetFiles(GetFunction<GetFilesFunc>(e => e.GetContentPageFiles));
    }

    public bool CheckDocTypePermission(int docTypeID, bool global, bool displayError, bool importVideoToHD, bool checkRecorder, bool adverConsume)
    {
        CheckDocTypePermissionFunc func = GetFunction<CheckDocTypePermissionFunc>(e => e.CheckDocTypePermission);
        // Each bool goes in as 1 or 0; a missing entry answers false without a call.
        return func != null && func(docTypeID, global ? 1 : 0, displayError ? 1 : 0, importVideoToHD ? 1 : 0,
            checkRecorder ? 1 : 0, adverConsume ? 1 : 0) != 0;
    }

    public Collection<MenuStatusInfo> UpdateExpressButtonStatus(int pageType)
    {
        Collection<MenuStatusInfo> result = new Collection<MenuStatusInfo>();
        UpdateExpressButtonStatusFunc func = GetFunction<UpdateExpressButtonStatusFunc>(e => e.UpdateExpressButtonStatus);
        if (func != null)
        {
            IntPtr items;
            int count = func(pageType, out items);
            // Each native entry is { int id; int enable; }.
            for (int i = 0; items != IntPtr.Zero && i < count; i++)
            {
                result.Add(new MenuStatusInfo()
                {
                    ID = (MenuItemID)Marshal.ReadInt32(items, i * 8),
                    Enable = Marshal.ReadInt32(items, i * 8 + 4) != 0
                });
            }
        }
        return result;
    }

    public Collection<ClipInfo> DoBeatDetection(ExBeatDetectionOperation type, string filePath, int iStreamIndex, ClipInfo itemInfo, double sensitivity, ref double progress, ref bool finish)
    {
        DoBeatDetectionFunc func = GetFunction<DoBeatDetectionFunc>(e => e.DoBeatDetection);
        if (func == null)
        {
            return new Collection<ClipInfo>();
        }

        // Both progress and finish go in and come back; progress is a double and passes by ref
        // directly, while finish goes through an int.
        int finished = finish ? 1 : 0;
        IntPtr clips;
        int count = func((int)type, filePath, iStreamIndex, itemInfo != null ? itemInfo.StartTime : 0, itemInfo != null ? itemInfo.Duration : 0,
            sensitivity, ref progress, ref finished, out clips);
        finish = finished != 0;
        return ReadClips(clips, count);
    }
    #endregion

    #region private methods
    /// <summary>
    /// The entry the core offers for a call, or null when there is no core or no such entry.
    /// </summary>
    private unsafe T GetFunction<T>(System.Func<IExpressInterface, IntPtr> entry) where T : class
    {
        // With no table every caller gets null and takes its failure branch.
        if (m_expressInterface == null)
        {
            return null;
        }

        // The pointer is dereferenced on each call, so the selector reads the table's current
        // contents.
        IntPtr pointer = entry(*m_expressInterface);
        // A zero field means the core offers no such call. The cast goes through object because
        // the compiler has no direct conversion from Delegate to a T that is constrained only to
        // class.
        return pointer == IntPtr.Zero ? null : (T)(object)Marshal.GetDelegateForFunctionPointer(pointer, typeof(T));
    }

    private static Collection<string> GetFiles(GetFilesFunc func)
    {
        if (func == null)
        {
            return new Collection<string>();
        }

        IntPtr files;
        int count = func(out files);
        return ReadStrings(files, count);
    }

    /// <summary>
    /// Reads the core's array of wchar_t*.
    /// </summary>
    private static Collection<string> ReadStrings(IntPtr items, int count)
    {
        Collection<string> result = new Collection<string>();
        // The zero-pointer test sits in the loop condition, so a null array with a positive count
        // gives an empty list instead of a read at address 0.
        for (int i = 0; items != IntPtr.Zero && i < count; i++)
        {
            // Each slot is one pointer wide; with 8-byte pointers, string 2 is read from offset
            // 16.
            result.Add(Marshal.PtrToStringUni(Marshal.ReadIntPtr(items, i * IntPtr.Size)));
        }
        return result;
    }

    /// <summary>
    /// Reads the core's array of { __int64 start; __int64 duration; }.
    /// </summary>
    private static Collection<ClipInfo> ReadClips(IntPtr items, int count)
    {
        Collection<ClipInfo> result = new Collection<ClipInfo>();
        for (int i = 0; items != IntPtr.Zero && i < count; i++)
        {
            result.Add(new ClipInfo()
            {
                StartTime = Marshal.ReadInt64(items, i * 16),
                Duration = Marshal.ReadInt64(items, i * 16 + 8)
            });
        }
        return result;
    }
    #endregion
}
