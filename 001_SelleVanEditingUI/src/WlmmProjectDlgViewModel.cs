using System;
using SelleVan.Movie.Interface;
using System.Windows.Input;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Binds itself to the dialog and records which project mode was picked before the dialog
    /// closes.
    /// </summary>
    public class WlmmProjectDlgViewModel : SelleVan.Common.ViewModeBase
    {
        OpenWlmmProjectDlg _dialog = null;

        bool _projectTypeAccepted = false;
        MovieMode _projectType;

        /// <summary>
        /// Gets a value indicating whether [project type accepted].
        /// </summary>
        /// <value><c>true</c> if [project type accepted]; otherwise, <c>false</c>.</value>
        public bool ProjectTypeAccepted
        {
            get { return _projectTypeAccepted; }
        }

        /// <summary>
        /// Gets the type of the project.
        /// </summary>
        /// <value>The type of the project.</value>
        public MovieMode ProjectType
        {
            get { return _projectType; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WlmmProjectDlgViewModel"/> class.
        /// </summary>
        /// <param name="dialog">The dialog.</param>
        public WlmmProjectDlgViewModel(OpenWlmmProjectDlg dialog)
        {
            _dialog = dialog;
            _dialog.DataContext = this;
            // Stays false if the dialog closes without the command running. ProjectType is only
            // meaningful once this is true.
            _projectTypeAccepted = false;
        }

        /// <summary>
        /// Applies the type of the project.
        /// </summary>
        /// <param name="projectType">Type of the project.</param>
        internal void ApplyProjectType(MovieMode projectType)
        {
            _projectType = projectType;
            _projectTypeAccepted = true;
            // Both fields are set before closing, so code reading them after the dialog returns
            // sees the choice.
            _dialog.Close();
        }

        /// <summary>
        /// Gets the i apply project type command.
        /// </summary>
        /// <value>The i apply project type command.</value>
        public ICommand IApplyProjectTypeCommand
        {
            // A new command object is returned on every read.
            get { return new ApplyProjectTypeCommand(this); }
        }

        #region Commands
        private class ApplyProjectTypeCommand : SelleVan.Common.ViewModelCommandBase<WlmmProjectDlgViewModel>
        {
            public ApplyProjectTypeCommand(WlmmProjectDlgViewModel viewModel) : base(viewModel)
            {
            }

            public override void Execute(object parameter)
            {
                // The parameter must be a string or null, or the cast throws. Any other text
                // matches no case, so nothing is recorded and the dialog stays open.
                switch ((string)parameter)
                {
                    case "Express":
                        this.viewModel.ApplyProjectType(MovieMode.movieModeExpress);
                        break;
                    case "Advance":
                        this.viewModel.ApplyProjectType(MovieMode.movieModeAdvance);
                        break;
                }
            }
        }
        #endregion
    }
}
