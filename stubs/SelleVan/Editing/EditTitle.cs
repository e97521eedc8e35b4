// Stand-in for the editing engine's EditTitle: one title of the project with its easy, expert and template movies, opened in the mode recorded last.

using SelleVan.Common;
using SelleVan.Editing.Interface;
using SelleVan.Movie.Interface;

namespace SelleVan.Editing
{
    public class EditTitle
    {
        public EditTitle(int titleId)
        {
            // The mode recorded last: by the start page's Make advanced movie (AdvancedMode) or Make
            // express movie, or by the editor's mode switch (Advance, the same mode).
            ActiveMode = EditingSolution.Configuration.Timeline.LastProjectMode == ProjectMode.AdvancedMode ? MovieMode.Expert : MovieMode.Easy;
        }

        public MovieMode ActiveMode { get; set; }

        public EditItem EasyMovie { get; set; }

        public EditItem AdvMovie { get; set; }

        public EditItem TemplateMovie { get; set; }

        public TitleOptions ProjectOption { get; set; }

        /// <summary>
        /// The movie of the active mode.
        /// </summary>
        public IEditItem ActiveMovie
        {
            get { return ActiveMode == MovieMode.Expert ? AdvMovie : EasyMovie; }
        }
    }
}
