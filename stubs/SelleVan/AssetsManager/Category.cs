// Stand-in for the asset manager's Category: a named list of asset groups of one kind.

using System.Collections.ObjectModel;

namespace SelleVan.AssetsManager
{
    public class Category
    {
        private readonly ObservableCollection<StaticGroup> _groups = new ObservableCollection<StaticGroup>();

        public Category(string name, CategoryType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }

        public CategoryType Type { get; private set; }

        public ObservableCollection<StaticGroup> ReadOnlyGroups
        {
            get { return _groups; }
        }

        public void AddGroup(StaticGroup group)
        {
            _groups.Add(group);
        }
    }
}
