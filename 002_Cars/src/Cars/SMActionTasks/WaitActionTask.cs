/*
 * Waits in a coroutine, as chosen in the inspector, for the end of the frame, the next fixed
 * update, or a number of scaled or real seconds. It then ends with success.
 */
using System.Collections;
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Cars.SMConditions;

namespace Cars.SMActionTasks
{
    [Category("Sytavan_ActionTasks")]
    public class WaitActionTask : ActionTask
    {
        public WaitActionTypes _waitActionType;
        public float _secondsToWait;

        protected override void OnExecute()
        {
            StartCoroutine(WaitToEndOfFrame());
            base.OnExecute();
        }

        private IEnumerator WaitToEndOfFrame()
        {
            switch (_waitActionType)
            {
                case WaitActionTypes.WaitForEndOfFrame:
                    yield return new WaitForEndOfFrame();
                    break;

                case WaitActionTypes.WaitForFixedUpdate:
                    yield return new WaitForFixedUpdate();
                    break;

                case WaitActionTypes.WaitForSeconds:
                    Debug.Log("Starting to wait");
                    // WaitForSeconds follows Time.timeScale: at a time scale of 0.5, a 2 second
                    // wait takes 4 real seconds. The realtime case below ignores the time scale.
                    yield return new WaitForSeconds(_secondsToWait);
                    Debug.Log("Done waiting");
                    break;

                case WaitActionTypes.WaitForSecondsRealTime:
                    yield return new WaitForSecondsRealtime(_secondsToWait);
                    break;

                // With no wait, the coroutine reaches EndAction before its first yield, so the
                // action ends inside StartCoroutine itself.
                default:
                    break;
            }

            EndAction(true);
        }
    }
}
