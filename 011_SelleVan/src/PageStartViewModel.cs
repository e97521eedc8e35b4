/*
 * Backs the start page. It builds the menu trees the view binds to and exposes one lazily created
 * command for each menu action. Each command sends a numbered request to
 * AMCMethods.CommandHandler, usually after logging analytics events. Menus are assembled by
 * Create*Menu methods from Append* helpers that check document-type permissions and license
 * limits, and disc-device entries are completed later on the dispatcher. SetMenuState records the
 * page type, rebuilds that page's continue and start-new menus, and then calls UpdateMenuStatus.
 * That method copies the host's enable flags into the private _can* fields and the matching menu
 * items, and raises CanExecuteChanged so bound controls re-query the commands.
 */
namespace SelleVan
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Windows;
  using System.Windows.Input;
  using SelleVan.Common;
  using SelleVan.NVResources;



  /// <summary>
  /// The base receives a null parent, so this model is a tree root. It reads and writes dependency
  /// properties and queues work on its own Dispatcher, which ties it to the thread that created it.
  /// </summary>
  public class PageStartViewModel : TreeViewItemViewModel
  {
    /// <summary>
    /// Chooses which analytics events several commands log, and is sent to the host as an int when
    /// menu status is fetched. It holds the enum's default value until SetMenuState first runs.
    /// </summary>
    private StartPageType _startPageType;

    /// <summary>
    /// The three normal-page menus. Each CreateNormalMenu call replaces them with new collections,
    /// so a holder of an old reference keeps seeing the old items.
    /// </summary>
    private ObservableCollection<MenuItemSource> _captureImportMenu = null;
    private ObservableCollection<MenuItemSource> _editMenu = null;
    private ObservableCollection<MenuItemSource> _createExportMenu = null;
    /// <summary>
    /// Continue and start-new pairs, one pair per non-normal page type. SetMenuState publishes one
    /// pair through ContinueMenu and StartNewMenu.
    /// </summary>
    private ObservableCollection<MenuItemSource> _captureToHardDiskContinueMenu = null;
    private ObservableCollection<MenuItemSource> _captureToHardDiskStartNewMenu = null;
    private ObservableCollection<MenuItemSource> _editContinueMenu = null;
    private ObservableCollection<MenuItemSource> _editStartNewMenu = null;
    private ObservableCollection<MenuItemSource> _burnContinueMenu = null;
    private ObservableCollection<MenuItemSource> _burnStartNewMenu = null;
    private ObservableCollection<MenuItemSource> _recordToDiscContinueMenu = null;
    private ObservableCollection<MenuItemSource> _recordToDiscStartNewMenu = null;
    private IDragDropHandler _dropZoneDragDropHandler = null;

    /// <summary>
    /// Each command field is created on the first read of its ICommand property and reused after
    /// that. The menu builders read those properties, so the commands they reference exist once the
    /// menus are built.
    /// </summary>
    private CompositeCommand _makeMovieOrSlideShowCommand;
    private CompositeCommand _makeExpressMovieCommand;
    private CompositeCommand _makeAdvancedMovieCommand;
    private CompositeCommand _startNewProjectCommand;
    private CompositeCommand _openEllemexVideoProjectCommand;
    private CompositeCommand _openWindowsLiveMovieMakerProjectCommand;
    /// <summary>
    /// Each _can* flag is what its command's canExecute delegate returns. The initial values hold
    /// only until UpdateMenuStatus overwrites them from the host's status list. Commands paired
    /// with no flag have no canExecute at all.
    /// </summary>
    private CompositeCommand _saveProjectCommand;     private bool _canSaveProject = false;
    private CompositeCommand _saveAsProjectCommand;     private bool _canSaveAsProject = true;
    private CompositeCommand _captureToHardDiskCommand;     private bool _canCaptureToHardDisk = true;
    private CompositeCommand _prepareExportCommand;     private bool _canPrepareExport = false;
    private CompositeCommand _writeToDvdCommand;
    private CompositeCommand _writeToEditableDVDCommand;     private bool _canWriteToEditableDVD = false;
    private CompositeCommand _writeToMiniDVDCommand;
    private CompositeCommand _writeToBlueRayDiscCommand;     private bool _canWriteToBlueRayDisc = false;
    private CompositeCommand _writeToSuperVcdCommand;
    private CompositeCommand _writeToVcdCommand;
    private CompositeCommand _writeToHardDriveFolderCommand;
    private CompositeCommand _writeToMemoryStickCommand;
    private CompositeCommand _writeToSDCardCommand;
    private CompositeCommand _writeToDiscCommand;
    private CompositeCommand _recordDirectlyToDiscCommand;     private bool _canRecordDirectlyToDisc = false;
    private CompositeCommand _importFromAVCHDCameraCommand;
    private CompositeCommand _importFromAVCHDDiscCommand;
    private CompositeCommand _importFromAVCHDHardDriveCommand;
    private CompositeCommand _importFileCommand;
    private CompositeCommand _burnAgainCommand;         private bool _canBurnAgain = true;
    private CompositeCommand _modifyAuthoringProjectCommand;     private bool _canModifyAuthoringProject = true;
    private CompositeCommand _editCurrentDiscCommand;
    private CompositeCommand _captureToDiscAgainCommand;

    /// <summary>
    /// The normal menus are built first, which also creates every command they reference. No page
    /// type is set here, so ContinueMenu and StartNewMenu stay null until SetMenuState is called.
    /// </summary>
    public PageStartViewModel() : base(null)
    {
      CreateNormalMenu();

      DropZoneDragDrop = new DropZoneDragDrop( );
      DetermineDropLabel();
      CheckContentInstalled();
    }

    /// <summary>
    /// Registered as a dependency property, so it can be a binding target and reports its own
    /// changes without OnPropertyChanged.
    /// </summary>
    public string ProjectName
    {
      get { return (string)GetValue(ProjectNameProperty); }
      set { SetValue(ProjectNameProperty, value); }
    }

    public static readonly DependencyProperty ProjectNameProperty =
        DependencyProperty.Register("ProjectName", typeof(string),
        typeof(PageStartViewModel), new UIPropertyMetadata());

    /// <summary>
    /// The metadata default is true, so recent projects are visible until something sets this to
    /// false.
    /// </summary>
    public bool IsRecentProjectsVisible
    {
      get { return (bool)GetValue(IsRecentProjectsVisibleProperty); }
      set { SetValue(IsRecentProjectsVisibleProperty, value); }
    }

    public static readonly DependencyProperty IsRecentProjectsVisibleProperty =
        DependencyProperty.Register("IsRecentProjectsVisible", typeof(bool),
        typeof(PageStartViewModel), new UIPropertyMetadata(true));


    public ObservableCollection<MenuItemSource> CaptureImportMenu
    {
      get { return _captureImportMenu; }
    }

    public ObservableCollection<MenuItemSource> EditMenu
    {
      get { return _editMenu; }
    }

    public ObservableCollection<MenuItemSource> CreateExportMenu
    {
      get { return _createExportMenu; }
    }

    /// <summary>
    /// Assigned only by SetMenuState, which points it at the continue menu of the chosen page type.
    /// The normal page type leaves it unchanged.
    /// </summary>
    public ObservableCollection<MenuItemSource> ContinueMenu
    {
      get;
      internal set;
    }

    /// <summary>
    /// Paired with ContinueMenu and assigned in the same SetMenuState cases.
    /// </summary>
    public ObservableCollection<MenuItemSource> StartNewMenu
    {
      get;
      internal set;
    }

    /// <summary>
    /// Returns the process-wide singleton on every read, not an instance owned by this page.
    /// </summary>
    public RecentProjectsManager RecentProjectsManager
    {
      get { return SingletonObject<RecentProjectsManager>.Instance; }
    }

    /// <summary>
    /// Raises a change notification on every assignment, even when the same handler is set again.
    /// PageActived casts this value back to DropZoneDragDrop, so it must keep holding that type.
    /// </summary>
    public IDragDropHandler DropZoneDragDrop
    {
      get { return _dropZoneDragDropHandler; }
      set
      {
        _dropZoneDragDropHandler = value;
        OnPropertyChanged( "DropZoneDragDrop" );
      }
    }

    /// <summary>
    /// Set once, by DetermineDropLabel in the constructor. No change notification is raised for it.
    /// </summary>
    public bool UseDropLabelImage
    {
      get;
      private set;
    }

    /// <summary>
    /// Read once from the host during construction; later host changes are not picked up here.
    /// </summary>
    public bool IsContentInstalled
    {
      get;
      private set;
    }

    #region IMakeMovieOrSlideShowCommand
    /// <summary>
    /// Every command property follows this pattern: a CompositeCommand holding a single
    /// DelegateCommand registered under this object's hash code. Here the parameter is ignored.
    /// </summary>
    public ICommand IMakeMovieOrSlideShowCommand
    {
      get
      {
        if ( _makeMovieOrSlideShowCommand == null ) 
        {        
          _makeMovieOrSlideShowCommand = new CompositeCommand();
          _makeMovieOrSlideShowCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => MakeMovieOrSlideShow( ) ) );
        }

        return _makeMovieOrSlideShowCommand;
      }
    }

    /// <summary>
    /// Opens video editing without storing LastProjectMode, so the editor keeps whatever mode was
    /// stored before.
    /// </summary>
    private void MakeMovieOrSlideShow()
    {
        AMCMethods.CommandHandler(AMCCommandId.VIDEOEDITING, IntPtr.Zero, IntPtr.Zero);
    }
    #endregion

    #region IMakeExpressMovieCommand
    /// <summary>
    /// Shared by the slide-show and express-movie menu items. AppendMakeMovieMenu passes each
    /// item's own label as the parameter, and that label is the only way the handler tells the two
    /// apart.
    /// </summary>
    public ICommand IMakeExpressMovieCommand
    {
      get
      {
        if ( _makeExpressMovieCommand == null )
        {
          _makeExpressMovieCommand = new CompositeCommand();
          _makeExpressMovieCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>( 
                param => 
                { 
                    // Compares the parameter with the localized label, so the parameter must be
                    // that exact string. A null parameter casts to null, fails the comparison and
                    // falls through to the express branches.
                    if (Strings.StartPageMakeSlideShow.Equals((string)param))
                    {
                        // Coming from the capture continue menu, both choices log the same
                        // capture-to-editing pair instead of their own names.
                        if (_startPageType == StartPageType.CaptureToHardDiscContinueMenu)
                        {
                            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Capture from Camera/TV > next > editing", "Editing", "Home screen");
                            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
                        }
                        else
                        {
                            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Make Slide Show", "Editing", "Home screen");
                            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
                        }
                    }
                    else if (_startPageType == StartPageType.CaptureToHardDiscContinueMenu)
                    {
                        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Capture from Camera/TV > next > editing", "Editing", "Home screen");
                        GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
                    }
                    else
                    {
                        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Make Express Movie", "Editing", "Home screen");
                        GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
                    }
                    // Both items end in this same call, so a slide show and an express movie open
                    // the editor the same way; only the logged events differ.
                    MakeExpressMovie();
                } ) );

        }

        return _makeExpressMovieCommand;
      }
    }

    /// <summary>
    /// The mode must be stored before the editing request, so the editor finds ExpressMode when it
    /// opens.
    /// </summary>
    private void MakeExpressMovie()
    {
        AppSolution.Configuration.Timeline.LastProjectMode = ProjectMode.ExpressMode;
        AMCMethods.CommandHandler(AMCCommandId.VIDEOEDITING, IntPtr.Zero, IntPtr.Zero);
    }
    #endregion

    #region IMakeAdvancedMovieCommand
    public ICommand IMakeAdvancedMovieCommand
    {
      get
      {
        if ( _makeAdvancedMovieCommand == null ) 
        {
          _makeAdvancedMovieCommand = new CompositeCommand();
          _makeAdvancedMovieCommand.RegisterCommand(GetHashCode( ),
              new DelegateCommand<object>(param => MakeAdvancedMovie( ) ) );          
        }

        return _makeAdvancedMovieCommand;
      }
    }

    /// <summary>
    /// Follows the same order as MakeExpressMovie: analytics first, then a license limitation
    /// lookup for input video, then AdvancedMode is stored before the editing request goes out.
    /// </summary>
    private void MakeAdvancedMovie()
    {
        if (_startPageType == StartPageType.CaptureToHardDiscContinueMenu)
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Capture from Camera/TV > next > editing", "Editing", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
        }
        else
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Make Advanced Movie", "Editing", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
        }

        LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.INPUT_VIDEO, false, true);
        AppSolution.Configuration.Timeline.LastProjectMode = ProjectMode.AdvancedMode;
        AMCMethods.CommandHandler(AMCCommandId.VIDEOEDITING, IntPtr.Zero, IntPtr.Zero);
    }
    #endregion

    #region IStartNewProjectCommand
    /// <summary>
    /// Used by the start-new menus; the handler asks the host for a new project with
    /// AMCCommandId.NEW.
    /// </summary>
    public ICommand IStartNewProjectCommand
    {
      get
      {
        if ( _startNewProjectCommand == null )
        {
          _startNewProjectCommand = new CompositeCommand();
          _startNewProjectCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => StartNewProject() ) );
        }

        return _startNewProjectCommand;
      }
    }

    private void StartNewProject()
    {
        AMCMethods.CommandHandler(AMCCommandId.NEW, IntPtr.Zero, IntPtr.Zero);
    }
    #endregion

    #region IOpenEllemexVideoProjectCommand
    /// <summary>
    /// Logs one level-3 event and then sends AMCCommandId.OPEN.
    /// </summary>
    public ICommand IOpenEllemexVideoProjectCommand
    {
      get
      {
        if ( _openEllemexVideoProjectCommand == null )
        {
          _openEllemexVideoProjectCommand = new CompositeCommand();
          _openEllemexVideoProjectCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => OpenEllemexVideoProject() ) );
        }

        return _openEllemexVideoProjectCommand;
      }
    }

    private void OpenEllemexVideoProject()
    {
        GAnalyticsHelper.Instance.TrackEvent("Level 3", "Open Ellemex Video project", "General", "Home screen");
        AMCMethods.CommandHandler(AMCCommandId.OPEN, IntPtr.Zero, IntPtr.Zero);
    }
    #endregion

    #region IOpenWindowsLiveMovieMakerProjectCommand
    /// <summary>
    /// The handler sends AMCCommandId.IMPORT rather than OPEN, so this project type goes through
    /// the host's import handling.
    /// </summary>
    public ICommand IOpenWindowsLiveMovieMakerProjectCommand
    {
      get
      {
        if ( _openWindowsLiveMovieMakerProjectCommand == null )
        {
          _openWindowsLiveMovieMakerProjectCommand = new CompositeCommand();
          _openWindowsLiveMovieMakerProjectCommand.RegisterCommand( GetHashCode( ),new DelegateCommand<object>(
                param => OpenWindowsLiveMovieMakerProject() ) );

        }

        return _openWindowsLiveMovieMakerProjectCommand;
      }
    }

    private void OpenWindowsLiveMovieMakerProject()
    {
        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Open Windows Live Movie Maker Project", "Editing", "Home screen");
        GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
        AMCMethods.CommandHandler(AMCCommandId.IMPORT, IntPtr.Zero, IntPtr.Zero);
    }
    #endregion

    #region ISaveProjectCommand
    /// <summary>
    /// canExecute reads _canSaveProject, which starts false. Save therefore stays disabled until
    /// UpdateMenuStatus reports MenuItemID_Save as enabled.
    /// </summary>
    public ICommand ISaveProjectCommand
    {
      get
      {
        if ( _saveProjectCommand == null )
        {
          _saveProjectCommand = new CompositeCommand();
          _saveProjectCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>( 
                param => SaveProject( ),
                param => CanSaveProject( ) ) );
        }

        return _saveProjectCommand;
      }
    }

    private void SaveProject()
    {
        AMCMethods.CommandHandler(AMCCommandId.SAVE, IntPtr.Zero, IntPtr.Zero);
    }

    private bool CanSaveProject()
    {
        return _canSaveProject;
    }
    #endregion

    #region ISaveAsProjectCommand
    /// <summary>
    /// Save As starts enabled because _canSaveAsProject is true. It changes only through a
    /// MenuItemID_SaveAs status.
    /// </summary>
    public ICommand ISaveAsProjectCommand
    {
      get
      {
        if ( _saveAsProjectCommand == null )
        {
          _saveAsProjectCommand = new CompositeCommand();
          _saveAsProjectCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => SaveAsProject( ),
                param => CanSaveAsProject( ) ) );
        }

        return _saveAsProjectCommand;
      }
    }

    private void SaveAsProject()
    {
        AMCMethods.CommandHandler(AMCCommandId.SAVEAS, IntPtr.Zero, IntPtr.Zero);
    }

    private bool CanSaveAsProject()
    {
        return _canSaveAsProject;
    }
    #endregion

    #region ICaptureToHardDiskCommand
    /// <summary>
    /// Starts enabled. A MenuItemID_CaptureToHardDisk status can turn it off.
    /// </summary>
    public ICommand ICaptureToHardDiskCommand
    {
      get
      {
        if ( _captureToHardDiskCommand == null )
        {
          _captureToHardDiskCommand = new CompositeCommand();
          _captureToHardDiskCommand.RegisterCommand( GetHashCode(), new DelegateCommand<object>(
                param => CaptureToHardDisk( ),
                param => CanCaptureToHardDisk( ) ) );
        }

        return _captureToHardDiskCommand;
      }
    }

    /// <summary>
    /// The extra event is logged only when capture starts from the editing continue menu; on other
    /// pages this method logs nothing.
    /// </summary>
    private void CaptureToHardDisk()
    {
        if (_startPageType == StartPageType.EditContinueMenu)
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 3", "Click capture in editing", "General", "Editing screen");
        }

        AMCMethods.CommandHandler(AMCCommandId.CAPTURE, IntPtr.Zero, IntPtr.Zero);
    }

    private bool CanCaptureToHardDisk()
    {
        return _canCaptureToHardDisk;
    }
    #endregion

    #region IPrepareExportCommand
    /// <summary>
    /// Starts disabled. A MenuItemID_Export status enables it.
    /// </summary>
    public ICommand IPrepareExportCommand
    {
      get
      {
        if ( _prepareExportCommand == null )
        {
          _prepareExportCommand = new CompositeCommand();
          _prepareExportCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => PrepareExport( ),
                param => CanPrepareExport( ) ) );
        }

        return _prepareExportCommand;
      }
    }

    private void PrepareExport()
    {
        AMCMethods.CommandHandler(AMCCommandId.EXPORT, IntPtr.Zero, IntPtr.Zero);
    }

    private bool CanPrepareExport()
    {
        return _canPrepareExport;
    }
    #endregion

    #region IWriteToDVDCommand
    /// <summary>
    /// DVD-Video has no canExecute, so the command is always executable. Whether its menu item
    /// exists at all is decided by DocTypePermission in AppendWriteToDVDMenu.
    /// </summary>
    public ICommand IWriteToDVDCommand
    {
      get
      {
        if ( _writeToDvdCommand == null ) 
        {
          _writeToDvdCommand = new CompositeCommand();
          _writeToDvdCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>( 
                param => StartProject( ProjectType.Type_DVDVideo, AVCHDMedium_Mode.AVCHDMM_None ) ) );
        }

        return _writeToDvdCommand;
      }
    }
    #endregion

    #region IWriteToEditableDVDCommand
    /// <summary>
    /// The parameter is a drive letter. The per-recorder child items built in
    /// AppendEditableDvdSubMenu supply it from each device.
    /// </summary>
    public ICommand IWriteToEditableDVDCommand
    {
      get
      {
        if ( _writeToEditableDVDCommand == null )
        {
          _writeToEditableDVDCommand = new CompositeCommand();
          _writeToEditableDVDCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => WriteToEditableDVD( Convert.ToChar( param ) ),
                param => CanWriteToEditableDVD( ) ) );
        }

        return _writeToEditableDVDCommand;
      }
    }

    /// <summary>
    /// The char becomes the pointer value through its UTF-16 code; drive 'E' is passed as 69.
    /// </summary>
    private void WriteToEditableDVD(char driveLetter)
    {
        AMCMethods.CommandHandler(AMCCommandId.DVDVREXPORT, (IntPtr)driveLetter, IntPtr.Zero);
    }

    private bool CanWriteToEditableDVD()
    {
        return _canWriteToEditableDVD;
    }
    #endregion

    #region IWriteToMiniDVDCommand
    public ICommand IWriteToMiniDVDCommand
    {
      get
      {
        if ( _writeToMiniDVDCommand == null )
        {
          _writeToMiniDVDCommand = new CompositeCommand();
          _writeToMiniDVDCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => StartProject( ProjectType.Type_MiniDVD, AVCHDMedium_Mode.AVCHDMM_None ) ) );
        }

        return _writeToMiniDVDCommand;
      }
    }
    #endregion

    #region IWriteToBlueRayDiscCommand
    /// <summary>
    /// canExecute reads _canWriteToBlueRayDisc, which starts false and is set from a BLU_RAY
    /// status.
    /// </summary>
    public ICommand IWriteToBlueRayDiscCommand
    {
      get
      {
        if ( _writeToBlueRayDiscCommand == null )
        {
          _writeToBlueRayDiscCommand = new CompositeCommand();
          _writeToBlueRayDiscCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => StartProject( ProjectType.Type_BDMV, AVCHDMedium_Mode.AVCHDMM_None ),
                param => CanWriteToBlueRayDisc( ) ) );
        }

        return _writeToBlueRayDiscCommand;
      }
    }

    private bool CanWriteToBlueRayDisc()
    {
        return _canWriteToBlueRayDisc;
    }
    #endregion

    #region IWriteToSuperVCDCommand
    public ICommand IWriteToSuperVCDCommand
    {
      get
      {
        if ( _writeToSuperVcdCommand == null ) 
        {
          _writeToSuperVcdCommand = new CompositeCommand();
          _writeToSuperVcdCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => StartProject( ProjectType.Type_SVCD, AVCHDMedium_Mode.AVCHDMM_None ) ) );
        }

        return _writeToSuperVcdCommand;
      }
    }
    #endregion

    #region IWriteToVCDCommand
    public ICommand IWriteToVCDCommand
    {
      get
      {
        if ( _writeToVcdCommand == null )
        {
          _writeToVcdCommand = new CompositeCommand();
          _writeToVcdCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => StartProject( ProjectType.Type_VCD, AVCHDMedium_Mode.AVCHDMM_None ) ) );
        }

        return _writeToVcdCommand;
      }
    }
    #endregion

    #region IWriteToHardDriveFolderCommand
    /// <summary>
    /// The four AVCHD commands all use ProjectType.Type_AVCHD and differ only in the medium mode
    /// passed to StartProject.
    /// </summary>
    public ICommand IWriteToHardDriveFolderCommand
    {
      get
      {
        if ( _writeToHardDriveFolderCommand == null )
        {
          _writeToHardDriveFolderCommand = new CompositeCommand();
          _writeToHardDriveFolderCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => StartProject( ProjectType.Type_AVCHD, AVCHDMedium_Mode.AVCHDMM_WriteToFolder ) ) );
        }

        return _writeToHardDriveFolderCommand;
      }
    }
    #endregion

    #region IWriteToMemoryStickCommand
    public ICommand IWriteToMemoryStickCommand
    {
      get
      {
        if ( _writeToMemoryStickCommand == null )
        {
          _writeToMemoryStickCommand = new CompositeCommand();
          _writeToMemoryStickCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => StartProject( ProjectType.Type_AVCHD, AVCHDMedium_Mode.AVCHDMM_WriteToMemoryStick ) ) );
        }

        return _writeToMemoryStickCommand;
      }
    }
    #endregion

    #region IWriteToSDCommand
    public ICommand IWriteToSDCardCommand
    {
      get
      {
        if ( _writeToSDCardCommand == null )
        {
          _writeToSDCardCommand = new CompositeCommand();
          _writeToSDCardCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => StartProject( ProjectType.Type_AVCHD, AVCHDMedium_Mode.AVCHDMM_WriteToSDCard ) ) );
        }

        return _writeToSDCardCommand;
      }
    }

    /// <summary>
    /// The disc target of the AVCHD group. In AppendWriteToAVCHDSubMenu it is labelled with the DVD
    /// string.
    /// </summary>
    public ICommand IWriteToDiscCommand
    {
      get
      {
        if ( _writeToDiscCommand == null )
        {
          _writeToDiscCommand = new CompositeCommand( );
          _writeToDiscCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => StartProject( ProjectType.Type_AVCHD, AVCHDMedium_Mode.AVCHDMM_WriteToDisc ) ) );
        }

        return _writeToDiscCommand;
      }
    }

    /// <summary>
    /// Logs up to three tiers of events. First comes a pair for the page the user came from, for
    /// three page types only. Then AVCHD projects add a medium event, and AVCHD, Blu-ray and
    /// DVD-Video add a format pair. Mini DVD, SVCD and VCD log only the page pair. Example: SD card
    /// from the normal menu logs the start-screen pair, the SD card event and the AVCHD pair, five
    /// events in all, before TOOLBOX is sent.
    /// </summary>
    private void StartProject( ProjectType projectType, AVCHDMedium_Mode avchdMode)
    {
        // Burn and record-to-disc page types match no branch here and log no page pair.
        if (_startPageType == StartPageType.CaptureToHardDiscContinueMenu)
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Capture from Camera/TV > next > authoring", "Authoring", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Authoring", "General", "Home screen");
        }
        else if (_startPageType == StartPageType.EditContinueMenu)
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Editing screen > next > authoring", "Authoring", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Authoring", "General", "Home screen");
        }
        else if (_startPageType == StartPageType.NormalMenu)
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Start screen (not use dropzone) > authoring", "Authoring", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Authoring", "General", "Home screen");
        }

        // AVCHDMM_None never reaches the switch, because only AVCHD projects enter it and those
        // always carry a real medium.
        if (projectType == ProjectType.Type_AVCHD)
        {
            switch (avchdMode)
            {
                case AVCHDMedium_Mode.AVCHDMM_WriteToDisc:
                    GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - DVD", "Burn AVCHD", "Home screen");
                    break;
                case AVCHDMedium_Mode.AVCHDMM_WriteToFolder:
                    GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - Hard Drive folder", "Burn AVCHD", "Home screen");
                    break;
                case AVCHDMedium_Mode.AVCHDMM_WriteToMemoryStick:
                    GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - Memory Stick", "Burn AVCHD", "Home screen");
                    break;
                case AVCHDMedium_Mode.AVCHDMM_WriteToSDCard:
                    GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - SD Card", "Burn AVCHD", "Home screen");
                    break;
            }
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Burn AVCHD", "Burn Video Disc", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Burn Video Disc", "General", "Home screen");
        }
        else if (projectType == ProjectType.Type_BDMV)
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Burn Blu-ray", "Burn Video Disc", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Burn Video Disc", "General", "Home screen");
        }
        else if (projectType == ProjectType.Type_DVDVideo)
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Burn DVD-Video", "Burn Video Disc", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Burn Video Disc", "General", "Home screen");
        }            

        // Project type and AVCHD medium are passed as their integer values in the two pointer
        // arguments. Non-AVCHD projects always pass AVCHDMedium_Mode.AVCHDMM_None.
        AMCMethods.CommandHandler(AMCCommandId.TOOLBOX, (IntPtr)(int)projectType, (IntPtr)(int)avchdMode);
    }
    #endregion

    #region IRecordDirectlyToDiscCommand
    /// <summary>
    /// Takes a drive letter through Convert.ToChar, as the editable DVD command does. A null
    /// parameter becomes '\0', which reaches the host as a zero pointer.
    /// </summary>
    public ICommand IRecordDirectlyToDiscCommand
    {
      get
      {
        if ( _recordDirectlyToDiscCommand == null )
        {
          _recordDirectlyToDiscCommand = new CompositeCommand();
          _recordDirectlyToDiscCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => RecordDirectlyToDisc( Convert.ToChar( param ) ),
                param => CanRecordDirectlyToDisc( ) ) );
        }

        return _recordDirectlyToDiscCommand;
      }
    }

    private void RecordDirectlyToDisc(char driveLetter)
    {
        AMCMethods.CommandHandler(AMCCommandId.DIRECTTODISC, (IntPtr)driveLetter, IntPtr.Zero);
    }

    /// <summary>
    /// _canRecordDirectlyToDisc starts false, so this action is disabled until a
    /// MenuItemID_CaptureToDisc status enables it.
    /// </summary>
    private bool CanRecordDirectlyToDisc()
    {
        return _canRecordDirectlyToDisc;
    }
    #endregion

    #region IImportFromAVCHDCameraCommand
    public ICommand IImportFromAVCHDCameraCommand
    {
      get
      {
        if ( _importFromAVCHDCameraCommand == null )
        {
          _importFromAVCHDCameraCommand = new CompositeCommand();
          _importFromAVCHDCameraCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => ImportFromAVCHDCamera( ) ) );
        }

        return _importFromAVCHDCameraCommand;
      }
    }

    /// <summary>
    /// Sets the import source on the editing manager before asking for video editing. When
    /// CommandHandler returns false, it calls SetAVCHDType(-1, 0), overwriting the source it had
    /// just set.
    /// </summary>
    private void ImportFromAVCHDCamera()
    {
        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Import AVCHD from capture/Import", "Editing", "Home screen");
        GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
        // Camera imports pass 3 with a second argument of 0. The disc, hard drive and file paths
        // pass 1, 2 and 4.
        SelleVan.EditingUI.EditingViewSolution.Manager.SetAVCHDType(3, 0);
        if (!AMCMethods.CommandHandler(AMCCommandId.VIDEOEDITING, IntPtr.Zero, IntPtr.Zero))
        {
            SelleVan.EditingUI.EditingViewSolution.Manager.SetAVCHDType(-1, 0);
        }
    }
    #endregion

    #region IImportFromAVCHDDiscCommand
    /// <summary>
    /// The parameter is a disc index. Per-reader child items carry result.IndexOf(item), and
    /// Convert.ToInt32 maps a null parameter to 0.
    /// </summary>
    public ICommand IImportFromAVCHDDiscCommand
    {
      get
      {
        if ( _importFromAVCHDDiscCommand == null )
        {
          _importFromAVCHDDiscCommand = new CompositeCommand();
          _importFromAVCHDDiscCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => ImportFromAVCHDDisc( Convert.ToInt32( param ) ) ) );
        }

        return _importFromAVCHDDiscCommand;
      }
    }

    private void ImportFromAVCHDDisc(int diskId)
    {
        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Import AVCHD from capture/Import", "Editing", "Home screen");
        GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
        // The index travels as the second argument; the second listed reader gives SetAVCHDType(1,
        // 1).
        SelleVan.EditingUI.EditingViewSolution.Manager.SetAVCHDType(1, diskId);
        if (!AMCMethods.CommandHandler(AMCCommandId.VIDEOEDITING, IntPtr.Zero, IntPtr.Zero))
        {
            SelleVan.EditingUI.EditingViewSolution.Manager.SetAVCHDType(-1, 0);
        }
    }
    #endregion

    #region IImportFromAVCHDHardDriveCommand
    public ICommand IImportFromAVCHDHardDriveCommand
    {
      get
      {
        if ( _importFromAVCHDHardDriveCommand == null )
        {
          _importFromAVCHDHardDriveCommand = new CompositeCommand();
          _importFromAVCHDHardDriveCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => ImportFromAVCHDHardDrive( ) ) );
        }

        return _importFromAVCHDHardDriveCommand;
      }
    }

    /// <summary>
    /// Follows the same pattern as the camera import, with 2 as the first argument.
    /// </summary>
    private void ImportFromAVCHDHardDrive()
    {
        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Import AVCHD from capture/Import", "Editing", "Home screen");
        GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
        SelleVan.EditingUI.EditingViewSolution.Manager.SetAVCHDType(2, 0);
        if (!AMCMethods.CommandHandler(AMCCommandId.VIDEOEDITING, IntPtr.Zero, IntPtr.Zero))
        {
            SelleVan.EditingUI.EditingViewSolution.Manager.SetAVCHDType(-1, 0);
        }
    }
    #endregion

    #region IImportFileCommand
    public ICommand IImportFileCommand
    {
      get
      {
        if ( _importFileCommand == null )
        {
          _importFileCommand = new CompositeCommand();
          _importFileCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => ImportFile( ) ) );
        }

        return _importFileCommand;
      }
    }

    /// <summary>
    /// Follows the same pattern as the AVCHD imports, with 4 as the first argument. It is reached
    /// from the Import File item of the normal capture menu.
    /// </summary>
    private void ImportFile()
    {
        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Import File from capture/Import", "Editing", "Home screen");
        GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
        SelleVan.EditingUI.EditingViewSolution.Manager.SetAVCHDType(4, 0);
        if (!AMCMethods.CommandHandler(AMCCommandId.VIDEOEDITING, IntPtr.Zero, IntPtr.Zero))
        {
            SelleVan.EditingUI.EditingViewSolution.Manager.SetAVCHDType(-1, 0);
        }
    }
    #endregion

    #region IBurnAgain
    /// <summary>
    /// Belongs to the burn continue menu. It starts enabled and follows MenuItemID_BurnAgain
    /// statuses.
    /// </summary>
    public ICommand IBurnAgainCommand
    {
      get
      {
        if ( _burnAgainCommand == null )
        {
          _burnAgainCommand = new CompositeCommand();
          _burnAgainCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>( 
                param => BurnAgain( ), 
                param => CanBurnAgain( ) ) );
        }

        return _burnAgainCommand;
      }
    }

    private void BurnAgain()
    {
        AMCMethods.CommandHandler(AMCCommandId.BURN, IntPtr.Zero, IntPtr.Zero);
    }

    private bool CanBurnAgain()
    {
        return _canBurnAgain;
    }
    #endregion

    #region IModifyAuthoringProjectCommand
    /// <summary>
    /// Offered only when the burn continue menu was built after the host confirmed an authoring
    /// project. It starts enabled and follows MenuItemID_ModifyAuthoringProject statuses.
    /// </summary>
    public ICommand IModifyAuthoringProjectCommand
    {
      get
      {
        if ( _modifyAuthoringProjectCommand == null )
        {
          _modifyAuthoringProjectCommand = new CompositeCommand();
          _modifyAuthoringProjectCommand.RegisterCommand( GetHashCode(), new DelegateCommand<object>(
                param => ModifyAuthoringProject( ),
                param => CanModifyAuthoringProject( ) ) );
        }

        return _modifyAuthoringProjectCommand;
      }
    }

    private void ModifyAuthoringProject()
    {
        AMCMethods.CommandHandler(AMCCommandId.SHOW_AUTHORING, IntPtr.Zero, IntPtr.Zero);
    }

    private bool CanModifyAuthoringProject()
    {
        return _canModifyAuthoringProject;
    }
    #endregion

    #region IEditCurrentDiscCommand
    /// <summary>
    /// The two record-to-disc continue items are built without a MenuItemID, and their commands
    /// have no canExecute.
    /// </summary>
    public ICommand IEditCurrentDiscCommand
    {
      get
      {
        if ( _editCurrentDiscCommand == null )
        {
          _editCurrentDiscCommand = new CompositeCommand();
          _editCurrentDiscCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => EditCurrentDisc( ) ) );
        }

        return _editCurrentDiscCommand;
      }
    }

    private void EditCurrentDisc()
    {
        AMCMethods.CommandHandler(AMCCommandId.SHOW_RECORDER, IntPtr.Zero, IntPtr.Zero);
    }
    #endregion

    #region ICaptureToDiscAgainCommand
    public ICommand ICaptureToDiscAgainCommand
    {
      get
      {
        if ( _captureToDiscAgainCommand == null )
        {
          _captureToDiscAgainCommand = new CompositeCommand();
          _captureToDiscAgainCommand.RegisterCommand( GetHashCode( ), new DelegateCommand<object>(
                param => CaptureToDiscAgain( ) ) );
        }

        return _captureToDiscAgainCommand;
      }
    }

    private void CaptureToDiscAgain()
    {
        AMCMethods.CommandHandler(AMCCommandId.SHOW_CAPTURE, IntPtr.Zero, IntPtr.Zero);
    } 
    #endregion

    /// <summary>
    /// Call this after the device set changes. Every menu set is rebuilt so the disc entries query
    /// devices again, then the flags are refreshed. Rebuilding the burn menus also sends
    /// MENU_LEAVE_CREATE_AUTHOR to the host.
    /// </summary>
    public void UpdateDeviceRelativeMenus()
    {
      CreateNormalMenu( );
      CreateBurnContinueMenu( );
      CreateCaptureToHardDiskContinueMenu( );
      CreateEditContinueMenu( );
      CreateRecordToDiscContinueMenu( );

      UpdateMenuStatus( );
      // The view re-reads every menu property: the normal menus are new collections.
      OnPropertyChanged( string.Empty );
    }

    public void UpdateMenuStatus()
    {
      // The host returns the statuses for the current page type, passed as its int value. An empty
      // collection changes neither flags nor items.
      Collection<MenuStatusInfo> collStatus = AMCMethods.ExpressFunc.UpdateExpressButtonStatus((int)_startPageType);
      foreach ( MenuStatusInfo status in collStatus )
      {
        // Only IDs that have a command flag update one. The other IDs still reach SetMenuStatus
        // below.
        switch ( status.ID )
        {
        case MenuItemID.MenuItemID_CaptureToDisc:
          _canRecordDirectlyToDisc = status.Enable;
          break;
        case MenuItemID.MenuItemID_CaptureToHardDisk:
          _canCaptureToHardDisk = status.Enable;
          break;
        case MenuItemID.MenuItemID_Export:
          _canPrepareExport = status.Enable;
          break;
        case MenuItemID.MenuItemID_Save:
          _canSaveProject = status.Enable;
          break;
        case MenuItemID.MenuItemID_SaveAs:
          _canSaveAsProject = status.Enable;
          break;
        case MenuItemID.MenuItemID_ModifyAuthoringProject:
          _canModifyAuthoringProject = status.Enable;
          break;
        case MenuItemID.MenuItemID_BurnAgain:
          _canBurnAgain = status.Enable;
          break;
        case MenuItemID.BLU_RAY:
          _canWriteToBlueRayDisc = status.Enable;
          break;
        case MenuItemID.EXP_DVD_VR:
          _canWriteToEditableDVD = status.Enable;
          break;
        }

        // Runs for every status, so items whose IDs have no flag can still be enabled or disabled.
        SetMenuStatus( status.ID, status.Show, status.Enable );
      }
    }

    /// <summary>
    /// Applies one status to all five bound menus. The continue and start-new pair is whichever
    /// SetMenuState chose last. A null list is skipped by the overload.
    /// </summary>
    public void SetMenuStatus(MenuItemID id, bool show, bool enable)
    {
        SetMenuStatus(_captureImportMenu, id, show, enable);
        SetMenuStatus(_editMenu, id, show, enable);
        SetMenuStatus(_createExportMenu, id, show, enable);
        SetMenuStatus(ContinueMenu, id, show, enable);
        SetMenuStatus(StartNewMenu, id, show, enable);
    }

    /// <summary>
    /// Only items directly in list are compared; children held in an item's Items are not searched.
    /// Every item carrying the ID is updated, and a null or empty list is a no-op.
    /// </summary>
    public void SetMenuStatus(ICollection<MenuItemSource> list, MenuItemID id, bool show, bool enable)
    {

      if ( list != null && list.Count > 0 )
      {
        foreach( var item in list )
        {
          if ( id == item.ID ) 
          {
            item.IsEnabled = enable;
            var command = item.Command as CompositeCommand;
            if ( command != null )
            {
              // Disabling the item alone does not re-query the command. Raising CanExecuteChanged
              // makes bound controls call canExecute again, which reads the _can* flag
              // UpdateMenuStatus set just before.
              command.RaiseCanExecuteChanged( );
            }
          }
        }
      }
    }

    /// <summary>
    /// Resets the drop zone when the page becomes active. The as-cast yields null unless
    /// DropZoneDragDrop still holds a DropZoneDragDrop.
    /// </summary>
    public void PageActived()
    {
      ( DropZoneDragDrop as DropZoneDragDrop ).Reset( );
    }


    /// <summary>
    /// Adds the editable DVD entry at once with no command, then completes it on the dispatcher.
    /// With one recorder the command goes on the entry itself. With several, one child per recorder
    /// carries its drive letter. With none, the entry keeps no command.
    /// </summary>
    private void AppendEditableDvdSubMenu( ICollection<MenuItemSource> root )
    {
      if ( DocTypePermission.IsDVDVREnabled( ) )
      {
        MenuItemSource EditableDVDMenu = new MenuItemSource( Strings.StartPageEditableDVD, null, MenuItemID.EXP_DVD_VR, false );
        root.Add( EditableDVDMenu );
        // BeginInvoke queues the device query at Normal priority and returns at once, so callers
        // see the bare entry first and the command or children appear afterwards.
        Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Normal, new Action( ( ) =>
        {
          var result = AMCMethods.ExpressFunc.GetDeviceNameList( ExEllemexDeviceType.Recorder, "DISC" );
          if ( result.Count == 1 )
          {
            EditableDVDMenu.Command = IWriteToEditableDVDCommand;
          }
          else if ( result.Count > 1 )
          {
            foreach ( var item in result )
            {
              // Each child passes the device's DriveLetter as the command parameter, which
              // WriteToEditableDVD converts with Convert.ToChar.
              EditableDVDMenu.Items.Add( new MenuItemSource( item.DeviceName, IWriteToEditableDVDCommand, item.DriveLetter, MenuItemID.EXP_DVD_VR ) );
            }
          }
        } ) );
      }
    }

    /// <summary>
    /// Unlike the editable DVD entry, this entry is added without a permission check. It carries
    /// MenuItemID_CaptureToDisc, so UpdateMenuStatus can enable or disable it.
    /// </summary>
    private void AppendRecordDirectlyToDiscSubMenu( ICollection<MenuItemSource> root )
    {
      MenuItemSource RecordDirectlyToDiscMenu = new MenuItemSource( Strings.StartPageRecordDirectlyToDisc, null, MenuItemID.MenuItemID_CaptureToDisc, false );
      root.Add( RecordDirectlyToDiscMenu );
      Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Normal, new Action( ( ) =>
      {
        var result = AMCMethods.ExpressFunc.GetDeviceNameList( ExEllemexDeviceType.Recorder, "DISC" );
        // A count of 0 also takes this branch, so the entry gets the command even when no recorder
        // is listed.
        if ( result.Count <= 1 )
        {
          RecordDirectlyToDiscMenu.Command = IRecordDirectlyToDiscCommand;
        }
        else if ( result.Count > 1 )
        {
          foreach ( var item in result )
          {
            RecordDirectlyToDiscMenu.Items.Add( new MenuItemSource( item.DeviceName, IRecordDirectlyToDiscCommand, item.DriveLetter, MenuItemID.MenuItemID_CaptureToDisc ) );
          }
        }
      } ) );
    }

    /// <summary>
    /// Queries reader devices rather than recorders. Each child carries the device's position in
    /// the list as its parameter, which ImportFromAVCHDDisc reads back as an int.
    /// </summary>
    private void AppendImportFromAVCHDDiscSubMenu( ICollection<MenuItemSource> root, bool showUpgradIcon )
    {
      MenuItemSource ImportFromAVCHDDiscMenu = new MenuItemSource( Strings.StartPageDisc, null, showUpgradIcon );
      root.Add( ImportFromAVCHDDiscMenu );

      Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Normal, new Action( ( ) =>
      {
        var result = AMCMethods.ExpressFunc.GetDeviceNameList( ExEllemexDeviceType.Reader, "DISC" );
        if ( result.Count == 1 )
        {
          ImportFromAVCHDDiscMenu.Command = IImportFromAVCHDDiscCommand;
        }
        else if ( result.Count > 1 )
        {
          foreach ( var item in result )
          {
            // The index is the item's position in the returned list; the third reader gets 2.
            ImportFromAVCHDDiscMenu.Items.Add( new MenuItemSource( item.DeviceName, IImportFromAVCHDDiscCommand, result.IndexOf( item ), showUpgradIcon ) );
          }
        }
      } ) );
    }

    /// <summary>
    /// All four AVCHD targets share the single OUTPUT_AVCHD upgrade-icon flag, while the group item
    /// itself is built with false.
    /// </summary>
    private void AppendWriteToAVCHDSubMenu( ICollection<MenuItemSource> root )
    {
      if ( DocTypePermission.IsAVCHDEnabled( ) )
      {
        bool showUpgradIcon = LicenseHelper.IsShowUpgradeIcon( Ellemex.License.LicenseLimitationId.OUTPUT_AVCHD );
       
        MenuItemSource WriteToAVCHDMenu = new MenuItemSource( Strings.StartPageAVCHD, null, false );
        WriteToAVCHDMenu.Items.Add( new MenuItemSource( Strings.StartPageDVD, IWriteToDiscCommand, showUpgradIcon ) );
        WriteToAVCHDMenu.Items.Add( new MenuItemSource( Strings.StartPageHardDriveFolder, IWriteToHardDriveFolderCommand, showUpgradIcon ) );
        WriteToAVCHDMenu.Items.Add( new MenuItemSource( Strings.StartPageMemoryStick, IWriteToMemoryStickCommand, showUpgradIcon ) );
        WriteToAVCHDMenu.Items.Add( new MenuItemSource( Strings.StartPageSDCard, IWriteToSDCardCommand, showUpgradIcon ) );
        root.Add( WriteToAVCHDMenu );
      }
    }

    /// <summary>
    /// Only the disc entry depends on devices; the camera and hard-drive entries get fixed commands
    /// immediately. All three entries pass false for the upgrade icon.
    /// </summary>
    private void AppendImportFromAVCHDSubMenu( ICollection<MenuItemSource> root )
    {
      if ( DocTypePermission.IsImportAVCHDEnabled( ) )
      {
        MenuItemSource ImportFromAVCHDMenu = new MenuItemSource( Strings.StartPageImportFromAVCHD, null, false );
        ImportFromAVCHDMenu.Items.Add( new MenuItemSource( Strings.StartPageCamera, IImportFromAVCHDCameraCommand, false ) );
        AppendImportFromAVCHDDiscSubMenu( ImportFromAVCHDMenu.Items, false ); 
        ImportFromAVCHDMenu.Items.Add( new MenuItemSource( Strings.StartPageHardDrive, IImportFromAVCHDHardDriveCommand, false ) );
        root.Add( ImportFromAVCHDMenu );
      }
    }

    /// <summary>
    /// Added only when DVD-Video is permitted. The upgrade icon follows the OUTPUT_DVD_VIDEO
    /// limitation.
    /// </summary>
    private void AppendWriteToDVDMenu( ICollection<MenuItemSource> root )
    {
      if ( DocTypePermission.IsDVDVideoEnabled( ) )
      {
        bool showUpgradeIcon = LicenseHelper.IsShowUpgradeIcon(Ellemex.License.LicenseLimitationId.OUTPUT_DVD_VIDEO);
        root.Add( new MenuItemSource( Strings.StartPageDVDVideo, IWriteToDVDCommand, showUpgradeIcon ));
      }
    }

    private void AppendWriteToMiniDVDMenu( ICollection<MenuItemSource> root )
    {
      if ( DocTypePermission.IsMiniDVDEnabled( ) )
      {
        // Mini DVD checks the same OUTPUT_DVD_VIDEO limitation as DVD-Video for its upgrade icon.
        bool showUpgradeIcon = LicenseHelper.IsShowUpgradeIcon(Ellemex.License.LicenseLimitationId.OUTPUT_DVD_VIDEO);
        root.Add( new MenuItemSource( Strings.StartPageminiDVD, IWriteToMiniDVDCommand, showUpgradeIcon ) );
      }
    }

    /// <summary>
    /// The DVD group is added only when at least one child was added. The editable DVD entry
    /// counts, because it is added before its device query runs.
    /// </summary>
    private void AppendWriteToDVDSubMenu( ICollection<MenuItemSource> root )
    {
      MenuItemSource menu = new MenuItemSource( Strings.StartPageDVD, null, false);
      AppendWriteToDVDMenu( menu.Items );
      AppendEditableDvdSubMenu( menu.Items );
      AppendWriteToMiniDVDMenu( menu.Items );

      if ( menu.Items.Count > 0 )
      {
        root.Add( menu ); 
      }
    }

    private void AppendWriteToBluRayMenu( ICollection<MenuItemSource> root )
    {
      if ( DocTypePermission.IsBluRayEnabled( ) )
      {
        bool showUpgradeIcon = LicenseHelper.IsShowUpgradeIcon(Ellemex.License.LicenseLimitationId.OUTPUT_HD_BLURAY_VIDEO);
        root.Add( new MenuItemSource( Strings.StartPageBlurayDisc, IWriteToBlueRayDiscCommand, MenuItemID.BLU_RAY, showUpgradeIcon ) );
      }
    }

    /// <summary>
    /// mode picks one of three item sets. Nothing is added when movies are not permitted or when
    /// mode matches no case.
    /// </summary>
    private void AppendMakeMovieMenu( ICollection<MenuItemSource> root, MakeMovieType mode)
    {
      if ( DocTypePermission.IsMovieEnabled( ) )
      {
        switch ( mode )
        {
        case MakeMovieType.NormalMakeMovie:
          // Here the third argument is the command parameter, the label itself, which
          // IMakeExpressMovieCommand compares against to tell slide show from express movie.
          root.Add( new MenuItemSource( Strings.StartPageMakeSlideShow, IMakeExpressMovieCommand, Strings.StartPageMakeSlideShow, false ) );
          root.Add( new MenuItemSource( Strings.StartPageMakeExpressMovie, IMakeExpressMovieCommand, Strings.StartPageMakeExpressMovie, false ) );
          root.Add( new MenuItemSource( Strings.StartPageMakeAdvancedMovie, IMakeAdvancedMovieCommand, false ) );
          break;
        case MakeMovieType.EditMakeMovie:
          root.Add( new MenuItemSource( Strings.StartPageEditMovieOrSlideShow, IMakeMovieOrSlideShowCommand, false ) );
          break;
        case MakeMovieType.NewMakeMovie:
          root.Add( new MenuItemSource( Strings.StartPageStartNewEllemexVideoProject, IStartNewProjectCommand, false ) );
          break;
        }
      }
    }

    private void AppendCaptureToHardDiskMenu( ICollection<MenuItemSource> root )
    {
      // The capture entry appears only when the global CAPTURE limitation equals exactly 1; any
      // other value omits it.
      if ( LicenseHelper.GetLimitationGlobalValue( Ellemex.License.LicenseLimitationId.CAPTURE, false ) == 1 )
      {
        root.Add( new MenuItemSource( Strings.StartPageCaptureFromCameraOrTV, ICaptureToHardDiskCommand, MenuItemID.MenuItemID_CaptureToHardDisk, false ) );
      }
    }

    private void AppendExportMenu(ICollection<MenuItemSource> root)
    {
        // Export follows the same rule, using the DISC_EXPORT limitation; only the editing
        // continue menu uses this helper.
        if (LicenseHelper.GetLimitationGlobalValue(Ellemex.License.LicenseLimitationId.DISC_EXPORT, false) == 1)
        {
            root.Add(new MenuItemSource(Strings.StartPageExport, IPrepareExportCommand, MenuItemID.MenuItemID_Export, false));
        }
    }

    /// <summary>
    /// Builds the three normal-page menus in display order. Each call replaces the previous
    /// collections, and their disc entries are completed later on the dispatcher.
    /// </summary>
    private void CreateNormalMenu()
    {
      _captureImportMenu = new ObservableCollection<MenuItemSource>( );
      AppendImportFromAVCHDSubMenu( _captureImportMenu );
      _captureImportMenu.Add( new MenuItemSource( Strings.StartPageImportFile, IImportFileCommand, false ) );
      AppendCaptureToHardDiskMenu( _captureImportMenu );
      AppendRecordDirectlyToDiscSubMenu( _captureImportMenu );

      _editMenu = new ObservableCollection<MenuItemSource>( );
      AppendMakeMovieMenu( _editMenu, MakeMovieType.NormalMakeMovie );
      _editMenu.Add( new MenuItemSource( Strings.StartPageOpenEllemexVideoProject, IOpenEllemexVideoProjectCommand, false ) );
      _editMenu.Add( new MenuItemSource( Strings.StartPageOpenWindowsLiveMovieMakerProject, IOpenWindowsLiveMovieMakerProjectCommand, false ) );

      _createExportMenu = new ObservableCollection<MenuItemSource>( );
      AppendWriteToAVCHDSubMenu( _createExportMenu );
      AppendWriteToBluRayMenu( _createExportMenu );
      AppendWriteToDVDSubMenu( _createExportMenu );
    }

    /// <summary>
    /// Continue menu: the make-movie items, a disc group holding the AVCHD, Blu-ray and DVD
    /// targets, then capture. Start-new menu: a new project, the two open-project items and record
    /// to disc.
    /// </summary>
    private void CreateCaptureToHardDiskContinueMenu()
    {
      _captureToHardDiskContinueMenu = new ObservableCollection<MenuItemSource>( );
      AppendMakeMovieMenu( _captureToHardDiskContinueMenu, MakeMovieType.NormalMakeMovie );
      MenuItemSource menu = new MenuItemSource( Strings.StartPageCreateADisc, null, false );
      AppendWriteToAVCHDSubMenu( menu.Items );
      AppendWriteToBluRayMenu( menu.Items );
      AppendWriteToDVDSubMenu( menu.Items );
      _captureToHardDiskContinueMenu.Add( menu );
      AppendCaptureToHardDiskMenu( _captureToHardDiskContinueMenu );

      _captureToHardDiskStartNewMenu = new ObservableCollection<MenuItemSource>( );
      AppendMakeMovieMenu( _captureToHardDiskStartNewMenu, MakeMovieType.NewMakeMovie );
      _captureToHardDiskStartNewMenu.Add( new MenuItemSource( Strings.StartPageOpenEllemexVideoProject, IOpenEllemexVideoProjectCommand, false ) );
      _captureToHardDiskStartNewMenu.Add( new MenuItemSource( Strings.StartPageOpenWindowsLiveMovieMakerProject, IOpenWindowsLiveMovieMakerProjectCommand, false ) );
      AppendRecordDirectlyToDiscSubMenu( _captureToHardDiskStartNewMenu );
    }

    /// <summary>
    /// Continue menu after editing: the disc group, export, edit movie, capture, Save and Save As.
    /// Save and Save As carry IDs, so UpdateMenuStatus can switch them.
    /// </summary>
    private void CreateEditContinueMenu()
    {
      _editContinueMenu = new ObservableCollection<MenuItemSource>( );
      MenuItemSource menu = new MenuItemSource( Strings.StartPageCreateADisc, null, false );
      AppendWriteToAVCHDSubMenu( menu.Items );
      AppendWriteToBluRayMenu( menu.Items );
      AppendWriteToDVDSubMenu( menu.Items );
      _editContinueMenu.Add( menu );
      AppendExportMenu( _editContinueMenu );
      AppendMakeMovieMenu( _editContinueMenu, MakeMovieType.EditMakeMovie );
      AppendCaptureToHardDiskMenu( _editContinueMenu );
      _editContinueMenu.Add( new MenuItemSource( Strings.StartPageSave, ISaveProjectCommand, MenuItemID.MenuItemID_Save, false ) );
      _editContinueMenu.Add( new MenuItemSource( Strings.StartPageSaveAs, ISaveAsProjectCommand, MenuItemID.MenuItemID_SaveAs, false ) );

      _editStartNewMenu = new ObservableCollection<MenuItemSource>( );
      AppendMakeMovieMenu( _editStartNewMenu, MakeMovieType.NewMakeMovie );
      _editStartNewMenu.Add( new MenuItemSource( Strings.StartPageOpenEllemexVideoProject, IOpenEllemexVideoProjectCommand, false ) );
      _editStartNewMenu.Add( new MenuItemSource( Strings.StartPageOpenWindowsLiveMovieMakerProject, IOpenWindowsLiveMovieMakerProjectCommand, false ) );
      AppendRecordDirectlyToDiscSubMenu( _editStartNewMenu );
    }

    /// <summary>
    /// Whether the three authoring items appear depends on the host's answer to
    /// MENU_LEAVE_CREATE_AUTHOR at build time. That request is sent every time the burn menus are
    /// rebuilt.
    /// </summary>
    private void CreateBurnContinueMenu()
    {
      _burnContinueMenu = new ObservableCollection<MenuItemSource>( );
      _burnContinueMenu.Add( new MenuItemSource( Strings.StartPageBurnAgain, IBurnAgainCommand, MenuItemID.MenuItemID_BurnAgain, false ) );
      bool isCreated = AMCMethods.CommandHandler(AMCCommandId.MENU_LEAVE_CREATE_AUTHOR, IntPtr.Zero, IntPtr.Zero);
      if ( isCreated )
      {
        _burnContinueMenu.Add( new MenuItemSource( Strings.StartPageEditCreatedProject, IModifyAuthoringProjectCommand, MenuItemID.MenuItemID_ModifyAuthoringProject, false ) );
        _burnContinueMenu.Add( new MenuItemSource( Strings.StartPageSave, ISaveProjectCommand, MenuItemID.MenuItemID_Save, false ) );
        _burnContinueMenu.Add( new MenuItemSource( Strings.StartPageSaveAs, ISaveAsProjectCommand, MenuItemID.MenuItemID_SaveAs, false ) );
      }

      _burnStartNewMenu = new ObservableCollection<MenuItemSource>( );
      AppendMakeMovieMenu( _burnStartNewMenu, MakeMovieType.NewMakeMovie );
      _burnStartNewMenu.Add( new MenuItemSource( Strings.StartPageOpenEllemexVideoProject, IOpenEllemexVideoProjectCommand, false ) );
      _burnStartNewMenu.Add( new MenuItemSource( Strings.StartPageOpenWindowsLiveMovieMakerProject, IOpenWindowsLiveMovieMakerProjectCommand, false ) );
      AppendCaptureToHardDiskMenu( _burnStartNewMenu );
      AppendRecordDirectlyToDiscSubMenu( _burnStartNewMenu );
    }

    /// <summary>
    /// Continue menu after recording to disc: edit the current disc or capture to disc again. The
    /// start-new menu matches the burn one.
    /// </summary>
    private void CreateRecordToDiscContinueMenu()
    {
      _recordToDiscContinueMenu = new ObservableCollection<MenuItemSource>( );
      _recordToDiscContinueMenu.Add( new MenuItemSource( Strings.StartPageEditCurrentDisc, IEditCurrentDiscCommand, false ) );
      _recordToDiscContinueMenu.Add( new MenuItemSource( Strings.StartPageCaptureToDiscAgain, ICaptureToDiscAgainCommand, false ) );

      _recordToDiscStartNewMenu = new ObservableCollection<MenuItemSource>( );
      AppendMakeMovieMenu( _recordToDiscStartNewMenu, MakeMovieType.NewMakeMovie );
      _recordToDiscStartNewMenu.Add( new MenuItemSource( Strings.StartPageOpenEllemexVideoProject, IOpenEllemexVideoProjectCommand, false ) );
      _recordToDiscStartNewMenu.Add( new MenuItemSource( Strings.StartPageOpenWindowsLiveMovieMakerProject, IOpenWindowsLiveMovieMakerProjectCommand, false ) );
      AppendCaptureToHardDiskMenu( _recordToDiscStartNewMenu );
      AppendRecordDirectlyToDiscSubMenu( _recordToDiscStartNewMenu );
    }

    /// <summary>
    /// Stores the type first, so the rebuilt menus, the later analytics and UpdateMenuStatus all
    /// see it. The normal and default cases rebuild only the normal menus and leave ContinueMenu
    /// and StartNewMenu as they were.
    /// </summary>
    internal void SetMenuState( StartPageType type )
    {
      _startPageType = type;
      switch ( type )
      {
      case StartPageType.CaptureToHardDiscContinueMenu:
        CreateCaptureToHardDiskContinueMenu( );
        ContinueMenu = _captureToHardDiskContinueMenu;
        StartNewMenu = _captureToHardDiskStartNewMenu;
        break;
      case StartPageType.EditContinueMenu:
        CreateEditContinueMenu( );
        ContinueMenu = _editContinueMenu;
        StartNewMenu = _editStartNewMenu;
        break;
      case StartPageType.BurnContinueMenu:
        CreateBurnContinueMenu( );
        ContinueMenu = _burnContinueMenu;
        StartNewMenu = _burnStartNewMenu;
        break;
      case StartPageType.RecordToDiscContinueMenu:
        CreateRecordToDiscContinueMenu( );
        ContinueMenu = _recordToDiscContinueMenu;
        StartNewMenu = _recordToDiscStartNewMenu;
        break;
      case StartPageType.NormalMenu:
      default:
        CreateNormalMenu( );
        break;
      }

      // Runs after the menus exist, so SetMenuStatus finds the new items when it applies the
      // host's status for this type.
      UpdateMenuStatus( );
    }

    /// <summary>
    /// Culture "en-GB" gives "en" and turns the image on. "de-DE" or a null UICulture leaves it
    /// off.
    /// </summary>
    private void DetermineDropLabel()
    {
      UseDropLabelImage = false;
      var culture = App.Current.UICulture;
      if ( culture != null && culture.TwoLetterISOLanguageName.ToLower( ) == "en" )
      {
        UseDropLabelImage = true;
      }
    }

    /// <summary>
    /// Asks the host whether its content folders are installed; the boolean result of
    /// CommandHandler is stored unchanged.
    /// </summary>
    private void CheckContentInstalled()
    {
      IsContentInstalled = AMCMethods.CommandHandler(AMCCommandId.REQUEST_IS_FOLDERS_INSTALLED, IntPtr.Zero, IntPtr.Zero);
    }
  }
}
