using SelleVan.Movie.Interface;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The template of the chosen theme and how it is applied.
    /// </summary>
    public class MovieTemplateViewModel
    {
        public MWTemplate Model { get; set; }

        public bool ApplySceneDetection { get; set; }
    }
}
