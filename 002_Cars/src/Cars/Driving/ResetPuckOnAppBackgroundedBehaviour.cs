/*
 * Stops driving while the app is in the background and restores it afterwards. Both handlers are
 * subscribed in Awake and removed in OnDestroy. Each handler resets the joystick, so no held input
 * carries across the switch.
 */
using System;
using Cars.Utils;
using UnityEngine;

namespace Cars.Driving
{
	public class ResetPuckOnAppBackgroundedBehaviour : MonoBehaviour
	{
		/* Public Variables
		****************************************************/
		[SerializeField]
		AppBackgroundingMonitorContainer _backgroundingContainer = default(AppBackgroundingMonitorContainer);

		[SerializeField]
		Drive.AbstractJoystickBehaviour _joystick = default(Drive.AbstractJoystickBehaviour);

		[SerializeField]
		Drive.AbstractDriveBehaviour _driveBehaviour = default(Drive.AbstractDriveBehaviour);


		/* Private Variables
		****************************************************/
		bool _enabled;

		
		/* MonoBehaviour Functions
		****************************************************/
		void Awake()
		{
			_backgroundingContainer.AppBackgroundedDetected += _backgroundingContainer_AppBackgroundedDetected;
			_backgroundingContainer.AppUnBackgroundedDetected += _backgroundingContainer_AppUnBackgroundedDetected;
		}

		void _backgroundingContainer_AppBackgroundedDetected(object sender, EventArgs e)
		{
			_joystick.Reset();
			// Saves whether driving was enabled before forcing it off, so the return handler
			// restores that state instead of always switching driving on.
			_enabled = _driveBehaviour.enabled;
			_driveBehaviour.enabled = false;
		}
		
		void _backgroundingContainer_AppUnBackgroundedDetected(object sender, EventArgs e)
		{
			_joystick.Reset();
			// _enabled starts false, so a return with no earlier background notice leaves driving
			// disabled.
			_driveBehaviour.enabled = _enabled;
		}

		void OnDestroy()
		{
			if (_backgroundingContainer != null)
			{
				_backgroundingContainer.AppBackgroundedDetected -= _backgroundingContainer_AppBackgroundedDetected;
				_backgroundingContainer.AppUnBackgroundedDetected -= _backgroundingContainer_AppUnBackgroundedDetected;
			}
		}
	}
}
