namespace SelleVan.Movie.Interface
{
    /// <summary>
    /// What the easy model and the expert timeline both show of a movie: its shown time and its selection.
    /// </summary>
    public interface IMovieView
    {
        ITimeShow TimeShow { get; }

        ISelected Selected { get; }
    }
}
