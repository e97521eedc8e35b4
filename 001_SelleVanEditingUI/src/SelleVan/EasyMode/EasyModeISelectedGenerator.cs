/*
 * Presents an easy-mode view model through the ISelected interface, turning its selected view
 * models into their data models each time a property is read. Each list is rebuilt on every read.
 * The single-selection property also treats a linked video and audio pair as one item, and setting
 * it clears the whole selection before selecting the new item's virtual item.
 */
using SelleVan.Editing;
using SelleVan.EditingUI;
using SelleVan.Movie.Interface;

namespace SelleVan.EasyMode
{
    class EasyModeISelectedGenerator : ISelected
    {
        EasyModeViewModel easyMode;
        public EasyModeISelectedGenerator(EasyModeViewModel easyMode)
        {
            this.easyMode = easyMode;
        }

        public System.Collections.Generic.List<IMovieItem> SelectedItems
        {
            get
            {
                System.Collections.Generic.List<IMovieItem> results = new System.Collections.Generic.List<IMovieItem>();

                // The foreach cast expects every selected entry to be an
                // EasyModeVisualItemViewModel.
                foreach (EasyModeVisualItemViewModel item in easyMode.SelectedItems)
                {
                    results.Add(item.DataModel);
                }

                return results;
            }
        }

        public System.Collections.Generic.List<IMovieItem> SelectedItemsUnderCurrentTime
        {
            get
            {
                System.Collections.Generic.List<IMovieItem> results = new System.Collections.Generic.List<IMovieItem>();

                foreach (EasyModeVisualItemViewModel item in easyMode.SelectedItems)
                {
                    // An item counts as under the playhead when CurrentTime lies between StartTime
                    // and StartTime + Duration inclusive.
                    if (item.StartTime <= easyMode.CurrentTime && item.StartTime + item.Duration >= easyMode.CurrentTime)
                    {
                        results.Add(item.DataModel);
                    }
                }

                return results;
            }
        }

        public IMovieItem OnlySelectedItem
        {
            get
            {
                var selectedItems = easyMode.SelectedItems;

                // A count of 1 returns that item. A count of 2 returns the video only when it is
                // linked to the other item, an audio item. Any other count returns null.
                if (selectedItems.Count == 1)
                {
                    return selectedItems[0].DataModel;
                }
                else if (selectedItems.Count == 2)
                {
                    // For the Linkable item, Link Video/Audio or NoEasyItem.
                    VideoItem visual = null;
                    AudioItem audio = null;
                    foreach (EasyModeVisualItemViewModel item in selectedItems)
                    {
                        if (visual == null)
                        {
                            visual = item.DataModel as VideoItem;
                        }

                        if (audio == null)
                        {
                            audio = item.DataModel as AudioItem;
                        }
                    }

                    // Example: a video and its own linked audio return the video; two unrelated
                    // clips, or two videos, return null.
                    if (visual != null && audio != null && visual.LinkedItem == audio)
                    {
                        return visual;
                    }               
                }
                
                return null;
            }

            set
            {
                // Setting the item that is already the single selection does nothing, so the
                // selection is not cleared and rebuilt.
                IMovieItem selectedItem = OnlySelectedItem;

                if (selectedItem != null && value == selectedItem)
                {
                    return;
                }

                // Setting null only clears the selection.
                easyMode.ClearAllSelectors();

                if (value != null)
                {
                    VisualItem tempVisual = value.GetVirtualItem as VisualItem;

                    if (tempVisual != null)
                    {
                        tempVisual.IsSelected = true;
                    }
                }
            }
        }
    }
}
