// Stand-in for the editing engine's EditingProjectStream: reads a project from its stream; the project format belongs to the engine, which is not part of this build, so no project is read (null).

namespace SelleVan.Editing.Serialization
{
    public static class EditingProjectStream
    {
        public static EditingProject Deserialize(string projectStream)
        {
            return null;
        }
    }
}
