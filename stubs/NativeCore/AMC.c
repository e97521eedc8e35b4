/* Stand-in for the native core's AMC.dll: starts and stops nothing, passes traces to the debugger output. */
#include <windows.h>

/* AMCMethods.AMCInit: the core is ready. */
__declspec(dllexport) BOOL WINAPI AMCInit(void)
{
    return TRUE;
}

__declspec(dllexport) void WINAPI AMCUnInit(void)
{
}

/* AMCMethods.Trace (CharSet.Unicode): the text to the debugger output. */
__declspec(dllexport) void WINAPI Trace(LPCWSTR str)
{
    OutputDebugStringW(str);
}
