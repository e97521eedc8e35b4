namespace SelleVan.EditingUI
{
    using System.Windows;
    using System.Windows.Controls;
    using SelleVan.Common;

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
                    // Drops on the board outside a clip (files from the explorer, library assets).
                    DragDropHelper.SetDragDropHandler(this, new EasyModeDragDrop(this, easyMode));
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
        /// loaded command, and to the same view model's unloaded command when it goes. The view
        /// model is kept from the load: a removed container has lost its DataContext by the time it
        /// unloads. The view's own Unloaded call does nothing.
        /// </summary>
        private void Part_LoadedChanged(object sender, RoutedEventArgs e)
        {
            FrameworkElement view = (FrameworkElement)sender;
            object part = view.DataContext;
            if (e.RoutedEvent == LoadedEvent)
            {
                JoinPart(part, true, view);
                RoutedEventHandler unloaded = null;
                unloaded = delegate
                {
                    view.Unloaded -= unloaded;
                    JoinPart(part, false, view);
                };
                view.Unloaded += unloaded;
            }
        }

        private static void JoinPart(object part, bool loaded, object sender)
        {
            System.Windows.Input.ICommand command = null;
            if (part is EasyModeVideoItemViewModel)
            {
                command = loaded ? ((EasyModeVideoItemViewModel)part).ILoadedCommand : ((EasyModeVideoItemViewModel)part).IUnLoadedCommand;
            }
            else if (part is EasyModeMusicItemViewModel)
            {
                command = loaded ? ((EasyModeMusicItemViewModel)part).LoadedCommand : ((EasyModeMusicItemViewModel)part).UnLoadedCommand;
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
