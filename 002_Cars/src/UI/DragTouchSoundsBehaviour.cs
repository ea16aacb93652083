/*
 * Plays one sound when the drag touch starts and another when it ends. Start subscribes to the
 * drag touch behaviour's events. Each handler posts its configured ambient's event ID to the sound
 * engine on that ambient's game object, and OnDestroy unsubscribes.
 */
using UnityEngine;
using Drive;
using Cars.Driving;

namespace UI
{
    public class DragTouchSoundsBehaviour : MonoBehaviour
    {
        [SerializeField]
        private DragTouchBehaviour _dragTouch;

        [SerializeField]
        private AkAmbient _touchStartedSfx;
        [SerializeField]
        private AkAmbient _touchEndedSfx;

        void Start()
        {
            _dragTouch.TouchStarted += DragTouch_TouchStarted;
            _dragTouch.TouchEnded += DragTouch_TouchEnded;
        }

        private void DragTouch_TouchStarted(object sender, PositionEventArgs e)
        {
            AkSoundEngine.PostEvent((uint)_touchStartedSfx.eventID, _touchStartedSfx.gameObject);
            
        }

        private void DragTouch_TouchEnded(object sender, PositionEventArgs e)
        {
            AkSoundEngine.PostEvent((uint)_touchEndedSfx.eventID, _touchEndedSfx.gameObject);
        }

        private void OnDestroy()
        {
            // The null check covers a drag touch behaviour that is unassigned or already
            // destroyed.
            if (_dragTouch != null)
            {
                _dragTouch.TouchStarted -= DragTouch_TouchStarted;
                _dragTouch.TouchEnded -= DragTouch_TouchEnded;
            }
        }
    }
}
