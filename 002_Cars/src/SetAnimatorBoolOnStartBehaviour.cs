/*
 * Sets the named Animator bool to the inspector value once, when the component starts.
 */
using UnityEngine;

public class SetAnimatorBoolOnStartBehaviour : MonoBehaviour {
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private string _booleanName;

    [SerializeField]
    private bool _set;
    
    void Start ()
    {
        _animator.SetBool(_booleanName, _set);
    }
}
