using SelleVan.EditingUI;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The native half of InteropHelper: strings written into the core's std::wstring, and the media
/// hub's events passed on to the core through _miniHubProxyNotify (nothing is passed on while the
/// core has handed in no interface).
/// </summary>
public partial class InteropHelper
{
    #region native signatures
    private delegate void NotifyMiniHubCloseFunc();

    private delegate void NotifyMiniHubFilesAddFunc(int count, IntPtr files);
    #endregion

    #region internal methods
    /// <summary>
    /// Writes text into a std::wstring the way TransEditingOptions reads it back: fewer than 8
    /// characters sit inline at the string's own address, longer text goes to a new heap buffer
    /// (Capacity then equals the length). Both are null-terminated; null writes an empty string.
    /// The string must not own a heap buffer yet; release the one written here with FreeString.
    /// </summary>
    internal unsafe static void MarshalString(string text, std.StdString* target)
    {
        if (text == null)
        {
            text = string.Empty;
        }

        char* chars;
        if (text.Length < std.StdString.InlineLength)
        {
            chars = (char*)target;
            target->Capacity = std.StdString.InlineLength - 1;
        }
        else
        {
            chars = (char*)Marshal.AllocHGlobal((text.Length + 1) * sizeof(char));
            target->Data = chars;
            target->Capacity = text.Length;
        }

        for (int i = 0; i < text.Length; i++)
        {
            chars[i] = text[i];
        }
        chars[text.Length] = '\0';
        target->Size = text.Length;
    }

    /// <summary>
    /// Releases the heap buffer MarshalString gave a long string and leaves the string empty.
    /// </summary>
    internal unsafe static void FreeString(std.StdString* target)
    {
        if (target->Capacity >= std.StdString.InlineLength)
        {
            Marshal.FreeHGlobal((IntPtr)target->Data);
        }
        target->Data = null;
        target->Size = 0;
        target->Capacity = std.StdString.InlineLength - 1;
    }
    #endregion

    #region event handlers
    private unsafe static void OnNotifyMiniHubClose(object sender, EventArgs e)
    {
        if (_miniHubProxyNotify == null || _miniHubProxyNotify->OnMiniHubClose == IntPtr.Zero)
        {
            return;
        }

        NotifyMiniHubCloseFunc notify = (NotifyMiniHubCloseFunc)Marshal.GetDelegateForFunctionPointer(
            _miniHubProxyNotify->OnMiniHubClose, typeof(NotifyMiniHubCloseFunc));
        notify();
    }

    private unsafe static void OnNotifyMiniHubFilesAdd(object sender, MiniHubFilesAddedEventArgs e)
    {
        if (_miniHubProxyNotify == null || _miniHubProxyNotify->OnMiniHubFilesAdd == IntPtr.Zero || e == null || e.Files == null)
        {
            return;
        }

        NotifyMiniHubFilesAddFunc notify = (NotifyMiniHubFilesAddFunc)Marshal.GetDelegateForFunctionPointer(
            _miniHubProxyNotify->OnMiniHubFilesAdd, typeof(NotifyMiniHubFilesAddFunc));

        // The core gets an array of wchar_t* that lives for the call only.
        int count = e.Files.Count;
        IntPtr files = Marshal.AllocHGlobal(Math.Max(count, 1) * IntPtr.Size);
        try
        {
            for (int i = 0; i < count; i++)
            {
                Marshal.WriteIntPtr(files, i * IntPtr.Size, Marshal.StringToHGlobalUni(e.Files[i]));
            }
            notify(count, files);
        }
        finally
        {
            for (int i = 0; i < count; i++)
            {
                Marshal.FreeHGlobal(Marshal.ReadIntPtr(files, i * IntPtr.Size));
            }
            Marshal.FreeHGlobal(files);
        }
    }
    #endregion
}
