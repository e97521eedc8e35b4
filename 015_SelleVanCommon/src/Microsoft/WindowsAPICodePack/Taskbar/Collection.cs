namespace Microsoft.WindowsAPICodePack.Taskbar
{
	/// <summary>
	/// Public choice of which built-in Jump List category to show. Its numbering differs from
	/// KnownDestinationCategory, where Frequent and Recent swap values, so convert by name rather
	/// than by casting: Recent is 1 here but 2 there.
	/// </summary>
	public enum JumpListKnownCategoryType
	{
		Neither,
		Recent,
		Frequent
	}
	// Stuff under this enum is internal due to Interop requirements.  Not for use externally

	enum KnownDestinationCategory
	{
		/// <summary>
		/// These numbers are handed to the shell unchanged and must stay 1 and 2. There is no zero
		/// member, so default(KnownDestinationCategory) names no category.
		/// </summary>
		Frequent = 1,
		Recent = 2,
	}

	/// <summary>
	/// Each member is a single bit so several can be OR-ed into one option word. For example,
	/// UseAppThumbnailWhenActive | UseAppPeekWhenActive is 0xA. None sets no bit.
	/// </summary>
	enum SetTabPropertiesOption
	{
		None = 0x0,
		UseAppThumbnailAlways = 0x1,
		UseAppThumbnailWhenActive = 0x2,
		UseAppPeekAlways = 0x4,
		UseAppPeekWhenActive = 0x8
	}

	/// <summary>
	/// Each value tells the shell what kind of data the accompanying pointer refers to, following
	/// the shell's SHARD numbering 1 to 7. Renumbering makes the shell read the pointer as the
	/// wrong type.
	/// </summary>
	enum ShellAddToRecentDocs
	{
		Pidl = 0x00000001,
		/// <summary>
		/// PathA expects an ANSI string and PathW a wide string, so the flag must agree with how
		/// the path is marshaled.
		/// </summary>
		PathA = 0x00000002,
		PathW = 0x00000003,
		AppIdInfo = 0x00000004,      // indicates the data type is a pointer to a SHARDAPPIDINFO structure
		AppIdInfoIdList = 0x00000005,// indicates the data type is a pointer to a SHARDAPPIDINFOIDLIST structure
		Link = 0x00000006,           // indicates the data type is a pointer to an IShellLink instance
		AppIdInfoLink = 0x00000007   // indicates the data type is a pointer to a SHARDAPPIDINFOLINK structure
	}

	/// <summary>
	/// Bit values, so both may be set at once (0x3).
	/// </summary>
	enum TaskbarActiveTabSetting
	{
		UseMdiThumbnail = 0x1,
		UseMdiLivePreview = 0x2
	}

	// Public API

	/// <summary>
	/// The state of the Taskbar Progress Bar.
	/// </summary>
	public enum TaskbarProgressBarState
	{
		/// <summary>
		/// Stops displaying progress and returns the button to its normal state.
		/// </summary>
		NoProgress = 0x0,
		/// <summary>
		/// The progress indicator does not grow in size, but cycles repeatedly 
		/// along the length of the taskbar button. This indicates activity without 
		/// specifying what proportion of the progress is complete. Progress is taking 
		/// place, but there is no prediction as to how long the operation will take.
		/// </summary>
		Indeterminate = 0x1,
		/// <summary>
		/// The progress indicator grows in size from left to right in proportion to 
		/// the estimated amount of the operation completed. This is a determinate 
		/// progress indicator; a prediction is being made as to the duration of the 
		/// operation.
		/// </summary>
		Normal = 0x2,
		/// <summary>
		/// The progress indicator turns red to show that an error has occurred in one 
		/// of the windows that is broadcasting progress. This is a determinate state. 
		/// If the progress indicator is in the indeterminate state, it switches to a 
		/// red determinate display of a generic percentage not indicative of actual 
		/// progress.
		/// </summary>
		Error = 0x4,
		/// <summary>
		/// The progress indicator turns yellow to show that progress is currently 
		/// stopped in one of the windows but can be resumed by the user. No error 
		/// condition exists and nothing is preventing the progress from continuing. 
		/// This is a determinate state. If the progress indicator is in the indeterminate 
		/// state, it switches to a yellow determinate display of a generic percentage 
		/// not indicative of actual progress.
		/// </summary>
		Paused = 0x8
	}

	// Internal Interop API

    enum TaskbarProgressBarStatus
    {
        /// <summary>
        /// Mirrors TaskbarProgressBarState value for value, so a public state can be cast straight
        /// to this type; change both together. Error and Paused are the bits 4 and 8, not the next
        /// numbers 3 and 4.
        /// </summary>
        NoProgress = 0x0,
        Indeterminate = 0x1,
        Normal = 0x2,
        Error = 0x4,
        Paused = 0x8
    }

    /// <summary>
    /// TabbedThumbnail is 0 and therefore the default value of this type.
    /// </summary>
    enum TaskbarProxyWindowType
    {
        TabbedThumbnail = 0x0,
        ThumbnailToolbar = 0x1
    }

    /// <summary>
    /// Describes a Thumbnail Toolbar button.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]

    struct ThumbButton
    {
        //constants for the event sink
        internal const int Clicked = 0x1800;

        /// <summary>
        /// A bitmask that specifies which members contain valid data or need to be updated.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
        internal ThumbButtonMask Mask;
        /// <summary>
        /// An application-defined identifier for the button.
        /// </summary>
        internal uint Id;
        /// <summary>
        /// The zero-based index within an image list of the image to display in 
        /// the button.
        /// </summary>
        internal uint Bitmap;
        /// <summary>
        /// An icon to display in the button. This value can be a handle to any 
        /// icon. This member is used if dwMask is set to THB_ICON.
        /// </summary>
        internal System.IntPtr Icon;
        /// <summary>
        /// The tooltip text for the button. ITaskbarList3::ThumbBarUpdateButtons 
        /// uses up to 259 characters of this text. This member is used if dwMask
        /// is set to THB_TOOLTIP.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 260)]
        internal string Tip;
        /// <summary>
        /// Can be one or more of the following values.  If zero, the default is to button 
        /// state is THBF_ENABLED | THBF_DISMISSONCLICK.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
        internal ThumbButtonOptions Flags;
    }

    /// <summary>
    /// Bit-field specifing which members have valid data or need to be updated.
    /// </summary>
    enum ThumbButtonMask
    {
        /// <summary>
        /// The iBitmap member contains an updated value of the bitmap, rather 
        /// than being ignored.
        /// </summary>
        Bitmap = 0x00000001,
        /// <summary>
        /// The hICon member contains an updated value of the icon, rather than 
        /// being ignored.
        /// </summary>
        Icon = 0x00000002,
        /// <summary>
        /// The szTip member contains an updated value of the thumbnail tooltip, 
        /// rather than being ignored. When set, this value overrides the button's 
        /// title attribute.
        /// </summary>
        Tooltip = 0x00000004,
        /// <summary>
        /// The dwFlags member contains valid data that needs to be applied to 
        /// the button. The dwFlags member's individual flags are not handled 
        /// in the same operation as other data. There are two ways to update 
        /// this data:
		/// <list type="table">
		/// <item>
		/// <term>Inner loop</term>
		/// <description>
		/// Change its passed instance of Thumb Button and set 
		/// THUmbButtonOptions.Flags.
		/// </description>
		/// </item>
		/// <item>
		/// <term>Outer loop</term>
		/// <description>
		/// THBF_DISABLED will overwrite any other dwFlags set. To change the 
		/// state of a button from its previous setting or to make mixed changes 
		/// to a dwFlags member, first change the Thumb Button instance and 
		/// dwFlags member instance and then update the Taskbar button from 
		/// the outter loop.  This is to permit the intentional and 
		/// intelligent use of the THBF_DISABLED flag to clear flags more 
		/// easily.
		/// </description>
		/// </item>
		/// </list>
        /// </summary>
        THB_FLAGS = 0x00000008
    }

    /// <summary>
    /// Defines current state of the Thumbnail Toolbar button.
    /// </summary>
    [System.Flags]
    enum ThumbButtonOptions
    {
        // Default value must be zero so that it works in the DWORD context
        // in DWM message.
        /// <summary>
        /// The button is enabled.
        /// </summary>
        Enabled = 0,
        /// <summary>
        /// The taskbar button is disabled. Its icon will be displayed in a 
        /// grayed-out state and it will not accept user input or produce 
        /// tooltips. 
        /// </summary>
        Disabled = 0x1,
        /// <summary>
        /// The taskbar button is dismissed when clicked. This flag is intended 
        /// for use with common controls such as a "Send" or "Read Mail" button 
        /// that causes the application's user interface to hide.
        /// </summary>
        DismissOnClick = 0x2,
        /// <summary>
        /// The toolbar button does not have a border.
        /// </summary>
        NoBackground = 0x4,
        /// <summary>
        /// The toolbar button is not shown. It is hidden from user view.
        /// </summary>
        Hidden = 0x8,
        /// <summary>
        /// Not used by WPF taskbar interop.
        /// The toolbar button will be enabled but not interactive; no pressed 
        /// animation or tooltip will be displayed.
        /// </summary>
        NonInteractive = 0x10
    }

    /// <summary>
    /// Represents the current alpha type of the thumbnail image
    /// </summary>
    public enum ThumbnailAlphaType
    {
        /// <summary>
        /// Unknown state
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Image has no alphachannel
        /// </summary>
        NoAlphaChannel = 1,
        /// <summary>
        /// Image has alphachannel
        /// </summary>
        HasAlphaChannel = 2
    }
}
