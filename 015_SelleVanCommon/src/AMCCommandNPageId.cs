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
        // Members the callers use, added after the existing ones with values that do not collide.
        BURN = 38,
        CAPTURE = 39,
        CMD_AddPage = 40,
        CMD_EditingPageBurnDisc = 41,
        CMD_EditingPageHome = 42,
        CMD_RemovePage = 43,
        CMD_ToolBar_Redo = 44,
        CMD_ToolBar_Save = 45,
        CMD_ToolBar_SaveAs = 46,
        CMD_ToolBar_Undo = 47,
        CanAutoSaveProject = 48,
        ControlCreated = 49,
        ControlDestroyed = 50,
        CreateEditableDVDProject = 51,
        CreateNewProject = 52,
        DIRECTTODISC = 53,
        DVDVREXPORT = 54,
        DropZoneOptionUpdated = 55,
        EXPORT = 56,
        HomeAdd = 57,
        HomeEdit = 58,
        IDAMCCMD_EDIT_UPDATE_DB = 59,
        IMPORT = 60,
        MENU_LEAVE_CREATE_AUTHOR = 61,
        MainEditRedo = 62,
        MainEditUndo = 63,
        MainMenuSave = 64,
        MainMenuSaveAs = 65,
        NEW = 66,
        OPEN = 67,
        OpenFile = 68,
        OpenProject = 69,
        OriginalAvailable = 70,
        REQUEST_IS_FOLDERS_INSTALLED = 71,
        SAVE = 72,
        SAVEAS = 73,
        SHOW_AUTHORING = 74,
        SHOW_CAPTURE = 75,
        SHOW_RECORDER = 76,
        TOOLBOX = 77,
        UnInit = 78,
        UnInitPre = 79,
        UninitUI = 80,
        VIDEOEDITING = 81,
        WPF_ABORT_RECORD = 82,
        WPF_LOAD_PAGE = 83,
        WPF_REDO = 84,
        WPF_SAVE = 85,
        WPF_SAVE_AS = 86,
        WPF_SWITCH_DISC_FORMAT = 87,
        WPF_UNDO = 88,
        WPF_UNLOAD_PAGE = 89,
        ctCancelRequest = 90,
        ctCreatePage = 91,
        ctDefaultCommand = 92,
        ctDefaultCommand2 = 93,
        ctDestroyPage = 94,
        ctDiscFormatOptionRequest = 95,
        ctExportRequest = 96,
        ctLoadStatusChanged = 97,
        ctRedoRequest = 98,
        ctUndoRequest = 99,
        ctUploadRequest = 100,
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
        // Members the callers use, added after the existing ones with values that do not collide.
        OnPageSwitch = 7,
    }
}
