namespace SelleVan.Common
{
     /// <summary>
     /// all command id to mainPresenter object
     /// </summary>
    public enum AMCCommandId
    {
        /// <summary>
        /// main window loaded
        /// </summary>
        MainWndLoaded,

        /// <summary>
        /// Members have no explicit values, so each number is its declaration position:
        /// MainWndLoaded 0, HostWndLoaded 1, HostWndUnLoaded 2. Inserting a member shifts every
        /// later number, so append new commands at the end if any number is stored or compared.
        /// </summary>
        HostWndLoaded,

        HostWndUnLoaded,

        /// <summary>
        /// starting project
        /// </summary>
        StartProject,

        /// <summary>
        /// starting movie project
        /// </summary>
        StartMovieProject,

        /// <summary>
        /// preparing export
        /// </summary>
        PrepareExport,

        StartExport,
        AbortExport,
        
        /// <summary>
        /// Can exit
        /// </summary>
        CanExit,

        ConfirmEndSession,

        /// <summary>
        /// Undo
        /// </summary>
        Undo,

        /// <summary>
        /// Redo
        /// </summary>
        Redo,

        /// <summary>
        /// Open NV Project
        /// </summary>
        OpenProject_NV,

        /// <summary>
        /// Open Image Project
        /// </summary>
        OpenProject_Image,

        /// <summary>
        /// Open WinLiveMovieMaker Project;
        /// </summary>
        OpenProject_WLMM,

        /// <summary>
        /// Save Project
        /// </summary>
        SaveProject,

        /// <summary>
        /// Save As Project
        /// </summary>
        SaveAsProject,

        /// <summary>
        /// Capture To Hard Drive
        /// </summary>
        CaptureToHardDisk,

        /// <summary>
        /// Burn Again
        /// </summary>
        BurnAgain,

        /// <summary>
        /// Modify Authoring Project
        /// </summary>
        ModifyAuthoringProject,

        CaptureToDisc,
        DiscImportProject,

        /// <summary>
        /// start a new NV project and enter editing screen
        /// </summary>
        StartNewProject,
        EditCurrentDisc,
        CaptureToDiscAgain,

        /// <summary>
        /// end the burning process
        /// </summary>
        EndBurn,

        /// <summary>
        /// main shell closed
        /// </summary>
        MainWndClosed,

        DropZoneDropped,

        /// <summary>
        /// NVA check 
        /// </summary>
        ContentInstallCheck,
        
        ApplicationSettingChanged,
        HasTitles,

        AutoSaveProject,

        /// <summary>
        /// This is 32, after MainWndClosed; numeric order is declaration order, not the order in
        /// which window events occur.
        /// </summary>
        MainWndPreLoaded,

        /// <summary>
        /// switd disc format for specific title index
        /// </summary>
        SwitchDiscFormat,

        DiscFormatSwitched,

        ConfirmSaveDocChanges,

        /// <summary>
        /// start page was loaded
        /// </summary>
        StartPageLoaded,

        /// <summary>
        /// editing page was loaded
        /// </summary>
        EditingPageLoaded,
        // Names the pages and the start page use for the commands above; the core reads the
        // numbers above.
        OriginalAvailable = MainWndLoaded,
        ctCreatePage = HostWndLoaded,
        CMD_AddPage = HostWndLoaded,
        ControlCreated = HostWndLoaded,
        WPF_LOAD_PAGE = HostWndLoaded,
        ctDestroyPage = HostWndUnLoaded,
        CMD_RemovePage = HostWndUnLoaded,
        ControlDestroyed = HostWndUnLoaded,
        WPF_UNLOAD_PAGE = HostWndUnLoaded,
        TOOLBOX = StartProject,
        CreateNewProject = StartProject,
        VIDEOEDITING = StartMovieProject,
        HomeEdit = StartMovieProject,
        EXPORT = PrepareExport,
        ctExportRequest = PrepareExport,
        ctUploadRequest = StartExport,
        ctCancelRequest = AbortExport,
        UnInitPre = CanExit,
        CMD_ToolBar_Undo = Undo,
        MainEditUndo = Undo,
        WPF_UNDO = Undo,
        ctUndoRequest = Undo,
        CMD_ToolBar_Redo = Redo,
        MainEditRedo = Redo,
        WPF_REDO = Redo,
        ctRedoRequest = Redo,
        OPEN = OpenProject_NV,
        OpenProject = OpenProject_NV,
        IMPORT = OpenProject_WLMM,
        CMD_ToolBar_Save = SaveProject,
        MainMenuSave = SaveProject,
        WPF_SAVE = SaveProject,
        SAVE = SaveProject,
        CMD_ToolBar_SaveAs = SaveAsProject,
        MainMenuSaveAs = SaveAsProject,
        WPF_SAVE_AS = SaveAsProject,
        SAVEAS = SaveAsProject,
        CAPTURE = CaptureToHardDisk,
        BURN = BurnAgain,
        SHOW_AUTHORING = ModifyAuthoringProject,
        DIRECTTODISC = CaptureToDisc,
        NEW = StartNewProject,
        SHOW_RECORDER = EditCurrentDisc,
        SHOW_CAPTURE = CaptureToDiscAgain,
        UnInit = MainWndClosed,
        HomeAdd = DropZoneDropped,
        REQUEST_IS_FOLDERS_INSTALLED = ContentInstallCheck,
        IDAMCCMD_EDIT_UPDATE_DB = ApplicationSettingChanged,
        WPF_SWITCH_DISC_FORMAT = SwitchDiscFormat,
        // Commands of their own.
        CMD_EditingPageBurnDisc = 41,
        CMD_EditingPageHome = 42,
        CanAutoSaveProject = 48,
        CreateEditableDVDProject = 51,
        DVDVREXPORT = 54,
        DropZoneOptionUpdated = 55,
        MENU_LEAVE_CREATE_AUTHOR = 61,
        OpenFile = 68,
        UninitUI = 80,
        WPF_ABORT_RECORD = 82,
        ctDefaultCommand = 92,
        ctDefaultCommand2 = 93,
        ctDiscFormatOptionRequest = 95,
        ctLoadStatusChanged = 97,
    }

    /// <summary>
    /// all dialogs id
    /// </summary>
    public enum AMCDialogId
    {
        /// <summary>
        /// Implicit values 0 to 9 in declaration order; EraseDiscDlg is 0 and the default value.
        /// </summary>
        EraseDiscDlg,         

        DiscInfoDlg,          

        KeysDlg,               

        HelpDlg,               
        
        DelEmptyMovieDlg,      

        FinalizeDiscDlg,      
        
        MakeCoverDlg,         
        
        AppSettingDlg,        
        
        RecordingFormatDlg, // 13054
 
        KwikMediaDlg,
        // Members the callers use, added after the existing ones with values that do not collide.
        msgInformation = 10,
    }

    public enum AMCPageCmdId
    {
        /// <summary>
        /// Implicit values in declaration order; GetPreviousPageID is 0 and the default.
        /// </summary>
        GetPreviousPageID,      
        
        GetNextPageID,          
        
        GetPageReturnCode,      
        
        SetCurAndPrePage,       

        NextPage,              

        PreviousPage,          

        GetStartPageType,
        // The page switch hands the core the current and the previous page.
        OnPageSwitch = SetCurAndPrePage,
    }
}
