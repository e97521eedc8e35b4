using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// One choice of the resolution lists of the movie options: its display name, the resolution
    /// and the aspect ratio it stands for.
    /// </summary>
    public class MovieResolution
    {
        public MovieResolution(string name, OptionsResolution optionsResolution, OptionsAspectRatio aspectRatio)
        {
            Name = name;
            OptionsResolution = optionsResolution;
            AspectRatio = aspectRatio;
        }

        public string Name { get; private set; }

        public OptionsResolution OptionsResolution { get; private set; }

        public OptionsAspectRatio AspectRatio { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
