// Stand-in for the movie wizard's MWTemplate: a movie theme template (its id, name and the package it belongs to).

namespace SelleVan.Movie.Interface
{
    public class MWTemplate
    {
        public string ID { get; private set; }

        public string Name { get; private set; }

        public int PackageAffiliation { get; private set; }

        public string GetThememName()
        {
            return Name;
        }
    }
}
