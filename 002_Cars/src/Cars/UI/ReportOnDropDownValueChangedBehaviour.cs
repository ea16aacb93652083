/*
 * Acts as a monitor that reports whenever a dropdown's selection changes, so report-driven
 * behaviours can react to it.
 */
using ModulePresentationV2;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.UI
{
    public class ReportOnDropDownValueChangedBehaviour : AbstractMonitorBehaviour
    {
        [SerializeField]
        private Dropdown _dropDown;

        /// <summary>
        /// The listener is added in Start, so changes made before Start are not reported.
        /// </summary>
        private void Start()
        {
            _dropDown.onValueChanged.AddListener(_dropDown_OnValueChanged);
        }

        private void _dropDown_OnValueChanged(int arg0)
        {
            // The new index is dropped; listeners only learn that a change happened.
            OnReported(EventArgs.Empty);
        }

        private void OnDestroy()
        {
            if (_dropDown != null)
            {
                _dropDown.onValueChanged.RemoveListener(_dropDown_OnValueChanged);
            }
        }
    }
}
