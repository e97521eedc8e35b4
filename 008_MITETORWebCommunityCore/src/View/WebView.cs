using System;
using System.Windows;
using System.Windows.Forms.Integration;
using MITETOR.Utils.Client.Interface;
using MITETOR.WebCommunity.Core.ViewModel.Interfaces;

namespace MITETOR.WebCommunity.Core.View
{
    /// <summary>
    /// A window with a web browser showing the page of its IWebViewModel. The view model gets the
    /// browser once the window is loaded and is told when the window closes.
    /// </summary>
    public class WebView : Window, IWindow
    {
        private readonly System.Windows.Forms.WebBrowser _browser;

        public WebView()
        {
            Width = 800;
            Height = 600;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            _browser = new System.Windows.Forms.WebBrowser { ScriptErrorsSuppressed = true };
            Content = new WindowsFormsHost { Child = _browser };

            IsOpen = true;
            Loaded += (sender, e) =>
            {
                var viewModel = DataContext as IWebViewModel;
                if (viewModel == null) return;
                Title = viewModel.Title;
                viewModel.WebBrowser = _browser;
                viewModel.ViewDidLoad();
            };
            Closed += (sender, e) =>
            {
                var viewModel = DataContext as IViewModel;
                if (viewModel != null) viewModel.ViewDidClose();
                IsOpen = false;
            };
        }

        public bool IsOpen { get; private set; }

        public new IWindow Owner
        {
            get { return base.Owner as IWindow; }
            set { base.Owner = value as Window; }
        }
    }
}
