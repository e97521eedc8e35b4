/* Stand-in for the native core's ExpressUI.dll: keeps the main window, opens the pages the start page's and the header's commands name (WM_SWITCHPAGE to that window) and answers every query and other command with nothing. */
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

static HWND mainWindow;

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
