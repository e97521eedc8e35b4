/*
 * Holds file paths and a theme id; the timeline handler reads only FileList.
 */
namespace SelleVan.EditingUI
{
    public class PreAddedFilesArgs
    {
        public string[] FileList { get; set; }

        public string ThemeId { get; set; }
    }
}
