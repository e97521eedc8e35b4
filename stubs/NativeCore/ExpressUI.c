/* Stand-in for the native core's ExpressUI.dll: keeps the main window, opens the pages the start page's and the header's commands name (WM_SWITCHPAGE to that window), hands the program the bridge table, in which it permits the movie project, and answers every other query and command with nothing. */
#include <windows.h>

/* MainWindow's message from the core: switch to the page in wParam. */
#define WM_SWITCHPAGE (0x0C00 + 0x34)

/* MainWindow's PageId. */
#define PageId_StartPage 1
#define PageId_EditingPage 10

/* AMCCommandId: the first commit's numbers, with the names the callers use for them. */
#define StartMovieProject 4     /* VIDEOEDITING: the start page's make-a-movie and make-a-slide-show */
#define CanExit 8               /* UnInitPre: MainWindow.OnClosing asks whether the program may close */
#define OpenProject_NV 12       /* OPEN: the start page's open-project */
#define StartNewProject 22      /* NEW: the start page's new project */
/* AMCCommandId members of their own, added after the first commit. */
#define CMD_EditingPageHome 42  /* the header's Home */
#define UninitUI 80             /* and then whether its pages may close */

/* ProjectType: the movie project, the one kind of project the core opens (on the editing page). */
#define Type_Movie 9

static HWND mainWindow;

/* 010's IExpressInterface: the core's entry points for the bridge (ExpressProxy), in its order, NULL where the core offers none. */
typedef struct
{
    void *OnMiniHubClose;
    void *OnMiniHubFilesAdd;
    void *DoMediaDetection;
    void *CancelDetection;
    void *ImportFromSources;
    void *IsImportingPPT;
    void *GetDeviceNameList;
    void *OnMissingFile;
    void *GetMediaInfo;
    void *GetTitleInfo;
    void *SetTitleInfo;
    void *OnEditingUndoChanged;
    void *SaveProject;
    void *GetCaptureFiles;
    void *GetContentPageFiles;
    int (WINAPI *CheckDocTypePermission)(int docType, int global, int displayError, int importVideoToHD, int checkRecorder, int adverConsume);
    void *UpdateExpressButtonStatus;
    void *DoBeatDetection;
} IExpressInterface;

/* Whether a project of the kind can be made and exported: the movie project can; no disc kind can, as there is neither a recorder nor disc authoring here. The licence is not asked here. */
static int WINAPI CheckDocTypePermission(int docType, int global, int displayError, int importVideoToHD, int checkRecorder, int adverConsume)
{
    return docType == Type_Movie;
}

static IExpressInterface expressInterface = { .CheckDocTypePermission = CheckDocTypePermission };

/* The bridge table App.OnStartup hands to ExpressProxy; it stays the core's. */
__declspec(dllexport) IExpressInterface *WINAPI GetExpressInterface(void)
{
    return &expressInterface;
}

/* MainWindow passes every message through here: the core keeps the window and handles none. */
__declspec(dllexport) BOOL WINAPI MessageHandler(HWND hwnd, int msg, WPARAM wParam, LPARAM lParam)
{
    mainWindow = hwnd;
    return FALSE;
}

static BOOL SwitchPage(int pageId)
{
    return mainWindow != NULL && PostMessageW(mainWindow, WM_SWITCHPAGE, (WPARAM)pageId, 0);
}

__declspec(dllexport) BOOL WINAPI CommandHandler(int cmd, WPARAM wParam, LPARAM lParam)
{
    switch (cmd)
    {
    case StartMovieProject:
    case OpenProject_NV:
    case StartNewProject:
        return SwitchPage(PageId_EditingPage);
    case CMD_EditingPageHome:
        return SwitchPage(PageId_StartPage);
    case CanExit:
    case UninitUI:
        /* Nothing is open in the core, so nothing holds the program. */
        return TRUE;
    default:
        return FALSE;
    }
}

/* No page history: no previous or next page, the normal start page, nothing switched. */
__declspec(dllexport) int WINAPI PageHandler(int cmd, WPARAM wParam, LPARAM lParam)
{
    return 0;
}

__declspec(dllexport) BOOL WINAPI DialogHandler(int cmd, WPARAM wParam, LPARAM lParam)
{
    return FALSE;
}

__declspec(dllexport) void WINAPI GetExportHWAOption(void)
{
}

/* No editing title. */
__declspec(dllexport) BOOL WINAPI GetEditingTitle(void **info)
{
    *info = NULL;
    return FALSE;
}

/* No graphics vendor's hardware decoder. */
__declspec(dllexport) LONGLONG WINAPI GetPartHWDecodingOption(void)
{
    return 0;
}

__declspec(dllexport) BOOL WINAPI CheckAIOptimizeAvaiable(void)
{
    return FALSE;
}

/* No AI graphics device. */
__declspec(dllexport) BSTR WINAPI GetAIGraphicsDevice(void)
{
    return NULL;
}

__declspec(dllexport) int WINAPI GetOptimized(void)
{
    return 0;
}

__declspec(dllexport) int WINAPI CheckAISRNeedUpdated(void)
{
    return 0;
}

__declspec(dllexport) void WINAPI DownloadAISR(void)
{
}

__declspec(dllexport) void WINAPI SendFeedback(void)
{
}
