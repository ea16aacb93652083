/*
 * At Start, activates the listed objects when the monitor's view mode equals the configured one.
 * Otherwise, and on later mode changes, it leaves them untouched.
 */
namespace Cars.Achievements
{
    using UnityEngine;

    public class ActivateFromAchievementViewBehaviour : MonoBehaviour
    {
        [SerializeField]
        private AchievementMonitorContainer _monitor;

        [SerializeField]
        private AchievementViewMode _viewMode;

        [SerializeField]
        private GameObject[] _gameObjects;

        public void Start()
        {
            if (this._monitor.ViewMode == this._viewMode)
            {
                for (int i = 0; i < this._gameObjects.Length; i++)
                {
                    this._gameObjects[i].SetActive(true);
                }
            }
        }
    }
}
