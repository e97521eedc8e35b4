namespace SelleVan
{
    /// <summary>
    /// 道具栏上的按钮ID类型定义
    /// </summary>
    public enum ToolBarButtonId
    {
        Undo,
        Redo,
        Back,
        Next,
        Save,
        SaveAs,
        Burn,
        Write,
        Abort,
        Export,
        StartExport,
        DiscFormat,
    }

    /// <summary>
    /// 页面ID的类型定义
    /// </summary>
    public enum PageId
    {
        /// <summary>
        /// Default value, used when no page is selected.
        /// </summary>
        None,
        StartPage,
        CaptureToHDPage,
        CaptureToMediaPage,
        ContentPage,
        AVChaptersPage,
        StillPictureGroupPage,
        PreviewPage,
        RecordSetupPage,
        RecordPage,
        EditingPage,
        PVRChaptersPage,
        ExportPage,
        EditMVRVideoPage,
        EditBDAVVideoPage,
        PlaylistsPage,
        EditPlaylistPage,
        MVRChaptersPage,
        VirtualContentPage,
        BDAVChaptersPage,
        MenuAuthoringPage,
    }

    /// <summary>
    /// 开始页面的类型定义
    /// </summary>
    public enum StartPageType
    {
        /// <summary>
        /// 普通情况，无继续菜单
        /// </summary>
        NormalMenu,

        /// <summary>
        /// 继续硬盘保存
        /// </summary>
        CaptureToHardDiscContinueMenu,

        /// <summary>
        /// 继续编辑
        /// </summary>
        EditContinueMenu,

        /// <summary>
        /// 继续刻盘
        /// </summary>
        BurnContinueMenu,

        /// <summary>
        /// 直接保存到光盘
        /// </summary>
        RecordToDiscContinueMenu,
    }

    /// <summary>
    ///  MakeMovie窗口模式类型定义
    /// </summary>
    public enum MakeMovieType
    {
        /// <summary>
        /// 处理新视频
        /// </summary>
        NormalMakeMovie,

        /// <summary>
        /// 处理导入视频
        /// </summary>
        EditMakeMovie,

        /// <summary>
        /// Has no summary like the other two members; its use is defined by the code that reads it.
        /// </summary>
        NewMakeMovie,
    }

    /// <summary>
    /// 碟片格式 ComboBoxItem Tag值
    /// </summary>
    public enum DiscFormatDlgType
    {
        /// <summary>
        /// Format chosen for a new project.
        /// </summary>
        NewProject,
        /// <summary>
        /// Format changed for an existing project.
        /// </summary>
        SwitchDiscFormat,
    }
}
