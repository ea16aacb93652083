/*
 * Sets the Animator bool parameter named "on" to true once, when the component starts.
 */
using UnityEngine;
using Cars.AnimatorUtilities;

namespace Cars.Animation
{
    public class SetBoolOnStartBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;

        private void Start()
        {
            _animator.SetBool("on", true);
        }
    }
}
