/*
 * Asks a movie data provider to read data with the configured file parameters whenever a monitor
 * reports, and unsubscribes from the monitor on destroy.
 */
namespace Cars.WatchWithMe
{
    using UnityEngine;
    using ModulePresentationV2;
    using System;

    public class TestMovieListenerOnButtonPressedBehaviour : MonoBehaviour
    {

        [SerializeField]
        private MovieListenerBehaviour _movieListener;

        [SerializeField]
        private AbstractMonitorBehaviour _monitor;

        [SerializeField]
        private MovieDataProviderBehaviour _movieDataProvider;

        [SerializeField]
        private StartMovieListenerOnDataReadyBehaviour _startListenerOnReady;

        [SerializeField]
        private MovieDataFileParams _movieDataFileParams;

        private void Awake()
        {
            _monitor.Reported += Monitor_Reported;
        }

        void Monitor_Reported(object sender, EventArgs e)
        {

            Debug.Log("Begin button pressed!");

            // Nothing guards against repeated reports, so each one calls ReadData again with the
            // same parameters.
            _movieDataProvider.ReadData(_movieDataFileParams);

        }

        void Update()
        {

        }

        void OnDestroy()
        {
            if (_monitor != null)
            {
                _monitor.Reported -= Monitor_Reported;
            }

        }

    }
}
