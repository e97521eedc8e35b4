using System.Collections.ObjectModel;

namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// The audio and subtitle languages preselected when a DVD is imported.
    /// </summary>
    public class OutputOptions
    {
        public ObservableCollection<StringListItemWithDeleteButton> ListOfPreselectedLanguagesForAudio = new ObservableCollection<StringListItemWithDeleteButton>();
        public ObservableCollection<StringListItemWithDeleteButton> ListOfPreselectedLanguagesForSubtitle = new ObservableCollection<StringListItemWithDeleteButton>();
    }
}
