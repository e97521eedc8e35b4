// Stand-in for the movie wizard's MovieWizardLoader: loads a movie theme from its folder in the background.
// The theme engine is not installed: the load checks the folder and reports completion (an error when the folder is missing).

using System.ComponentModel;
using System.IO;

namespace SelleVan.Movie.Interface
{
    public class MovieWizardLoader
    {
        private readonly object _mediaCategory;
        private readonly bool _isPreview;

        public MovieWizardLoader(object mediaCategory, bool isPreview)
        {
            _mediaCategory = mediaCategory;
            _isPreview = isPreview;
        }

        public event RunWorkerCompletedEventHandler LoadMovieWizardCompleted;

        public string TemplateDirectory { get; private set; }

        public void LoadMovieWizardAsync(string templateDirectory)
        {
            TemplateDirectory = templateDirectory;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                if (!Directory.Exists((string)e.Argument))
                {
                    throw new DirectoryNotFoundException((string)e.Argument);
                }
                e.Result = e.Argument;
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                RunWorkerCompletedEventHandler handler = LoadMovieWizardCompleted;
                if (handler != null)
                {
                    handler(this, e);
                }
            };
            worker.RunWorkerAsync(templateDirectory);
        }
    }
}
