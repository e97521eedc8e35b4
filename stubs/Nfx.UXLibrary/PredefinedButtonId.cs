// Stand-in for the Nfx UX library's predefined dialog button ids: which standard buttons a ToolWindow shows.
namespace Ellemex.Framework.UXLibrary.Dialogs
{
    public enum PredefinedButtonId
    {
        CloseId,
        Ok,
        ButtonYes,
        ButtonNo,
    }
}
