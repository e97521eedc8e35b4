using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using SelleVan.Common;
using System.Windows.Controls;
using System.Collections.Generic;

namespace SelleVan.Common
{
    /// <summary>
    /// Position and Duration are long, so no fraction of the stated unit can be expressed. For
    /// Seek, the default of isOptimize comes from the declaration the caller compiles against, so
    /// changing it here needs callers rebuilt. An implementation's own default is ignored for calls
    /// made through this interface.
    /// </summary>
    public interface IPlaybackControl
    {
        /// <summary>
        /// It will trigger playback events, e.g. start, stop, position change etc.
        /// </summary>
        event EventHandler<PlaybackEventArgs> EventHappened;

        /// <summary>
        /// Current position of the player in seconds.
        /// </summary>
        long Position { get; }
        
        /// <summary>
        /// The currrent playback state of this player.
        /// </summary>
        PlaybackState State { get; }
        
        /// <summary>
        /// Play speed multipler, 1.0: normal play speed
        /// </summary>
        double SpeedRatio { get; set; }

        /// <summary>
        /// Volume in percentage;
        /// </summary>
        double Volume { get; set; }

        /// <summary>
        /// Media width and height in pixels
        /// </summary>
        Size Resolution { get; }

        /// <summary>
        /// Duration in seconds
        /// </summary>
        long Duration { get; }
        
        /// <summary>
        /// Indicates whether it's connected to a video file;
        /// </summary>
        bool IsLoaded { get; }

        /// <summary>
        /// Whether to play repeatedly.
        /// </summary>
        bool IsLoop { get; set; }

        /// <summary>
        /// Whether start playback automatically when connection to the media source is established.
        /// </summary>
        bool IsAutoPlay { get; set; }

        /// <summary>
        /// Connect to a new media source.
        /// </summary>
        /// <param name="source"></param>
        void OpenSource(PlayBackSource source);

        /// <summary>
        /// The media will be played.
        /// </summary>
        void Play();
        /// <summary>
        /// The playback stops and the play position stays the same.
        /// </summary>
        void Pause();
        /// <summary>
        /// Stop playback and move the play position to start.
        /// <remarks>On stopping state, the "Position" property returns 0 even when the project is dirty.</remarks>
        /// </summary>
        void Stop();

        /// <summary>
        /// Force to update frame.
        /// </summary>
        void Refresh();
        /// <summary>
        /// Change postion
        /// </summary>
        /// <param name="position"></param>
        void Seek(long position, bool isOptimize = true);

        /// <summary>
        /// Close the media source.
        /// </summary>
        void Close();

    }

    /// <summary>
    /// The class constraint allows reference types only. SelectItems is an ObservableCollection, so
    /// bound views see each add and remove.
    /// </summary>
    public interface ISelectManager<T> where T : class
    {
        /// <summary>
        /// Selectors
        /// </summary>
        ObservableCollection<T> SelectItems { get; }

        /// <summary>
        /// Add a selector to the mange list.
        /// </summary>
        /// <param name="item"></param>
        void AddSelector(T item);

        /// <summary>
        /// Add a collection of selectors.
        /// </summary>
        /// <param name="items"></param>
        void AddSelectors(IEnumerable<T> items);

        /// <summary>
        /// Remove a specified selector.
        /// </summary>
        /// <param name="item"></param>
        void RemoveSelector(T item);

        /// <summary>
        /// Remove selects except the specified item
        /// </summary>
        /// <param name="item"></param>
        void ClearOtherSelectors(T item);

        /// <summary>
        /// Remove all selectors.
        /// </summary>
        void ClearAllSelectors();

        /// <summary>
        /// Detect if a specified item is selected.
        /// </summary>
        /// <param name="item"></param>
        bool IsSelected(T item);

    }

    /// <summary>
    /// ToolChanged carries plain EventArgs, so handlers read Tool to learn the new value.
    /// </summary>
    public interface IToolChanged 
    {
        event EventHandler ToolChanged;

        ToolButtonValue Tool { get; set; }

        void TrySelect(ToolButtonValue value);
    }
}
