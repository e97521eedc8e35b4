// Stand-in for the editing engine's movie loader: opens the title handed over by the program; the project stream itself is not parsed here (no engine), so the title opens with empty movies; once the editor has handled the load the status is idle again.

using System.Threading;
using SelleVan.Common;
using SelleVan.MovieOption.Interface;

namespace SelleVan.Editing
{
    public class MovieLoader
    {
        private readonly EditingManager _manager;
        private TitleLoadInfo _pending;

        public MovieLoader(EditingManager manager)
        {
            _manager = manager;
        }

        public void PreLoad(TitleLoadInfo info)
        {
            _pending = info;
        }

        public void PreSetting(IMovieSetting setting, TitleOptions projectSetting)
        {
            EditTitle title = _manager.CurrentTitle;
            if (title != null)
            {
                title.ProjectOption = projectSetting;
                _manager.SetMovieSetting(setting);
            }
        }

        /// <summary>
        /// Opens the pre-loaded title and raises EditingLoadedEvent; settingLoaded tells whether the
        /// title came with its options.
        /// </summary>
        public void LoadAsync(ref bool settingLoaded)
        {
            TitleLoadInfo info = _pending;
            int titleId = info == null ? 0 : info.TitleId;
            _manager.SetEditingStatus(EditingStatus.Loading);
            if (info == null)
            {
                // The core handed over no title: every start-page project begins a new, empty one.
                _manager.RemoveEditTitle(titleId);
            }
            EditTitle title = _manager.AddEditTitle(titleId);
            title.ProjectOption = info == null ? null : info.Options;
            if (title.EasyMovie == null)
            {
                _manager.CreateEasyMovie(title);
            }
            if (title.AdvMovie == null)
            {
                _manager.CreateAdvMovie(title);
            }
            _manager.CurrentTitleId = titleId;
            settingLoaded = title.ProjectOption != null;
            _manager.SetEditingStatus(EditingStatus.Ready);
            EditingSolution.GetEvent<EditingLoadedEvent>().Publish(new EditingLoadedEventArgs(LoadError.NoError, null));
            // The editor handles the load on its thread (the progress dialog's check, queued before
            // this, shows no dialog at Ready); after that the engine is idle again.
            SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
            context.Post(delegate { _manager.SetEditingStatus(EditingStatus.None); }, null);
        }
    }
}
