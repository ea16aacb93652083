/*
 * Turns a drive behaviour on or off in response to monitor reports. Any report from a disabling
 * monitor sets the behaviour's enabled flag to false, and any report from an enabling monitor sets
 * it to true, so the latest report wins. Handlers are attached in Awake and detached in OnDestroy.
 */
using System;
using Drive;
using ModulePresentationV2;
using UnityEngine;

namespace Cars.Driving
{
  public class DrivingEnablerControllerBehaviour : AbstractDriveBehaviour
  {
    [SerializeField]
    private AbstractDriveBehaviour _driveBehaviour;

    [SerializeField]
    private AbstractMonitorBehaviour[] _driveDisablingEvents;

    [SerializeField]
    private AbstractMonitorBehaviour[] _driveEnablingEvents;

    private void Awake()
    {
      // Both arrays and their elements must be assigned before Awake, because they are read here
      // without null checks.
      for (int i = 0; i < _driveDisablingEvents.Length; i++)
      {
        _driveDisablingEvents[i].Reported += DisablingButton_Reported;
      }

      for (int i = 0; i < _driveEnablingEvents.Length; i++)
      {
        _driveEnablingEvents[i].Reported += EnablingButton_Reported;
      }
    }

    private void DisablingButton_Reported(object sender, EventArgs e)
    {
      _driveBehaviour.enabled = false;
    }

    private void EnablingButton_Reported(object sender, EventArgs e)
    {
      _driveBehaviour.enabled = true;
    }

    private void OnDestroy()
    {
      if (_driveDisablingEvents != null)
      {
        for (int i = 0; i < _driveDisablingEvents.Length; i++)
        {
          _driveDisablingEvents[i].Reported -= DisablingButton_Reported;
        }
      }

      if (_driveEnablingEvents != null)
      {
        for (int i = 0; i < _driveEnablingEvents.Length; i++)
        {
          _driveEnablingEvents[i].Reported -= EnablingButton_Reported;
        }
      }
    }
  }
}
