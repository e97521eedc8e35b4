// Stand-in for the Toolkit's shell API: the shell special-folder ids (CSIDL) the callers pass to SHGetFolderPath.
namespace Ellemex.Framework.Toolkit.ShellLib
{
    public static class ShellApi
    {
        /// <summary>
        /// Shell special folders (the values of shlobj.h).
        /// </summary>
        public enum CSIDL
        {
            CSIDL_MYVIDEO = 0x000e,
            CSIDL_COMMON_MUSIC = 0x0035,
            CSIDL_COMMON_PICTURES = 0x0036,
            CSIDL_COMMON_VIDEO = 0x0037
        }
    }
}
