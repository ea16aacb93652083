/*
 * Steers the car from a drag touch. Touch start and move events pass the normalized position
 * through the auto-heading adjuster, remember it, and send it to the driving controller, and
 * Update resends the remembered heading each frame. Ending the touch, disabling the component or
 * destroying it sends zero. Handlers are attached in OnEnable and removed in OnDisable, and
 * UseAbsoluteSteering picks DriveAbsolute or Drive.
 */
using Cars.SytavanPlatform.GameStateMachines;
using Cars.ToyAdapter;
using Cars.Utils;
using Drive;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Cars.Driving
{
    public class DriveWithDragTouchBehaviour : AbstractDriveBehaviour
    {
        [SerializeField]
        private DragTouchBehaviour _dragTouch;

        [SerializeField]
        private DrivingControllerContainerBehaviour _drivingControlBehaviour;

        [SerializeField]
        private AutoHeadingAdjustmentBehaviour _autoHeadingBehaviour;

        private IDriveControlable _drivingController;
        private Vector2 _lastHeading = Vector2.zero;

        public IDriveControlable DrivingController
        {
            get
            {
                return _drivingController;
            }
            set
            {
                _drivingController = value;
            }
        }

        public bool UseAbsoluteSteering { get; set; }

        private void Awake()
        {
            // Absolute steering is on by default; the controller is filled from the serialized
            // container only when one is assigned, and can otherwise be set through
            // DrivingController.
            UseAbsoluteSteering = true;

            if (_drivingControlBehaviour != null)
            {
                DrivingController = _drivingControlBehaviour;
            }
        }

        private void Start()
        {
            _autoHeadingBehaviour.EnableAutoHeading();
        }

        private void Update()
        {
            // Resending every frame keeps the last heading reaching the controller between touch
            // events; after a touch ends it stays zero.
            SendDriveCommand(_lastHeading);
        }

        // ---Event Handlers---

        private void DragTouch_PositionChanged(object sender, PositionEventArgs e)
        {
            Vector2 adjustedHeading = _autoHeadingBehaviour.GetAdjustedHeading(e.NormalizedTouchPosition);

            _lastHeading = adjustedHeading;

            SendDriveCommand(adjustedHeading);
        }

        private void DragTouch_TouchEnded(object sender, PositionEventArgs e)
        {
            // The stored heading must be cleared as well, or Update would keep resending the old
            // direction after release.
            _lastHeading = Vector2.zero;

            SendDriveCommand(Vector2.zero);
        }

        private void DragTouch_TouchStarted(object sender, PositionEventArgs e)
        {
            Vector2 adjustedHeading = _autoHeadingBehaviour.GetAdjustedHeading(e.NormalizedTouchPosition);

            _lastHeading = adjustedHeading;

            SendDriveCommand(adjustedHeading);
        }

        private void SendDriveCommand(Vector2 normalizedTouchPosition)
        {
            if (UseAbsoluteSteering)
            {
                _drivingController.DriveAbsolute(normalizedTouchPosition);
            }
            else
            {
                _drivingController.Drive(normalizedTouchPosition);
            }
        }

        private void RegisterEventHandlers()
        {
            _dragTouch.TouchStarted += DragTouch_TouchStarted;
            _dragTouch.TouchEnded += DragTouch_TouchEnded;
            _dragTouch.PositionChanged += DragTouch_PositionChanged;
        }

        private void UnRegisterEventHandlers()
        {
            if (_dragTouch != null)
            {
                _dragTouch.TouchStarted -= DragTouch_TouchStarted;
                _dragTouch.TouchEnded -= DragTouch_TouchEnded;
                _dragTouch.PositionChanged -= DragTouch_PositionChanged;
            }
        }

        private void OnEnable()
        {
            RegisterEventHandlers();
        }

        private void OnDisable()
        {
            UnRegisterEventHandlers();

            _lastHeading = Vector2.zero;

            // Stops the car on disable; Update no longer runs, so this zero is the last command
            // sent.
            SendDriveCommand(Vector2.zero);
        }

        private void OnDestroy()
        {
            // Guarded because the controller may never have been assigned, and SendDriveCommand
            // does not check for null.
            if (_drivingController != null)
            {
                SendDriveCommand(Vector2.zero);
            }

            UnRegisterEventHandlers();
        }
    }
}
