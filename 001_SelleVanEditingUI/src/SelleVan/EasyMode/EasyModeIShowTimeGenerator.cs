/*
 * Presents an easy-mode view model through ITimeShow: its current time, and the data models of all
 * items, selected or not, whose span contains that time.
 */
using SelleVan.EditingUI;
using SelleVan.Movie.Interface;

namespace SelleVan.EasyMode
{
    class EasyModeIShowTimeGenerator : ITimeShow
    {
        EasyModeViewModel easyMode;
        public EasyModeIShowTimeGenerator(EasyModeViewModel easyMode)
        {
            this.easyMode = easyMode;
        }

        public long CurrentTime
        {
            get
            {
                return easyMode.CurrentTime;
            }
        }

        public System.Collections.Generic.List<IMovieItem> ItemsUnderCurrentTime
        {
            get
            {
                System.Collections.Generic.List<IMovieItem> results = new System.Collections.Generic.List<IMovieItem>();

                // Rebuilt from GetAllItems on each read; an item ending exactly at the current
                // time and one starting there are both included.
                foreach (EasyModeVisualItemViewModel item in easyMode.GetAllItems())
                {
                    // Inclusive on both ends; the end bound is StartTime plus Duration.
                    if (CurrentTime >= item.StartTime && CurrentTime <= item.StartTime + item.Duration)
                    {
                        results.Add(item.DataModel);
                    }
                }

                return results;
            }
        }
    }
}
