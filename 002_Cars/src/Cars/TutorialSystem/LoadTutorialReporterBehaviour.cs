/*
 * Reports when a tutorial should open: after the scene-loaded monitor fires if the stored
 * completion flag is false, and on every report from the optional help button monitor. Start
 * subscribes to the scene monitor and reads the flag from player prefs under the selector's key.
 */
using UnityEngine;
using ModulePresentationV2;
using ValneRen;
using System;

namespace Cars.TutorialSystem
{
    public class LoadTutorialReporterBehaviour : AbstractMonitorBehaviour 
    {
        [SerializeField]
        private AbstractMonitorBehaviour _helpButtonReporter;
        [SerializeField]
        private SytavanPrefEnumSelector _valneRenKey;

        [SerializeField]
        private AbstractMonitorBehaviour _sceneLoadedReporter;

        private bool _tutorialCompleted;
        private bool _sceneLoaded;
        // Use this for initialization
        void Start()
        {
            _sceneLoadedReporter.Reported += _sceneLoadedReporter_Reported;
            // The flag is read once here, so a tutorial completed later in this scene does not
            // change it.
            _tutorialCompleted = PlayerPrefsAdapter.GetBool(_valneRenKey.Key);
            if (!_tutorialCompleted && _sceneLoaded)
            {
                OnReported(EventArgs.Empty);
            }

            if(_helpButtonReporter != null)
            {
                // The help button is optional; without it only the scene-load path can report.
                _helpButtonReporter.Reported += HelpButtonReporter_Reported;
            }
        }

        void _sceneLoadedReporter_Reported(object sender, EventArgs e)
        {
            // Remembers that the scene loaded, even when the tutorial is already completed and
            // nothing is reported.
            _sceneLoaded = true;
            if (!_tutorialCompleted)
            {
                OnReported(EventArgs.Empty);
            }
        }

        void HelpButtonReporter_Reported(object sender, EventArgs e)
        {
            // Ignores the completion flag, so a finished tutorial can still be reopened from the
            // help button.
            OnReported(EventArgs.Empty);
        }

        void OnDestroy()
        {
            if (_helpButtonReporter != null)
            {
                _helpButtonReporter.Reported -= HelpButtonReporter_Reported;
            }

            if (_sceneLoadedReporter != null)
            {
                _sceneLoadedReporter.Reported -= _sceneLoadedReporter_Reported;
            }
        }
    }
}
