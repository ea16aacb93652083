/*
 * Shows one repair icon whose Animator "on" flag follows an active state, and raises
 * CarRepairRemoved when the icon is removed. InitializeIcon sets the sprite and turns the icon on.
 * TurnOff, ClearRepairType and RemoveRepairIcon each clear the state, and only RemoveRepairIcon
 * also notifies listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.PitStopPanic
{
    public class CarRepairIconBehaviour : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private RepairType _repairType;
        [SerializeField] private Animator _animator;

        private bool _isActive;
        public RepairType RepairType
        {
            get { return _repairType; }
        }

        public bool IsActive
        {
            get { return _isActive; }
        }

        public event EventHandler<EventArgs> CarRepairRemoved;

        public void TurnOff()
        {
            _isActive = false;
            _animator.SetBool("on", false);
        }

        public void TurnOn()
        {
            _isActive = true;
            _animator.SetBool("on", true);
        }

        public void ClearRepairType()
        {
            TurnOff();
        }

        public void InitializeIcon(Sprite sprite)
        {
            _image.sprite = sprite;
            TurnOn();
        }

        public void RemoveRepairIcon()
        {
            TurnOff();
            _isActive = false;
            // Raised after the icon is already inactive, so handlers see IsActive as false.
            CarRepairRemoved.Raise(this, EventArgs.Empty);
        }
    }
}
