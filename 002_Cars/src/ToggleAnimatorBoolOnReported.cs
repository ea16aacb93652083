/*
 * Flips the named Animator bool each time the monitor reports. It subscribes in Start and
 * unsubscribes in OnDestroy.
 */
using UnityEngine;
using Cars.AnimatorUtilities;
using ModulePresentationV2;

public class ToggleAnimatorBoolOnReported : MonoBehaviour
{
    [SerializeField]
    private AbstractMonitorBehaviour _monitor;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private string _booleanName;

    void Start ()
    {
        _monitor.Reported += _monitor_Reported;
    }

    void _monitor_Reported (object sender, System.EventArgs e)
    {
        // Reads the current value first, so two reports in a row bring the bool back to where it
        // started.
        bool current = _animator.GetBool (_booleanName);
        _animator.SetBool(_booleanName, !current);
    }

    void OnDestroy ()
    {
        if (_monitor != null) {
            _monitor.Reported -= _monitor_Reported;
        }
    }
}
