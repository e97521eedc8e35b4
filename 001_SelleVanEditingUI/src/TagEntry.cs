namespace SelleVan.EditingUI
{
    /// <summary>
    /// One tag of a media file as shown in the tag list.
    /// </summary>
    public class TagEntry
    {
        public TagEntry(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
