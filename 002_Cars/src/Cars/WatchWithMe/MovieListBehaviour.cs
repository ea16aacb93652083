/*
 * Holds the inspector-configured list of movies, each with a title, fingerprint and timeline text
 * assets and a sprite, and exposes it through IMovieProvider.
 */
using System;
using UnityEngine;

namespace Cars.WatchWithMe
{
    [Serializable]
    public class MovieItem
    {
        [SerializeField]
        private string _movieTitle;
        [SerializeField]
        private TextAsset _fingerprint;
        [SerializeField]
        private TextAsset _timeline;
        [SerializeField]
        private Sprite _movieSprite;

        public string MovieTitle { get { return _movieTitle; } }
        public TextAsset Fingerprint { get { return _fingerprint; } }
        public TextAsset Timeline { get { return _timeline; } }
        public Sprite MovieSprite { get { return _movieSprite; } }
    }

    public class MovieListBehaviour : MonoBehaviour, IMovieProvider
    {
        [SerializeField]
        private MovieItem[] _movieItems;

        public MovieItem[] GetMovies()
        {
            // Returns the serialized array itself, so changes made by callers affect this
            // component.
            return _movieItems;
        }
    }
}
