// Stand-in for the movie wizard's MWTemplate: a movie theme template (its id, name and the package it belongs to).

namespace SelleVan.Movie.Interface
{
    public class MWTemplate
    {
        public MWTemplate(string id, string name, int packageAffiliation)
        {
            ID = id;
            Name = name;
            PackageAffiliation = packageAffiliation;
        }

        public string ID { get; private set; }

        public string Name { get; private set; }

        public int PackageAffiliation { get; private set; }

        public string GetThememName()
        {
            return Name;
        }
    }
}
