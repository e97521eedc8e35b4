// Stand-in for the editing engine's EditingProject: a project read from its stream: format version and timeline.

namespace SelleVan.Editing.Serialization
{
    public class EditingProject
    {
        public int Version { get; set; }

        public Timeline Timeline { get; set; }
    }
}
