namespace MITETOR.WebCommunity.Export.View
{
    using MITETOR.Utils.Client.Interface;
    using Ellemex.Framework.UXLibrary.Controls;
    using System;
    using System.Windows;

    /// <summary>
    /// Janela de Upload
    /// </summary>
    public partial class UploadWindowView : ToolWindow, IWindow
    {
        /// <summary>
        /// construtor
        /// </summary>
        public UploadWindowView()
        {
            this.InitializeComponent();
            this.Title = StringResources.Strings.IDS_EXPORT_TITLE;
            // Counts as open from construction, before the window is shown.
            this.IsOpen = true;
            // Runs after Window_Closed, which InitializeComponent subscribed first, so
            // ViewDidClose still sees IsOpen as true.
            this.Closed += (sender, e) => this.IsOpen = false;
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether está aberta
        /// </summary>
        public bool IsOpen { get; private set; }

        /// <summary>
        /// Obtém ou define o owner
        /// </summary>
        public IWindow Owner
        {
            get
            {
                // Yields null when the owner is not an IWindow.
                return base.Owner as IWindow;
            }

            set
            {
                // A value that is not a WPF Window, null included, clears the owner rather than
                // keeping the old one.
                base.Owner = value as Window;
            }
        }

         /// <summary>
        /// Evento de carregamento da janela
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">parametro do evento</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null)
            {
                return;
            }

            // A DataContext that is not an IViewModel gets no load or close notice.
            if (this.DataContext is IViewModel)
            {
                IViewModel viewModel = this.DataContext as IViewModel;
                viewModel.ViewDidLoad();
            }
        }

        /// <summary>
        /// Evento de fecho da janela
        /// </summary>
        /// <param name="sender">parametro</param>
        /// <param name="e">parametro do evento</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (this.DataContext == null)
            {
                return;
            }

            if (this.DataContext is IViewModel)
            {
                IViewModel viewModel = this.DataContext as IViewModel;
                viewModel.ViewDidClose();
            }
        }
    }
}
