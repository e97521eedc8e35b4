/*
 * Player view model that fills its title list from the media source's stream-container children
 * and starts with the first of them. When playback finishes it asks the master view model to
 * switch back to the view named in ViewModeToReturnTo, which callers must set before playback
 * ends.
 */
using System.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Helper;

namespace Ellemex.Recode.ViewModels
{
    // Video Player view model
    // Handles returning to another view when playback is finished
    public sealed class VideoPlaybackVM : MasterPlaybackVM
    {
        public string ViewModeToReturnTo { get; set; }

        #region Controller

        public override GenericPlaybackController CreateVideoPlaybackController(RenderingTargetType renderingType)
        {
            return new VideoPlaybackController(renderingType);
        }

        #endregion

        #region Helper Functions

        protected override void OnPlaybackDone(bool accept)
        {
            // The base handling runs first; the view switch follows regardless of accept.
            base.OnPlaybackDone(accept);

            // When playback is done, return to the previous view
            Locator.Instance.MasterVM.TrySelectView(ViewModeToReturnTo);
        }

        protected override void CurrentlyPlayingTitleChanged()
        {
            // Pushes the newly selected title to the controller, then notifies the bindings that
            // depend on "Title".
            Controller.CurrentlyPlayingTitle = CurrentlyPlayingTitle;
            ReportPropertyChanged("Title");
        }

        /// <summary>
        /// Left empty so that property changes on the current job trigger none of the base class's
        /// reactions.
        /// </summary>
        protected override void CurrentJobPropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        protected override void MediaSourceChanged()
        {
            // Clearing first means that the old titles disappear even when the new source is null.
            Titles.Clear();

            if (MediaSource == null)
            {
                return;
            }
            
            Titles = new System.Collections.ObjectModel.ObservableCollection<PttItem>(MediaSource.ImmediateChildren().Where(a => a is IStreamContainer).Select(a => a as PttItem));
            // With no stream-container children, no title is selected.
            CurrentlyPlayingTitle = Titles.FirstOrDefault();
            ReportPropertyChanged("Title");
        }

        #endregion
    }
}
