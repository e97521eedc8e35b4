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
        /// Code-behind only loads the XAML; the view has no logic of its own here.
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
            TrackViewModel track = ((FrameworkElement)sender).DataContext as TrackViewModel;
            if (track != null)
            {
                (e.RoutedEvent == LoadedEvent ? track.ContentTrackLoaded : track.ContentTrackUnLoaded).Execute(sender);
            }
        }

        /// <summary>
        /// A track's header hands itself to the track's HeaderTrackLoaded or HeaderTrackUnLoaded.
        /// </summary>
        private void HeaderTrack_LoadedChanged(object sender, RoutedEventArgs e)
        {
            TrackViewModel track = ((FrameworkElement)sender).DataContext as TrackViewModel;
            if (track != null)
            {
                (e.RoutedEvent == LoadedEvent ? track.HeaderTrackLoaded : track.HeaderTrackUnLoaded).Execute(sender);
            }
        }

        /// <summary>
        /// An item's view hands itself to the item's LoadedCommand or UnLoadedCommand.
        /// </summary>
        private void Item_LoadedChanged(object sender, RoutedEventArgs e)
        {
            VisualItemViewModel item = ((FrameworkElement)sender).DataContext as VisualItemViewModel;
            if (item != null)
            {
                (e.RoutedEvent == LoadedEvent ? item.LoadedCommand : item.UnLoadedCommand).Execute(sender);
            }
        }
    }
}
