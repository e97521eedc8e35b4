/*
 * Read-only values an audio item exposes for grouping: name, type, album, artist, genre, duration
 * and color label.
 */
using System;

namespace SelleVan.EditingUI
{
    public interface IAudioGroupItems
    {
        string GroupAudioName { get; }
        Type GroupAudioType { get; }
        string GroupAudioAlbum { get; }
        string GroupAudioArtist { get; }
        string GroupAudioGenre { get; }
        long GroupAudioDuration { get; }

        SelleVan.Assets.Interface.LabelType GroupAudioColorLabel { get; }
    }
}
