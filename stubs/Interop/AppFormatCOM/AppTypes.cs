// Stand-in for the AppFormat COM library's disc application types: the values the disc checks compare with.
namespace AppFormatCOM.Interop
{
    public enum AppTypes
    {
        AT_NoApp,
        AT_PSX,
        AT_PS2,
        APP_TYPE_DVDVR,
    }
}
