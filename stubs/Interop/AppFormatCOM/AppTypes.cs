// Stand-in for the AppFormat COM library's disc application types (game discs, none).
namespace AppFormatCOM.Interop
{
    public enum AppTypes
    {
        AT_Unknown = 0,
        AT_NoApp,
        AT_PSX,
        AT_PS2,
        APP_TYPE_DVDVR,
    }
}
