/*
 * Loads a configured scene whenever a monitor reports. The handler is attached in Awake and
 * detached in OnDestroy, so each report while this object exists triggers one LoadScene call on
 * the container.
 */
using System;
using ModulePresentationV2;
using Cars.SceneManagement;
using UnityEngine;

namespace Cars.UI
{
    public class LoadSceneOnReportedBehaviour : MonoBehaviour
    {
        [SerializeField]
        private AbstractMonitorBehaviour _monitor;

        [SerializeField]
        private SceneManagerContainerBehaviour _sceneManagerBehaviour;

        [SceneSelector]
        [SerializeField]
        private string _sceneName;


        private void Awake()
        {
            _monitor.Reported += Monitor_Reported;
        }

        private void Monitor_Reported(object sender, EventArgs e)
        {
            _sceneManagerBehaviour.LoadScene(_sceneName);
        }

        /// <summary>
        /// The null check uses Unity's overloaded equality, so a monitor destroyed first is
        /// skipped.
        /// </summary>
        private void OnDestroy()
        {
            if (_monitor != null)
            {
                _monitor.Reported -= Monitor_Reported;
            }
        }
    }
}
