/*
 * Turns each collision that the toy container reports into a ManeuverDetected event carrying the
 * configured maneuver type. Start switches collision detection on in the container and then
 * subscribes. OnDestroy switches it off and unsubscribes.
 */
using System;
using Cars.ToyAdapter;
using UnityEngine;

namespace Cars.Driving.ManeuverDetectors
{
    public class CollisionManeuverDetectorBehaviour : AbstractManeuverDetectorBehaviour
    {
        public override event EventHandler<ManeuverDetectedEventArgs> ManeuverDetected;

        [SerializeField] 
        private LMQToyAdapterContainerBehaviour _toyContainer;

        private void Start()
        {
            _toyContainer.EnableCollisionDetection();
            _toyContainer.CollisionDetected += _toyContainer_CollisionDetected;
        }

        private void _toyContainer_CollisionDetected(object sender, EventArgs e)
        {
            ManeuverDetected.Raise(this, new ManeuverDetectedEventArgs(_maneuverType));
        }

        private void OnDestroy()
        {
            if (_toyContainer != null)
            {
                _toyContainer.DisableCollisionDetection();
                _toyContainer.CollisionDetected -= _toyContainer_CollisionDetected;
            }
        }

        /// <summary>
        /// Nothing to clear here, because each collision reports on its own and no state is kept
        /// between collisions.
        /// </summary>
        public override void Reset()
        {
            
        }
    }
}
