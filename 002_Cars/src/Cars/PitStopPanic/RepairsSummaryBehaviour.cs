/*
 * Shows a success or failure dialog when the assigned lane reports that its repairs succeeded or
 * failed, and hides that dialog after one second with a coroutine. Each new event stops every
 * coroutine running on this component before starting a fresh dismissal, so only the latest
 * dialog's timer runs.
 */
using UnityEngine;
using System.Collections;

namespace Cars.PitStopPanic
{
    public class RepairsSummaryBehaviour : MonoBehaviour
    {

        [SerializeField]
        private CarLaneBehaviour _lane;

        [SerializeField]
        private GameObject _successDialog;

        [SerializeField]
        private GameObject _failureDialog;

        private Coroutine _dismissDialogCoroutine;
        private GameObject _currentDialog;

        private void Awake()
        {
            _lane.RepairsSucceeded += Lane_RepairsSucceeded;
            _lane.RepairsFailed += Lane_RepairsFailed;
        }

        private void Lane_RepairsSucceeded(object sender, System.EventArgs e)
        {
            _successDialog.SetActive(true);

            if (_dismissDialogCoroutine != null)
            {
                StopCoroutine(_dismissDialogCoroutine);
            }

            // Because the old dismissal is stopped, a dialog shown again within the second stays
            // up a full second from the latest event.
            StopAllCoroutines();
            _currentDialog = _successDialog;
            _dismissDialogCoroutine = StartCoroutine(DismissDialog(_currentDialog));
        }

        private void Lane_RepairsFailed(object sender, System.EventArgs e)
        {
            _failureDialog.SetActive(true);

            StopAllCoroutines();

            if (_dismissDialogCoroutine != null)
            {
                StopCoroutine(_dismissDialogCoroutine);
            }

            _currentDialog = _failureDialog;
            _dismissDialogCoroutine = StartCoroutine(DismissDialog(_currentDialog));
        }

        private void OnDestroy()
        {
            if (_lane != null)
            {
                _lane.RepairsSucceeded -= Lane_RepairsSucceeded;
                _lane.RepairsFailed -= Lane_RepairsFailed;
            }
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so a time scale of 0 holds the dialog open.
        /// </summary>
        private IEnumerator DismissDialog(GameObject dialog)
        {
            yield return new WaitForSeconds(1);

            dialog.SetActive(false);
        }
    }
}
