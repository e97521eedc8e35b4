// Stand-in for the editing engine's MovieOptionChangedEventArgs: the movie settings changed.

using System;
using SelleVan.MovieOption.Interface;

namespace SelleVan.Editing
{
    public class MovieOptionChangedEventArgs : EventArgs
    {
        public MovieOptionChangedEventArgs(IMovieSetting oldSetting, IMovieSetting newSetting)
        {
            OldSetting = oldSetting;
            NewSetting = newSetting;
        }

        public IMovieSetting OldSetting { get; private set; }

        public IMovieSetting NewSetting { get; private set; }
    }
}
