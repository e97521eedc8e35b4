namespace SelleVan.EditingUI
{
    using System.Windows;
    using System.Windows.Controls;
    using SelleVan.Assets.Interface;
    using SelleVan.Common;
    using SelleVan.Editing;
    using SelleVan.Assets;

    public partial class EditTimeline : UserControl
    {
        /// <summary>
        /// Loads the XAML and hands the views to their view models' loaded and unloaded commands
        /// (the timeline, its track headers and contents, items and key frames); the editing
        /// itself is done by the view models and their event helpers.
        /// </summary>
        public EditTimeline()
        {
            InitializeComponent();
            Loaded += delegate { JoinTimeline(DataContext, true); };
            Unloaded += delegate { JoinTimeline(DataContext, false); };
            // The view is kept when the editor shows another timeline in its place.
            DataContextChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
            {
                if (IsLoaded)
                {
                    JoinTimeline(e.OldValue, false);
                    JoinTimeline(e.NewValue, true);
                }
            };
        }

        /// <summary>
        /// Hands this view to the timeline's LoadedCommand (which registers the timeline commands)
        /// or UnLoadedCommand.
        /// </summary>
        private void JoinTimeline(object dataContext, bool loaded)
        {
            TimelineViewModel timeline = dataContext as TimelineViewModel;
            if (timeline != null)
            {
                (loaded ? timeline.LoadedCommand : timeline.UnLoadedCommand).Execute(this);
            }
        }

        /// <summary>
        /// A track's content view hands itself to the track's ContentTrackLoaded or
        /// ContentTrackUnLoaded, as EditMediaData's group containers do with their LoadedCommand.
        /// </summary>
        private void ContentTrack_LoadedChanged(object sender, RoutedEventArgs e)
        {
            JoinView<TrackViewModel>(sender, e, track => track.ContentTrackLoaded, track => track.ContentTrackUnLoaded);
        }

        /// <summary>
        /// A track's header hands itself to the track's HeaderTrackLoaded or HeaderTrackUnLoaded.
        /// </summary>
        private void HeaderTrack_LoadedChanged(object sender, RoutedEventArgs e)
        {
            JoinView<TrackViewModel>(sender, e, track => track.HeaderTrackLoaded, track => track.HeaderTrackUnLoaded);
        }

        /// <summary>
        /// An item's view hands itself to the item's LoadedCommand or UnLoadedCommand.
        /// </summary>
        private void Item_LoadedChanged(object sender, RoutedEventArgs e)
        {
            JoinView<VisualItemViewModel>(sender, e, item => item.LoadedCommand, item => item.UnLoadedCommand);
        }

        /// <summary>
        /// A key frame's thumb hands itself to the key frame's IKeyFrameThumbLoaded (the magnet
        /// arrow is drawn from it) and to IKeyFrameThumbUnLoaded when it goes.
        /// </summary>
        private void KeyFrameThumb_Loaded(object sender, RoutedEventArgs e)
        {
            JoinView<KeyFramePropertyViewModel>(sender, e, keyFrame => keyFrame.IKeyFrameThumbLoaded, keyFrame => keyFrame.IKeyFrameThumbUnLoaded);
        }

        /// <summary>
        /// A chapter marker hands its panel to the marker's LoadedCommand (drag, rename) and to
        /// UnLoadedCommand when it goes.
        /// </summary>
        private void ChapterMarker_Loaded(object sender, RoutedEventArgs e)
        {
            JoinView<ChapterMarkerViewModel>(sender, e, marker => marker.LoadedCommand, marker => marker.UnLoadedCommand);
        }

        /// <summary>
        /// On load, runs the loaded command of the view model the view shows with the view, and
        /// the unloaded command of that same view model when the view unloads. The view model is
        /// kept from the load: a removed container has lost its DataContext (DisconnectedItem) by
        /// the time it unloads. The view's own Unloaded call does nothing.
        /// </summary>
        private static void JoinView<T>(object sender, RoutedEventArgs e, System.Func<T, System.Windows.Input.ICommand> loaded, System.Func<T, System.Windows.Input.ICommand> unloaded) where T : class
        {
            FrameworkElement view = (FrameworkElement)sender;
            T viewModel = view.DataContext as T;
            if (e.RoutedEvent == LoadedEvent && viewModel != null)
            {
                loaded(viewModel).Execute(view);
                RoutedEventHandler unload = null;
                unload = delegate
                {
                    view.Unloaded -= unload;
                    unloaded(viewModel).Execute(view);
                };
                view.Unloaded += unload;
            }
        }
    }
}
