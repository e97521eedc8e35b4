// Stand-in for the movie wizard's MovieWizardLoader: loads a movie theme from its folder in the background.
// The theme engine is not installed: the load checks the folder and reports completion (an error when the folder is missing).

using System.ComponentModel;
using System.IO;

namespace SelleVan.Movie.Interface
{
    public class MovieWizardLoader
    {
        public MovieWizardLoader(object mediaCategory, bool isPreview)
        {
        }

        public event RunWorkerCompletedEventHandler LoadMovieWizardCompleted;

        public void LoadMovieWizardAsync(string templateDirectory)
        {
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
