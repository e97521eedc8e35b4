// Stand-in for the licence system's advertising session kinds: what the program is doing while the session runs.
namespace Ellemex.License
{
    public enum EllemexAdverSessionMode
    {
        Transcoding,
    }
}
