/*
 * Moves an update animation controller to a configured colour or start state, with a localisation
 * key for its info text, whenever a monitor reports. The subscription runs from Start to
 * OnDestroy.
 */
using ModulePresentationV2;
using System;
using UnityEngine;
using Cars.UI;

public class SetUpdateAnimationControllerOnReportedBehaviour : MonoBehaviour
{
    [SerializeField]
    private AbstractMonitorBehaviour _monitor;

    [SerializeField]
    private UpdateAnimationController _updateAnimController;

    [SerializeField]
    private UpdateAnimationControllerState _goToState;

    [SerializeField]
    private string _textInfoLocKey;

    private void Start()
    {
        _monitor.Reported += _monitor_Reported;
    }

    private void OnDestroy()
    {
        _monitor.Reported -= _monitor_Reported;
    }

    /// <summary>
    /// Each enum value maps to its matching GoTo method, and the same key is passed to each one.
    /// </summary>
    private void _monitor_Reported(object sender, EventArgs e)
    {
        switch (_goToState)
        {
            case UpdateAnimationControllerState.Red:
                _updateAnimController.GoToRed(_textInfoLocKey);
                break;

            case UpdateAnimationControllerState.Blue:
                _updateAnimController.GoToBlue(_textInfoLocKey);
                break;

            case UpdateAnimationControllerState.Yellow:
                _updateAnimController.GoToYellow(_textInfoLocKey);
                break;

            case UpdateAnimationControllerState.Start:
                _updateAnimController.GoToStart(_textInfoLocKey);
                break;

            // Enum values with no case here are ignored, and the controller stays in its current
            // state.
            default:
                break;
        }
    }
}
