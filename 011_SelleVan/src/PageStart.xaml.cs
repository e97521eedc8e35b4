using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SelleVan.Common;

namespace SelleVan
{
    /// <summary>
    /// The start page: shows the menus, the recent projects and the drop zone of its
    /// PageStartViewModel.
    /// </summary>
    public partial class PageStart : UserControl
    {
        public PageStart()
        {
            DataContext = new PageStartViewModel();
            InitializeComponent();
        }

        private PageStartViewModel ViewModel
        {
            get { return (PageStartViewModel)DataContext; }
        }

        /// <summary>
        /// Shows the name of the project the core has open (WM_UPDATETITLE).
        /// </summary>
        public void SetProjectName(string projectName)
        {
            ViewModel.ProjectName = projectName;
        }

        /// <summary>
        /// Rebuilds the menus for the start page type the core reports (WM_RESETSTARTMENU).
        /// </summary>
        public void ResetStartMenu()
        {
            PageStartViewModel viewModel = ViewModel;
            StartPageType type = (StartPageType)AMCMethods.PageHandler(AMCPageCmdId.GetStartPageType, IntPtr.Zero, IntPtr.Zero);
            viewModel.SetMenuState(type);

            // ContinueMenu and StartNewMenu raise no change notification, so the bindings are
            // refreshed here.
            DataContext = null;
            DataContext = viewModel;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.PageActived();
        }

        private void RecentProjectsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            IRecentProject project = RecentProjectsList.SelectedItem as IRecentProject;
            if (project != null)
            {
                ViewModel.RecentProjectsManager.OpenProject(project);
            }
        }
    }
}
