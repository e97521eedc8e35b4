// Stand-in for the editing engine's movie saver: hands back the title's options; without the engine no project stream is written.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class MovieSaver
    {
        private readonly EditingManager _manager;

        public MovieSaver(EditingManager manager)
        {
            _manager = manager;
        }

        public bool SaveTitle(int titleId, ref TitleLoadInfo info)
        {
            return SaveTitle(titleId, ref info, true);
        }

        /// <summary>
        /// False when the title is not open.
        /// </summary>
        public bool SaveTitle(int titleId, ref TitleLoadInfo info, bool showProgress)
        {
            EditTitle title = _manager.GetEditTitle(titleId);
            if (title == null)
            {
                return false;
            }
            if (info == null)
            {
                info = new TitleLoadInfo();
            }
            info.TitleId = titleId;
            info.Options = title.ProjectOption;
            return true;
        }
    }
}
