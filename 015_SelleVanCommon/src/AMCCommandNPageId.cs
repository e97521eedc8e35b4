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
 
        KwikMediaDlg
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
    }
}
