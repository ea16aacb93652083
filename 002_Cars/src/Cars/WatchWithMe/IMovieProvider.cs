/*
 * Returns the available movies as an array of MovieItem.
 */
namespace Cars.WatchWithMe
{
    public interface IMovieProvider
    {
        MovieItem[] GetMovies();
    }
}
