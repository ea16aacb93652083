/*
 * Sets the named Animator bool to the inspector value each time the monitor reports. It subscribes
 * in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;
using ModulePresentationV2;
using Cars.Animation;

public class SetAnimatorBoolOnReported : MonoBehaviour
{
    [SerializeField]
    private AbstractMonitorBehaviour _monitor;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private string _booleanName;

    [SerializeField]
    private bool _set;

    void Start ()
    {
        _monitor.Reported += _monitor_Reported;
    }

    void _monitor_Reported (object sender, System.EventArgs e)
    {
        _animator.SetBool(_booleanName, _set);
    }

    void OnDestroy ()
    {
        // Unity's equality treats a destroyed monitor as null, so it is skipped.
        if (_monitor != null) {
            _monitor.Reported -= _monitor_Reported;
        }
    }
}
