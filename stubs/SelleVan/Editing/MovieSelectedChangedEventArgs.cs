// Stand-in for the editing engine's MovieSelectedChangedEventArgs: another movie (title) became the current one, with the old and new settings.

using System;
using SelleVan.MovieOption.Interface;

namespace SelleVan.Editing
{
    public class MovieSelectedChangedEventArgs : EventArgs
    {
        public MovieSelectedChangedEventArgs(IMovieSetting oldSetting, IMovieSetting newSetting)
        {
            OldSetting = oldSetting;
            NewSetting = newSetting;
        }

        public IMovieSetting OldSetting { get; private set; }

        public IMovieSetting NewSetting { get; private set; }

        public bool IsNeedCalculateBlackBars { get; set; }
    }
}
