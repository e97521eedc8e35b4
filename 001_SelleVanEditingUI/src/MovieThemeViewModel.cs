using SelleVan.Movie.Interface;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// One movie theme of the wizard.
    /// </summary>
    public class MovieThemeViewModel
    {
        public MovieThemeViewModel(MWTemplate template, string templateFile, bool isBonus, int packageAffiliation)
        {
            Template = template;
            TemplateFile = templateFile;
            IsBonus = isBonus;
            PackageAffiliation = packageAffiliation;
        }

        public MWTemplate Template { get; private set; }

        public string Id
        {
            get { return Template != null ? Template.ID : null; }
        }

        public string Name
        {
            get { return Template != null ? Template.Name : null; }
        }

        public string TemplateFile { get; private set; }

        public bool IsBonus { get; private set; }

        /// <summary>
        /// The product package the theme comes with.
        /// </summary>
        public int PackageAffiliation { get; private set; }

        /// <summary>
        /// Bonus themes are content of a package of their own, which no licence here includes.
        /// </summary>
        public bool CanUse
        {
            get { return !IsBonus; }
        }
    }
}
