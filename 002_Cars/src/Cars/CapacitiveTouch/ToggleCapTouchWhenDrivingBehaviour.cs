/*
 * Disables capacitive touch on the toy adapter while driving and enables it otherwise. Start
 * switches it on and subscribes to DrivingStarted and Stopped, which switch it off and back on.
 */
using UnityEngine;
using System;

namespace Cars.CapacitiveTouch
{
    public class ToggleCapTouchWhenDrivingBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Driving.DrivingControllerContainerBehaviour _drivingController;
        [SerializeField]
        private ToyAdapter.LMQToyAdapterContainerBehaviour _toyAdapter;

        void Start()
        {
            _drivingController.DrivingStarted += _drivingController_DrivingStarted;
            _drivingController.Stopped += _drivingController_Stopped;
            _toyAdapter.EnableCapacitiveTouch(true);
        }

        void _drivingController_Stopped(object sender, EventArgs e)
        {
            _toyAdapter.EnableCapacitiveTouch(true);
        }

        void _drivingController_DrivingStarted(object sender, EventArgs e)
        {
            _toyAdapter.EnableCapacitiveTouch(false);
        }

        private void OnDestroy()
        {
            if(_drivingController != null)
            {
                _drivingController.DrivingStarted -= _drivingController_DrivingStarted;
                _drivingController.Stopped -= _drivingController_Stopped;
            }

            // On destroy, touch is left disabled whatever the driving state was.
            if(_toyAdapter != null)
            {
                _toyAdapter.EnableCapacitiveTouch(false);
            }
        }
    }
}
