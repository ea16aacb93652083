/*
 * Implements IShowable for a dialog object by activating its GameObject, which makes it visible in
 * the scene.
 */
using UnityEngine;

namespace RateMeDialog
{
    using DG.Tweening;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class RateMeDialogShowableBehaviour : MonoBehaviour, IShowable
    {
        public RateMeDialogShowableBehaviour()
        {
        }

        public void Show()
        {
            // In Unity, this also activates any child objects whose own active flag is set.
            gameObject.SetActive(true);
        }
    }
}
