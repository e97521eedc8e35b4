// Stand-in for the movie model's ITimeShow: the shown time of a movie view.

namespace SelleVan.Movie.Interface
{
    public interface ITimeShow
    {
        long CurrentTime { get; }
    }
}
