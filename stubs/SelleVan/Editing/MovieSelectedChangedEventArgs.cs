// Stand-in for the editing engine's MovieSelectedChangedEventArgs: another movie (title) became the current one (no listener reads its settings).

using System;
using SelleVan.MovieOption.Interface;

namespace SelleVan.Editing
{
    public class MovieSelectedChangedEventArgs : EventArgs
    {
        public MovieSelectedChangedEventArgs(IMovieSetting oldSetting, IMovieSetting newSetting)
        {
        }
    }
}
