namespace SelleVan.EditingUI
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// The easy mode's storyboard; DataContext is an EasyModeViewModel.
    /// </summary>
    public partial class EasyModeView : UserControl
    {
        public EasyModeView()
        {
            InitializeComponent();
            Loaded += delegate { JoinEasyMode(DataContext, true); };
            Unloaded += delegate { JoinEasyMode(DataContext, false); };
            // The view is kept when the editor shows another easy movie in its place.
            DataContextChanged += delegate(object sender, DependencyPropertyChangedEventArgs e)
            {
                if (IsLoaded)
                {
                    JoinEasyMode(e.OldValue, false);
                    JoinEasyMode(e.NewValue, true);
                }
            };
        }

        /// <summary>
        /// Hands this view to the easy model's LoadedCommand (which registers the detection
        /// commands and attaches EasyModeEventHelper) or UnLoadedCommand.
        /// </summary>
        private void JoinEasyMode(object dataContext, bool loaded)
        {
            EasyModeViewModel easyMode = dataContext as EasyModeViewModel;
            if (easyMode != null)
            {
                if (loaded)
                {
                    easyMode.EasyModeUIHeight = EasyMode_MainGrid.ActualHeight;
                }
                (loaded ? easyMode.LoadedCommand : easyMode.UnLoadedCommand).Execute(this);
            }
        }

        /// <summary>
        /// The storyboard's height sizes its items (EasyModeConstant).
        /// </summary>
        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            EasyModeViewModel easyMode = DataContext as EasyModeViewModel;
            if (easyMode != null)
            {
                easyMode.EasyModeUIHeight = e.NewSize.Height;
            }
        }

        /// <summary>
        /// A track's, item's, transition's or beat marker's view hands itself to its view model's
        /// loaded or unloaded command.
        /// </summary>
        private void Part_LoadedChanged(object sender, RoutedEventArgs e)
        {
            bool loaded = e.RoutedEvent == LoadedEvent;
            object part = ((FrameworkElement)sender).DataContext;
            System.Windows.Input.ICommand command = null;
            if (part is EasyModeVideoItemViewModel)
            {
                command = loaded ? ((EasyModeVideoItemViewModel)part).ILoadedCommand : ((EasyModeVideoItemViewModel)part).IUnLoadedCommand;
            }
            else if (part is EasyModeAudioItemViewModel)
            {
                command = loaded ? ((EasyModeAudioItemViewModel)part).ILoadedCommand : ((EasyModeAudioItemViewModel)part).IUnLoadedCommand;
            }
            else if (part is EasyModeTransitionItemViewModel)
            {
                command = loaded ? ((EasyModeTransitionItemViewModel)part).ILoadedCommand : ((EasyModeTransitionItemViewModel)part).IUnLoadedCommand;
            }
            else if (part is EasyModeMusicTrackViewModel)
            {
                command = loaded ? ((EasyModeMusicTrackViewModel)part).LoadedCommand : ((EasyModeMusicTrackViewModel)part).UnLoadedCommand;
            }
            else if (part is EasyModeBeatMarkerViewModel)
            {
                command = loaded ? ((EasyModeBeatMarkerViewModel)part).LoadedCommand : ((EasyModeBeatMarkerViewModel)part).UnloadedCommand;
            }
            if (command != null)
            {
                command.Execute(sender);
            }
        }
    }
}
